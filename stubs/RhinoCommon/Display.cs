// Stand-in for RhinoCommon's Rhino.Display (not the real SDK): a view is a WinForms control that
// paints its camera as text, and its viewport keeps the camera.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Rhino.Geometry;

namespace Rhino.Display
{
  public class RhinoView : Control
  {
    internal RhinoView()
    {
      SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
      Dock = DockStyle.Fill;
      BackColor = Color.White;
    }

    public RhinoViewport ActiveViewport { get; } = new RhinoViewport();

    public void Redraw() => Invalidate();

    protected override void OnPaint(PaintEventArgs e) =>
      e.Graphics.DrawString(ActiveViewport.ToString(), Font, Brushes.Black, 10, 10);
  }

  public class RhinoViewport
  {
    Point3d location, target;
    Vector3d direction;
    readonly Stack<(Point3d, Point3d, Vector3d)> pushed = new Stack<(Point3d, Point3d, Vector3d)>();

    internal RhinoViewport() => SetCameraLocations(new Point3d(0, 0, 5), new Point3d(0, -60, 5));

    public Point3d CameraLocation => location;
    public Point3d CameraTarget => target;
    public Vector3d CameraDirection => direction;
    public bool IsPerspectiveProjection { get; private set; } = true;

    public void SetCameraLocations(Point3d targetLocation, Point3d cameraLocation)
    {
      target = targetLocation;
      location = cameraLocation;
      direction = target - location;
    }

    public void SetCameraLocation(Point3d cameraLocation, bool updateTargetLocation)
    {
      if (updateTargetLocation) target = target + (cameraLocation - location);
      location = cameraLocation;
    }

    /// With updateTargetLocation the target moves onto the new direction at its old distance.
    public void SetCameraDirection(Vector3d cameraDirection, bool updateTargetLocation)
    {
      var distance = target.DistanceTo(location);
      direction = cameraDirection;
      if (updateTargetLocation && cameraDirection.Unitize()) target = location + cameraDirection * distance;
    }

    /// Without updateCameraLocation only the target moves; the camera keeps looking where it looked.
    public void SetCameraTarget(Point3d targetLocation, bool updateCameraLocation)
    {
      if (updateCameraLocation) location = location + (targetLocation - target);
      target = targetLocation;
    }

    /// <summary>
    /// Only the projection flag changes and both arguments are ignored, unlike RhinoCommon, which
    /// also reshapes the frustum and uses the lens length.
    /// </summary>
    public bool ChangeToParallelProjection(bool symmetricFrustum) => !(IsPerspectiveProjection = false);

    public bool ChangeToPerspectiveProjection(bool symmetricFrustum, double lensLength) => IsPerspectiveProjection = true;

    /// <summary>
    /// Only the camera location, target and direction are saved, not the projection type or frustum
    /// that RhinoCommon's view stack restores.
    /// </summary>
    public void PushViewProjection() => pushed.Push((location, target, direction));

    public bool PopViewProjection()
    {
      if (pushed.Count == 0) return false;
      (location, target, direction) = pushed.Pop();
      return true;
    }

    public override string ToString() =>
      $"Camera location {location} direction {direction} target {target}" + (IsPerspectiveProjection ? "" : " (parallel)");
  }
}
