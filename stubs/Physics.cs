// Stand-in for Unity's physics (namespace UnityEngine), plain: colliders are axis-aligned boxes at
// their transform (scale and rotation left out); bodies move by their velocity along x, then y, and
// stop at the faces of other colliders. No rotation, no momentum passed between bodies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public abstract class Collider : Behaviour
  {
    public bool isTrigger;
    public Vector3 center;
    public PhysicMaterial material;
    protected abstract Vector3 size3 { get; }
    public Bounds bounds => new Bounds(transform.position + center, size3);
    public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
  }

  public class BoxCollider : Collider
  {
    public Vector3 size = Vector3.one;
    protected override Vector3 size3 => size;
  }

  public class SphereCollider : Collider
  {
    public float radius = 0.5f;
    protected override Vector3 size3 => Vector3.one * (2 * radius);
  }

  public class CapsuleCollider : Collider
  {
    public float radius = 0.5f, height = 2;
    protected override Vector3 size3 => new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius);
  }

  public class PhysicMaterial : Object
  {
  }

  [Flags]
  public enum RigidbodyConstraints { None = 0, FreezePositionX = 2 }

  public enum CollisionDetectionMode { Discrete, Continuous }

  public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

  public class Rigidbody : Component
  {
    public Vector3 velocity;
    public float mass = 1, drag;
    public bool useGravity = true, isKinematic;
    public RigidbodyConstraints constraints;
    public CollisionDetectionMode collisionDetectionMode;

    /// <summary>Force for one physics step.</summary>
    public void AddForce(Vector3 force) => velocity += force / mass * Time.fixedDeltaTime;
  }

  public struct ContactPoint
  {
    public Vector3 point;
  }

  public class Collision
  {
    public Collider collider;
    public ContactPoint[] contacts;
  }

  public struct RaycastHit
  {
    public Collider collider;
    public Vector3 point;
    public float distance;
  }

  public static class Physics
  {
    private const float Eps = 0.0001f, Touch = 0.001f;
    private static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();
    private static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
    private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
    private static HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();

    public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
    {
      if (ignore) ignoredPairs.UnionWith(new[] { (a, b), (b, a) });
      else ignoredPairs.ExceptWith(new[] { (a, b), (b, a) });
    }

    public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
    {
      if (ignore) ignoredLayers.UnionWith(new[] { (a, b), (b, a) });
      else ignoredLayers.ExceptWith(new[] { (a, b), (b, a) });
    }

    private static bool Ignored(Collider a, Collider b, Dictionary<Collider, Rigidbody> bodies)
    {
      return a == b || ignoredPairs.Contains((a, b)) || ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer))
        || bodies[a] != null && bodies[a] == bodies[b];
    }

    private static List<Collider> Colliders(int layerMask, bool triggers)
    {
      return Engine.Live<Collider>().Where(c => c.enabled && (triggers || !c.isTrigger) && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();
    }

    private static bool Overlap(Bounds a, Bounds b, int axis) => a.min[axis] < b.max[axis] - Eps && a.max[axis] > b.min[axis] + Eps;
    private static bool Overlaps(Bounds a, Bounds b) => Overlap(a, b, 0) && Overlap(a, b, 1) && Overlap(a, b, 2);

    public static bool CheckSphere(Vector3 position, float radius, int layerMask = ~0)
    {
      return Colliders(layerMask, false).Any(c =>
      {
        Bounds b = c.bounds;
        Vector3 nearest = new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
        return (nearest - position).magnitude < radius;
      });
    }

    public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask = ~0, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
    {
      Bounds box = new Bounds(center, halfExtents * 2);
      int count = 0;
      foreach (Collider c in Colliders(layerMask, queryTriggerInteraction != QueryTriggerInteraction.Ignore))
      {
        if (count < results.Length && Overlaps(c.bounds, box)) results[count++] = c;
      }
      return count;
    }

    /// <summary>The nearest hit; colliders that hold the origin are not hit, as in Unity.</summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.MaxValue, int layerMask = ~0)
    {
      hitInfo = default;
      Vector3 d = direction.normalized;
      foreach (Collider c in Colliders(layerMask, false))
      {
        Bounds b = c.bounds;
        if (b.Contains(origin)) continue;
        float near = 0, far = hitInfo.collider == null ? maxDistance : hitInfo.distance;
        for (int i = 0; i < 3 && near <= far; i++)
        {
          if (Math.Abs(d[i]) < 1e-6f)
          {
            if (origin[i] < b.min[i] || origin[i] > b.max[i]) near = far + 1;
            continue;
          }
          float t1 = (b.min[i] - origin[i]) / d[i], t2 = (b.max[i] - origin[i]) / d[i];
          near = Math.Max(near, Math.Min(t1, t2));
          far = Math.Min(far, Math.Max(t1, t2));
        }
        if (near <= far) hitInfo = new RaycastHit { collider = c, point = origin + d * near, distance = near };
      }
      return hitInfo.collider != null;
    }

    /// <summary>
    /// One physics step: moves the bodies, then sends OnCollisionEnter for contacts new since the
    /// last step and OnTriggerEnter for new overlaps with triggers.
    /// </summary>
    internal static void Step()
    {
      float dt = Time.fixedDeltaTime;
      List<Collider> all = Colliders(~0, true);
      Dictionary<Collider, Rigidbody> bodies = all.ToDictionary(c => c, c => c.attachedRigidbody);
      List<Collider> solid = all.Where(c => !c.isTrigger).ToList();
      Dictionary<(Collider, Collider), Vector3> contacts = new Dictionary<(Collider, Collider), Vector3>();

      foreach (Rigidbody body in Engine.Live<Rigidbody>().Where(b => !b.isKinematic))
      {
        Vector3 v = body.velocity;
        if (body.useGravity) v.y -= 9.81f * dt;
        v *= Mathf.Clamp01(1 - body.drag * dt);
        if ((body.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
        List<Collider> own = solid.Where(c => bodies[c] == body).ToList();
        for (int axis = 0; axis < 2; axis++)
        {
          float d = v[axis] * dt;
          if (d == 0) continue;
          List<(Collider, Collider)> pairs = own.SelectMany(m => solid.Where(o => !Ignored(m, o, bodies)).Select(o => (m, o))).ToList();
          foreach (var (m, o) in pairs) d = Allowed(m.bounds, o.bounds, axis, d);
          Vector3 p = body.transform.position;
          p[axis] += d;
          body.transform.position = p;
          foreach (var (m, o) in pairs)
          {
            Bounds a = m.bounds, b = o.bounds;
            int i1 = (axis + 1) % 3, i2 = (axis + 2) % 3;
            float gap = d > 0 ? b.min[axis] - a.max[axis] : a.min[axis] - b.max[axis];
            if (!Overlap(a, b, i1) || !Overlap(a, b, i2) || Math.Abs(gap) > Touch) continue;
            Vector3 point = default;
            for (int i = 0; i < 3; i++) point[i] = (Math.Max(a.min[i], b.min[i]) + Math.Min(a.max[i], b.max[i])) / 2;
            point[axis] = d > 0 ? b.min[axis] : b.max[axis];
            contacts[(m, o)] = point;
            v[axis] = 0;
          }
        }
        body.velocity = v;
      }

      foreach (KeyValuePair<(Collider a, Collider b), Vector3> c in contacts)
      {
        if (touching.Contains(c.Key) || touching.Contains((c.Key.b, c.Key.a))) continue;
        ContactPoint[] points = { new ContactPoint { point = c.Value } };
        c.Key.a.SendMessage("OnCollisionEnter", new Collision { collider = c.Key.b, contacts = points });
        c.Key.b.SendMessage("OnCollisionEnter", new Collision { collider = c.Key.a, contacts = points });
      }
      touching = new HashSet<(Collider, Collider)>(contacts.Keys);

      HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
      foreach (Collider t in all.Where(c => c.isTrigger))
      {
        foreach (Collider c in solid.Where(c => !Ignored(t, c, bodies) && (bodies[t] != null || bodies[c] != null) && Overlaps(t.bounds, c.bounds)))
        {
          now.Add((t, c));
          if (overlapping.Contains((t, c))) continue;
          t.SendMessage("OnTriggerEnter", c);
          c.SendMessage("OnTriggerEnter", t);
        }
      }
      overlapping = now;
    }

    /// <summary>How far of d box a may move along axis before it meets the face of b.</summary>
    private static float Allowed(Bounds a, Bounds b, int axis, float d)
    {
      if (!Overlap(a, b, (axis + 1) % 3) || !Overlap(a, b, (axis + 2) % 3)) return d;
      if (d > 0 && a.max[axis] <= b.min[axis] + Eps) return Math.Min(d, b.min[axis] - a.max[axis]);
      if (d < 0 && a.min[axis] >= b.max[axis] - Eps) return Math.Max(d, b.max[axis] - a.min[axis]);
      return d;
    }
  }
}
