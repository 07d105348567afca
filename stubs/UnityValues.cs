// Stand-in for Unity's value types (namespace UnityEngine): vectors, rotations kept as Euler
// angles, colours, rectangles, bounds, Mathf, Random and LayerMask, as plain state.
using System;

namespace UnityEngine
{
  public struct Vector3
  {
    public float x, y, z;

    public Vector3(float x, float y, float z = 0)
    {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 right => new Vector3(1, 0, 0);
    public static Vector3 left => new Vector3(-1, 0, 0);

    public float this[int i]
    {
      // Any index other than 0 or 1 reads and writes z here, where Unity throws
      // IndexOutOfRangeException for an index outside 0 to 2.
      get => i == 0 ? x : i == 1 ? y : z;
      set
      {
        if (i == 0) x = value;
        else if (i == 1) y = value;
        else z = value;
      }
    }

    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    /// <summary>
    /// Any magnitude above zero is divided out here, where Unity returns zero for any magnitude
    /// below a small epsilon.
    /// </summary>
    public Vector3 normalized => magnitude > 0 ? this / magnitude : zero;
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
    public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);
    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
  }

  /// <summary>Kept as Euler angles in degrees, each from 0 up to 360 as Unity reads them back.</summary>
  public struct Quaternion
  {
    public Vector3 eulerAngles;
    public static Quaternion identity => default;
    public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z)) };
    private static float Wrap(float degrees) => (degrees % 360 + 360) % 360;
  }

  public struct Color
  {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1)
    {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public static Color white => new Color(1, 1, 1);
  }

  public struct Rect
  {
    public float width, height;
  }

  public struct Bounds
  {
    public Vector3 center, size;

    public Bounds(Vector3 center, Vector3 size)
    {
      this.center = center;
      this.size = size;
    }

    public Vector3 extents => size / 2;
    public Vector3 min => center - extents;
    public Vector3 max => center + extents;
    public bool Contains(Vector3 p) => p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y && p.z > min.z && p.z < max.z;
  }

  public static class Mathf
  {
    public const float Deg2Rad = (float)(Math.PI / 180);
    public static float Abs(float f) => Math.Abs(f);
    public static float Sin(float f) => (float)Math.Sin(f);
    public static float Cos(float f) => (float)Math.Cos(f);
    public static float Clamp(float f, float min, float max) => Math.Max(min, Math.Min(max, f));
    public static float Clamp01(float f) => Clamp(f, 0, 1);
  }

  /// <summary>Seeded, so that a run repeats itself.</summary>
  public static class Random
  {
    private static readonly System.Random random = new System.Random(1);
    /// <summary>
    /// NextDouble is below 1, so max is never returned here, where Unity's float Range can return
    /// max.
    /// </summary>
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    public static int Range(int min, int max) => random.Next(min, max);
  }

  public struct LayerMask
  {
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
  }
}
