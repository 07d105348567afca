using UnityEngine;

/// <summary>
/// A walker's bomb. Armed in the hand, thrown by Kick; when its fuse runs out it blows up like a
/// walker does: Explodables with their pivot under 2 units away go off, and the bomb is gone.
/// </summary>
public class Bomb : MonoBehaviour
{
    public float fuseTime = 2.0f;
    public Collider bombCollider;
    public GameObject prefabExplosion;
    private Rigidbody body;
    private bool armed;

    private void Awake()
    {
        body = GetComponent<Rigidbody>();
    }

    public void Arm()
    {
        armed = true;
    }

    public void EnableCollider(bool enable)
    {
        bombCollider.enabled = enable;
    }

    public void Kick(Vector3 force)
    {
        // Held kinematic in the hand until thrown.
        body.isKinematic = false;
        body.AddForce(force);
    }

    void Update()
    {
        if (!armed) return;

        fuseTime -= Time.deltaTime;
        if (fuseTime > 0) return;

        GameObject e = Instantiate(prefabExplosion, transform.position, Quaternion.identity);
        Destroy(e, 5.0f);
        foreach (GameObject explodable in GameObject.FindGameObjectsWithTag("Explodable"))
        {
            if (Vector3.Distance(transform.position, explodable.transform.position) < 2.0f)
            {
                explodable.GetComponent<Explodable>().DoExplode();
            }
        }
        Destroy(gameObject);
    }
}
