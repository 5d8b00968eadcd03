/*
 * Sets the flying speed from a command argument and through the Options dialog, then checks what
 * Settings keeps. The dialog is modal, so Run blocks until it closes. For that reason,
 * answerOptions arms a UI timer before Run, and the timer fills in and closes the dialog from
 * inside its message loop.
 */
using System.Linq;
using System.Windows.Forms;
using Rhino.Commands;
using Xunit;
using static RhinosCanFly.Tests.Harness;

namespace RhinosCanFly.Tests
{
  public class SpeedAndOptionsTests
  {
    [Fact]
    public void SetSpeedSavesAPositiveSpeedOnly() => OnUi(() =>
    {
      Assert.Equal(Result.Success, Run("RhinosCanFlySetSpeed 25"));
      Assert.Equal(25, Settings.speed);
      // A speed of zero is rejected and the earlier 25 is kept.
      Assert.Equal(Result.Failure, Run("RhinosCanFlySetSpeed 0"));
      Assert.Equal(25, Settings.speed);
    });

    /// Once the Options dialog is open, sets its speed and view target mode and presses OK or Cancel.
    static void answerOptions(decimal speed, ViewTargetMode mode, bool ok)
    {
      // Polls every 50 ms until the dialog appears. The timer is disposed only after the dialog is
      // found, so a tick that arrives before the dialog opens simply waits for the next one.
      var timer = new Timer { Interval = 50, Enabled = true };
      timer.Tick += (sender, e) =>
      {
        var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "RhinosCanFly Options");
        if (dialog == null) return;
        timer.Dispose();
        ((NumericUpDown)dialog.Controls.Find("Flying speed", true)[0]).Value = speed;
        ((ComboBox)dialog.Controls.Find("View target", true)[0]).SelectedItem = mode;
        (ok ? dialog.AcceptButton : dialog.CancelButton).PerformClick();
      };
    }

    [Fact]
    public void OptionsOkSavesAndCancelKeeps() => OnUi(() =>
    {
      Settings.speed = 2e6; // above the dialog's maximum, as the wheel can make it
      answerOptions(42, ViewTargetMode.ObjectCenterThenDistance, true);
      Assert.Equal(Result.Success, Run("RhinosCanFlyOptions"));
      answerOptions(7, ViewTargetMode.Off, false);
      // Cancel discards 7 and Off, so the values from the first dialog remain.
      Assert.Equal(Result.Cancel, Run("RhinosCanFlyOptions"));
      Assert.Equal(42, Settings.speed);
      Assert.Equal(ViewTargetMode.ObjectCenterThenDistance, Settings.viewTarget.mode);
    });
  }
}
