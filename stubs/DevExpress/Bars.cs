// Stand-in for DevExpress WinForms (not the real library): bar items, bar manager and popup menu.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }
    public enum BarItemLinkAlignment { Default, Left, Right }
    public enum BarStaticItemSize { None, Content, Spring }

    public class BarItemImageOptions
    {
        public Image Image { get; set; }
        public Image LargeImage { get; set; }
    }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarItem : Component
    {
        private string caption;

        public int Id { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();
        public string ShortcutKeyDisplayString { get; set; }
        public BarItemLinkAlignment Alignment { get; set; }
        /// <summary>The manager whose Items hold this item.</summary>
        public BarManager Manager { get; internal set; }

        public string Caption
        {
            get => caption;
            set { caption = value; OnChanged(); }
        }

        public event ItemClickEventHandler ItemClick;
        /// <summary>Raised when a shown property changes, so the controls that show the item update.</summary>
        internal event EventHandler Changed;

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>What a click on one of the item's links does.</summary>
        public virtual void PerformClick(BarItemLink link = null) => ItemClick?.Invoke(this, new ItemClickEventArgs(this, link));
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonStyle ButtonStyle { get; set; }
        public PopupMenu DropDownControl { get; set; }
    }

    public class BarCheckItem : BarItem
    {
        private bool isChecked;

        public bool Checked
        {
            get => isChecked;
            set { isChecked = value; OnChanged(); }
        }
    }

    public class BarStaticItem : BarItem
    {
        public StringAlignment TextAlignment { get; set; }
        public BarStaticItemSize AutoSize { get; set; }
    }

    public class BarEditItem : BarItem
    {
        private object editValue;

        public RepositoryItem Edit { get; set; }
        public int EditWidth { get; set; }

        public object EditValue
        {
            get => editValue;
            set { editValue = value; OnChanged(); }
        }
    }

    /// <summary>The ribbon's gallery of skins; a pick sets UserLookAndFeel.Default.SkinName.</summary>
    public class SkinRibbonGalleryBarItem : BarItem
    {
        /// <summary>
        /// Here the item holds only this fixed list of names. Nothing in this stub shows a gallery
        /// or applies a pick, whereas the DevExpress item does both.
        /// </summary>
        public static readonly string[] SkinNames =
        {
            "DevExpress Style", "DevExpress Dark Style", "Office 2016 Colorful", "Office 2016 Dark",
            "Office 2016 Black", "Office 2013", "Visual Studio 2013 Blue", "Visual Studio 2013 Dark",
        };
    }

    public class BarItemLink
    {
        internal BarItemLink(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
        public BarManager Manager => Item.Manager;
    }

    public class BarItemLinkCollection : List<BarItemLink>
    {
        public BarItemLink Add(BarItem item) => Add(item, false);

        public BarItemLink Add(BarItem item, bool beginGroup)
        {
            var link = new BarItemLink(item, beginGroup);
            base.Add(link);
            return link;
        }
    }

    public class BarItems : List<BarItem>
    {
        private readonly BarManager manager;

        internal BarItems(BarManager manager) { this.manager = manager; }

        public new void Add(BarItem item)
        {
            item.Manager = manager;
            base.Add(item);
        }

        public new void AddRange(IEnumerable<BarItem> items)
        {
            foreach (var item in items) Add(item);
        }
    }

    public class BarManager : Component, ISupportInitialize
    {
        public BarManager() { Items = new BarItems(this); }
        public BarManager(IContainer container) : this() { container?.Add(this); }

        public BarItems Items { get; }
        public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();
        public Control Form { get; set; }
        public int MaxItemId { get; set; }

        /// <summary>
        /// BeginInit and EndInit are empty, and Form is only stored. This stub builds no bars or
        /// dock controls on the form, unlike the DevExpress manager, which does.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class BarDockControl : Control
    {
        public BarManager Manager { get; set; }
    }

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false) { }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
    }

    public class LinksInfo : List<LinkPersistInfo> { }

    /// <summary>A context menu over bar items: ShowPopup raises BeforePopup, lists the links and raises CloseUp when it closes.</summary>
    public class PopupMenu : Component, ISupportInitialize
    {
        private BarManager manager;
        private ContextMenuStrip menu;

        public PopupMenu() { }
        public PopupMenu(IContainer container) { container?.Add(this); }

        public string Name { get; set; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public DevExpress.XtraBars.Ribbon.RibbonControl Ribbon { get; set; }

        public BarManager Manager
        {
            get => manager ?? Ribbon?.Manager;
            set => manager = value;
        }

        public event CancelEventHandler BeforePopup;
        public event EventHandler CloseUp;

        /// <summary>Adds the item to the menu's manager and a link to it to the menu.</summary>
        public BarItemLink AddItem(BarItem item)
        {
            if (Manager != null && !Manager.Items.Contains(item)) Manager.Items.Add(item);
            return ItemLinks.Add(item);
        }

        public void ClearLinks() => ItemLinks.Clear();

        /// <summary>Raises BeforePopup (Cancel honoured) and shows the links as a context menu at the
        /// point; a click raises the item's ItemClick, and CloseUp follows once the menu has closed
        /// and any click has been handled.</summary>
        public void ShowPopup(Point screenPosition)
        {
            if (menu != null)
            {
                menu.Close();
                Finish(menu);
            }
            var e = new CancelEventArgs();
            BeforePopup?.Invoke(this, e);
            if (e.Cancel) return;
            // This stub shows the links in a WinForms ContextMenuStrip with only caption, shortcut
            // text and check mark. Item images, SuperTip and Alignment are not shown, while the
            // DevExpress menu draws its own popup with them.
            var strip = new ContextMenuStrip();
            var links = new List<BarItemLink>(ItemLinks);
            foreach (var info in LinksPersistInfo) links.Add(new BarItemLink(info.Item, info.BeginGroup));
            foreach (var link in links)
            {
                if (link.BeginGroup && strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
                var entry = new ToolStripMenuItem(link.Item.Caption)
                {
                    ShortcutKeyDisplayString = link.Item.ShortcutKeyDisplayString,
                    Checked = (link.Item as BarCheckItem)?.Checked == true,
                };
                entry.Click += (s, a) => link.Item.PerformClick(link);
                strip.Items.Add(entry);
            }
            if (strip.Items.Count == 0)
            {
                strip.Dispose();
                CloseUp?.Invoke(this, EventArgs.Empty);
                return;
            }
            strip.Closed += (s, a) =>
            {
                var context = SynchronizationContext.Current;
                if (context != null) context.Post(_ => Finish(strip), null);
                else Finish(strip);
            };
            menu = strip;
            strip.Show(screenPosition);
        }

        private void Finish(ContextMenuStrip strip)
        {
            if (strip.IsDisposed) return;
            if (menu == strip) menu = null;
            strip.Dispose();
            CloseUp?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Closes the menu if it is open.</summary>
        public void HidePopup() => menu?.Close();

        public bool Visible => menu != null;

        public void BeginInit() { }

        /// <summary>Turns the designer's persisted links into the menu's links.</summary>
        public void EndInit()
        {
            foreach (var info in LinksPersistInfo) ItemLinks.Add(info.Item, info.BeginGroup);
            LinksPersistInfo.Clear();
        }
    }
}
