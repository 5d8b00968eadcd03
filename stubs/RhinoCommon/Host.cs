// Stand-in for the Rhino program (not Rhino): a document with a perspective view and two boxes,
// the view in a window, the plug-in loaded as Rhino loads it, and standard input as the command line.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.PlugIns;

namespace Rhino
{
  public static class Host
  {
    static BlockingCollection<string> input;

    public static Form Window { get; private set; }

    /// Opens the document and its window, then creates the plug-in's PlugIn subclass and every Command subclass.
    public static void Start(string plugInPath)
    {
      var doc = RhinoDoc.ActiveDoc = new RhinoDoc();
      doc.Objects.AddBrep(Brep.CreateFromBox(new BoundingBox(new Point3d(-5, -5, 0), new Point3d(5, 5, 10))));
      doc.Objects.AddBrep(Brep.CreateFromBox(new BoundingBox(new Point3d(-5, 30, 0), new Point3d(5, 40, 10))));
      var view = doc.Views.ActiveView = new RhinoView();
      Window = new Form { Text = "Perspective (Rhino stand-in)", Width = 800, Height = 200 };
      Window.Controls.Add(view);
      Window.Shown += (sender, e) => view.Focus();
      new System.Windows.Forms.Timer { Interval = 100, Enabled = true }.Tick += (sender, e) => view.Invalidate();
      Window.Show();
      var types = Assembly.LoadFrom(plugInPath).GetTypes().Where(t => !t.IsAbstract).ToList();
      foreach (var type in types.Where(t => t.IsSubclassOf(typeof(PlugIn))))
        Activator.CreateInstance(type);
      foreach (var type in types.Where(t => t.IsSubclassOf(typeof(Command))))
        Command.registered.Add((Command)Activator.CreateInstance(type));
    }

    /// The command line's next line, pumping the window while it waits; null without standard input.
    internal static string ReadLine()
    {
      string line = null;
      while (input != null && !input.IsCompleted && !input.TryTake(out line, 20))
        Application.DoEvents();
      return line;
    }

    [STAThread]
    static void Main(string[] args)
    {
      Start(args[0]);
      input = new BlockingCollection<string>();
      new Thread(() =>
      {
        for (var line = Console.ReadLine(); line != null; line = Console.ReadLine()) input.Add(line);
        input.CompleteAdding();
      }) { IsBackground = true }.Start();
      var commandLine = new System.Windows.Forms.Timer { Interval = 50, Enabled = true };
      commandLine.Tick += (sender, e) =>
      {
        if (input.IsCompleted) Application.Exit();
        if (!input.TryTake(out var line)) return;
        commandLine.Stop();
        if (RhinoApp.RunScript(line, true))
          Console.WriteLine($"Result: {Command.LastCommandResult}\n{RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport}");
        RhinoDoc.ActiveDoc.Views.ActiveView.Focus();
        commandLine.Start();
      };
      Application.Run(Window);
    }
  }
}
