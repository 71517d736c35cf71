/*
 * Edits six static EmberHelper settings in a fixed-size modal form. The constructor lays out four
 * number boxes and two check boxes and loads the current values into them. OnOk writes the values
 * back only when OK is clicked. It sets EmberHelper first, copies IgnoreMatrices into the Ember+
 * library's EmberOption, and then persists every value through MainForm.SaveRegistry. Cancel,
 * Escape or the close box skip OnOk, so nothing changes.
 */
using System;
using System.Windows.Forms;

using VelriFen.Ember;

namespace VelriFen
{
    /// <summary>
    /// Edits EmberHelper's settings. OK stores them in the registry under the names MainForm.OnLoad
    /// reads and applies them at once; Cancel changes nothing.
    /// </summary>
    public class OptionsDialog : Form
    {
        /// <summary>
        /// Setting Value outside Minimum..Maximum throws ArgumentOutOfRangeException, so a current
        /// timeout or buffer size below 1 (0, say) makes the constructor fail.
        /// </summary>
        private readonly NumericUpDown numericTimeout = new NumericUpDown { Minimum = 1, Maximum = int.MaxValue };
        private readonly NumericUpDown numericBufferSize = new NumericUpDown { Minimum = 1, Maximum = int.MaxValue };
        /// <summary>
        /// 0 to 255 is exactly the byte range that OnOk casts to, so the (byte) cast keeps the
        /// value shown.
        /// </summary>
        private readonly NumericUpDown numericSlot = new NumericUpDown { Minimum = 0, Maximum = 255 };
        /// <summary>
        /// Spans the whole int range, negatives included, so any stored DynamicLoading value loads
        /// and casts back without overflow.
        /// </summary>
        private readonly NumericUpDown numericDynamicLoading = new NumericUpDown { Minimum = int.MinValue, Maximum = int.MaxValue };
        private readonly CheckBox checkShowDescription = new CheckBox { Text = "Show Description" };
        private readonly CheckBox checkIgnoreMatrices = new CheckBox { Text = "Ignore Matrices" };
        private readonly Button buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK };
        private readonly Button buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        public OptionsDialog()
        {
            Text = "Options";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(300, 250);

            AddField("Timeout (ms):", numericTimeout, 0);
            AddField("Buffer Size:", numericBufferSize, 1);
            AddField("Slot:", numericSlot, 2);
            AddField("Dynamic Loading:", numericDynamicLoading, 3);
            checkShowDescription.SetBounds(12, 132, 270, 22);
            checkIgnoreMatrices.SetBounds(12, 160, 270, 22);
            buttonOk.SetBounds(126, 210, 75, 26);
            buttonCancel.SetBounds(210, 210, 75, 26);
            Controls.AddRange(new Control[] { checkShowDescription, checkIgnoreMatrices, buttonOk, buttonCancel });
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;

            // Values are read once, here; a change made to EmberHelper while the dialog is open is
            // not shown, and OK overwrites it.
            numericTimeout.Value = EmberHelper.EmberTimeout;
            numericBufferSize.Value = EmberHelper.BufferSize;
            numericSlot.Value = EmberHelper.Slot;
            numericDynamicLoading.Value = EmberHelper.DynamicLoading;
            checkShowDescription.Checked = EmberHelper.ShowDescription;
            checkIgnoreMatrices.Checked = EmberHelper.IgnoreMatrices;

            buttonOk.Click += OnOk;
        }

        private void AddField(string caption, NumericUpDown field, int row)
        {
            var label = new Label { Text = caption };
            // Rows are 28 pixels apart: row 2 (Slot) puts its label at y 14 + 56 = 70 and its box
            // at 12 + 56 = 68. The check boxes at y 132 and 160 continue below row 3.
            label.SetBounds(12, 14 + row * 28, 120, 20);
            field.SetBounds(140, 12 + row * 28, 145, 22);
            Controls.Add(label);
            Controls.Add(field);
        }

        /// <summary>
        /// Runs from the OK button's Click before ShowDialog returns DialogResult.OK, so the caller
        /// sees the new values as soon as the dialog closes.
        /// </summary>
        private void OnOk(object sender, EventArgs e)
        {
            EmberHelper.EmberTimeout = (int)numericTimeout.Value;
            EmberHelper.BufferSize = (int)numericBufferSize.Value;
            EmberHelper.Slot = (byte)numericSlot.Value;
            EmberHelper.DynamicLoading = (int)numericDynamicLoading.Value;
            EmberHelper.ShowDescription = checkShowDescription.Checked;
            EmberHelper.IgnoreMatrices = checkIgnoreMatrices.Checked;
            // The Ember+ library keeps its own IgnoreMatrices flag, so it is copied here as well
            // as into EmberHelper.
            Lawo.EmberPlusSharp.Model.EmberOption.IgnoreMatrices = EmberHelper.IgnoreMatrices;

            // Saved under the names MainForm.OnLoad reads. Slot is widened to int and booleans
            // become 1 or 0, so every call passes an int.
            MainForm.SaveRegistry("Timeout", EmberHelper.EmberTimeout);
            MainForm.SaveRegistry("BufferSize", EmberHelper.BufferSize);
            MainForm.SaveRegistry("Slot", (int)EmberHelper.Slot);
            MainForm.SaveRegistry("DynamicLoading", EmberHelper.DynamicLoading);
            MainForm.SaveRegistry("ShowDescription", EmberHelper.ShowDescription ? 1 : 0);
            MainForm.SaveRegistry("IgnoreMatrices", EmberHelper.IgnoreMatrices ? 1 : 0);
        }
    }
}
