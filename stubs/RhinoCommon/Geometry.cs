// Stand-in for RhinoCommon's Rhino.Geometry (not the real SDK): the points, vectors, boxes and the
// ray shot that RhinosCanFly calls. A Brep here is only its bounding box.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public struct Point3d
  {
    public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    /// <summary>
    /// Coordinates are read-only here, while RhinoCommon's Point3d lets X, Y and Z be set.
    /// </summary>
    public double X { get; }
    public double Y { get; }
    public double Z { get; }
    public double DistanceTo(Point3d other) => (this - other).Length;
    public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
    public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public override string ToString() => FormattableString.Invariant($"{X:0.###},{Y:0.###},{Z:0.###}");
  }

  public struct Vector3d
  {
    public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    public double X { get; }
    public double Y { get; }
    public double Z { get; }
    public static Vector3d ZAxis => new Vector3d(0, 0, 1);
    public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
    public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Vector3d operator *(Vector3d v, double t) => new Vector3d(v.X * t, v.Y * t, v.Z * t);
    public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
    public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
      new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

    public bool Unitize()
    {
      var length = Length;
      if (length == 0) return false;
      this = this * (1 / length);
      return true;
    }

    /// Rotates about an axis through the origin (Rodrigues' formula).
    public bool Rotate(double angleRadians, Vector3d rotationAxis)
    {
      if (!rotationAxis.Unitize()) return false;
      var cos = Math.Cos(angleRadians);
      this = this * cos + CrossProduct(rotationAxis, this) * Math.Sin(angleRadians)
        + rotationAxis * ((rotationAxis * this) * (1 - cos));
      return true;
    }

    public override string ToString() => FormattableString.Invariant($"{X:0.###},{Y:0.###},{Z:0.###}");
  }

  public struct Ray3d
  {
    public Ray3d(Point3d position, Vector3d direction) { Position = position; Direction = direction; }
    public Point3d Position { get; }
    public Vector3d Direction { get; }
  }

  public struct BoundingBox
  {
    public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
    public Point3d Min { get; }
    public Point3d Max { get; }
    public Point3d Center => new Point3d((Min.X + Max.X) / 2, (Min.Y + Max.Y) / 2, (Min.Z + Max.Z) / 2);
  }

  public abstract class GeometryBase
  {
    public abstract BoundingBox GetBoundingBox(bool accurate);
  }

  public class Brep : GeometryBase
  {
    BoundingBox box;
    public static Brep CreateFromBox(BoundingBox box) => new Brep { box = box };
    public override BoundingBox GetBoundingBox(bool accurate) => box;
  }
}

namespace Rhino.Geometry.Intersect
{
  public static class Intersection
  {
    /// The nearest point where the ray enters one of the geometries' boxes (no reflections are
    /// followed); empty when it hits none.
    public static Point3d[] RayShoot(Ray3d ray, IEnumerable<GeometryBase> geometry, int maxReflections)
    {
      var nearest = double.MaxValue;
      var o = new[] { ray.Position.X, ray.Position.Y, ray.Position.Z };
      var d = new[] { ray.Direction.X, ray.Direction.Y, ray.Direction.Z };
      foreach (var item in geometry)
      {
        var box = item.GetBoundingBox(true);
        var lo = new[] { box.Min.X, box.Min.Y, box.Min.Z };
        var hi = new[] { box.Max.X, box.Max.Y, box.Max.Z };
        // A ray that starts inside a box keeps enter at 0 and returns its own start point, unlike
        // RhinoCommon, which reports where the ray meets the surface.
        double enter = 0, leave = double.MaxValue;
        for (var i = 0; i < 3 && enter <= leave; i++)
        {
          if (d[i] == 0) { if (o[i] < lo[i] || o[i] > hi[i]) leave = -1; continue; }
          var t1 = (lo[i] - o[i]) / d[i];
          var t2 = (hi[i] - o[i]) / d[i];
          enter = Math.Max(enter, Math.Min(t1, t2));
          leave = Math.Min(leave, Math.Max(t1, t2));
        }
        if (enter <= leave && enter < nearest) nearest = enter;
      }
      return nearest == double.MaxValue ? new Point3d[0] : new[] { ray.Position + ray.Direction * nearest };
    }
  }
}
