/*
 * Flips the session-only enabled flag that the flight and navigation commands check, then reports
 * the new state.
 */
using Rhino;
using Rhino.Commands;

namespace RhinosCanFly.Commands
{
  public static class RhinosCanFlyToggleEnable
  {
    public static Result run(RhinoDoc doc)
    {
      Settings.enabled = !Settings.enabled;
      RhinoApp.WriteLine(Settings.enabled ? "RhinosCanFly is now enabled." : "RhinosCanFly is now disabled.");
      return Result.Success;
    }
  }
}
