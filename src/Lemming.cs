/*
 * Drives one walking character through a Rigidbody. Each physics step it samples ground contact,
 * applies a velocity chosen by the current Ability, damps and caps falling, and detects when it
 * has stopped advancing so it can either climb a low step or turn back. Public commands such as
 * Jump, Rush, Bridge, Block, ThrowBomb and Explode switch the ability and fire animator triggers.
 * Public callbacks such as TakeBridge, PutBridge, CreateBomb, TossBomb and OnJumpFinished carry
 * those actions forward. moveSpeed is the shared state that most paths write into body.velocity.
 * Deaths and removals are reported through game.OnLemmingsDeactivate.
 */
using UnityEngine;

public class Lemming : MonoBehaviour
{
    public GameEngineAnimatedCharacter character;
    public CapsuleCollider collisionCollider;
    public SphereCollider groundCheckSphereCollider;
    [HideInInspector]
    public Ability ability;
    public bool isGrounded;
    public float blockDistance;
    public LayerMask layerMaskGround;
    /// <summary>
    /// When true, Block locks the x position and raises drag to 1.
    /// </summary>
    public bool freezeXOnBlock = true;
    public Collider colliderBlockTrigger;
    public LayerMask blockLayerMask;
    public GameObject exploder;
    public GameObject prefabExplosion;
    public GameObject prefabBlood;
    public GameObject prefabBomb;
    public AudioSource audioSource;
    public AudioClip clipOhOh, clipExplosion, clipPain1, clipPain2, clipThrow, clipJump, clipCountdown, clipGoal,
        clipBridgeTake, clipBridgePut, clipRush, clipStop;
    public PhysicMaterial physicsStandard, physicsBlock;
    private Animator animator;
    private Rigidbody body;
    private bool isJumping;
    private float timeBeforeRushEnd;
    /// <summary>
    /// Rush multiplies the current x speed by 2.25 for 1.05 s, so 2 becomes 4.5 until Walk resets
    /// it to ±2.
    /// </summary>
    private const float RUSH_SPEED_MULTIPLIER = 2.25f;
    private const float RUSH_TIME = 1.05f;
    /// <summary>
    /// Accumulates fixed steps spent off the ground; a Walker switches to Falling once this passes
    /// 0.1 s.
    /// </summary>
    public float nonGroundedTime;
    public bool isFalling;
    /// <summary>
    /// Bottom of the probe box in WillCollideInNextStep, so anything lower than this ahead is
    /// climbed rather than turned from.
    /// </summary>
    private const float MAX_WALK_OVER_HEIGHT = 0.425f;
    /// <summary>
    /// Used in OnCollisionEnter: contacts higher than this minus the capsule radius count as head
    /// hits.
    /// </summary>
    private const float STICKMAN_HEIGHT = 1.3f;
    /// <summary>
    /// Set by OnGrounded; it makes WillCollideInNextStep report no obstacle, so stuck handling then
    /// starts a climb instead of turning.
    /// </summary>
    public bool isThroughGroundPlane;
    private Bomb bomb;
    /// <summary>
    /// True while a climb is running; walkingOverCollider is the collider being climbed, and the
    /// climb ends when the forward ray stops hitting it.
    /// </summary>
    private bool walkingOverObstacle;
    private Collider walkingOverCollider;
    public bool reachedGoal;
    private Game game;
    private Vector3 screenPositionOffset = new Vector3(0.0f, 0.6f, 0.0f);
    /// <summary>
    /// Starts at -1000 so the first stuck check never counts as a step without movement.
    /// </summary>
    private float prevX;
    private int cntNoXChanges;
    public Bridge prefabBridge;
    /// <summary>
    /// bridgesToBuildLeft counts down in PutBridge and is refilled from bridgesToBuild only when it
    /// reaches zero.
    /// </summary>
    public int bridgesToBuild = 7;
    public int bridgesToBuildLeft;
    private Transform bridgeHand;
    /// <summary>
    /// Lifts the forward ray's origin just above the feet so it does not start inside the floor.
    /// </summary>
    private Vector3 checkWalkOverOffset = new Vector3(0, 0.007f, 0);
    private Vector3 rotateVector = new Vector3(0f, 180f, 0f);
    /// <summary>
    /// Upward speed during a climb, and also the limit on downward speed during a jump.
    /// </summary>
    private const float kWalkOverSpeedY = 5.0f;
    /// <summary>
    /// A contact must be more than this far above and ahead of the position to count as a step.
    /// </summary>
    private const float AUTO_WALK_OVER_HEIGHT = 0.1f;
    private const float kJumpOffSpeedY = 4.35f;
    public Vector3 moveSpeed = new Vector3(2, 0, 0);
    /// <summary>
    /// Buffer for OverlapBoxNonAlloc; overlaps beyond 16 are not reported.
    /// </summary>
    private Collider[] checkNextStepColliders = new Collider[16];
    private Vector3 explodeParticleOffset = new Vector3(0, 1, 0);
    public Transform shadow;
    public float yJumpStart;
    /// <summary>
    /// Probe box 0.1 wide and about 0.875 tall; stacked on MAX_WALK_OVER_HEIGHT, it reaches about
    /// 1.3 above the feet.
    /// </summary>
    private Vector3 halfExtents = new Vector3(0.05f, 0.43749997f, 0.05f);
    private FacingDirection facingDirection = FacingDirection.Right;
    /// <summary>
    /// Multiplied into x velocity every fixed step while falling; at 0.9, ten steps leave about 35%
    /// of the speed.
    /// </summary>
    public float freeFallXVelocityReduceFactor = 0.9f;
    /// <summary>
    /// Restricts which way Turn may send the character.
    /// </summary>
    private AllowedWalkDirection allowedWalkDirections = AllowedWalkDirection.Both;

    private enum FacingDirection
    {
        Left,
        Right
    }

    /// <summary>
    /// Disabling the ground-check object leaves it as a position and radius for CheckSphere only;
    /// game stays null if no object named Game exists.
    /// </summary>
    private void Start()
    {        
        groundCheckSphereCollider.gameObject.SetActive(false);        
        if (GameObject.Find("Game") != null)
        {
            game = GameObject.Find("Game").GetComponent<Game>();
        }        
        ability = Ability.Walker;
        animator = GetComponent<Animator>();
        body = GetComponent<Rigidbody>();
        exploder.SetActive(false);
        prevX = -1000;
        cntNoXChanges = 0;
    }

    public Vector3 GetScreenPosition()
    {
        // Projects a point 0.6 above the pivot through the main camera.
        return Camera.main.WorldToScreenPoint(transform.position + screenPositionOffset);
    }

    void FixedUpdate()
    {
        // A ragdoll is left to physics, with no movement control.
        if (character.isRagdoll) return;

        isGrounded = Physics.CheckSphere(groundCheckSphereCollider.transform.position, groundCheckSphereCollider.radius, layerMaskGround);
        if (isGrounded)
        {
            // Landing after a fall restores the Walk animation once.
            if (isFalling)
            {
                isFalling = false;
                animator.SetTrigger("Walk");
            }
            nonGroundedTime = 0;
        }
        else
        {
            nonGroundedTime += Time.fixedDeltaTime;
        }

        // Runs before the ability switch, so an ended climb has already restored moveSpeed before
        // it is applied.
        CheckObstacleWalkOver();

        switch(ability)
        {
            case Ability.Walker:
                // Walkers are pushed only while grounded; after more than 0.1 s airborne they
                // enter Falling once.
                if(isGrounded) //keep moving!                
                    body.velocity = moveSpeed;                
                else if (nonGroundedTime > 0.1 && !isFalling)
                {
                        animator.SetTrigger("Falling");
                        isFalling = true;
                }
                break;
            // Vertical speed decays by 4.5 per second and is capped at -5; starting from 4.35, it
            // reaches 0 after about 0.97 s and -5 after about 2.08 s. The jump ends once it is
            // descending and grounded.
            case Ability.Jump:                
                    if(moveSpeed.y < 0 && isGrounded)
                    {
                        ability = Ability.Walker;
                        moveSpeed.y = 0;                                               
                    }
                    else
                    {
                        moveSpeed.y -= 4.5f * Time.fixedDeltaTime;
                        if(moveSpeed.y < -kWalkOverSpeedY)
                            moveSpeed.y = -kWalkOverSpeedY;                        
                    }
                    
                    if(isFalling)
                    {
                        // Within 3 units below the jump start, the whole of moveSpeed is applied;
                        // deeper, only y is replaced and x is left to physics and the free-fall
                        // damping.
                        if(transform.position.y >= yJumpStart - 3)                        
                            body.velocity = moveSpeed;                            
                        else
                            body.velocity = new Vector3(body.velocity.x, moveSpeed.y, body.velocity.z);                                                                      
                    }
                    else
                        body.velocity = moveSpeed;                    
                break;
            // Bridge() zeroes x, so the builder stands still while placing; PutBridge's
            // Walk(false) moves it forward between pieces.
            case Ability.Bridge:
                if (isGrounded)                
                    body.velocity = moveSpeed;                
                break;
            case Ability.Blocker:
                // Only x is cleared, so gravity still acts on a blocker.
                Vector3 v = body.velocity;
                v.x = 0;
                body.velocity = v;                
                break;
            case Ability.Rush:
                timeBeforeRushEnd -= Time.deltaTime;
                // When time runs out, Walk restores the normal ability and speed, and this same
                // step still applies the grounded velocity.
                if(timeBeforeRushEnd <= 0)
                {
                    Walk();                    
                }

                if(isGrounded)                
                    body.velocity = moveSpeed;
                
                break;
        }

        // Applies after every branch, so horizontal drift fades during any fall.
        if (isFalling)
        {
            body.velocity = new Vector3(body.velocity.x * freeFallXVelocityReduceFactor, body.velocity.y, body.velocity.z);
        }

        // Caps downward speed at 9 units per second.
        if(body.velocity.y < -9)        
            body.velocity = new Vector3(body.velocity.x, -9, body.velocity.z);        
        
        CheckStuck();
        CheckCollisionDetection();        
    }

    private void Update()
    {
        if (reachedGoal) 
        {
            transform.localScale = transform.localScale * 0.9f;
        }
        if (character.isRagdoll) return;
        shadow.gameObject.SetActive(isGrounded);
        if(transform.position.y < -10)
        {
            game.OnLemmingsDeactivate(this);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Counts consecutive steps in which x moved less than 0.01 while the character should be
    /// walking.
    /// </summary>
    private void CheckStuck()
    {        
        // Counts only with a nonzero x speed, in a moving ability, and either grounded or
        // vertically at rest.
        bool check = moveSpeed.x != 0 && (ability == Ability.Bridge || ability == Ability.Walker || ability == Ability.Rush) && (isGrounded || Mathf.Abs(body.velocity.y) < 0.01f);
        if (check)
        {
            float x = gameObject.transform.position.x;
            if (Mathf.Abs(x - prevX) < 0.01f)
            {
                cntNoXChanges++;
            }
            else cntNoXChanges = 0;
            prevX = x;
        }
        else cntNoXChanges = 0;

        // The threshold is 5 stalled steps, or 2 while bridging with 6 pieces left (one placed, at
        // the default of 7). With 5, the sixth stalled step triggers, and the count is not reset,
        // so the decision repeats each step until x changes.
        int max = (ability == Ability.Bridge && bridgesToBuildLeft == 6 && moveSpeed.x != 0) ? 2 : 5;
        if (cntNoXChanges > max)
        {
            bool startedWalkOver = false;
            DecideWalkOverOrTurn(out startedWalkOver);
            // No collision starts this climb, so the collider ahead is stored for
            // CheckObstacleWalkOver to compare against.
            if (startedWalkOver && Physics.Raycast(transform.position + checkWalkOverOffset, moveSpeed.x > 0 ? Vector3.right : Vector3.left, out var hit, blockDistance, blockLayerMask))
                walkingOverCollider = hit.collider;
        }
    }

    public void AllowWalkDirections(AllowedWalkDirection directions)
    {
        // Checked by Turn.
        allowedWalkDirections = directions;
    }

    /// <summary>
    /// Only a Walker can block. It enables the trigger that turns other characters, halts, and
    /// switches to the blocking physic material.
    /// </summary>
    public void Block(bool block)
    {        
        if (ability != Ability.Walker) return;

        ability = Ability.Blocker;
        animator.SetTrigger("Block");
        colliderBlockTrigger.enabled = true;
        Stop();

        audioSource.PlayOneShot(clipStop);

        collisionCollider.material = physicsBlock;
        if (freezeXOnBlock)
        {
            FreezeX(true);
            body.drag = 1;
        }
    }

    public void PlayCountdown()
    {
        audioSource.PlayOneShot(clipCountdown);        
    }

    /// <summary>
    /// Activating the exploder starts its countdown; immediately sets its timer to 0 so it explodes
    /// on its next Update.
    /// </summary>
    public void Explode(bool immediately = false)
    {
        if (!exploder.gameObject.activeSelf) exploder.gameObject.SetActive(true);
        if (immediately)
        {
            exploder.GetComponent<LemmingExploder>().ExplodeImmediately();
        }
    }

    /// <summary>
    /// True while the exploder object is active.
    /// </summary>
    public bool IsExploding()
    {
        return exploder != null && exploder.gameObject != null && exploder.gameObject.activeSelf;        
    }

    /// <summary>
    /// Deactivating pauses the exploder; its remaining time is kept in its fields, so a later
    /// Explode resumes from it.
    /// </summary>
    public void CancelExplode()
    {
        if (exploder.gameObject.activeSelf) exploder.gameObject.SetActive(false);
    }

    /// <summary>
    /// Not gated by ability. Sets the launch speed and records the start height used by the 3-unit
    /// rule in FixedUpdate.
    /// </summary>
    public void Jump()
    {
        audioSource.PlayOneShot(clipJump);
        moveSpeed.y = kJumpOffSpeedY;
        ability = Ability.Jump;
        yJumpStart = transform.position.y;
        animator.SetTrigger("Jump");
    }

    public void Rush()
    {
        audioSource.PlayOneShot(clipRush);
        // Scales the current speed, e.g. 2 becomes 4.5.
        moveSpeed.x *= RUSH_SPEED_MULTIPLIER;
        ability = Ability.Rush;
        timeBeforeRushEnd = RUSH_TIME;
        animator.SetTrigger("Run");
    }
    
    public void Bridge()
    {
        // Refilling only at zero lets the repeated Invoke from PutBridge keep the running count.
        if (bridgesToBuildLeft == 0) bridgesToBuildLeft = bridgesToBuild;

        ability = Ability.Bridge;
        animator.SetTrigger("Bridge");
        Stop();
    }

    public void Stop()
    {
        // Ignored during a jump so the arc keeps its horizontal speed.
        if (ability == Ability.Jump) return;
        moveSpeed.x = 0;
        Vector3 v = body.velocity;
        v.x = 0;
        body.velocity = v;
    }

    public void Idle()
    {
        Stop();
        animator.SetTrigger("Idle");
    }

    public void FreezeX(bool freeze)
    {
        // Adds or removes only the x-position freeze bit, leaving other constraints as they are.
        if (freeze) body.constraints |= RigidbodyConstraints.FreezePositionX;
        else body.constraints &= ~RigidbodyConstraints.FreezePositionX;
    }

    public void Walk(bool setWalkState = true)
    {
        // PutBridge passes false to move forward while staying in the Bridge ability.
        if(setWalkState)        
            ability = Ability.Walker;
        // Speed comes from the facing direction and is always 2, halved during a climb so that
        // CancelWalkOver brings it back to 2. This discards any rush scaling.
        if (transform.right.x > 0) moveSpeed.x = 2;
        else moveSpeed.x = -2;
        if (walkingOverObstacle) moveSpeed.x *= 0.5f;

        animator.SetTrigger("Walk");
    }

    private void CheckCollisionDetection()
    {        
        float magnitude = body.velocity.magnitude;        
        // Continuous detection above 6 units/s or while falling; discrete again at 6 or below once
        // not falling.
        if((magnitude > 6 || isFalling) && body.collisionDetectionMode == CollisionDetectionMode.Discrete)
            body.collisionDetectionMode = CollisionDetectionMode.Continuous;            
        else if(magnitude <= 6 && !isFalling && body.collisionDetectionMode == CollisionDetectionMode.Continuous)        
            body.collisionDetectionMode = CollisionDetectionMode.Discrete;        
    }

    private void CancelWalkOver()
    {
        // Undoes the halving from DecideWalkOverOrTurn, e.g. -1 back to -2, and drops the upward
        // push.
        moveSpeed.x *= 2;
        moveSpeed.y = 0;
        walkingOverObstacle = false;
        walkingOverCollider = null;
    }

    private void CheckObstacleWalkOver()
    {        
        // During a climb, a forward ray checks the obstacle each step; the climb ends when nothing
        // is hit or a different collider is hit. moveSpeed is reapplied either way, keeping the
        // upward 5 while climbing.
        if (walkingOverObstacle)
        {
            if (!Physics.Raycast(transform.position + checkWalkOverOffset, moveSpeed.x > 0 ? Vector3.right : Vector3.left, out var hit, blockDistance, blockLayerMask))            
                CancelWalkOver();            
            else if(hit.collider != walkingOverCollider)
                CancelWalkOver();            
            
            body.velocity = moveSpeed;
        }
    }

    public void CreateBomb()
    {
        // The bomb starts at the left hand at zero scale, armed, and is held in bomb until tossed.
        GameObject b = Instantiate(prefabBomb, character.transformLeftHand.position, Quaternion.identity);
        b.transform.localScale = Vector3.zero;
        bomb = b.GetComponent<Bomb>();
        bomb.Arm();        
    }

    public void ThrowBomb()
    {
        // Only from Walker. Bomb has no FixedUpdate branch, so no velocity is written by the
        // switch while throwing.
        if(ability != Ability.Walker) return;

        ability = Ability.Bomb;
        FreezeX(true);
        Stop();
        animator.SetTrigger("Throw");
    }

    public void TossBomb()
    {
        if(bomb != null)
        {
            bomb.EnableCollider(true);
            // Kick direction follows facingDirection; the reference is cleared afterwards so
            // DoExplode won't destroy the thrown bomb.
            bomb.Kick(new Vector3(facingDirection == FacingDirection.Left ? -1100 : 1100, 1250, 0));
            audioSource.PlayOneShot(clipThrow);
            bomb = null;
        }
    }

    public void PositionBombOnHand()
    {
        // Keeps a held bomb following the hand.
        if(bomb != null)        
            bomb.gameObject.transform.position = character.transformLeftHand.position;        
    }

    public void Turn()
    {
        // Refuses to turn when already moving in the only allowed direction, e.g. Left allowed and
        // x below zero.
        if(moveSpeed.x < 0f && allowedWalkDirections == AllowedWalkDirection.Left || moveSpeed.x > 0f && allowedWalkDirections == AllowedWalkDirection.Right)
            return; 

        moveSpeed.x *= -1;
        facingDirection = moveSpeed.x < 0f ? FacingDirection.Left : FacingDirection.Right;
        transform.Rotate(rotateVector);
        // Rotating the character also rotates the child text, so it is rotated back and the
        // countdown is not mirrored.
        exploder.GetComponent<LemmingExploder>().TurnText();
    }

    public void DoExplode()
    {        
        // The sound goes through a shared engine audio object, because this object is deactivated
        // on the next line.
        GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(clipExplosion);

        gameObject.SetActive(false);
        GameObject e = Instantiate(prefabExplosion, transform.position + explodeParticleOffset, Quaternion.identity);
        Destroy(e, 5.0f);

        // Every active object tagged Explodable within 2 units is set off, measured from this
        // character's position.
        GameObject[] explodables = GameObject.FindGameObjectsWithTag("Explodable");
        foreach (GameObject explodable in explodables)
        {
            float dist = Vector3.Distance(transform.position, explodable.transform.position);
            if (dist < 2.0)
            {
                Explodable ex = explodable.GetComponent<Explodable>();
                if (ex != null)
                {
                    ex.DoExplode();
                }
            }
        }

        game.OnLemmingsDeactivate(this);
        if (bomb != null)
        {
            // A bomb still in hand is destroyed along with its holder.
            Destroy(bomb.gameObject);
            bomb = null;
        }
    }

    public void GoalReached(bool required)
    {        
        // The flag makes Update shrink the model until OnGoalReached deactivates it 0.3 s later;
        // the game hears both the goal and the deactivation.
        reachedGoal = true;
        Invoke("OnGoalReached", 0.3f);
        game.OnLemmingsGoalReached(this, required);
        game.OnLemmingsDeactivate(this);

        moveSpeed.x = 0f;
        body.velocity = moveSpeed;

        audioSource.PlayOneShot(clipGoal);
    }
    
    public void OnGoalReached()
    {
        gameObject.SetActive(false);        
    }

    /// <summary>
    /// Probes a box one capsule radius ahead, from step height up to about body height. Triggers
    /// are ignored, and a bridge counts only if it is not ignoring this character's collider.
    /// </summary>
    private bool WillCollideInNextStep()
    {
        if (isThroughGroundPlane) return false;

        float x = moveSpeed.x < 0 ? -collisionCollider.radius : collisionCollider.radius;

        Vector3 center = new Vector3(gameObject.transform.position.x + x, gameObject.transform.position.y + MAX_WALK_OVER_HEIGHT + halfExtents.y, gameObject.transform.position.z);
        
        int hits = Physics.OverlapBoxNonAlloc(center, halfExtents, checkNextStepColliders, Quaternion.identity, blockLayerMask, QueryTriggerInteraction.Ignore);
        
        bool result = false;

        for (int i = 0; i < hits; i++)
        {
            Collider c = checkNextStepColliders[i];

            Bridge b = c.gameObject.GetComponent<Bridge>();
            if (b != null)
            {
                if (!b.IsLemmingColliderIgnored(collisionCollider))
                {
                    result = true;
                    break;
                }
            }
            else
            {
                result = true;
                break;
            }
        }

        return result;
    }    

    /// <summary>
    /// Turns if something above step height is ahead; otherwise it starts a climb by halving x and
    /// setting y to 5, e.g. 2 becomes 1. startedWalkOver is true only when the climb begins in this
    /// call.
    /// </summary>
    private void DecideWalkOverOrTurn(out bool startedWalkOver)
    {
        bool walkingOverObstaclePrev = walkingOverObstacle;

        bool willCollide = WillCollideInNextStep();
        if (willCollide)
        {
            Turn();
        }
        else if (!walkingOverObstacle)
        {
            moveSpeed.x *= 0.5f;
            moveSpeed.y = kWalkOverSpeedY;
            walkingOverObstacle = true;
            body.velocity = moveSpeed;
        }
        startedWalkOver = !walkingOverObstaclePrev && walkingOverObstacle;
    }

    /// <summary>
    /// The capsule is removed so only the ragdoll collides, and all constraints are lifted.
    /// </summary>
    public void EnableRagdoll()
    {
        character.EnableRagdoll();
        Destroy(collisionCollider);

        SayOuch();
        body.constraints = RigidbodyConstraints.None;
    }

    private void OnCollisionEnter(Collision collision)
    {        
        if (character.isRagdoll) return;

        // Objects tagged Moveable never alter movement.
        if (collision.collider.gameObject.CompareTag("Moveable")) //ignore interactions with bombs        
            return;

        // Finish kills as a ragdoll with blood; Erase removes the object outright.
        if(collision.collider.gameObject.CompareTag("Finish"))
        {
            character.EnableRagdoll();
            Destroy(collisionCollider);
            SayOuch();

            GameObject b = Instantiate(prefabBlood, collision.contacts[0].point, Quaternion.identity);
            Destroy(b, 3.5f);
            game.OnLemmingsDeactivate(this);
        }

        else if(collision.collider.gameObject.CompareTag("Erase"))
        {
            game.OnLemmingsDeactivate(this);
            GameObject b = Instantiate(prefabBlood, collision.contacts[0].point, Quaternion.identity);
            Destroy(b, 3.5f);
            Destroy(gameObject);
        }

        else
        {
            // A head hit means moving upward with a contact above head height minus the capsule
            // radius.
            if (moveSpeed.y > 0f && collision.contacts[0].point.y > transform.position.y + STICKMAN_HEIGHT - collisionCollider.radius)
            {                                      
                if (walkingOverObstacle)
                {
                    CancelWalkOver();
                }

                // A jump that hits a ceiling ends; it also turns back unless the contact is nearly
                // straight overhead.
                if (ability == Ability.Jump)
                {
                    moveSpeed.y = 0f;                                                                        
                    Walk();
                    
                    //walking (jumping) into something will only make it bounce back if the contact point is in front of the lemming's body
                    //(not for side collisions)

                    float diff = Mathf.Abs(transform.position.x - collision.contacts[0].point.x);
                    if (diff > 0.125f)                        
                        Turn();                        
                }
                else
                {
                    Turn();
                }                    
            }
            else if (isGrounded && collision.contacts.Length > 0) //if collision contact point is higher than surface (=stairs), walk over        
            {
                Vector3 contact = collision.contacts[0].point;
                
                // A step is a contact more than 0.1 above the feet and more than 0.1 ahead in the
                // direction of travel.
                if (contact.y > transform.position.y + AUTO_WALK_OVER_HEIGHT)
                {
                    if ((contact.x > transform.position.x + AUTO_WALK_OVER_HEIGHT && moveSpeed.x > 0f) ||
                        (contact.x < transform.position.x - AUTO_WALK_OVER_HEIGHT && moveSpeed.x < 0f))
                    {
                        bool startedWalkOver = false;
                        DecideWalkOverOrTurn(out startedWalkOver);
                        // Remembering the collider lets CheckObstacleWalkOver continue the climb
                        // only while the ray still hits it.
                        if (startedWalkOver) walkingOverCollider = collision.collider;
                    } 
                }
            }

            else if (!isGrounded && ability == Ability.Jump)
            {
                // While airborne in a jump, a contact more than 0.125 to the side ends the jump
                // and turns back.
                float diff = Mathf.Abs(transform.position.x - collision.contacts[0].point.x);
                if (diff > 0.125f)
                {
                    moveSpeed.y = 0f;                    
                    Walk();
                    Turn();
                }
            }
        }
    }

    public void SayOhOh()
    {
        audioSource.PlayOneShot(clipOhOh);
    }

    public void SayOuch()
    {
        // Picks one of the two pain clips at random.
        audioSource.PlayOneShot(GameEngineMath.GetRandomBool() ? clipPain1 : clipPain2);
    }

    public void OnPlaceBridge()
    {

    }

    public void TakeBridge()
    {
        // A visual copy for the right hand: colliders and the Bridge component are stripped, it
        // starts at zero scale, and its animator is enabled.
        GameObject g = Instantiate(prefabBridge.gameObject, Vector3.zero, Quaternion.identity);        
        bridgeHand = g.GetComponent<Transform>();
        bridgeHand.localScale = Vector3.zero;

        foreach(Collider c in bridgeHand.GetComponents<Collider>())
        {
            Destroy(c);
        }
        Destroy(bridgeHand.GetComponent<Bridge>());

        bridgeHand.SetParent(character.transformRightHand, false);        
        bridgeHand.GetComponent<Animator>().enabled = true;

        audioSource.PlayOneShot(clipBridgeTake);
    }

    public void PutBridge()
    {        
        // The piece goes 0.9 ahead along the facing, raised by half its scaled box height so its
        // bottom sits at foot level.
        Vector3 forward = new Vector3(transform.right.x * 0.9f, (prefabBridge.colliderBox.size.y * prefabBridge.transform.localScale.y) / 2, 0);

        Instantiate(prefabBridge.gameObject, transform.position + forward, Quaternion.identity);

        bridgesToBuildLeft--;
        // After the last piece, normal walking resumes; otherwise the character steps forward and
        // re-enters Bridge after 0.4 s.
        if (bridgesToBuildLeft == 0)
        {
            Walk();
        }
        else
        {
            Walk(false);
            Invoke("Bridge", 0.4f);
        }

        if (bridgeHand != null)
        {
            Destroy(bridgeHand.gameObject);
        }
        bridgeHand = null;

        audioSource.PlayOneShot(clipBridgePut);
    }

    public void OnGrounded()
    {
        // Also stops any countdown and removes the capsule, so this character no longer blocks
        // others.
        isThroughGroundPlane = true;        
        CancelExplode();
        Destroy(collisionCollider);        
    }

    public void OnJumpFinished()
    {
        // Enters Falling only once, however often this is called.
        if (!isFalling)
        {
            isFalling = true;
            animator.SetTrigger("Falling");
        }
    }
}
