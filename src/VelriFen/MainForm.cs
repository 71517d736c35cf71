/*
 * Hosts the main ribbon window, which opens one tabbed EmberPathSelector document per provider
 * connection and passes it callbacks for status text and log output. On load it reads Ember
 * settings, the skin and the most-recently-used provider list from a per-user registry key, and on
 * closing it writes the skin and that list back. Console writer events reach the log panel only
 * while the static logging flag is on. The recent-provider list is static and shared:
 * AddMRUProvider fills it, and the drop-down menu is rebuilt from it each time it opens.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Linq;

using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraEditors.Controls;

using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010;
using DevExpress.LookAndFeel;
using DevExpress.Utils.Behaviors;
using DevExpress.Utils.Behaviors.Common;
using DevExpress.XtraBars.Behaviors;

using VelriFen.Ember;

#endregion

namespace VelriFen
{
    public class MainForm : RibbonForm
    {
        #region Private Members

        /// <summary>
        /// Source of console output, subscribed in the constructor and unsubscribed and cleared in
        /// OnClosing, so no events arrive after the form starts closing.
        /// </summary>
        private ConsoleWriter _consoleWriter;
        /// <summary>
        /// The plain TextBox inside memoEditLogging; all log appends and line trimming go through
        /// it rather than through the MemoEdit.
        /// </summary>
        private System.Windows.Forms.TextBox _textBox;
        private System.ComponentModel.IContainer components;

        #endregion

        #region Properties

        /// <summary>
        /// Static, so it is read by every handler in the process; only the LOGGING header button
        /// toggles it, and it starts off.
        /// </summary>
        internal static bool IsLogging = false;
        /// <summary>
        /// Most recent entry first, at most 15 entries of the form host:port/name, with no
        /// duplicates.
        /// </summary>
        private static List<string> MRUProviders = new List<string>(15);

        #endregion

        #region Constructor

        public MainForm( ConsoleWriter consoleWriter )
        {
            InitializeComponent();

            this._consoleWriter = consoleWriter;
            // get the embedded text box of our memoedit control
            foreach ( Control control in memoEditLogging.Controls )
            {
                // If several TextBox children existed, the last one found would win.
                if ( control is System.Windows.Forms.TextBox )
                {
                    this._textBox = (System.Windows.Forms.TextBox)control;
                }
            }
            // A null writer is allowed; the form then shows only what viewers log through
            // AddLogText.
            if ( this._consoleWriter != null )
            {
                this._consoleWriter.WriteEvent += consoleWriter_WriteEvent;
                this._consoleWriter.WriteLineEvent += consoleWriter_WriteLineEvent;
            }
            // The About tooltip's third item holds the version text; any exception, for example if
            // that item is missing or of another type, is swallowed and the designer text stays.
            try {
                ((DevExpress.Utils.ToolTipItem)iAbout.SuperTip.Items[2]).Text = "v" + this.ProductVersion;
            } catch {
            }
        }



        #endregion

        #region Form Load / Close Event 

        private void OnLoad(object sender, EventArgs e)
        {
            object val;
            // Each default is the current EmberHelper value, so a missing key leaves the setting
            // unchanged; GetRegistry returns null on failure, and the is-int check skips values of
            // other types.
            val = GetRegistry("Timeout", Ember.EmberHelper.EmberTimeout);
            if (val != null && val is int) Ember.EmberHelper.EmberTimeout = Convert.ToInt32(val);
            val = GetRegistry("BufferSize", Ember.EmberHelper.BufferSize);
            if (val != null && val is int) Ember.EmberHelper.BufferSize = Convert.ToInt32(val);
            val = GetRegistry("Slot", (int)Ember.EmberHelper.Slot);
            if (val != null && val is int) Ember.EmberHelper.Slot = Convert.ToByte(val);
            val = GetRegistry("DynamicLoading", 1);
            if (val != null && val is int) Ember.EmberHelper.DynamicLoading = (int)val;
            val = GetRegistry("ShowDescription", 0);
            if (val != null && val is int) Ember.EmberHelper.ShowDescription = ((int)val == 1);
            val = GetRegistry("IgnoreMatrices", 0);
            if (val != null && val is int) Ember.EmberHelper.IgnoreMatrices = ((int)val == 1);
            // Copies the flag into the library option so that model handling follows the stored
            // choice.
            Lawo.EmberPlusSharp.Model.EmberOption.IgnoreMatrices = VelriFen.Ember.EmberHelper.IgnoreMatrices;
            string skin = GetRegistry("SkinName", string.Empty) as string;
            if (!string.IsNullOrEmpty(skin)) defaultLookAndFeel.LookAndFeel.SkinName = skin;

            // Keys "1" to "15" hold the list in order; reading stops at the first missing or empty
            // key, so a gap hides every later entry.
            for (int i = 1; i <= 15; i++)
            {
                string mru = GetRegistry(i.ToString(), string.Empty) as string;
                if (string.IsNullOrEmpty(mru)) break;
                MRUProviders.Add(mru);
            }
        }


        private void OnClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            SaveRegistry("SkinName", defaultLookAndFeel.LookAndFeel.SkinName);
            int i = 1;
            // Writes at most 15 entries, under the same keys OnLoad reads.
            foreach (string mru in MRUProviders)
            {
                SaveRegistry(i.ToString(), mru);
                i++;
                if (i>15) break;
            }

            if (this._consoleWriter != null)
            {
                this._consoleWriter.WriteEvent -= consoleWriter_WriteEvent;
                this._consoleWriter.WriteLineEvent -= consoleWriter_WriteLineEvent;
                this._consoleWriter = null;
            }
        }

        internal static void SaveRegistry(string key, object value)
        {
            try {
                // CreateSubKey opens the key or creates it if absent; any registry error is
                // swallowed, so settings are silently not saved.
                using( Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("VelriFen Ember+ Viewer"))
                {
                    rk.SetValue(key, value);
                }
            } catch {
            }
        }


        internal static object GetRegistry(string key, object defaultValue)
        {
            try {
                using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("VelriFen Ember+ Viewer"))
                {
                    // Returns defaultValue when the name is absent, and null only when the
                    // registry access throws.
                    return rk.GetValue(key, defaultValue);
                }
            } catch {

            }

            return null;
        }



        #endregion
        #region Ribbon / Navigation Methods

        /// <summary>
        /// Create new EmberPathSelector as Document in TabbedView and issue Connect for it
        /// </summary>

        private void CreateProviderViewer(string host, int port)
        {
            // SetStatusText and AddLogText are handed in as callbacks, so a viewer's status and
            // log text appear in this form's status bar and log panel.
            EmberPathSelector viewer = new EmberPathSelector(host, port, SetStatusText, AddLogText, Ember.EmberHelper.DynamicLoading, null);
            // The control name is the bare host, so two viewers on the same host with different
            // ports get the same name.
            viewer.Name = host;
            viewer.Text = string.Format("Provider {0}:{1}", host, port);
            viewer.ShowDescription = Ember.EmberHelper.ShowDescription;

            tabbedView.AddDocument(viewer);
            tabbedView.ActivateDocument(viewer);

        }

        /// <summary>
        /// opens a new EmberPathSelector in TabbedView and starts to connect to the given provider in <iHost>:<iPort>
        /// </summary>
        private void OnConnectProvider(object sender, ItemClickEventArgs e)
        {
            //Create a new Viewer
            string host = iHost.EditValue as string;
            // An empty host field falls back to localhost; the port editor is limited to 1..65535
            // and starts at 9000.
            if (string.IsNullOrEmpty(host)) host = "localhost";
            int port = System.Convert.ToInt32(iPort.EditValue);

            CreateProviderViewer(host, port);
        }


        private void SetStatusText(string text)
        {
            barStaticItemStatus.Caption = text;
        }


        private void tabbedView_DocumentClosing(object sender, DocumentCancelEventArgs e)
        {
            // Lets the viewer shut down its connection before its tab goes away.
            if (e.Document != null && e.Document.Control is EmberPathSelector)
            {
                ((VelriFen.EmberPathSelector)e.Document.Control).Closing(true);
            }
        }

        /// <summary>
        /// Any tab activation resets the status bar to the default text, replacing the last message
        /// from a viewer.
        /// </summary>
        private void documentManager_DocumentActivate(object sender, DocumentEventArgs e)
        {
            //set default status text
            SetStatusText("Ready! © 2017 cylero, John Doe, Germany.");
        }

        private void OnAbout(object sender, ItemClickEventArgs e)
        {
            Process.Start("http://www.velrifen.example");
        }

        private void OnConfig(object sender, ItemClickEventArgs e)
        {
            // The dialog is modal, so the EmberHelper settings it changes are in place when
            // ShowDialog returns; they are then pushed to every open, undisposed viewer, with a
            // try per document so one failure does not skip the rest.
            using (var dlg = new OptionsDialog())
            {
                dlg.ShowDialog(this);
                try
                {
                    foreach (BaseDocument bd in tabbedView.Documents)
                    {
                        try
                        {
                            if (bd.Control is EmberPathSelector && !bd.Control.IsDisposed)
                            {
                                ((EmberPathSelector)bd.Control).ShowDescription = VelriFen.Ember.EmberHelper.ShowDescription;
                            }
                        }
                        catch
                        { }
                    }
                }
                catch
                { }
            }
        }

        private void OnPrint(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Does nothing unless the active tab is a viewer; print errors are swallowed.
                if (tabbedView.ActiveDocument != null && tabbedView.ActiveDocument.Control is EmberPathSelector)
                {
                    ((EmberPathSelector)tabbedView.ActiveDocument.Control).DoPrint();
                }
            }
            catch { }
        }

        #endregion
        #region Logging Methods

        /// <summary>
        /// Both writer handlers drop text unless logging is on and the embedded TextBox was found.
        /// </summary>
        private void consoleWriter_WriteLineEvent(object sender, ConsoleWriterEventArgs e)
        {
            if (IsLogging && _textBox != null)
            {
                this.AddLogText(e.Value);
            }
        }

        private void consoleWriter_WriteEvent(object sender, ConsoleWriterEventArgs e)
        {
            if (IsLogging && _textBox != null)
            {
                this.AddLogText(e.Value);
            }
        }

        /// <summary>
        /// write log
        /// </summary>
        private void AddLogText(string text)
        {
            // write console output 
            if (this.InvokeRequired)
                this.Invoke((MethodInvoker)(() =>
                {
                    _textBox.AppendText(text);
                    CheckMaxLines();
                }));
            else if (this.IsHandleCreated)
            {
                _textBox.AppendText(text);
                CheckMaxLines();
            }
        }

        private void CheckMaxLines()
        {
            // Keeps the log bounded: past 6000 lines the oldest 1000 are removed, so 6001 lines
            // become 5001.
            if (_textBox.Lines.Length > 6000)
            {
                var lines = _textBox.Lines.Skip(1000);
                _textBox.Lines = lines.ToArray();
            }
        }

        private void dockPanelLogging_CustomButtonClick(object sender, DevExpress.XtraBars.Docking2010.ButtonEventArgs e)
        {
            // The same handler serves click, checked and unchecked events; the button's Tag, CLEAR
            // or LOGGING, selects the action.
            if ((e.Button.Properties.Tag as string) == "CLEAR")
            {
                this.memoEditLogging.ResetText();
            }
            else if ((e.Button.Properties.Tag as string) == "LOGGING")
            {
                // The check state is read after the toggle, so the caption names the action the
                // next click will perform.
                if (e.Button.Properties.Checked)
                {
                    VelriFen.MainForm.IsLogging = true;
                    e.Button.Properties.Caption = "Disable Logging";
                }
                else
                {
                    VelriFen.MainForm.IsLogging = false;
                    e.Button.Properties.Caption = "Enable Logging";
                }
            }
        }

        #endregion

        #region MRU

        public static void AddMRUProvider(string host, int port, string name)
        {
            string mru = string.Format("{0}:{1}/{2}", host, port, name);
            // A new entry goes to the front and the list is cut back to 15; an existing entry is
            // only moved to the front, so the count does not change.
            if (!MRUProviders.Contains(mru))
            {
                MRUProviders.Insert(0, mru);
                while (MRUProviders.Count > 15)
                {
                    MRUProviders.RemoveAt(15);
                }
            }
            else
            {
                MRUProviders.Remove(mru);
                MRUProviders.Insert(0, mru);
            }
            
        }

        public static string GetMRUProvider(string mru, out string host, out int port)
        {
            string name = string.Empty;

            host = string.Empty;
            port = 9000;
            string[] parts = mru.Split(new char[] { ':', '/' });
            if (parts != null && parts.Length == 3)
            {
                name = parts[2];
                host = parts[0];
                int.TryParse(parts[1], out port);
            }
            return name;
        }

        /// <summary>
        /// The menu is rebuilt on each open and emptied on close, so it always reflects the current
        /// static list.
        /// </summary>
        private void popupMenuAddProvider_BeforePopup(object sender, CancelEventArgs e)
        {
            BuildPopupProviderLinks();
        }

        private void popupMenuAddProvider_CloseUp(object sender, EventArgs e)
        {
            ClearPopupProviderLinks();
        }

        private void BuildPopupProviderLinks()
        {
            ClearPopupProviderLinks();
            foreach (string mru in MRUProviders)
            {
                BarButtonItem barProvider = new DevExpress.XtraBars.BarButtonItem();
                barProvider.Caption = mru;
                // The Tag carries the full host:port/name string that OnConnect parses back.
                barProvider.Tag = mru;
                barProvider.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(OnConnect);
                popupMenuAddProvider.AddItem(barProvider);
            }
        }

        private void ClearPopupProviderLinks()
        {
            // Walks backwards so removing items does not shift the indexes still to be visited;
            // each handler is detached and each item removed from its bar manager before the links
            // are cleared.
            for (int i = popupMenuAddProvider.ItemLinks.Count - 1; i >= 0; i--)
            {
                BarItemLink itemLink = popupMenuAddProvider.ItemLinks[i];
                BarButtonItem barProvider = itemLink.Item as BarButtonItem;
                if (barProvider != null)
                    barProvider.ItemClick -= new DevExpress.XtraBars.ItemClickEventHandler(OnConnect);
                itemLink.Manager.Items.Remove(itemLink.Item);
            }
            popupMenuAddProvider.ClearLinks();
        }

        private void OnConnect(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (e.Item != null && e.Item.Tag is string)
            {
                string host = string.Empty;
                int port = 0;
                GetMRUProvider((string)e.Item.Tag, out host, out port);
                // An entry that failed to parse leaves host empty, and then no viewer is opened.
                if (!string.IsNullOrEmpty(host))
                {
                    //Create a new Viewer
                    CreateProviderViewer(host, port);
                }
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the designer-created non-visual parts (popup menu, dock manager,
            // tabbed view, document manager, behavior manager, look-and-feel), which are released
            // here.
            if (disposing)
            {
                if (this.components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion // Dispose

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem1 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem1 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip2 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem2 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem2 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip3 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem3 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem3 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.Behaviors.Common.TimeFormatOptions timeFormatOptions = new DevExpress.Utils.Behaviors.Common.TimeFormatOptions();
            DevExpress.Utils.Behaviors.Common.DateFormatOptions dateFormatOptions = new DevExpress.Utils.Behaviors.Common.DateFormatOptions();
            DevExpress.Utils.SuperToolTip superToolTip4 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem4 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem4 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem5 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip5 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem6 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem5 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip6 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem7 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem6 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip7 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem8 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem7 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SuperToolTip superToolTip8 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem9 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.ToolTipItem toolTipItem8 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.Controls.SnapOptions snapOptions1 = new DevExpress.Utils.Controls.SnapOptions();
			this.ribbonControl = new DevExpress.XtraBars.Ribbon.RibbonControl();
			this.skinRibbonGalleryBarItem = new DevExpress.XtraBars.SkinRibbonGalleryBarItem();
			this.iConnectProvider = new DevExpress.XtraBars.BarButtonItem();
            this.popupMenuAddProvider = new DevExpress.XtraBars.PopupMenu( this.components );
			this.iHost = new DevExpress.XtraBars.BarEditItem();
			this.repositoryItemTextEditHost = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.iPort = new DevExpress.XtraBars.BarEditItem();
			this.repositoryItemSpinEditPort = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
			this.iClock = new DevExpress.XtraBars.BarStaticItem();
			this.barStaticItemStatus = new DevExpress.XtraBars.BarStaticItem();
			this.iAbout = new DevExpress.XtraBars.BarButtonItem();
			this.iConfig = new DevExpress.XtraBars.BarButtonItem();
			this.iPrint = new DevExpress.XtraBars.BarButtonItem();
			this.ribbonPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
			this.ribbonPageGroupNavigation = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.ribbonPageGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupConfig = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
			this.ribbonStatusBar = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
            this.dockManager = new DevExpress.XtraBars.Docking.DockManager( this.components );
            this.hideContainerBottom = new DevExpress.XtraBars.Docking.AutoHideContainer();
            this.dockPanelLogging = new DevExpress.XtraBars.Docking.DockPanel();
            this.dockPanel1_Container = new DevExpress.XtraBars.Docking.ControlContainer();
            this.memoEditLogging = new DevExpress.XtraEditors.MemoEdit();
            this.tabbedView = new DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView( this.components );
            this.documentManager = new DevExpress.XtraBars.Docking2010.DocumentManager( this.components );
            this.behaviorManager = new DevExpress.Utils.Behaviors.BehaviorManager( this.components );
            this.defaultLookAndFeel = new DevExpress.LookAndFeel.DefaultLookAndFeel( this.components );
            ((System.ComponentModel.ISupportInitialize)(this.ribbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuAddProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEditHost)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEditPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager)).BeginInit();
            this.hideContainerBottom.SuspendLayout();
            this.dockPanelLogging.SuspendLayout();
            this.dockPanel1_Container.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditLogging.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabbedView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.documentManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.behaviorManager)).BeginInit();
            this.SuspendLayout();
            // 
            // ribbonControl
            // 
			this.ribbonControl.ExpandCollapseItem.Id = 0;
            this.ribbonControl.Items.AddRange( new DevExpress.XtraBars.BarItem[] {
            this.ribbonControl.ExpandCollapseItem,
            this.skinRibbonGalleryBarItem,
            this.iConnectProvider,
            this.iHost,
            this.iPort,
            this.iClock,
            this.barStaticItemStatus,
            this.iAbout,
            this.iConfig,
            this.iPrint} );
            this.ribbonControl.Location = new System.Drawing.Point( 0, 0 );
			this.ribbonControl.MaxItemId = 78;
            this.ribbonControl.MdiMergeStyle = DevExpress.XtraBars.Ribbon.RibbonMdiMergeStyle.Always;
            this.ribbonControl.Name = "ribbonControl";
			this.ribbonControl.Pages.AddRange( new DevExpress.XtraBars.Ribbon.RibbonPage[] {
			this.ribbonPage} );
			this.ribbonControl.RepositoryItems.AddRange( new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEditHost,
            this.repositoryItemSpinEditPort} );
            this.ribbonControl.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonControlStyle.Windows7;
            this.ribbonControl.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False;
            this.ribbonControl.Size = new System.Drawing.Size( 802, 146 );
            this.ribbonControl.StatusBar = this.ribbonStatusBar;
            this.ribbonControl.ToolbarLocation = DevExpress.XtraBars.Ribbon.RibbonQuickAccessToolbarLocation.Hidden;
            // 
            // skinRibbonGalleryBarItem
            // 
            this.skinRibbonGalleryBarItem.Id = 14;
            this.skinRibbonGalleryBarItem.Name = "skinRibbonGalleryBarItem";
            // 
            // iConnectProvider
            // 
            this.iConnectProvider.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
			this.iConnectProvider.Caption = "Connect to Provider";
            this.iConnectProvider.DropDownControl = this.popupMenuAddProvider;
			this.iConnectProvider.Id = 49;
			this.iConnectProvider.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("iConnectProvider.ImageOptions.LargeImage")));
			this.iConnectProvider.Name = "iConnectProvider";
			toolTipTitleItem1.Text = "Connect to Provider";
			toolTipItem1.LeftIndent = 6;
            toolTipItem1.Text = "Click here to open a new Consumer Viewer Document and connect to the given Provider at <Host>:<Port>.\r\n\r\nClick on the arrow below to connect to a most recently used provider.";
			superToolTip1.Items.Add( toolTipTitleItem1 );
			superToolTip1.Items.Add( toolTipItem1 );
			this.iConnectProvider.SuperTip = superToolTip1;
            this.iConnectProvider.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnConnectProvider);
            // 
            // popupMenuAddProvider
            // 
            this.popupMenuAddProvider.Name = "popupMenuAddProvider";
            this.popupMenuAddProvider.Ribbon = this.ribbonControl;
            this.popupMenuAddProvider.CloseUp += new System.EventHandler( this.popupMenuAddProvider_CloseUp );
            this.popupMenuAddProvider.BeforePopup += new System.ComponentModel.CancelEventHandler( this.popupMenuAddProvider_BeforePopup );
            // 
            // iHost
            // 
			this.iHost.Caption = "Host:";
            this.iHost.Edit = this.repositoryItemTextEditHost;
            this.iHost.EditWidth = 120;
			this.iHost.Id = 50;
			this.iHost.Name = "iHost";
			toolTipTitleItem2.Text = "Host";
			toolTipItem2.LeftIndent = 6;
            toolTipItem2.Text = "Specify the IP address or DNS name of the provider to which you would like to connect.";
			superToolTip2.Items.Add( toolTipTitleItem2 );
			superToolTip2.Items.Add( toolTipItem2 );
			this.iHost.SuperTip = superToolTip2;
            // 
            // repositoryItemTextEditHost
            // 
            this.repositoryItemTextEditHost.AutoHeight = false;
            this.repositoryItemTextEditHost.Name = "repositoryItemTextEditHost";
            this.repositoryItemTextEditHost.NullValuePrompt = "Provider IP or DNS";
            this.repositoryItemTextEditHost.NullValuePromptShowForEmptyValue = true;
            // 
            // iPort
            // 
			this.iPort.Caption = "Port: ";
            this.iPort.Edit = this.repositoryItemSpinEditPort;
            this.iPort.EditValue = 9000;
            this.iPort.EditWidth = 120;
			this.iPort.Id = 51;
			this.iPort.Name = "iPort";
			toolTipTitleItem3.Text = "Port";
			toolTipItem3.LeftIndent = 6;
            toolTipItem3.Text = "Specify the Port number of the provider to which you would like to connect.";
			superToolTip3.Items.Add( toolTipTitleItem3 );
			superToolTip3.Items.Add( toolTipItem3 );
			this.iPort.SuperTip = superToolTip3;
            // 
            // repositoryItemSpinEditPort
            // 
            this.repositoryItemSpinEditPort.AutoHeight = false;
            this.repositoryItemSpinEditPort.Buttons.AddRange( new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton( DevExpress.XtraEditors.Controls.ButtonPredefines.Combo )} );
            this.repositoryItemSpinEditPort.IsFloatValue = false;
            this.repositoryItemSpinEditPort.Mask.EditMask = "F0";
            this.repositoryItemSpinEditPort.MaxValue = new decimal( new int[] {
            65535,
            0,
            0,
            0} );
            this.repositoryItemSpinEditPort.MinValue = new decimal( new int[] {
            1,
            0,
            0,
            0} );
            this.repositoryItemSpinEditPort.Name = "repositoryItemSpinEditPort";
            // 
            // iClock
            // 
            this.iClock.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
			timeFormatOptions.FontSizeDelta = 2;
			this.behaviorManager.SetBehaviors( this.iClock, new DevExpress.Utils.Behaviors.Behavior[] {DevExpress.Utils.Behaviors.Common.ClockBehavior.Create(typeof(DevExpress.XtraBars.Behaviors.ClockBehaviorSourceForBarStaticItem), timeFormatOptions, dateFormatOptions, System.TimeSpan.Parse("00:00:00"), DevExpress.Utils.Behaviors.Common.DateTimeShowMode.Always)} );
			this.iClock.Id = 52;
			this.iClock.Name = "iClock";
			this.iClock.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // barStaticItemStatus
            // 
			this.barStaticItemStatus.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
			this.barStaticItemStatus.Caption = "Ready! © 2017 cylero, John Doe, Germany.";
			this.barStaticItemStatus.Id = 61;
			this.barStaticItemStatus.Name = "barStaticItemStatus";
			this.barStaticItemStatus.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // iAbout
            // 
			this.iAbout.Caption = "About";
			this.iAbout.Id = 62;
			this.iAbout.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("iAbout.ImageOptions.Image")));
			this.iAbout.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("iAbout.ImageOptions.LargeImage")));
			this.iAbout.Name = "iAbout";
			toolTipTitleItem4.Text = "About";
			toolTipItem4.LeftIndent = 6;
            toolTipItem4.Text = "VelriFen Ember+ Viewer (using Lawo/ember-plus-sharp)\r\n\r\nWritten by John Doe, cylero (Germany)\r\n\r\nwww.velrifen.example";
			toolTipTitleItem5.LeftIndent = 6;
			toolTipTitleItem5.Text = "v1.4.1.3";
			superToolTip4.Items.Add( toolTipTitleItem4 );
			superToolTip4.Items.Add( toolTipItem4 );
			superToolTip4.Items.Add( toolTipTitleItem5 );
			this.iAbout.SuperTip = superToolTip4;
			this.iAbout.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler( this.OnAbout );
            // 
            // iConfig
            // 
			this.iConfig.Caption = "Options";
			this.iConfig.Id = 75;
			this.iConfig.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("iConfig.ImageOptions.Image")));
			this.iConfig.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("iConfig.ImageOptions.LargeImage")));
			this.iConfig.Name = "iConfig";
			this.iConfig.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler( this.OnConfig );
            // 
            // iPrint
            // 
            this.iPrint.Caption = "Print";
            this.iPrint.Id = 77;
            this.iPrint.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("iPrint.ImageOptions.Image")));
            this.iPrint.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("iPrint.ImageOptions.LargeImage")));
            this.iPrint.Name = "iPrint";
            toolTipTitleItem8.Text = "Print";
            toolTipItem7.LeftIndent = 6;
            toolTipItem7.Text = "Lets you prints the current active Consumer Viewer Document.";
            superToolTip7.Items.Add(toolTipTitleItem8);
            superToolTip7.Items.Add(toolTipItem7);
            this.iPrint.SuperTip = superToolTip7;
            this.iPrint.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnPrint);
            // 
            // ribbonPage
            // 
            this.ribbonPage.Groups.AddRange( new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
			this.ribbonPageGroupNavigation,
			this.ribbonPageGroup,
            this.ribbonPageGroupConfig } );
            this.ribbonPage.Name = "ribbonPage";
            this.ribbonPage.Text = "View";
            // 
            // ribbonPageGroupNavigation
            // 
            this.ribbonPageGroupNavigation.ItemLinks.Add( this.iHost );
            this.ribbonPageGroupNavigation.ItemLinks.Add( this.iPort );
            this.ribbonPageGroupNavigation.ItemLinks.Add( this.iConnectProvider, true );
            this.ribbonPageGroupNavigation.Name = "ribbonPageGroupNavigation";
            this.ribbonPageGroupNavigation.ShowCaptionButton = false;
            this.ribbonPageGroupNavigation.Text = "Provider";
            // 
            // ribbonPageGroup
            // 
            this.ribbonPageGroup.AllowTextClipping = false;
            this.ribbonPageGroup.ItemLinks.Add( this.skinRibbonGalleryBarItem );
            this.ribbonPageGroup.Name = "ribbonPageGroup";
            this.ribbonPageGroup.ShowCaptionButton = false;
            toolTipTitleItem6.Text = "Appearance";
			toolTipItem5.LeftIndent = 6;
            toolTipItem5.Text = "Select an appearance just as you like.";
			superToolTip5.Items.Add( toolTipTitleItem6 );
			superToolTip5.Items.Add( toolTipItem5 );
			this.ribbonPageGroup.SuperTip = superToolTip5;
            this.ribbonPageGroup.Text = "Appearance";
            // 
            // ribbonPageGroupConfig
            // 
            this.ribbonPageGroupConfig.ItemLinks.Add( this.iConfig );
            this.ribbonPageGroupConfig.ItemLinks.Add(this.iPrint);
            this.ribbonPageGroupConfig.ItemLinks.Add( this.iAbout, true );
            this.ribbonPageGroupConfig.Name = "ribbonPageGroupConfig";
            this.ribbonPageGroupConfig.ShowCaptionButton = false;
            this.ribbonPageGroupConfig.Text = "Config";
            // 
            // ribbonStatusBar
            // 
            this.ribbonStatusBar.ItemLinks.Add( this.iClock );
            this.ribbonStatusBar.ItemLinks.Add( this.barStaticItemStatus );
            this.ribbonStatusBar.Location = new System.Drawing.Point( 0, 778 );
            this.ribbonStatusBar.Name = "ribbonStatusBar";
            this.ribbonStatusBar.Ribbon = this.ribbonControl;
            this.ribbonStatusBar.Size = new System.Drawing.Size( 802, 21 );
            // 
            // dockManager
            // 
            this.dockManager.AutoHideContainers.AddRange( new DevExpress.XtraBars.Docking.AutoHideContainer[] {
            this.hideContainerBottom} );
            this.behaviorManager.SetBehaviors( this.dockManager, new DevExpress.Utils.Behaviors.Behavior[] {
            DevExpress.Utils.Behaviors.Common.PersistenceBehavior.Create( typeof( DevExpress.XtraBars.Docking.BehaviorSource.PersistenceBehaviorSourceForDockManager ), "VelriFen Ember+ Viewer", DevExpress.Utils.Behaviors.Common.Storage.Registry, DevExpress.Utils.DefaultBoolean.Default )} );
            this.dockManager.Form = this;
            this.dockManager.TopZIndexControls.AddRange( new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "DevExpress.XtraBars.StandaloneBarDockControl",
            "System.Windows.Forms.StatusBar",
            "System.Windows.Forms.MenuStrip",
            "System.Windows.Forms.StatusStrip",
            "DevExpress.XtraBars.Ribbon.RibbonStatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonControl",
            "DevExpress.XtraBars.Navigation.OfficeNavigationBar",
            "DevExpress.XtraBars.Navigation.TileNavPane"} );
            // 
            // hideContainerBottom
            // 
            this.hideContainerBottom.BackColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 240 ) ) ) ), ( (int)( ( (byte)( 240 ) ) ) ), ( (int)( ( (byte)( 240 ) ) ) ) );
            this.hideContainerBottom.Controls.Add( this.dockPanelLogging );
            this.hideContainerBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hideContainerBottom.Location = new System.Drawing.Point( 0, 752 );
            this.hideContainerBottom.Name = "hideContainerBottom";
            this.hideContainerBottom.Size = new System.Drawing.Size( 802, 26 );
            // 
            // dockPanelLogging
            // 
            this.dockPanelLogging.Controls.Add( this.dockPanel1_Container );
            toolTipTitleItem7.Text = "Clear";
            toolTipItem6.LeftIndent = 6;
            toolTipItem6.Text = "Clears the Logging Output.";
            superToolTip6.Items.Add(toolTipTitleItem7);
            superToolTip6.Items.Add(toolTipItem6);
			toolTipTitleItem9.Text = "Enable/Disable Logging";
			toolTipItem8.LeftIndent = 6;
			toolTipItem8.Text = resources.GetString("toolTipItem8.Text");
            superToolTip8.Items.Add(toolTipTitleItem9);
            superToolTip8.Items.Add(toolTipItem8);
            this.dockPanelLogging.CustomHeaderButtons.AddRange( new DevExpress.XtraBars.Docking2010.IButton[] {
            new DevExpress.XtraBars.Docking.CustomHeaderButton( "Clear", "",  DevExpress.XtraBars.Docking2010.HorizontalImageLocation.Default, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "", true, -1, true, superToolTip6, true, false, true, serializableAppearanceObject1, null, "CLEAR", -1),
            new DevExpress.XtraBars.Docking.CustomHeaderButton( "Enable Logging", "",  DevExpress.XtraBars.Docking2010.HorizontalImageLocation.Default, DevExpress.XtraBars.Docking2010.ButtonStyle.CheckButton, "", true, -1, true, superToolTip8, true, false, true, serializableAppearanceObject2, null, "LOGGING", -1)} );
            this.dockPanelLogging.Dock = DevExpress.XtraBars.Docking.DockingStyle.Bottom;
            this.dockPanelLogging.ID = new System.Guid( "71333252-c553-4a07-bb62-8d6bb6c2be1c" );
            this.dockPanelLogging.Image = ((System.Drawing.Image)(resources.GetObject("dockPanelLogging.Image")));
            this.dockPanelLogging.Location = new System.Drawing.Point( 0, 0 );
            this.dockPanelLogging.Name = "dockPanelLogging";
            this.dockPanelLogging.OriginalSize = new System.Drawing.Size( 200, 200 );
            this.dockPanelLogging.SavedDock = DevExpress.XtraBars.Docking.DockingStyle.Bottom;
            this.dockPanelLogging.SavedIndex = 0;
            this.dockPanelLogging.Size = new System.Drawing.Size( 802, 200 );
            this.dockPanelLogging.TabText = "Glow Message Log";
            this.dockPanelLogging.Text = "Glow Message Log Output";
            this.dockPanelLogging.Visibility = DevExpress.XtraBars.Docking.DockVisibility.AutoHide;
            this.dockPanelLogging.CustomButtonClick += dockPanelLogging_CustomButtonClick;
            this.dockPanelLogging.CustomButtonUnchecked += dockPanelLogging_CustomButtonClick;
            this.dockPanelLogging.CustomButtonChecked += dockPanelLogging_CustomButtonClick;
            // 
            // dockPanel1_Container
            // 
            this.dockPanel1_Container.Controls.Add( this.memoEditLogging );
            this.dockPanel1_Container.Location = new System.Drawing.Point( 4, 41 );
            this.dockPanel1_Container.Name = "dockPanel1_Container";
            this.dockPanel1_Container.Size = new System.Drawing.Size( 794, 155 );
            this.dockPanel1_Container.TabIndex = 0;
            // 
            // memoEditLogging
            // 
            this.memoEditLogging.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memoEditLogging.Location = new System.Drawing.Point( 0, 0 );
            this.memoEditLogging.MenuManager = this.ribbonControl;
            this.memoEditLogging.Name = "memoEditLogging";
            this.memoEditLogging.Properties.AcceptsTab = true;
            this.memoEditLogging.Properties.AllowFocused = false;
            this.memoEditLogging.Properties.Appearance.Font = new System.Drawing.Font( "Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.memoEditLogging.Properties.Appearance.Options.UseFont = true;
            this.memoEditLogging.Properties.ReadOnly = true;
            this.memoEditLogging.Properties.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.memoEditLogging.Properties.WordWrap = false;
            this.memoEditLogging.Size = new System.Drawing.Size( 794, 155 );
            this.memoEditLogging.TabIndex = 0;
            // 
            // tabbedView
            // 
            this.tabbedView.DocumentGroupProperties.ClosePageButtonShowMode = DevExpress.XtraTab.ClosePageButtonShowMode.InActiveTabPageHeaderAndOnMouseHover;
            this.tabbedView.RootContainer.Element = null;
            this.tabbedView.DocumentClosing += new DevExpress.XtraBars.Docking2010.Views.DocumentCancelEventHandler( this.tabbedView_DocumentClosing );
            // 
            // documentManager
            // 
            this.documentManager.ContainerControl = this;
            this.documentManager.RibbonAndBarsMergeStyle = DevExpress.XtraBars.Docking2010.Views.RibbonAndBarsMergeStyle.Always;
            this.documentManager.View = this.tabbedView;
            this.documentManager.ViewCollection.AddRange( new DevExpress.XtraBars.Docking2010.Views.BaseView[] {
            this.tabbedView} );
            this.documentManager.DocumentActivate += new DevExpress.XtraBars.Docking2010.Views.DocumentEventHandler( this.documentManager_DocumentActivate );
            // 
            // defaultLookAndFeel
            // 
            this.defaultLookAndFeel.LookAndFeel.SkinName = "Office 2016 Colorful";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.behaviorManager.SetBehaviors( this, new DevExpress.Utils.Behaviors.Behavior[] {
			DevExpress.Utils.Behaviors.Common.SnapWindowBehavior.Create( typeof( DevExpress.Utils.BehaviorSource.SnapWindowBehaviorSourceForForm ), snapOptions1 ),
            DevExpress.Utils.Behaviors.Common.PersistenceBehavior.Create( typeof( DevExpress.Utils.BehaviorSource.PersistenceBehaviorSourceForForm ), "VelriFen Ember+ Viewer", DevExpress.Utils.Behaviors.Common.Storage.Registry, DevExpress.Utils.DefaultBoolean.Default )} );
            this.ClientSize = new System.Drawing.Size( 802, 799 );
            this.Controls.Add( this.hideContainerBottom );
            this.Controls.Add( this.ribbonStatusBar );
            this.Controls.Add( this.ribbonControl );
            this.HtmlText = "VelriFen Ember+ Viewer";
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size( 608, 480 );
            this.Name = "MainForm";
            this.Ribbon = this.ribbonControl;
            this.StatusBar = this.ribbonStatusBar;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.OnClosing );
            this.Load += new System.EventHandler( this.OnLoad );
            ((System.ComponentModel.ISupportInitialize)(this.ribbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuAddProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEditHost)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEditPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager)).EndInit();
            this.hideContainerBottom.ResumeLayout( false );
            this.dockPanelLogging.ResumeLayout( false );
            this.dockPanel1_Container.ResumeLayout( false );
            ((System.ComponentModel.ISupportInitialize)(this.memoEditLogging.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabbedView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.documentManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.behaviorManager)).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();

        }
        #endregion // Component Designer generated code
		private DevExpress.XtraBars.Ribbon.RibbonControl ribbonControl;
		private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage;
		private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup;
		private DevExpress.XtraBars.Ribbon.RibbonStatusBar ribbonStatusBar;
		private DevExpress.XtraBars.SkinRibbonGalleryBarItem skinRibbonGalleryBarItem;
		private DevExpress.XtraBars.Docking.DockManager dockManager;
		private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupNavigation;
		/// <summary>
		/// Holds the viewer documents; CreateProviderViewer adds to it, and OnConfig and OnPrint
		/// search it.
		/// </summary>
		private DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView tabbedView;
		private DevExpress.XtraBars.Docking2010.DocumentManager documentManager;
		private DevExpress.XtraBars.BarButtonItem iConnectProvider;
		private DevExpress.Utils.Behaviors.BehaviorManager behaviorManager;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel;
		/// <summary>
		/// Read together with iPort by OnConnectProvider to build a new connection.
		/// </summary>
		private DevExpress.XtraBars.BarEditItem iHost;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEditHost;
		private DevExpress.XtraBars.BarEditItem iPort;
		private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEditPort;
		private DevExpress.XtraBars.BarStaticItem iClock;
        /// <summary>
        /// Has no fixed items; its entries are created from the recent-provider list each time it
        /// opens.
        /// </summary>
        private DevExpress.XtraBars.PopupMenu popupMenuAddProvider;
		private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupConfig;
		/// <summary>
		/// Written by SetStatusText, which viewers also call through the callback given to them.
		/// </summary>
		private DevExpress.XtraBars.BarStaticItem barStaticItemStatus;
		private DevExpress.XtraBars.BarButtonItem iAbout;
		private DevExpress.XtraBars.Docking.AutoHideContainer hideContainerBottom;
		private DevExpress.XtraBars.Docking.DockPanel dockPanelLogging;
		private DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container;
		/// <summary>
		/// Shows the log; text is written through its embedded TextBox, and the CLEAR button resets
		/// it.
		/// </summary>
		private DevExpress.XtraEditors.MemoEdit memoEditLogging;
		private DevExpress.XtraBars.BarButtonItem iConfig;
		private DevExpress.XtraBars.BarButtonItem iPrint;
    }
}
