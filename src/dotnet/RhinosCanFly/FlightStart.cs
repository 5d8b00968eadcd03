/*
 * Flies the active view's camera for one session. It first checks the enabled flag and, for a held
 * flight, the right mouse button, then hooks the view's input with a RawInputReceiver. The
 * receiver's callback tracks held keys, turns, pivots or pans the camera on mouse moves, and
 * changes mode or speed on the other buttons. It also sets stopRequested on exit inputs. A polling
 * loop then pumps messages and moves the camera by the held keys until the receiver's Handle is
 * zero, after which a temporary flight is popped and the view target may be placed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using RhinosCanFly.Platform.Win;

namespace RhinosCanFly
{
  /// <summary>
  /// UntilExit ends on a right press or Escape; WhileRightMouseHeld ends on the right button's
  /// release or Escape; either may also end on the middle button, by setting.
  /// </summary>
  public enum FlightLifetime { UntilExit, WhileRightMouseHeld }

  /// <summary>
  /// Temporary pushes the view projection before flying and pops it afterwards, so the camera
  /// returns to where it started.
  /// </summary>
  public enum FlightMode { Normal, Temporary }

  public sealed class FlightSessionMode
  {
    public FlightSessionMode(FlightLifetime lifetime, FlightMode mode) { this.lifetime = lifetime; this.mode = mode; }

    public FlightLifetime lifetime { get; }

    public FlightMode mode { get; }
  }

  public static class FlightStart
  {
    /// <summary>
    /// Win32 window message ids compared with Message.Msg in the raw input callbacks;
    /// StandaloneNavigation reads them through a static import.
    /// </summary>
    internal const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_MOUSEMOVE = 0x200, WM_LBUTTONDOWN = 0x201, WM_RBUTTONDOWN = 0x204, WM_RBUTTONUP = 0x205,
      WM_MBUTTONDOWN = 0x207, WM_MOUSEWHEEL = 0x20A, WM_XBUTTONDOWN = 0x20B, WM_XBUTTONUP = 0x20C;

    /// Flies the active view's camera until the flight's exit, then sets its target per the ViewTargetConfig.
    public static Result run(FlightSessionMode session, RhinoDoc doc)
    {
      if (!Settings.enabled)
      {
        RhinoApp.WriteLine("RhinosCanFly is disabled.");
        return Result.Cancel;
      }
      var held = session.lifetime == FlightLifetime.WhileRightMouseHeld;
      // A held flight ends on the right button's release, so it can only start while that button
      // is already down.
      if (held && (Control.MouseButtons & MouseButtons.Right) == 0)
      {
        RhinoApp.WriteLine("Hold the right mouse button to fly.");
        return Result.Cancel;
      }
      var view = doc.Views.ActiveView;
      if (view == null) return Result.Failure;
      var viewport = view.ActiveViewport;
      var temporary = session.mode == FlightMode.Temporary;
      if (temporary) viewport.PushViewProjection();

      // null: mouse movement turns the camera; else it pivots or pans.
      StandaloneNavigation.Mode? navigation = null;
      var pivot = StandaloneNavigation.Mode.Pivot;
      // Ctrl or Shift held as a held flight starts makes mouse moves pivot or pan, per the
      // setting, instead of turning.
      if (held && (Control.ModifierKeys & (Keys.Control | Keys.Shift)) != 0 && Settings.modifiedRightClick != ModifiedRightClickMode.Off)
        navigation = Settings.modifiedRightClick == ModifiedRightClickMode.Pivot ? pivot : StandaloneNavigation.Mode.Pan;
      var keys = new HashSet<Keys>();
      var movement = StandaloneNavigation.movementTracker();
      // Declared first so the callback can set stopRequested on its own receiver.
      RawInputReceiver receiver = null;
      receiver = new RawInputReceiver(view.Handle, m =>
      {
        var sideButton = Settings.sideButtonPivot;
        switch (m.Msg)
        {
          case WM_KEYDOWN:
            // Held keys live in a set, so auto-repeated KEYDOWNs for a key already down change
            // nothing.
            keys.Add((Keys)(int)m.WParam);
            receiver.stopRequested |= (Keys)(int)m.WParam == Keys.Escape;
            break;
          case WM_KEYUP:
            keys.Remove((Keys)(int)m.WParam);
            break;
          case WM_MOUSEMOVE:
            if (navigation == null) turn(viewport, movement(m));
            else StandaloneNavigation.move(navigation.Value, viewport, movement(m));
            view.Redraw();
            break;
          case WM_RBUTTONDOWN:
            // A right press ends an until-exit flight, while a held flight ignores it and ends on
            // the release.
            receiver.stopRequested |= !held;
            break;
          case WM_RBUTTONUP:
            receiver.stopRequested |= held;
            break;
          case WM_MBUTTONDOWN:
            receiver.stopRequested |= Settings.middleMouse == FlyingMiddleMouseMode.ExitFlight;
            // TogglePivot flips between turning and pivot; a Pan mode set by Ctrl/Shift goes back
            // to turning.
            if (Settings.middleMouse == FlyingMiddleMouseMode.TogglePivot) navigation = navigation == null ? pivot : (StandaloneNavigation.Mode?)null;
            break;
          case WM_XBUTTONDOWN:
            // With Hold, each press enters pivot and the release clears it; otherwise each press
            // toggles like the middle button.
            if (sideButton != MouseButtonPivotMode.Off) navigation = sideButton == MouseButtonPivotMode.Hold || navigation == null ? pivot : (StandaloneNavigation.Mode?)null;
            break;
          case WM_XBUTTONUP:
            if (sideButton == MouseButtonPivotMode.Hold) navigation = null;
            break;
          case WM_MOUSEWHEEL:
            // The signed high word of WParam is the wheel delta; forward multiplies speed by 1.25
            // and back by 0.8, so 10 becomes 12.5 and then 10 again; each change is written to
            // Settings at once.
            Settings.speed *= (short)((long)m.WParam >> 16) > 0 ? 1.25 : 0.8;
            break;
        }
      });

      // Gives axis when only the plus key is held, minus axis when only the minus key is held, and
      // zero when both or neither are held.
      Vector3d along(Keys plus, Keys minus, Vector3d axis) => axis * ((keys.Contains(plus) ? 1 : 0) - (keys.Contains(minus) ? 1 : 0));
      var clock = Stopwatch.StartNew();
      while (receiver.Handle != IntPtr.Zero)
      {
        RhinoApp.Wait();
        Thread.Sleep(5);
        // The step is speed times the seconds since the last pass, so at speed 10 and a 20 ms pass
        // the camera moves 0.2 units per held axis.
        var step = Settings.speed * clock.Elapsed.TotalSeconds;
        clock.Restart();
        var forward = viewport.CameraDirection;
        forward.Unitize();
        // A horizontal right-hand axis; looking straight up or down the cross product is zero, so
        // A and D move nothing.
        var side = Vector3d.CrossProduct(forward, Vector3d.ZAxis);
        side.Unitize();
        var motion = along(Keys.W, Keys.S, forward) + along(Keys.D, Keys.A, side) + along(Keys.E, Keys.Q, Vector3d.ZAxis);
        viewport.SetCameraLocation(viewport.CameraLocation + motion * step, true);
        view.Redraw();
      }

      if (temporary) viewport.PopViewProjection();
      if (!temporary || Settings.viewTarget.set_on_restored_flights) setViewTarget(doc, viewport);
      view.Redraw();
      return Result.Success;
    }

    /// Yaw about world Z, pitch about the camera's side axis; the target keeps its distance in front.
    static void turn(RhinoViewport viewport, System.Drawing.Point delta)
    {
      var direction = viewport.CameraDirection;
      // Pitch comes before yaw; at 0.01 rad per pixel, 100 pixels turn about 57°, and mouse right
      // or down looks right or down.
      direction.Rotate(-delta.Y * StandaloneNavigation.turnRate, Vector3d.CrossProduct(direction, Vector3d.ZAxis));
      direction.Rotate(-delta.X * StandaloneNavigation.turnRate, Vector3d.ZAxis);
      viewport.SetCameraDirection(direction, true);
    }

    static void setViewTarget(RhinoDoc doc, RhinoViewport viewport)
    {
      var config = Settings.viewTarget;
      if (config.mode == ViewTargetMode.Off) return;
      var direction = viewport.CameraDirection;
      direction.Unitize();
      var multiplier = viewport.IsPerspectiveProjection ? config.perspective_distance_multiplier : config.parallel_distance_multiplier;
      // The fallback target is speed times the multiplier ahead; at speed 10 and multiplier 1 that
      // is 10 units.
      var target = viewport.CameraLocation + direction * (Settings.speed * multiplier.Item);
      var nearest = double.MaxValue;
      // Each object is shot on its own and the nearest hit overall wins. GeometryThenDistance
      // takes the hit point and any other non-Distance mode takes that object's box centre.
      // Without a hit, the target stays at the distance fallback.
      if (config.mode != ViewTargetMode.Distance)
        foreach (var item in doc.Objects)
          foreach (var hit in Intersection.RayShoot(new Ray3d(viewport.CameraLocation, direction), new[] { item.Geometry }, 1))
            if (hit.DistanceTo(viewport.CameraLocation) < nearest)
            {
              nearest = hit.DistanceTo(viewport.CameraLocation);
              target = config.mode == ViewTargetMode.GeometryThenDistance ? hit : item.Geometry.GetBoundingBox(true).Center;
            }
      // false leaves the camera location in place.
      viewport.SetCameraTarget(target, false);
    }
  }
}
