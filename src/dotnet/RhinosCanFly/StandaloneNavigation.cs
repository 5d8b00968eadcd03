using System;
using System.Drawing;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using RhinosCanFly.Platform.Win;
using static RhinosCanFly.FlightStart;

namespace RhinosCanFly
{
  /// Pivot or pan the active view with the mouse, outside a flight; also the pivot and pan motions of a flight.
  public static class StandaloneNavigation
  {
    public enum Mode { Pivot, Pan }

    /// Radians per pixel of mouse movement, and the pan's share of the target distance per pixel.
    internal const double turnRate = 0.01, panRate = 0.002;

    static RawInputReceiver active;
    static Mode activeMode;

    /// Starts the mode, or stops it when it runs; starting one stops the other.
    public static Result run(Mode mode, RhinoDoc doc)
    {
      // Taken before the release so running the same mode again stops it rather than restarting.
      var running = active != null && active.Handle != IntPtr.Zero && !active.stopRequested;
      active?.try_release_registration();
      if (running && activeMode == mode)
      {
        RhinoApp.WriteLine($"RhinosCanFly{mode} stopped.");
        return Result.Success;
      }
      // Stopping works while disabled; only starting checks the flag.
      if (!Settings.enabled)
      {
        RhinoApp.WriteLine("RhinosCanFly is disabled.");
        return Result.Cancel;
      }
      var view = doc.Views.ActiveView;
      if (view == null) return Result.Failure;
      var movement = movementTracker();
      RawInputReceiver receiver = null;
      receiver = active = new RawInputReceiver(view.Handle, m =>
      {
        if (m.Msg == WM_MOUSEMOVE)
        {
          move(mode, view.ActiveViewport, movement(m));
          view.Redraw();
        }
        else receiver.stopRequested |= (m.Msg == WM_KEYDOWN && (Keys)(int)m.WParam == Keys.Escape) || m.Msg == WM_LBUTTONDOWN || m.Msg == WM_RBUTTONDOWN || m.Msg == WM_MBUTTONDOWN;
      });
      activeMode = mode;
      RhinoApp.WriteLine($"RhinosCanFly{mode} started; run it again, press Escape or click to stop.");
      return Result.Success;
    }

    /// Pivot orbits the camera about its target; Pan moves camera and target sideways together.
    internal static void move(Mode mode, RhinoViewport viewport, Point delta)
    {
      var offset = viewport.CameraLocation - viewport.CameraTarget;
      var side = Vector3d.CrossProduct(viewport.CameraDirection, Vector3d.ZAxis);
      if (mode == Mode.Pivot)
      {
        // Orbits a fixed target, in the same order and at the same rate as the flight's turn.
        offset.Rotate(-delta.Y * turnRate, side);
        offset.Rotate(-delta.X * turnRate, Vector3d.ZAxis);
        viewport.SetCameraLocations(viewport.CameraTarget, viewport.CameraTarget + offset);
        return;
      }
      var up = Vector3d.CrossProduct(side, viewport.CameraDirection);
      side.Unitize();
      up.Unitize();
      // Mouse right moves the camera left, so the scene follows the mouse; screen Y grows
      // downward, hence +delta.Y.
      viewport.SetCameraLocation(viewport.CameraLocation + (side * -delta.X + up * delta.Y) * (offset.Length * panRate), true);
    }

    /// A fresh tracker: each WM_MOUSEMOVE gives the movement since the one before (none for the first).
    internal static Func<Message, Point> movementTracker()
    {
      Point? last = null;
      return m =>
      {
        // Signed 16-bit halves, so positions left of or above the window stay negative.
        var position = new Point((short)(long)m.LParam, (short)((long)m.LParam >> 16));
        var delta = last == null ? Point.Empty : new Point(position.X - last.Value.X, position.Y - last.Value.Y);
        last = position;
        return delta;
      };
    }
  }
}
