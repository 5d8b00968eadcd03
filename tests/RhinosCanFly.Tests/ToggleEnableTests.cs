/*
 * Runs the toggle command twice and checks both the printed state and Settings.enabled after each
 * run.
 */
using Xunit;
using static RhinosCanFly.Tests.Harness;

namespace RhinosCanFly.Tests
{
  public class ToggleEnableTests
  {
    [Fact]
    public void ToggleDisablesThenEnables() => OnUi(() =>
    {
      Assert.Contains("now disabled", Said(() => Run("RhinosCanFlyToggleEnable")));
      Assert.False(Settings.enabled);
      Assert.Contains("now enabled", Said(() => Run("RhinosCanFlyToggleEnable")));
      Assert.True(Settings.enabled);
    });
  }
}
