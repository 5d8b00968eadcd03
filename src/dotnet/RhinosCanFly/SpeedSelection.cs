/*
 * Prompts for a flying speed with the current one as the default. It returns the prompt's result
 * unchanged on cancel, fails on zero or a negative value, and otherwise saves the new speed to
 * Settings.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;

namespace RhinosCanFly
{
  public static class SpeedSelection
  {
    public static Result run(RhinoDoc doc)
    {
      var speed = Settings.speed;
      var result = RhinoGet.GetNumber("Flying speed", false, ref speed);
      if (result != Result.Success) return result;
      if (speed <= 0)
      {
        RhinoApp.WriteLine("The flying speed must be greater than 0.");
        return Result.Failure;
      }
      Settings.speed = speed;
      RhinoApp.WriteLine($"Flying speed is now {speed} units per second.");
      return Result.Success;
    }
  }
}
