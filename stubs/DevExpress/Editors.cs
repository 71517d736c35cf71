// Stand-in for DevExpress WinForms (not the real library): editors and repository items on plain WinForms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// XtraMessageBox.Show here opens a plain WinForms MessageBox, not the skinned message box
    /// DevExpress shows.
    /// </summary>
    public class XtraUserControl : UserControl { }

    public static class XtraMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string text) => MessageBox.Show(owner, text);
    }

    /// <summary>A multi-line text editor: one TextBox fills it.</summary>
    public class MemoEdit : Control
    {
        private readonly TextBox textBox = new TextBox { Multiline = true, Dock = DockStyle.Fill };

        public MemoEdit()
        {
            Properties = new RepositoryItemMemoEdit(this);
            Controls.Add(textBox);
        }

        public RepositoryItemMemoEdit Properties { get; }
        /// <summary>
        /// MenuManager is stored but never read in this stub; DevExpress uses it to give the
        /// editor's context menu its bar manager's look.
        /// </summary>
        public object MenuManager { get; set; }

        public override string Text
        {
            get => textBox.Text;
            set => textBox.Text = value;
        }

        internal TextBox TextBox => textBox;

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (Properties.Appearance.Font != null) textBox.Font = Properties.Appearance.Font;
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>A MemoEdit's properties, passed on to its text box.</summary>
    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        private readonly MemoEdit owner;

        internal RepositoryItemMemoEdit(MemoEdit owner) { this.owner = owner; }

        public bool AcceptsTab { get => owner.TextBox.AcceptsTab; set => owner.TextBox.AcceptsTab = value; }
        public bool AllowFocused { get => owner.TextBox.TabStop; set => owner.TextBox.TabStop = value; }
        public new bool ReadOnly { get => owner.TextBox.ReadOnly; set => owner.TextBox.ReadOnly = value; }
        public ScrollBars ScrollBars { get => owner.TextBox.ScrollBars; set => owner.TextBox.ScrollBars = value; }
        public bool WordWrap { get => owner.TextBox.WordWrap; set => owner.TextBox.WordWrap = value; }
    }
}
