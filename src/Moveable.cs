/*
 * Physics prop that can have its tilt held within ±1.5 degrees and its slow sideways drift damped
 * shortly after a collision.
 */
using UnityEngine;

public class Moveable : MonoBehaviour
{
    public bool limitRotationZ;
    public bool dragX;
    private Rigidbody body;
    private float timeSinceLastLemmingTouch;
    private int cnt;

    private void Awake()
    {
        body = GetComponent<Rigidbody>();
    }

    void Update()
    {
        timeSinceLastLemmingTouch += Time.deltaTime;       

        if (limitRotationZ)
        {
            Vector3 rot = transform.rotation.eulerAngles;
            // Euler angles read 0..360, so a tilt below zero is taken back under zero first.
            if (rot.z > 180f) rot.z -= 360f;
            if(rot.z > 1.5f)
            {
                rot.z = 1.5f;
                Quaternion qrot = Quaternion.Euler(rot);
                transform.rotation = qrot;
            }
            else if(rot.z < -1.5f)
            {
                rot.z = -1.5f;
                Quaternion qrot = Quaternion.Euler(rot);
                transform.rotation = qrot;
            }
        }

        // Between 0.1 and 0.5 s after any collision, x speeds below 0.5 drop to a quarter each
        // frame, e.g. 0.4 to 0.1 to 0.025.
        if(dragX)
        {
            bool timeCondition = timeSinceLastLemmingTouch > 0.1f && timeSinceLastLemmingTouch < 0.5f;

            if (timeCondition)
            {
                if (Mathf.Abs(body.velocity.x) < 0.5f)
                {
                    Vector3 v = body.velocity;
                    v.x *= 0.25f;
                    body.velocity = v;                    
                }
            }          
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Any collision restarts the timer, not only contact with characters.
        timeSinceLastLemmingTouch = 0f;
    }
}
