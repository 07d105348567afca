using UnityEngine;

/// <summary>
/// Something a blast within 2 units blows away.
/// </summary>
public class Explodable : MonoBehaviour
{
    public void DoExplode()
    {
        Destroy(gameObject);
    }
}
