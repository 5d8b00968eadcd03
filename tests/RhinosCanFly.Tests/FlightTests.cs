/*
 * Runs the fly commands against the host's starting camera and checks where the camera and its
 * target end up. Each test queues window messages before calling Run, some sent at once and some
 * from timers that fire while the command is running. Because Settings is static and OnUi does not
 * reset the view target, each test that depends on the view target sets it first. Typical inputs
 * are a held W key, mouse moves, middle-button presses, the wheel, and Escape or a right-button
 * release to end the flight.
 */
using Rhino.Commands;
using Rhino.Geometry;
using Xunit;
using static RhinosCanFly.Tests.Harness;

namespace RhinosCanFly.Tests
{
  public class FlightTests
  {
    /// <summary>
    /// Windows virtual-key codes, sent as the wParam of WM_KEYDOWN.
    /// </summary>
    const int W = 0x57, Escape = 0x1B;

    /// <summary>
    /// Fixes the view target mode for the test and sets the distance multipliers to 2 and 3, so the
    /// expected target positions below do not depend on an earlier test's settings.
    /// </summary>
    static void setViewTarget(ViewTargetMode mode) => Settings.viewTarget = new ViewTargetConfig(mode,
      ViewTargetDistanceMultiplier.NewViewTargetDistanceMultiplier(2), ViewTargetDistanceMultiplier.NewViewTargetDistanceMultiplier(3), false);

    /// A flight keeps the camera moved forward; a temporary one restores it (and no target is set then).
    [Theory]
    [InlineData("RhinosCanFly", -59, -50, 20)]
    [InlineData("RhinosCanFlyTempFly", -60, -60, 60)]
    public void FlightWithWHeldMovesForward(string command, double lowY, double highY, double targetDistance) => OnUi(() =>
    {
      setViewTarget(ViewTargetMode.Distance);
      // W goes down before the command starts, and Escape arrives about 300 ms later, so the
      // flight moves forward for roughly that long.
      Post(WM_KEYDOWN, W);
      Post(WM_KEYDOWN, Escape, after: 300);
      Assert.Equal(Result.Success, Run(command));
      // The camera starts at Y -60 facing +Y. A kept flight ends somewhere in -59..-50, which
      // leaves room for timer jitter. A temporary flight must be back at exactly -60.
      Assert.InRange(Camera.CameraLocation.Y, lowY, highY);
      Assert.Equal(targetDistance, Camera.CameraTarget.DistanceTo(Camera.CameraLocation), 6);
    });

    [Fact]
    public void HeldFlightTurnsWithTheMouseAndEndsOnTheRightButtonsRelease() => OnUi(() =>
    {
      // Sets Mono's X11 button state so the held command sees the right button down. The finally
      // block clears it so later tests do not inherit a held button.
      RightButtonDown(true);
      try
      {
        // lParam holds y = 100 in its high word and x in its low word. Moving x from 100 to 130
        // turns the camera so that its direction gains +X.
        MoveMouse(100, 130);
        Post(WM_RBUTTONUP, after: 200);
        Assert.Equal(Result.Success, Run("RhinosCanFlyHeld"));
        Assert.True(Camera.CameraDirection.X > 0);
      }
      finally { RightButtonDown(false); }
    });

    [Fact]
    public void RefusalsLeaveTheCamera() => OnUi(() =>
    {
      // The right button is not down, so the held command refuses.
      Assert.Equal(Result.Cancel, Run("RhinosCanFlyHeld"));
      Settings.enabled = false;
      Assert.Equal(Result.Cancel, Run("RhinosCanFly"));
      Assert.Equal(Result.Cancel, Run("RhinosCanFlyPivot"));
      // If any mode were left running, these mouse moves would move the camera. The location must
      // still be the start, (0, -60, 5).
      MoveMouse(100, 150);
      Pump();
      Assert.Equal(new Point3d(0, -60, 5), Camera.CameraLocation);
    });

    /// <summary>
    /// Escape ends each flight before the camera moves, from Y -60. In Distance mode the target
    /// lands 20 ahead in perspective (Y -40) and 30 ahead in parallel (Y -30). When the camera
    /// faces away (lookAway), both geometry modes give -80, which is 20 beyond the camera along -Y.
    /// </summary>
    [Theory]
    [InlineData(ViewTargetMode.Distance, false, false, -40)]
    [InlineData(ViewTargetMode.Distance, true, false, -30)]
    [InlineData(ViewTargetMode.GeometryThenDistance, false, false, -5)]
    [InlineData(ViewTargetMode.ObjectCenterThenDistance, false, false, 0)]
    [InlineData(ViewTargetMode.GeometryThenDistance, false, true, -80)]
    [InlineData(ViewTargetMode.ObjectCenterThenDistance, false, true, -80)]
    public void FlightEndSetsTheViewTarget(ViewTargetMode mode, bool parallel, bool lookAway, double targetY) => OnUi(() =>
    {
      setViewTarget(mode);
      if (parallel) Camera.ChangeToParallelProjection(true);
      // Aims the camera at (0, -100, 5), so it looks along -Y and away from the origin.
      if (lookAway) Camera.SetCameraLocations(new Point3d(0, -100, 5), Camera.CameraLocation);
      Post(WM_KEYDOWN, Escape);
      Run("RhinosCanFly");
      Assert.Equal(new Point3d(0, targetY, 5), Camera.CameraTarget);
    });

    [Fact]
    public void MiddleButtonExitsOrTogglesPivot() => OnUi(() =>
    {
      // The view target is off, so ending the flight leaves the pivot's target at the origin.
      setViewTarget(ViewTargetMode.Off);
      Settings.middleMouse = FlyingMiddleMouseMode.ExitFlight;
      Post(WM_MBUTTONDOWN);
      Assert.Equal(Result.Success, Run("RhinosCanFly"));
      Settings.middleMouse = FlyingMiddleMouseMode.TogglePivot;
      // In TogglePivot mode the middle button turns pivoting on during the flight. The mouse move
      // then orbits the camera about (0, 0, 5) at the original 60 units.
      Post(WM_MBUTTONDOWN);
      MoveMouse(100, 130);
      Post(WM_KEYDOWN, Escape, after: 200);
      Run("RhinosCanFly");
      Assert.Equal(new Point3d(0, 0, 5), Camera.CameraTarget);
      Assert.True(Camera.CameraLocation.X < -1);
      Assert.Equal(60, Camera.CameraTarget.DistanceTo(Camera.CameraLocation), 6);
    });

    [Fact]
    public void WheelChangesTheSavedSpeed() => OnUi(() =>
    {
      // One wheel notch is a delta of 120 in the high word of wParam. It raises the speed from 10
      // to 12.5, which is saved after the flight ends.
      Post(WM_MOUSEWHEEL, 120 << 16);
      Post(WM_KEYDOWN, Escape, after: 100);
      Run("RhinosCanFly");
      Assert.Equal(12.5, Settings.speed);
    });
  }
}
