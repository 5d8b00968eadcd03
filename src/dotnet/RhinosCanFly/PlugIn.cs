/*
 * Defines the plug-in class, which records its instance so Settings can reach its persistent
 * store, and a command base that pairs a name with an F# function from FlightCommandRegistry. Each
 * concrete subclass only fixes that pair. Rhino creates each subclass with its parameterless
 * constructor, matches the typed name against EnglishName, and RunCommand hands the document to
 * the function, whose Result becomes the command's result.
 */
using Microsoft.FSharp.Core;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using static RhinoFlightCommands.FlightCommandRegistry;

namespace RhinosCanFly
{
  public class RhinosCanFlyPlugIn : PlugIn
  {
    /// <summary>
    /// Settings reaches the persistent store through Instance, so the plug-in must be constructed
    /// before any setting is read or written.
    /// </summary>
    public RhinosCanFlyPlugIn() { Instance = this; }

    public static RhinosCanFlyPlugIn Instance { get; private set; }
  }

  /// A Rhino command that runs one of the FlightCommandRegistry bodies.
  public abstract class FlightCommand : Command
  {
    readonly string name;
    readonly FSharpFunc<RhinoDoc, Result> body;

    /// <summary>
    /// Internal, so only subclasses in this assembly can supply a name and body.
    /// </summary>
    internal FlightCommand(string name, FSharpFunc<RhinoDoc, Result> body) { this.name = name; this.body = body; }

    public override string EnglishName => name;

    /// <summary>
    /// The run mode is dropped; the body receives only the document.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode) => body.Invoke(doc);
  }

  public class RhinosCanFlyCommand : FlightCommand { public RhinosCanFlyCommand() : base("RhinosCanFly", StartFlightUntilExit.Instance) { } }
  public class RhinosCanFlyTempFlyCommand : FlightCommand { public RhinosCanFlyTempFlyCommand() : base("RhinosCanFlyTempFly", StartTemporaryFlightUntilExit.Instance) { } }
  public class RhinosCanFlyHeldCommand : FlightCommand { public RhinosCanFlyHeldCommand() : base("RhinosCanFlyHeld", StartFlightWhileRightMouseHeld.Instance) { } }
  public class RhinosCanFlyTempFlyHeldCommand : FlightCommand { public RhinosCanFlyTempFlyHeldCommand() : base("RhinosCanFlyTempFlyHeld", StartTemporaryFlightWhileRightMouseHeld.Instance) { } }
  public class RhinosCanFlyOptionsCommand : FlightCommand { public RhinosCanFlyOptionsCommand() : base("RhinosCanFlyOptions", ShowFlightOptions.Instance) { } }
  public class RhinosCanFlySetSpeedCommand : FlightCommand { public RhinosCanFlySetSpeedCommand() : base("RhinosCanFlySetSpeed", SpeedSelectionCommand.Instance) { } }
  /// <summary>
  /// StandaloneNavigation prints RhinosCanFly followed by the mode name, which matches the names of
  /// this command and the Pan command below.
  /// </summary>
  public class RhinosCanFlyPivotCommand : FlightCommand { public RhinosCanFlyPivotCommand() : base("RhinosCanFlyPivot", PivotNavigationCommand.Instance) { } }
  public class RhinosCanFlyPanCommand : FlightCommand { public RhinosCanFlyPanCommand() : base("RhinosCanFlyPan", PanNavigationCommand.Instance) { } }
  public class RhinosCanFlyInputRecoverCommand : FlightCommand { public RhinosCanFlyInputRecoverCommand() : base("RhinosCanFlyInputRecover", InputRecoveryCommand.Instance) { } }
  public class RhinosCanFlyToggleEnableCommand : FlightCommand { public RhinosCanFlyToggleEnableCommand() : base("RhinosCanFlyToggleEnable", ToggleFlightEnableCommand.Instance) { } }
}
