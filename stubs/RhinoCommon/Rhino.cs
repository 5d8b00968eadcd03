// Stand-in for RhinoCommon (not the real SDK): the application, document, settings, plug-in,
// command and command-line prompt members that RhinosCanFly calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
  public static class RhinoApp
  {
    public static void WriteLine(string message) => Console.WriteLine(message);

    public static void Wait() => Application.DoEvents();

    /// Runs the command named by the script's first word; the words after it answer its prompts.
    public static bool RunScript(string script, bool echo)
    {
      // Only the first word picks a command and the other words only answer GetNumber prompts,
      // whereas RhinoCommon's RunScript runs a whole macro.
      var words = script.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
      if (words.Length == 0) return false;
      var command = Command.registered.FirstOrDefault(c => string.Equals(c.EnglishName, words[0], StringComparison.OrdinalIgnoreCase));
      if (command == null)
      {
        WriteLine("Unknown command: " + words[0]);
        return false;
      }
      if (echo) WriteLine("Command: " + command.EnglishName);
      Input.RhinoGet.scripted = new Queue<string>(words.Skip(1));
      Command.LastCommandResult = command.run(RhinoDoc.ActiveDoc);
      return true;
    }
  }

  public class RhinoDoc
  {
    public static RhinoDoc ActiveDoc { get; internal set; }
    public ViewTable Views { get; } = new ViewTable();
    public ObjectTable Objects { get; } = new ObjectTable();
  }

  public class PersistentSettings
  {
    /// <summary>
    /// Values live only in this dictionary for the life of the process, unlike RhinoCommon, which
    /// saves plug-in settings between sessions.
    /// </summary>
    readonly Dictionary<string, object> values = new Dictionary<string, object>();
    T get<T>(string key, T defaultValue) => values.TryGetValue(key, out var value) ? (T)value : defaultValue;
    public double GetDouble(string key, double defaultValue) => get(key, defaultValue);
    public void SetDouble(string key, double value) => values[key] = value;
    public bool GetBool(string key, bool defaultValue) => get(key, defaultValue);
    public void SetBool(string key, bool value) => values[key] = value;
    public T GetEnumValue<T>(string key, T defaultValue) where T : struct, IConvertible => get(key, defaultValue);
    public void SetEnumValue<T>(string key, T value) where T : struct, IConvertible => values[key] = value;
  }
}

namespace Rhino.DocObjects
{
  public class RhinoObject
  {
    public GeometryBase Geometry { get; internal set; }
  }
}

namespace Rhino.DocObjects.Tables
{
  public class ViewTable
  {
    public RhinoView ActiveView { get; set; }
  }

  public class ObjectTable : IEnumerable<RhinoObject>
  {
    readonly List<RhinoObject> objects = new List<RhinoObject>();
    public Guid AddBrep(Brep brep)
    {
      objects.Add(new RhinoObject { Geometry = brep });
      // The returned id is a fresh Guid that is never stored on the object, unlike RhinoCommon,
      // which returns the new object's own id.
      return Guid.NewGuid();
    }
    public IEnumerator<RhinoObject> GetEnumerator() => objects.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}

namespace Rhino.PlugIns
{
  public abstract class PlugIn
  {
    public PersistentSettings Settings { get; } = new PersistentSettings();
  }
}

namespace Rhino.Commands
{
  public enum Result { Success = 0, Cancel = 1, Nothing = 2, Failure = 3 }

  public enum RunMode { Interactive = 0 }

  public abstract class Command
  {
    internal static readonly List<Command> registered = new List<Command>();
    public static Result LastCommandResult { get; internal set; }
    public abstract string EnglishName { get; }
    protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);
    internal Result run(RhinoDoc doc) => RunCommand(doc, RunMode.Interactive);
  }
}

namespace Rhino.Input
{
  public static class RhinoGet
  {
    internal static Queue<string> scripted = new Queue<string>();

    /// Takes the script's next word, else the next line of the command line (standard input).
    public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber)
    {
      RhinoApp.WriteLine(FormattableString.Invariant($"{prompt} <{outputNumber}>:"));
      var line = scripted.Count > 0 ? scripted.Dequeue() : Host.ReadLine();
      if (line == null) return Result.Cancel;
      if (line.Trim().Length == 0) return acceptNothing ? Result.Nothing : Result.Success;
      if (!double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) return Result.Cancel;
      outputNumber = number;
      return Result.Success;
    }
  }
}
