/*
 * Pivot and pan start modes that outlive their command: mouse moves pumped afterwards through Pump
 * keep changing the camera. Each test checks the geometry of the move and then checks that the
 * mode ends. Pivot ends when its command runs a second time. Pan ends through
 * RhinosCanFlyInputRecover, whose printed count is checked before and after.
 */
using Rhino.Geometry;
using Xunit;
using static RhinosCanFly.Tests.Harness;

namespace RhinosCanFly.Tests
{
  public class NavigationTests
  {
    [Fact]
    public void PivotOrbitsAboutTheTargetUntilRunAgain() => OnUi(() =>
    {
      Run("RhinosCanFlyPivot");
      MoveMouse(100, 140);
      Pump();
      var orbited = Camera.CameraLocation;
      // Moving right orbits the camera toward -X, while the target stays fixed and the distance
      // stays 60.
      Assert.True(orbited.X < -1);
      Assert.Equal(new Point3d(0, 0, 5), Camera.CameraTarget);
      Assert.Equal(60, orbited.DistanceTo(Camera.CameraTarget), 6);
      Assert.Contains("stopped", Said(() => Run("RhinosCanFlyPivot")));
      MoveMouse(100, 160);
      Pump();
      Assert.Equal(orbited, Camera.CameraLocation);
    });

    [Fact]
    public void PanStopsPivotAndMovesCameraAndTargetTogether() => OnUi(() =>
    {
      Run("RhinosCanFlyPivot");
      Run("RhinosCanFlyPan");
      MoveMouse(100, 140);
      Pump();
      // Camera movement compared with the start (0, -60, 5).
      var shift = Camera.CameraLocation - new Point3d(0, -60, 5);
      Assert.True(shift.X < -1);
      // The target moves by the same vector, so the view direction does not change.
      Assert.Equal(new Point3d(0, 0, 5) + shift, Camera.CameraTarget);
      Assert.Contains("released 1 ", Said(() => Run("RhinosCanFlyInputRecover")));
      MoveMouse(100, 160);
      Pump();
      Assert.Equal(new Point3d(0, -60, 5) + shift, Camera.CameraLocation);
      // Once pan has been released, a second recover finds nothing left to release.
      Assert.Contains("released 0 ", Said(() => Run("RhinosCanFlyInputRecover")));
    });
  }
}
