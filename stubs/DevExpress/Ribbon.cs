// Stand-in for DevExpress WinForms (not the real library): ribbon form, ribbon and status bar on plain WinForms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars.Ribbon
{
    public enum RibbonMdiMergeStyle { Default, Always, Never, OnlyWhenMaximized }
    public enum RibbonControlStyle { Default, Office2007, Office2010, Windows7, Office2013, TabletOffice, OfficeUniversal }
    public enum RibbonQuickAccessToolbarLocation { Default, Above, Below, Hidden }

    /// <summary>A form with a ribbon and a status bar; HtmlText is its caption.</summary>
    public class RibbonForm : Form
    {
        /// <summary>
        /// The value becomes the plain window caption, so any formatting tags appear as literal
        /// text, while DevExpress renders its HTML-like tags in the ribbon form's caption.
        /// </summary>
        public string HtmlText
        {
            get => Text;
            set => Text = value;
        }

        public RibbonControl Ribbon { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
    }

    public class RibbonPageGroup
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public bool ShowCaptionButton { get; set; }
        public bool AllowTextClipping { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public class RibbonPage
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public List<RibbonPageGroup> Groups { get; } = new List<RibbonPageGroup>();
    }

    /// <summary>Shows its pages as tabs, each group as a captioned box of working item controls.</summary>
    public class RibbonControl : Control, ISupportInitialize
    {
        private readonly TabControl pages = new TabControl { Dock = DockStyle.Fill };
        private readonly ToolTip toolTip = new ToolTip { ShowAlways = true };

        public RibbonControl()
        {
            Dock = DockStyle.Top;
            Manager.Items.Add(ExpandCollapseItem);
            Controls.Add(pages);
        }

        /// <summary>The manager that holds the ribbon's items.</summary>
        public BarManager Manager { get; } = new BarManager();
        public BarItems Items => Manager.Items;
        public BarItem ExpandCollapseItem { get; } = new BarButtonItem();
        public int MaxItemId { get; set; }
        public RibbonMdiMergeStyle MdiMergeStyle { get; set; }
        public List<RibbonPage> Pages { get; } = new List<RibbonPage>();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        /// <summary>
        /// RibbonStyle, ShowApplicationButton and ToolbarLocation are stored but change nothing in
        /// this stub; in DevExpress they change the ribbon's style, the application button and
        /// where the quick access toolbar sits.
        /// </summary>
        public RibbonControlStyle RibbonStyle { get; set; }
        public DefaultBoolean ShowApplicationButton { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
        public RibbonQuickAccessToolbarLocation ToolbarLocation { get; set; }

        public void BeginInit() { }

        /// <summary>
        /// Tabs are built only from the pages and groups present when EndInit runs, so pages,
        /// groups or links added afterwards are not shown here, unlike the DevExpress ribbon, which
        /// updates as they are added.
        /// </summary>
        public void EndInit()
        {
            pages.TabPages.Clear();
            foreach (var page in Pages)
            {
                var strip = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
                foreach (var group in page.Groups) strip.Controls.Add(CreateGroup(group));
                var tab = new TabPage(page.Text);
                tab.Controls.Add(strip);
                pages.TabPages.Add(tab);
            }
        }

        /// <summary>Tooltips are taken when shown, after the owner's constructor has finished its tips.</summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            SetTips(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) toolTip.Dispose();
            base.Dispose(disposing);
        }

        private void SetTips(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                var tip = (control.Tag as BarItem)?.SuperTip ?? (control.Tag as RibbonPageGroup)?.SuperTip;
                if (tip != null) toolTip.SetToolTip(control, tip.ToString());
                SetTips(control);
            }
        }

        /// <summary>A group is a box of columns; a link that begins a group starts a new column.</summary>
        private static Control CreateGroup(RibbonPageGroup group)
        {
            var columns = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Location = new Point(4, 16) };
            FlowLayoutPanel column = null;
            foreach (var link in group.ItemLinks)
            {
                if (column == null || link.BeginGroup)
                {
                    column = new FlowLayoutPanel { AutoSize = true, WrapContents = false, FlowDirection = FlowDirection.TopDown };
                    columns.Controls.Add(column);
                }
                column.Controls.Add(ItemControls.Create(link.Item));
            }
            var box = new GroupBox { Text = group.Text, Tag = group };
            box.Controls.Add(columns);
            var size = columns.GetPreferredSize(Size.Empty);
            int captionWidth = TextRenderer.MeasureText(group.Text ?? "", box.Font).Width + 16;
            box.Size = new Size(Math.Max(size.Width + 8, captionWidth), 110);
            return box;
        }
    }

    /// <summary>Shows its links in a strip along the bottom of the form: a Spring item fills, Right items go right.</summary>
    public class RibbonStatusBar : Control
    {
        private bool built;

        public RibbonStatusBar() { Dock = DockStyle.Bottom; }

        public RibbonControl Ribbon { get; set; }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // The strip is built once, the first time the control is created, so links added to
            // ItemLinks later never appear, whereas the DevExpress status bar shows them as they
            // are added.
            if (built) return;
            built = true;
            Control fill = null;
            foreach (var link in ItemLinks)
            {
                var control = ItemControls.Create(link.Item);
                if ((link.Item as BarStaticItem)?.AutoSize == BarStaticItemSize.Spring)
                {
                    control.AutoSize = false;
                    control.Dock = DockStyle.Fill;
                    fill = control;
                }
                else
                    control.Dock = link.Item.Alignment == BarItemLinkAlignment.Right ? DockStyle.Right : DockStyle.Left;
                Controls.Add(control);
                control.BringToFront();
            }
            fill?.BringToFront();
        }
    }

    /// <summary>Makes the working control that shows a bar item and follows its changes.</summary>
    internal static class ItemControls
    {
        internal static Control Create(BarItem item)
        {
            switch (item)
            {
                case BarEditItem edit: return CreateEdit(edit);
                // A skin gallery is shown as a list box of skin names, not the DevExpress gallery
                // of skin previews.
                case SkinRibbonGalleryBarItem gallery: return CreateGallery(gallery);
                case BarStaticItem text:
                    var label = new Label { AutoSize = true, Text = text.Caption, Tag = text, Padding = new Padding(4, 3, 4, 0) };
                    Watch(item, label, () => label.Text = text.Caption);
                    return label;
                default:
                    return CreateButton(item);
            }
        }

        /// <summary>Runs update on the control's thread whenever the item changes, until the control is disposed.</summary>
        private static void Watch(BarItem item, Control control, Action update) =>
            Watch(control, update, h => item.Changed += h, h => item.Changed -= h);

        /// <summary>Runs update on the control's thread whenever the event is raised, until the control is disposed.</summary>
        private static void Watch(Control control, Action update, Action<EventHandler> subscribe, Action<EventHandler> unsubscribe)
        {
            EventHandler handler = (s, e) =>
            {
                if (control.IsDisposed) return;
                if (control.InvokeRequired) control.BeginInvoke(update);
                else update();
            };
            subscribe(handler);
            control.Disposed += (s, e) => unsubscribe(handler);
        }

        private static FlowLayoutPanel Row(params Control[] controls)
        {
            var row = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0) };
            row.Controls.AddRange(controls);
            return row;
        }

        /// <summary>A button raising ItemClick; the DropDown style adds an arrow that opens the drop-down menu.</summary>
        private static Control CreateButton(BarItem item)
        {
            var button = new Button { AutoSize = true, Text = item.Caption, Tag = item, Margin = new Padding(3, 3, 0, 3) };
            button.Click += (s, e) => item.PerformClick();
            Watch(item, button, () => button.Text = item.Caption);
            var dropDown = item as BarButtonItem;
            if (dropDown?.ButtonStyle != BarButtonStyle.DropDown || dropDown.DropDownControl == null) return button;
            var arrow = new Button { Text = "▼", Width = 22, Tag = dropDown.DropDownControl, Margin = new Padding(0, 3, 3, 3) };
            arrow.Click += (s, e) => dropDown.DropDownControl.ShowPopup(arrow.PointToScreen(new Point(0, arrow.Height)));
            return Row(button, arrow);
        }

        /// <summary>A caption and a text box (prompt while empty) or a numeric box (limits), EditValue kept in sync both ways.</summary>
        private static Control CreateEdit(BarEditItem item)
        {
            var caption = new Label { Text = item.Caption, Width = 40, Height = 24, TextAlign = ContentAlignment.MiddleLeft };
            Control editor;
            if (item.Edit is RepositoryItemSpinEdit spin)
            {
                bool limited = spin.MinValue != spin.MaxValue;
                var box = new NumericUpDown
                {
                    Minimum = limited ? spin.MinValue : decimal.MinValue,
                    Maximum = limited ? spin.MaxValue : decimal.MaxValue,
                    DecimalPlaces = spin.IsFloatValue ? 2 : 0,
                };
                Action show = () => box.Value = Math.Min(box.Maximum, Math.Max(box.Minimum, Convert.ToDecimal(item.EditValue ?? 0m)));
                show();
                box.ValueChanged += (s, e) => { if (box.Value != Convert.ToDecimal(item.EditValue ?? 0m)) item.EditValue = box.Value; };
                Watch(item, box, show);
                editor = box;
            }
            else
            {
                // Every editor that is not a spin edit, a combo box included, gets a plain text
                // box with no drop-down list, while DevExpress shows a drop-down of the combo
                // box's Items.
                var box = new PromptTextBox((item.Edit as RepositoryItemTextEdit)?.NullValuePrompt) { Value = item.EditValue as string ?? "" };
                box.TextChanged += (s, e) => { if (box.Value != (item.EditValue?.ToString() ?? "")) item.EditValue = box.Value; };
                Watch(item, box, () => box.Value = item.EditValue?.ToString() ?? "");
                editor = box;
            }
            editor.Width = item.EditWidth > 0 ? item.EditWidth : 120;
            editor.Tag = item;
            return Row(caption, editor);
        }

        /// <summary>Lists the skin names; a pick sets the default look-and-feel's SkinName, which is shown selected.</summary>
        private static Control CreateGallery(SkinRibbonGalleryBarItem item)
        {
            var list = new ListBox { Width = 170, Height = 80, IntegralHeight = false, Tag = item };
            list.Items.AddRange(SkinRibbonGalleryBarItem.SkinNames);
            bool showing = false;
            Action show = () =>
            {
                showing = true;
                list.SelectedIndex = list.Items.IndexOf(UserLookAndFeel.Default.SkinName);
                showing = false;
            };
            show();
            list.SelectedIndexChanged += (s, e) =>
            {
                if (!showing && list.SelectedItem != null) UserLookAndFeel.Default.SkinName = (string)list.SelectedItem;
            };
            Watch(list, show, h => UserLookAndFeel.Default.StyleChanged += h, h => UserLookAndFeel.Default.StyleChanged -= h);
            return list;
        }
    }

    /// <summary>A text box showing a grey prompt while it is empty and not focused; Value is the text without the prompt.</summary>
    internal class PromptTextBox : TextBox
    {
        private readonly string prompt;
        private bool setting;

        internal PromptTextBox(string prompt) { this.prompt = prompt; }

        internal bool ShowingPrompt { get; private set; }

        internal string Value
        {
            get => ShowingPrompt ? "" : Text;
            set
            {
                if (value != Value) Set(value, false);
                ShowPromptIfEmpty();
            }
        }

        private void Set(string text, bool isPrompt)
        {
            setting = true;
            ShowingPrompt = isPrompt;
            ForeColor = isPrompt ? SystemColors.GrayText : SystemColors.WindowText;
            Text = text;
            setting = false;
        }

        private void ShowPromptIfEmpty()
        {
            if (!ShowingPrompt && !Focused && Text.Length == 0 && !string.IsNullOrEmpty(prompt)) Set(prompt, true);
        }

        protected override void OnEnter(EventArgs e)
        {
            if (ShowingPrompt) Set("", false);
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            ShowPromptIfEmpty();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (setting) return;
            if (ShowingPrompt) Set(Text, false);
            base.OnTextChanged(e);
            ShowPromptIfEmpty();
        }
    }
}
