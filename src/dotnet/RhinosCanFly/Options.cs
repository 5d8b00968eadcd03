/*
 * Builds a two-column table of labels and editors filled from Settings and shows it modally. On OK
 * it writes every value back to Settings; Cancel or closing the window leaves them unchanged.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;

namespace RhinosCanFly
{
  public static class Options
  {
    /// A modal dialog with a row for each setting; OK saves them all.
    public static Result show(RhinoDoc doc)
    {
      var target = Settings.viewTarget;
      using (var form = new Form { Text = "RhinosCanFly Options", AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink })
      {
        var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill };
        form.Controls.Add(table);
        // Label and control go in as consecutive cells, so the two-column table pairs them row by
        // row; the control is returned typed so its value can be read after the dialog.
        T row<T>(string label, T control) where T : Control
        {
          table.Controls.Add(new Label { Text = label, AutoSize = true });
          control.Name = label;
          table.Controls.Add(control);
          return control;
        }
        NumericUpDown number(double value)
        {
          var box = new NumericUpDown { DecimalPlaces = 3, Minimum = 0.001m, Maximum = 1000000m };
          // The value is clamped because NumericUpDown throws when Value is outside Minimum and
          // Maximum; a stored speed of 0 shows as 0.001, and the 0.001 minimum keeps a saved speed
          // above zero.
          box.Value = (decimal)Math.Min(Math.Max(value, (double)box.Minimum), (double)box.Maximum);
          return box;
        }
        ComboBox choice(Enum value)
        {
          var box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
          // Items are the enum's boxed values, so SelectedItem casts straight back to the enum
          // type.
          box.Items.AddRange(Enum.GetValues(value.GetType()).Cast<object>().ToArray());
          box.SelectedItem = value;
          return box;
        }
        var speed = row("Flying speed", number(Settings.speed));
        var mode = row("View target", choice(target.mode));
        var perspective = row("Perspective distance multiplier", number(target.perspective_distance_multiplier.Item));
        var parallel = row("Parallel distance multiplier", number(target.parallel_distance_multiplier.Item));
        var restored = row("Set target on restored flights", new CheckBox { Checked = target.set_on_restored_flights });
        var middle = row("Middle mouse while flying", choice(Settings.middleMouse));
        var sideButton = row("Side-button pivot", choice(Settings.sideButtonPivot));
        var modified = row("Ctrl/Shift right click", choice(Settings.modifiedRightClick));
        var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
        var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        // OK and Cancel fill the last row as its two cells.
        table.Controls.AddRange(new Control[] { ok, cancel });
        // Enter and Escape close the dialog with the OK and Cancel results.
        form.AcceptButton = ok;
        form.CancelButton = cancel;
        if (form.ShowDialog() != DialogResult.OK) return Result.Cancel;

        Settings.speed = (double)speed.Value;
        // The view target is stored as four keys together, so a whole new ViewTargetConfig is
        // built from the four controls.
        Settings.viewTarget = new ViewTargetConfig((ViewTargetMode)mode.SelectedItem,
          ViewTargetDistanceMultiplier.NewViewTargetDistanceMultiplier((double)perspective.Value),
          ViewTargetDistanceMultiplier.NewViewTargetDistanceMultiplier((double)parallel.Value), restored.Checked);
        Settings.middleMouse = (FlyingMiddleMouseMode)middle.SelectedItem;
        Settings.sideButtonPivot = (MouseButtonPivotMode)sideButton.SelectedItem;
        Settings.modifiedRightClick = (ModifiedRightClickMode)modified.SelectedItem;
        return Result.Success;
      }
    }
  }
}
