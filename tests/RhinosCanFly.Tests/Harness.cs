using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RhinosCanFly.Tests
{
  /// The stand-in host with the plug-in loaded as the host's Main loads it, on one UI thread.
  static class Harness
  {
    public const int WM_KEYDOWN = 0x100, WM_MOUSEMOVE = 0x200, WM_RBUTTONUP = 0x205, WM_MBUTTONDOWN = 0x207, WM_MOUSEWHEEL = 0x20A;
    /// <summary>
    /// Internal types of the System.Windows.Forms assembly, reached by reflection.
    /// </summary>
    static readonly Type xplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
    static readonly Type msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
    const BindingFlags internalStatic = BindingFlags.NonPublic | BindingFlags.Static;
    /// <summary>
    /// A static initializer, so there is only one host and UI thread for all tests. That is why
    /// parallel runs are disabled.
    /// </summary>
    static readonly Form window = start();

    static Form start()
    {
      var ready = new ManualResetEventSlim();
      new Thread(() =>
      {
        // Host.Window is assigned here. ready is set before Application.Run because Run does not
        // return until the loop ends.
        Host.Start(typeof(RhinosCanFlyPlugIn).Assembly.Location);
        ready.Set();
        Application.Run(Host.Window);
      }) { IsBackground = true }.Start();
      // IsBackground lets the process exit while the message loop is still running.
      ready.Wait();
      return Host.Window;
    }

    public static RhinoView View => RhinoDoc.ActiveDoc.Views.ActiveView;
    public static RhinoViewport Camera => View.ActiveViewport;

    /// Runs a test body on the UI thread, from the host's starting camera, speed 10, enabled.
    public static void OnUi(Action body) => window.Invoke(new Action(() =>
    {
      // The target is (0, 0, 5) and the camera is at (0, -60, 5), 60 units away and looking along
      // +Y.
      Camera.SetCameraLocations(new Point3d(0, 0, 5), new Point3d(0, -60, 5));
      Camera.ChangeToPerspectiveProjection(true, 50);
      Settings.speed = 10;
      Settings.enabled = true;
      body();
    }));

    /// Runs a command line as the host does and returns the command's result.
    public static Result Run(string script)
    {
      Assert.True(RhinoApp.RunScript(script, false));
      return Command.LastCommandResult;
    }

    /// What the commands print while the action runs.
    public static string Said(Action action)
    {
      var output = new StringWriter();
      var console = Console.Out;
      Console.SetOut(output);
      try { action(); } finally { Console.SetOut(console); }
      return output.ToString();
    }

    /// Posts a window message to the view now, or from a timer after the given milliseconds.
    public static void Post(int message, int wParam = 0, int lParam = 0, int after = 0)
    {
      // This only queues the message. It is handled when the UI thread's loop next runs, such as
      // inside a running command.
      void post() => xplatUI.GetMethod("PostMessage", internalStatic, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null)
        .Invoke(null, new object[] { View.Handle, Enum.ToObject(msg, message), (IntPtr)wParam, (IntPtr)lParam });
      if (after == 0)
      {
        post();
        return;
      }
      // The timer ticks on the UI thread while Run blocks it. It disposes itself on the first
      // tick, so it posts once.
      var timer = new System.Windows.Forms.Timer { Interval = after, Enabled = true };
      timer.Tick += (sender, e) => { timer.Dispose(); post(); };
    }

    public static void MoveMouse(params int[] xs)
    {
      // lParam holds x in its low word and y fixed at 100 in its high word.
      foreach (var x in xs) Post(WM_MOUSEMOVE, 0, 100 << 16 | x);
    }

    public static void Pump()
    {
      // When no command is running a loop, this handles queued messages for about 200 ms.
      for (var i = 0; i < 10; i++)
      {
        Application.DoEvents();
        Thread.Sleep(20);
      }
    }

    /// Mono keeps the buttons X reported in MouseState.
    public static void RightButtonDown(bool down) =>
      typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("MouseState", internalStatic)
        .SetValue(null, down ? MouseButtons.Right : MouseButtons.None);
  }
}
