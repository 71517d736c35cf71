// Stand-in for DevExpress WinForms (not the real library): the TreeList's cell editor and its layout in the registry.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Microsoft.Win32;

namespace DevExpress.XtraTreeList
{
    public partial class TreeList
    {
        private RepositoryItem editorItem;
        private string editorText;

        /// <summary>The open cell editor, or null.</summary>
        public Control ActiveEditor { get; private set; }

        /// <summary>
        /// Opens the editor of the focused cell: ShowingEditor may cancel, CustomNodeCellEditForEditing
        /// picks the repository item (none: no editor), which gives the kind of control.
        /// </summary>
        private bool ShowEditor()
        {
            if (ActiveEditor != null || focusedNode == null || focusedColumn == null || !OptionsBehavior.Editable) return false;
            var showing = new CancelEventArgs();
            ShowingEditor?.Invoke(this, showing);
            if (showing.Cancel) return false;
            var args = new GetCustomNodeCellEditEventArgs(focusedNode, focusedColumn, focusedColumn.ColumnEdit);
            CustomNodeCellEditForEditing?.Invoke(this, args);
            var item = args.RepositoryItem;
            var text = Convert.ToString(GetNodeValue(focusedNode, focusedColumn));
            Control editor;
            if (!(item is RepositoryItemTextEdit)) return false;
            if (item.ReadOnly) editor = new TextBox { Text = text, ReadOnly = true };
            else if (item is RepositoryItemSpinEdit spin)
            {
                var mask = spin.Mask.EditMask ?? "";
                var upDown = new NumericUpDown
                {
                    DecimalPlaces = !spin.IsFloatValue ? 0 : mask.Length > 1 && int.TryParse(mask.Substring(1), out var places) ? Math.Min(places, 15) : 2,
                    Minimum = spin.MinValue == spin.MaxValue ? decimal.MinValue : spin.MinValue,
                    Maximum = spin.MinValue == spin.MaxValue ? decimal.MaxValue : spin.MaxValue,
                };
                decimal.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var value);
                upDown.Value = Math.Max(upDown.Minimum, Math.Min(upDown.Maximum, value));
                editor = upDown;
            }
            else if (item is RepositoryItemComboBox combo)
            {
                var box = new ComboBox { DropDownStyle = combo.TextEditStyle == TextEditStyles.DisableTextEditor ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown };
                box.Items.AddRange(combo.Items.ToArray());
                if (box.DropDownStyle == ComboBoxStyle.DropDown) box.Text = text;
                else
                {
                    // The list shows the cell's value even when it is none of the items, as the unchanged choice.
                    int index = combo.Items.FindIndex(i => Convert.ToString(i) == text);
                    if (index < 0 && text != "") box.Items.Insert(index = 0, text);
                    box.SelectedIndex = index;
                }
                editor = box;
            }
            else editor = new TextBox { Text = text };

            MakeVisible(focusedNode);
            var cell = ViewInfo.RowsInfo[focusedNode]?[focusedColumn];
            if (cell == null)
            {
                editor.Dispose();
                return false;
            }
            editorItem = item;
            editor.Bounds = cell.Bounds;
            editor.PreviewKeyDown += (s, e) => e.IsInputKey |= e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape;
            editor.KeyDown += (s, e) =>
            {
                if (e.KeyCode != Keys.Enter && e.KeyCode != Keys.Escape) return;
                e.Handled = e.SuppressKeyPress = true;
                CloseEditor(e.KeyCode == Keys.Enter);
            };
            editor.Leave += (s, e) => CloseEditor(false);
            Controls.Add(editor);
            ActiveEditor = editor;
            editorText = editor.Text;
            editor.Focus();
            return true;
        }

        /// <summary>
        /// Closes the editor; with post, a changed value goes through ValidatingEditor first (the text,
        /// or the number of a numeric editor) and the editor stays open when it is not valid.
        /// </summary>
        private void CloseEditor(bool post)
        {
            var editor = ActiveEditor;
            if (editor == null) return;
            if (post && !editorItem.ReadOnly && editor.Text != editorText)
            {
                object value = editor.Text;
                if (editor is NumericUpDown upDown)
                    value = decimal.TryParse(upDown.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out var number)
                        ? Math.Max(upDown.Minimum, Math.Min(upDown.Maximum, Math.Round(number, upDown.DecimalPlaces))) : upDown.Value;
                var args = new BaseContainerValidateEditorEventArgs(value);
                ValidatingEditor?.Invoke(this, args);
                if (!args.Valid || args.Cancel) return;
            }
            ActiveEditor = null;
            if (editor.ContainsFocus) Focus();
            Controls.Remove(editor);
            editor.Dispose();
            Changed();
        }

        private static RegistryKey OpenKey(string path, bool write)
        {
            const string user = @"HKEY_CURRENT_USER\";
            if (path.StartsWith(user, StringComparison.OrdinalIgnoreCase)) path = path.Substring(user.Length);
            return write ? Registry.CurrentUser.CreateSubKey(path) : Registry.CurrentUser.OpenSubKey(path);
        }

        /// <summary>Writes each named column's width, visible index and visibility as one value under the key.</summary>
        public void SaveLayoutToRegistry(string path, OptionsLayoutTreeList options)
        {
            using (var key = OpenKey(path, true))
                foreach (var column in Columns.Where(c => !string.IsNullOrEmpty(c.Name)))
                    key.SetValue(column.Name, $"{column.Width},{column.VisibleIndex},{column.Visible}");
        }

        /// <summary>Reads back what SaveLayoutToRegistry wrote; a missing key or value changes nothing.</summary>
        public void RestoreLayoutFromRegistry(string path, OptionsLayoutTreeList options)
        {
            using (var key = OpenKey(path, false))
            {
                if (key == null) return;
                foreach (var column in Columns.Where(c => !string.IsNullOrEmpty(c.Name)))
                {
                    var parts = (key.GetValue(column.Name) as string)?.Split(',');
                    if (parts?.Length != 3) continue;
                    column.Width = int.Parse(parts[0]);
                    column.VisibleIndex = int.Parse(parts[1]);
                    column.Visible = bool.Parse(parts[2]);
                }
            }
            Changed();
        }
    }
}
