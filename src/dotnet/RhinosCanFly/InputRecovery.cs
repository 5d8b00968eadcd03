using Rhino;
using Rhino.Commands;
using RhinosCanFly.Platform.Win;

namespace RhinosCanFly
{
  public static class InputRecovery
  {
    /// Stops and releases every receiver that still holds a view's input.
    public static Result run()
    {
      // Iterates a copy, so changes to registered while releasing can't disturb the loop or the
      // count.
      var receivers = RawInputReceiver.registered.ToArray();
      foreach (var receiver in receivers)
      {
        receiver.stopRequested = true;
        receiver.try_release_registration();
      }
      RhinoApp.WriteLine($"RhinosCanFly released {receivers.Length} input registration(s).");
      return Result.Success;
    }
  }
}
