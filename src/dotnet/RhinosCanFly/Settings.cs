/*
 * Each property reads or writes keys of the plug-in's PersistentSettings on every access and falls
 * back to a default when a key is missing. Nothing is cached, so a value set by the wheel, the
 * Options dialog or SetSpeed shows at the next read.
 */
using Rhino;

namespace RhinosCanFly
{
  /// The plug-in's saved settings (PlugIn.Settings), read by the commands and written by the Options dialog,
  /// and the session's enabled flag (not saved).
  public static class Settings
  {
    /// <summary>
    /// Evaluated on every access, so it needs RhinosCanFlyPlugIn.Instance to be set already.
    /// </summary>
    static PersistentSettings store => RhinosCanFlyPlugIn.Instance.Settings;

    /// <summary>
    /// A plain static field, so it starts true each time the assembly loads and no toggle outlives
    /// the session.
    /// </summary>
    public static bool enabled = true;

    /// Flying speed in units per second.
    public static double speed { get { return store.GetDouble("speed", 10.0); } set { store.SetDouble("speed", value); } }

    /// <summary>
    /// Each get builds a new config; to change one field, assign a whole new ViewTargetConfig.
    /// Defaults are GeometryThenDistance, multipliers of 1.0, and no target on restored flights.
    /// </summary>
    public static ViewTargetConfig viewTarget
    {
      get
      {
        return new ViewTargetConfig(
          store.GetEnumValue("viewTargetMode", ViewTargetMode.GeometryThenDistance),
          ViewTargetDistanceMultiplier.NewViewTargetDistanceMultiplier(store.GetDouble("perspectiveDistanceMultiplier", 1.0)),
          ViewTargetDistanceMultiplier.NewViewTargetDistanceMultiplier(store.GetDouble("parallelDistanceMultiplier", 1.0)),
          store.GetBool("setOnRestoredFlights", false));
      }
      set
      {
        store.SetEnumValue("viewTargetMode", value.mode);
        store.SetDouble("perspectiveDistanceMultiplier", value.perspective_distance_multiplier.Item);
        store.SetDouble("parallelDistanceMultiplier", value.parallel_distance_multiplier.Item);
        store.SetBool("setOnRestoredFlights", value.set_on_restored_flights);
      }
    }

    /// <summary>
    /// Defaults: the middle button toggles pivot, a side button pivots while held, and Ctrl/Shift
    /// right click pivots.
    /// </summary>
    public static FlyingMiddleMouseMode middleMouse { get { return store.GetEnumValue("flyingMiddleMouseMode", FlyingMiddleMouseMode.TogglePivot); } set { store.SetEnumValue("flyingMiddleMouseMode", value); } }

    public static MouseButtonPivotMode sideButtonPivot { get { return store.GetEnumValue("mouseButtonPivotMode", MouseButtonPivotMode.Hold); } set { store.SetEnumValue("mouseButtonPivotMode", value); } }

    public static ModifiedRightClickMode modifiedRightClick { get { return store.GetEnumValue("modifiedRightClickMode", ModifiedRightClickMode.Pivot); } set { store.SetEnumValue("modifiedRightClickMode", value); } }
  }
}
