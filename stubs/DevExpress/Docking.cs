// Stand-in for DevExpress WinForms (not the real library): dock panel with header buttons, tabbed documents.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;

namespace DevExpress.XtraTab
{
    public enum ClosePageButtonShowMode { Default, InActiveTabPageHeader, InAllTabPageHeaders, InActiveTabPageHeaderAndOnMouseHover }
}

namespace DevExpress.XtraBars.Docking2010
{
    public enum HorizontalImageLocation { Default, BeforeText, AfterText }
    public enum ButtonStyle { PushButton, CheckButton }

    public class ButtonProperties
    {
        public string Caption { get; set; }
        public bool Checked { get; set; }
        public object Tag { get; set; }
        public ButtonStyle Style { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
    }

    public interface IButton
    {
        ButtonProperties Properties { get; }
    }

    public class ButtonEventArgs : EventArgs
    {
        public ButtonEventArgs(IButton button) { Button = button; }
        public IButton Button { get; }
    }

    public delegate void ButtonEventHandler(object sender, ButtonEventArgs e);

    /// <summary>Hosts its view's documents in the container control.</summary>
    public class DocumentManager : Component, ISupportInitialize
    {
        private BaseView view;

        public DocumentManager() { }
        public DocumentManager(IContainer container) { container?.Add(this); }

        public ContainerControl ContainerControl { get; set; }
        /// <summary>
        /// Stored only; this stub merges no ribbons or bars.
        /// </summary>
        public RibbonAndBarsMergeStyle RibbonAndBarsMergeStyle { get; set; }
        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public BaseView View
        {
            get => view;
            set { view = value; if (view != null) view.Manager = this; }
        }

        public event DocumentEventHandler DocumentActivate;

        internal void RaiseDocumentActivate(BaseDocument document) => DocumentActivate?.Invoke(this, new DocumentEventArgs(document));

        public void BeginInit() { }

        /// <summary>Places the view's control in the container, filling what its docked controls leave.</summary>
        public void EndInit()
        {
            if (ContainerControl == null || View == null || View.ViewControl.Parent != null) return;
            ContainerControl.Controls.Add(View.ViewControl);
            View.ViewControl.BringToFront();
        }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views
{
    public enum RibbonAndBarsMergeStyle { Default, Always, Never, WhenNotFloating }

    public class BaseDocument
    {
        internal BaseDocument(Control control) { Control = control; }
        public Control Control { get; }
        internal TabPage Page { get; set; }
        public string Caption => Control.Text;
    }

    public class DocumentEventArgs : EventArgs
    {
        public DocumentEventArgs(BaseDocument document) { Document = document; }
        public BaseDocument Document { get; }
    }

    public class DocumentCancelEventArgs : CancelEventArgs
    {
        public DocumentCancelEventArgs(BaseDocument document) { Document = document; }
        public BaseDocument Document { get; }
    }

    public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);
    public delegate void DocumentCancelEventHandler(object sender, DocumentCancelEventArgs e);

    public abstract class BaseView : Component, ISupportInitialize
    {
        public DocumentManager Manager { get; internal set; }
        internal abstract Control ViewControl { get; }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
    public class DocumentGroupProperties
    {
        /// <summary>
        /// Held but never read. This stub shows one close button for the active document, to the
        /// right of the tabs, whatever the mode. DevExpress places close buttons in the page
        /// headers as the mode says.
        /// </summary>
        public DevExpress.XtraTab.ClosePageButtonShowMode ClosePageButtonShowMode { get; set; }
    }

    public class DockingContainer
    {
        public object Element { get; set; }
    }

    /// <summary>A tab control: one tab a document, with a close button ("×", right of the tabs) that closes the active one.</summary>
    public class TabbedView : BaseView
    {
        private readonly Panel host = new Panel { Dock = DockStyle.Fill };
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly Button closeButton = new Button { Text = "×", Size = new Size(22, 20), Visible = false };

        public TabbedView()
        {
            host.Controls.Add(tabs);
            host.Controls.Add(closeButton);
            closeButton.BringToFront();
            host.Resize += (s, e) => closeButton.Location = new Point(host.Width - closeButton.Width - 2, 0);
            closeButton.Click += (s, e) => { if (ActiveDocument != null) Close(ActiveDocument); };
            tabs.SelectedIndexChanged += (s, e) => Activate(tabs.SelectedTab?.Tag as BaseDocument);
        }

        public TabbedView(IContainer container) : this() { container?.Add(this); }

        public DocumentGroupProperties DocumentGroupProperties { get; } = new DocumentGroupProperties();
        public DockingContainer RootContainer { get; } = new DockingContainer();
        public List<BaseDocument> Documents { get; } = new List<BaseDocument>();
        public BaseDocument ActiveDocument { get; private set; }
        internal override Control ViewControl => host;

        public event DocumentCancelEventHandler DocumentClosing;

        /// <summary>Adds a tab captioned with the control's Text, holding the control.</summary>
        public BaseDocument AddDocument(Control control)
        {
            var document = new BaseDocument(control);
            document.Page = new TabPage(control.Text) { Tag = document };
            control.TextChanged += (s, e) => document.Page.Text = control.Text;
            control.Dock = DockStyle.Fill;
            Documents.Add(document);
            // The page goes in first, so a first document is active before its control loads.
            tabs.TabPages.Add(document.Page);
            document.Page.Controls.Add(control);
            closeButton.Visible = true;
            return document;
        }

        public void ActivateDocument(Control control)
        {
            var document = Documents.Find(d => d.Control == control);
            if (document == null) return;
            // Activated before its page is shown, so the control loads after DocumentActivate.
            Activate(document);
            tabs.SelectedTab = document.Page;
        }

        /// <summary>What the close button does: raises DocumentClosing and, unless cancelled, removes
        /// the tab and disposes the control.</summary>
        public bool Close(BaseDocument document)
        {
            var e = new DocumentCancelEventArgs(document);
            DocumentClosing?.Invoke(this, e);
            if (e.Cancel) return false;
            Documents.Remove(document);
            if (ActiveDocument == document) ActiveDocument = null;
            tabs.TabPages.Remove(document.Page);
            document.Control.Dispose();
            document.Page.Dispose();
            closeButton.Visible = Documents.Count > 0;
            Activate(tabs.SelectedTab?.Tag as BaseDocument);
            return true;
        }

        private void Activate(BaseDocument document)
        {
            if (document == null || document == ActiveDocument) return;
            ActiveDocument = document;
            Manager?.RaiseDocumentActivate(document);
        }
    }
}

namespace DevExpress.XtraBars.Docking
{
    public enum DockingStyle { Float, Top, Bottom, Left, Right, Fill }
    public enum DockVisibility { Visible, Hidden, AutoHide }

    public class ControlContainer : Panel
    {
        public ControlContainer() { Dock = DockStyle.Fill; }
    }

    /// <summary>Shows its panels docked along its edge, as high as the panel's OriginalSize (200 if unset).</summary>
    public class AutoHideContainer : Panel
    {
        /// <summary>
        /// Here the panel stays fully shown at that height. A DevExpress auto-hide container shows
        /// only a tab for it until the user brings it out.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            foreach (Control control in Controls)
                if (control is DockPanel panel) Height = panel.OriginalSize.Height > 0 ? panel.OriginalSize.Height : 200;
        }
    }

    public class CustomHeaderButton : IButton
    {
        public CustomHeaderButton(string caption, string imageUri, HorizontalImageLocation imageLocation, ButtonStyle style,
            string toolTip, bool visible, int visibleIndex, bool enabled, SuperToolTip superTip, bool useCaption,
            bool isChecked, bool useImage, SerializableAppearanceObject appearance, object image, object tag, int groupIndex)
        {
            // Only these properties are kept. The image, image location, tool tip text,
            // use-caption, use-image, appearance and group arguments are dropped, so buttons here
            // show captions only, unlike DevExpress header buttons, which can show images.
            Properties = new ButtonProperties
            {
                Caption = caption, Style = style, Visible = visible, Enabled = enabled, SuperTip = superTip,
                Checked = isChecked, Tag = tag,
            };
        }

        public ButtonProperties Properties { get; }
    }

    public class CustomHeaderButtonCollection : List<IButton> { }

    /// <summary>A panel with a caption bar that shows its Text and its custom header buttons.</summary>
    public class DockPanel : Panel
    {
        private readonly ToolTip toolTip = new ToolTip { ShowAlways = true };
        private FlowLayoutPanel buttons;

        /// <summary>
        /// The hidden Dock, SavedDock and Visibility are stored but never used for layout: the
        /// panel always fills its parent and never auto-hides. A DevExpress dock panel docks to the
        /// chosen side or slides out when auto-hidden.
        /// </summary>
        public DockPanel() { base.Dock = DockStyle.Fill; }

        public CustomHeaderButtonCollection CustomHeaderButtons { get; } = new CustomHeaderButtonCollection();
        public new DockingStyle Dock { get; set; }
        public Guid ID { get; set; }
        public Image Image { get; set; }
        public Size OriginalSize { get; set; }
        public DockingStyle SavedDock { get; set; }
        public int SavedIndex { get; set; }
        public string TabText { get; set; }
        public DockVisibility Visibility { get; set; }

        public event ButtonEventHandler CustomButtonClick;
        public event ButtonEventHandler CustomButtonChecked;
        public event ButtonEventHandler CustomButtonUnchecked;

        /// <summary>What a click on a header button does: a push button raises CustomButtonClick, a
        /// check button flips Checked and raises CustomButtonChecked or CustomButtonUnchecked.</summary>
        public void PerformClick(IButton button)
        {
            var e = new ButtonEventArgs(button);
            if (button.Properties.Style == ButtonStyle.CheckButton)
            {
                button.Properties.Checked = !button.Properties.Checked;
                (button.Properties.Checked ? CustomButtonChecked : CustomButtonUnchecked)?.Invoke(this, e);
            }
            else
                CustomButtonClick?.Invoke(this, e);
            ShowButtons();
        }

        /// <summary>The caption bar is built when shown, after the designer code has added the buttons.</summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (buttons != null) return;
            var header = new Panel { Dock = DockStyle.Top, Height = 28, BackColor = SystemColors.ControlDark };
            buttons = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, WrapContents = false };
            foreach (var button in CustomHeaderButtons)
            {
                var b = button;
                var control = new Button { AutoSize = true, Margin = new Padding(2, 1, 2, 1), Tag = b, BackColor = SystemColors.Control };
                control.Click += (s, e) => PerformClick(b);
                if (b.Properties.SuperTip != null) toolTip.SetToolTip(control, b.Properties.SuperTip.ToString());
                buttons.Controls.Add(control);
            }
            header.Controls.Add(new Label { Text = Text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(Font, FontStyle.Bold) });
            header.Controls.Add(buttons);
            Controls.Add(header);
            ShowButtons();
        }

        private void ShowButtons()
        {
            if (buttons == null) return;
            foreach (Button control in buttons.Controls)
            {
                var properties = ((IButton)control.Tag).Properties;
                control.Text = properties.Caption;
                control.Visible = properties.Visible;
                control.Enabled = properties.Enabled;
                // A checked button is shown flat and highlighted.
                control.FlatStyle = properties.Checked ? FlatStyle.Flat : FlatStyle.Standard;
                control.BackColor = properties.Checked ? SystemColors.ControlLightLight : SystemColors.Control;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) toolTip.Dispose();
            base.Dispose(disposing);
        }
    }

    public class DockManager : Component, ISupportInitialize
    {
        public DockManager() { }
        public DockManager(IContainer container) { container?.Add(this); }

        public List<AutoHideContainer> AutoHideContainers { get; } = new List<AutoHideContainer>();
        public ContainerControl Form { get; set; }
        public List<string> TopZIndexControls { get; } = new List<string>();

        /// <summary>
        /// Empty here. This stub lays out no panels, and Form, AutoHideContainers and
        /// TopZIndexControls are only held, whereas the DevExpress dock manager arranges its panels
        /// on the form.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }
}
