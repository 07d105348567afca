using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One bridge piece. When placed it ignores the walker colliders that it overlaps, so that a
/// walker standing there is not trapped inside it.
/// </summary>
public class Bridge : MonoBehaviour
{
    public BoxCollider colliderBox;
    private Collider[] overlaps = new Collider[16];
    private List<Collider> ignoredLemmingColliders = new List<Collider>();

    void Start()
    {
        Bounds bounds = colliderBox.bounds;
        int hits = Physics.OverlapBoxNonAlloc(bounds.center, bounds.extents, overlaps, Quaternion.identity, ~0, QueryTriggerInteraction.Ignore);
        for (int i = 0; i < hits; i++)
        {
            if (overlaps[i].gameObject.CompareTag("Lemming"))
            {
                Physics.IgnoreCollision(colliderBox, overlaps[i]);
                ignoredLemmingColliders.Add(overlaps[i]);
            }
        }
    }

    public bool IsLemmingColliderIgnored(Collider lemmingCollider)
    {
        return ignoredLemmingColliders.Contains(lemmingCollider);
    }
}
