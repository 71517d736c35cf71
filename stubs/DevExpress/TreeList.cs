// Stand-in for DevExpress WinForms (not the real library): TreeList in virtual mode on plain WinForms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList.Data
{
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class OptionsColumn
    {
        /// <summary>
        /// This stub reads only AllowFocus, AllowSize and FixedWidth of these. AllowEdit and
        /// ReadOnly are stored, but the editor opens regardless of them, unlike DevExpress, where
        /// they stop or lock editing of the column's cells.
        /// </summary>
        public bool AllowEdit { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool AllowMoveToCustomizationForm { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool FixedWidth { get; set; }
        public bool ReadOnly { get; set; }
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool ShowInExpressionEditor { get; set; } = true;
    }

    public class TreeListColumn : Component
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public int MinWidth { get; set; } = 20;
        public int Width { get; set; } = 75;
        /// <summary>
        /// Visible and VisibleIndex are separate here, so a visible column with index -1 is still
        /// shown, after the others. In DevExpress they are tied: an index of -1 hides the column,
        /// and showing a column gives it an index.
        /// </summary>
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; } = -1;
        public bool AllowIncrementalSearch { get; set; } = true;
        public RepositoryItem ColumnEdit { get; set; }
        public DevExpress.XtraTreeList.Data.UnboundColumnType UnboundType { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public TreeList TreeList { get; internal set; }
    }

    public class TreeListColumnCollection : List<TreeListColumn>
    {
        private readonly TreeList owner;

        internal TreeListColumnCollection(TreeList owner) { this.owner = owner; }

        /// <summary>
        /// Only columns added through AddRange get their TreeList set; the inherited Add and Insert
        /// leave it null, whereas DevExpress sets the owner however a column is added.
        /// </summary>
        public new void AddRange(IEnumerable<TreeListColumn> columns)
        {
            foreach (var column in columns)
            {
                column.TreeList = owner;
                Add(column);
            }
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        /// <summary>The refresh generation of the last VirtualTreeGetChildNodes for this node; -1 before the first.</summary>
        internal int askGen = -1;
        internal bool expanded;

        internal TreeListNode(TreeList treeList, TreeListNode parent, object data)
        {
            TreeList = treeList;
            ParentNode = parent;
            Data = data;
            Nodes = new TreeListNodes(treeList, this);
        }

        public TreeList TreeList { get; }
        public TreeListNode ParentNode { get; }
        /// <summary>The virtual-mode object this node shows.</summary>
        internal object Data { get; }
        public TreeListNodes Nodes { get; }
        public int Level => ParentNode == null ? 0 : ParentNode.Level + 1;
        public bool HasChildren => Nodes.Count > 0;

        /// <summary>Expanding asks for the children again when none were created yet.</summary>
        public bool Expanded
        {
            get => expanded;
            set => TreeList.SetExpanded(this, value);
        }

        public object GetValue(TreeListColumn column) => TreeList.GetNodeValue(this, column);
    }

    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        internal readonly List<TreeListNode> items = new List<TreeListNode>();

        internal TreeListNodes(TreeList treeList, TreeListNode parent) { TreeList = treeList; ParentNode = parent; }

        public TreeList TreeList { get; }
        public TreeListNode ParentNode { get; }
        public int Count => items.Count;
        public TreeListNode this[int index] => items[index];
        public TreeListNode FirstNode => items.Count > 0 ? items[0] : null;
        public TreeListNode LastNode => items.Count > 0 ? items[items.Count - 1] : null;

        public IEnumerator<TreeListNode> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class TreeListNodesIterator
    {
        private readonly TreeList treeList;

        internal TreeListNodesIterator(TreeList treeList) { this.treeList = treeList; }

        /// <summary>Runs the operation on every created node, parents before their children.</summary>
        public void DoOperation(Action<TreeListNode> operation)
        {
            var stack = new Stack<TreeListNode>();
            for (int i = treeList.Nodes.Count - 1; i >= 0; i--) stack.Push(treeList.Nodes[i]);
            while (stack.Count > 0)
            {
                var node = stack.Pop();
                operation(node);
                for (int i = node.Nodes.Count - 1; i >= 0; i--) stack.Push(node.Nodes[i]);
            }
        }
    }
}

namespace DevExpress.XtraTreeList.ViewInfo
{
    public class CellInfo
    {
        internal CellInfo(TreeListColumn column, Rectangle bounds) { Column = column; Bounds = bounds; }
        public TreeListColumn Column { get; }
        public Rectangle Bounds { get; }
    }

    public class RowInfo
    {
        internal readonly List<CellInfo> cells = new List<CellInfo>();

        internal RowInfo(TreeListNode node, Rectangle bounds) { Node = node; Bounds = bounds; }
        public TreeListNode Node { get; }
        public Rectangle Bounds { get; }
        public CellInfo this[TreeListColumn column] => cells.Find(c => c.Column == column);
    }

    public class RowsInfo
    {
        internal readonly List<RowInfo> rows = new List<RowInfo>();

        /// <summary>The shown row of the node, or null when it is not shown.</summary>
        public RowInfo this[TreeListNode node] => rows.Find(r => r.Node == node);
    }

    public class ViewRects
    {
        public Rectangle Rows { get; internal set; }
    }

    public class TreeListViewInfo
    {
        public RowsInfo RowsInfo { get; } = new RowsInfo();
        public ViewRects ViewRects { get; } = new ViewRects();
    }

    public class TreeListCellToolTipInfo
    {
        public TreeListCellToolTipInfo(TreeListNode node, TreeListColumn column, object obj) { Node = node; Column = column; Object = obj; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public object Object { get; }
    }
}

namespace DevExpress.XtraTreeList
{
    public enum HitInfoType { None, Empty, Cell, Button, StateImage, SelectImage, Column, ColumnButton, RowIndicator, Row, RowIndent, RowPreview, NodeCheckBox, HScrollBar, VScrollBar }

    public class TreeListHitInfo
    {
        public HitInfoType HitInfoType { get; internal set; } = HitInfoType.None;
        public TreeListNode Node { get; internal set; }
        public TreeListColumn Column { get; internal set; }
    }

    public class TreeListMultiSelection : IEnumerable<TreeListNode>
    {
        internal readonly List<TreeListNode> nodes = new List<TreeListNode>();

        public int Count => nodes.Count;
        public TreeListNode this[int index] => nodes[index];
        public IEnumerator<TreeListNode> GetEnumerator() => nodes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class OptionsLayoutTreeList
    {
        /// <summary>
        /// These are ignored by this stub's registry layout methods, which write and read back each
        /// named column's width, visible index and visibility whatever the options say. DevExpress
        /// uses them to add or drop columns not found in the saved layout and to store appearances.
        /// </summary>
        public bool AddNewColumns { get; set; }
        public bool RemoveOldColumns { get; set; }
        public bool StoreAppearance { get; set; }
    }

    public class TreeListOptionsBehavior
    {
        /// <summary>
        /// Of these, only Editable is read here: typing does no incremental search, and the check
        /// box and node sizing options change nothing, unlike DevExpress.
        /// </summary>
        public bool AllowBoundCheckBoxesInVirtualMode { get; set; }
        public bool AllowIncrementalSearch { get; set; }
        public bool ResizeNodes { get; set; } = true;
        public bool Editable { get; set; } = true;
    }

    public class TreeListOptionsMenu
    {
        /// <summary>
        /// These are stored but never read: this stub shows no column or footer menus of its own,
        /// where DevExpress shows its built-in menus while these are true.
        /// </summary>
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
        public bool ShowAutoFilterRowItem { get; set; } = true;
    }

    public class TreeListOptionsPrint
    {
        /// <summary>
        /// These are stored but never read: the stub's printing gives plain text lines, with
        /// captions, no grid lines, no tree buttons and no footer, whatever these say, while
        /// DevExpress's printout follows them.
        /// </summary>
        public bool PrintBandHeader { get; set; } = true;
        public bool PrintHorzLines { get; set; } = true;
        public bool PrintReportFooter { get; set; } = true;
        public bool PrintTreeButtons { get; set; } = true;
        public bool PrintVertLines { get; set; } = true;
    }

    public class TreeListOptionsSelection
    {
        /// <summary>
        /// This is stored but never read: this stub draws the focused cell the same way whatever
        /// its value, unlike DevExpress, where it decides whether the focused cell gets its own
        /// appearance.
        /// </summary>
        public bool EnableAppearanceFocusedCell { get; set; } = true;
    }

    public class TreeListOptionsView
    {
        internal event EventHandler Changed;
        private bool showCheckBoxes, showPreview;

        /// <summary>
        /// Only ShowCheckBoxes and ShowPreview repaint the tree when set; changed line options show
        /// at the next repaint, and ShowIndentAsRowStyle is never read, whereas DevExpress applies
        /// each of them at once.
        /// </summary>
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
        public bool ShowIndentAsRowStyle { get; set; }
        public bool ShowCheckBoxes { get => showCheckBoxes; set { showCheckBoxes = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public bool ShowPreview { get => showPreview; set { showPreview = value; Changed?.Invoke(this, EventArgs.Empty); } }
    }

    public class TreeListAppearanceCollection
    {
        public AppearanceObject Preview { get; } = new AppearanceObject();
    }

    public class VirtualTreeGetChildNodesInfo
    {
        internal VirtualTreeGetChildNodesInfo(object node) { Node = node; }
        public object Node { get; }
        public IList Children { get; set; }
    }

    public class VirtualTreeGetCellValueInfo
    {
        internal VirtualTreeGetCellValueInfo(object node, TreeListColumn column, bool isCheckState) { Node = node; Column = column; IsCheckState = isCheckState; }
        public object Node { get; }
        public TreeListColumn Column { get; }
        public bool IsCheckState { get; }
        public object CellData { get; set; }
    }

    public class VirtualTreeSetCellValueInfo
    {
        internal VirtualTreeSetCellValueInfo(object node, TreeListColumn column, bool isCheckState, object oldCellData, object newCellData)
        { Node = node; Column = column; IsCheckState = isCheckState; OldCellData = oldCellData; NewCellData = newCellData; }
        public object Node { get; }
        public TreeListColumn Column { get; }
        public bool IsCheckState { get; }
        public object OldCellData { get; }
        public object NewCellData { get; }
        public bool Cancel { get; set; }
    }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
    }

    public class GetStateImageEventArgs : NodeEventArgs
    {
        public GetStateImageEventArgs(TreeListNode node) : base(node) { }
        public int NodeImageIndex { get; set; } = -1;
    }

    public class GetPreviewTextEventArgs : NodeEventArgs
    {
        public GetPreviewTextEventArgs(TreeListNode node) : base(node) { }
        public string PreviewText { get; set; } = string.Empty;
    }

    public class GetCustomNodeCellEditEventArgs : NodeEventArgs
    {
        public GetCustomNodeCellEditEventArgs(TreeListNode node, TreeListColumn column, RepositoryItem item) : base(node) { Column = column; RepositoryItem = item; }
        public TreeListColumn Column { get; }
        public RepositoryItem RepositoryItem { get; set; }
    }

    public class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; }
        public TreeListNode OldNode { get; }
    }

    public class CustomDrawNodeCellEventArgs : NodeEventArgs
    {
        public CustomDrawNodeCellEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance) : base(node) { Column = column; Appearance = appearance; }
        public TreeListColumn Column { get; }
        public AppearanceObject Appearance { get; }
        public bool Handled { get; set; }
    }

    public class CustomDrawNodeCheckBoxEventArgs : NodeEventArgs
    {
        public CustomDrawNodeCheckBoxEventArgs(TreeListNode node) : base(node) { }
        public bool Handled { get; set; }
    }

    public delegate void VirtualTreeGetChildNodesEventHandler(object sender, VirtualTreeGetChildNodesInfo e);
    public delegate void VirtualTreeGetCellValueEventHandler(object sender, VirtualTreeGetCellValueInfo e);
    public delegate void VirtualTreeSetCellValueEventHandler(object sender, VirtualTreeSetCellValueInfo e);
    public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);
    public delegate void GetPreviewTextEventHandler(object sender, GetPreviewTextEventArgs e);
    public delegate void GetCustomNodeCellEditEventHandler(object sender, GetCustomNodeCellEditEventArgs e);
    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);
    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);
    public delegate void CustomDrawNodeCheckBoxEventHandler(object sender, CustomDrawNodeCheckBoxEventArgs e);


    /// <summary>A tree of rows and columns in virtual mode: its handlers give the nodes and cells.</summary>
    public partial class TreeList : Control, ISupportInitialize
    {
        private const int IndicatorWidth = 14, Indent = 18;
        private object dataSource;
        private int lockUnbound;
        private bool IsUnboundLoad => lockUnbound != 0;
        private int lockUpdate, refreshGen, topIndex, sizingX, sizingWidth, sizingNextWidth;
        private bool layoutDirty = true, layingOut, asking;
        private double scale = 1;
        private TreeListNode focusedNode;
        private TreeListColumn focusedColumn, sizing, sizingNext;
        private ToolTipController toolTipController;
        private readonly TreeListViewInfo viewInfo = new TreeListViewInfo();
        private readonly List<TreeListNode> shown = new List<TreeListNode>();
        private List<TreeListColumn> shownColumns = new List<TreeListColumn>();
        private readonly Dictionary<TreeListColumn, Rectangle> headers = new Dictionary<TreeListColumn, Rectangle>();
        private readonly Dictionary<FontStyle, Font> fonts = new Dictionary<FontStyle, Font>();
        private readonly VScrollBar scrollBar = new VScrollBar { Visible = false };

        public TreeList()
        {
            Columns = new TreeListColumnCollection(this);
            Nodes = new TreeListNodes(this, null);
            NodesIterator = new TreeListNodesIterator(this);
            SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            TabStop = true;
            BackColor = SystemColors.Window;
            scrollBar.ValueChanged += (s, e) => ScrollTo(scrollBar.Value);
            Controls.Add(scrollBar);
            OptionsView.Changed += (s, e) => Changed();
        }

        public TreeListColumnCollection Columns { get; }
        public TreeListNodes Nodes { get; }
        public TreeListNodesIterator NodesIterator { get; }
        public TreeListMultiSelection Selection { get; } = new TreeListMultiSelection();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public TreeListAppearanceCollection Appearance { get; } = new TreeListAppearanceCollection();
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
        public TreeListOptionsPrint OptionsPrint { get; } = new TreeListOptionsPrint();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public ImageCollection StateImageList { get; set; }

        /// <summary>The shown rows and the rows area, laid out for the current state.</summary>
        public TreeListViewInfo ViewInfo
        {
            get
            {
                EnsureLayout();
                return viewInfo;
            }
        }

        /// <summary>The controller raises GetActiveObjectInfo when the mouse rests over the tree.</summary>
        public ToolTipController ToolTipController
        {
            get => toolTipController;
            set
            {
                toolTipController?.Detach(this);
                toolTipController = value;
                value?.Attach(this);
            }
        }

        /// <summary>Setting raises FocusedNodeChanged, makes the node shown and selects it.</summary>
        public TreeListNode FocusedNode
        {
            get => focusedNode;
            set
            {
                if (value == focusedNode) return;
                CloseEditor(false);
                var old = focusedNode;
                focusedNode = value;
                Selection.nodes.Clear();
                if (value != null)
                {
                    Selection.nodes.Add(value);
                    if (focusedColumn == null) focusedColumn = shownColumns.Find(c => c.OptionsColumn.AllowFocus);
                    MakeVisible(value);
                }
                Changed();
                FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, value));
            }
        }

        public TreeListColumn FocusedColumn
        {
            get => focusedColumn;
            set
            {
                if (value == focusedColumn) return;
                CloseEditor(false);
                focusedColumn = value;
                Changed();
            }
        }

        /// <summary>Setting any object (re)starts loading: its VirtualTreeGetChildNodes gives the top level.</summary>
        public object DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                ClearNodes();
                if (value == null) return;
                Ask(null);
                FocusedNode = Nodes.FirstNode;
            }
        }

        public event VirtualTreeGetChildNodesEventHandler VirtualTreeGetChildNodes;
        public event VirtualTreeGetCellValueEventHandler VirtualTreeGetCellValue;
        /// <summary>
        /// Here this is raised only for check boxes, with IsCheckState true and a null Column, and
        /// its Cancel is not read. An edited cell's new value is not passed through it, unlike
        /// DevExpress, which raises it in virtual mode when an edited value is posted.
        /// </summary>
        public event VirtualTreeSetCellValueEventHandler VirtualTreeSetCellValue;
        public event GetStateImageEventHandler GetStateImage;
        public event GetPreviewTextEventHandler GetPreviewText;
        public event GetCustomNodeCellEditEventHandler CustomNodeCellEditForEditing;
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event BaseContainerValidateEditorEventHandler ValidatingEditor;
        public event EventHandler ColumnButtonClick;
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
        public event CustomDrawNodeCheckBoxEventHandler CustomDrawNodeCheckBox;
        public event CancelEventHandler ShowingEditor;

        /// <summary>Asks VirtualTreeGetCellValue for the node's cell.</summary>
        internal object GetNodeValue(TreeListNode node, TreeListColumn column)
        {
            var info = new VirtualTreeGetCellValueInfo(node.Data, column, false);
            VirtualTreeGetCellValue?.Invoke(this, info);
            return info.CellData;
        }

        private bool GetChecked(TreeListNode node)
        {
            var info = new VirtualTreeGetCellValueInfo(node.Data, null, true);
            VirtualTreeGetCellValue?.Invoke(this, info);
            return info.CellData is bool b && b;
        }

        private void ToggleChecked(TreeListNode node)
        {
            bool old = GetChecked(node);
            VirtualTreeSetCellValue?.Invoke(this, new VirtualTreeSetCellValueInfo(node.Data, null, true, old, !old));
            Changed();
        }

        /// <summary>Asks VirtualTreeGetChildNodes for the node's children (the top level for null) and creates them if it has none yet.</summary>
        private bool Ask(TreeListNode node)
        {
            var info = new VirtualTreeGetChildNodesInfo(node == null ? dataSource : node.Data);
            bool wasAsking = asking;
            asking = true;
            try { VirtualTreeGetChildNodes?.Invoke(this, info); }
            finally { asking = wasAsking; }
            if (node != null) node.askGen = refreshGen;
            var list = node?.Nodes ?? Nodes;
            if (list.Count > 0 || info.Children == null || info.Children.Count == 0) return false;
            foreach (var child in info.Children) list.items.Add(new TreeListNode(this, node, child));
            Changed();
            return true;
        }

        internal void SetExpanded(TreeListNode node, bool value)
        {
            if (value && node.Nodes.Count == 0) Ask(node);
            if (node.expanded == value) return;
            CloseEditor(false);
            node.expanded = value;
            if (!value)
                for (var n = focusedNode?.ParentNode; n != null; n = n.ParentNode)
                    if (n == node) FocusedNode = node;
            Changed();
        }

        /// <summary>The node's index among its siblings.</summary>
        public int GetNodeIndex(TreeListNode node) => (node.ParentNode?.Nodes ?? Nodes).items.IndexOf(node);

        /// <summary>Creates and expands every node, asking for children down the whole tree.</summary>
        public void ExpandAll()
        {
            BeginUpdate();
            try { ExpandAll(Nodes); }
            finally { EndUpdate(); }
        }

        private void ExpandAll(TreeListNodes nodes)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i];
                if (node.Nodes.Count == 0) Ask(node);
                node.expanded = node.HasChildren;
                ExpandAll(node.Nodes);
            }
        }

        public void CollapseAll()
        {
            CloseEditor(false);
            NodesIterator.DoOperation(n => n.expanded = false);
            var top = focusedNode;
            while (top?.ParentNode != null) top = top.ParentNode;
            FocusedNode = top;
            topIndex = 0;
            Changed();
        }

        public void ClearNodes()
        {
            CloseEditor(false);
            Nodes.items.Clear();
            topIndex = 0;
            var old = focusedNode;
            focusedNode = null;
            Selection.nodes.Clear();
            Changed();
            if (old != null) FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, null));
        }

        /// <summary>Repaints the cell, which asks VirtualTreeGetCellValue again.</summary>
        public void RefreshCell(TreeListNode node, TreeListColumn column)
        {
            if (layoutDirty || lockUpdate > 0) return;
            var cell = viewInfo.RowsInfo[node]?[column];
            if (cell != null) Invalidate(cell.Bounds);
        }

        public void BeginUpdate() => lockUpdate++;

        /// <summary>The last EndUpdate repaints; shown nodes without children are then asked again (they may have got some).</summary>
        public void EndUpdate()
        {
            if (lockUpdate > 0 && --lockUpdate > 0) return;
            if (!asking) refreshGen++;
            Changed();
        }

        /// <summary>
        /// The count is kept but changes nothing, as nodes come only from VirtualTreeGetChildNodes
        /// here; in DevExpress it holds back updates while unbound nodes are added in code.
        /// </summary>
        public void BeginUnboundLoad() => lockUnbound++;
        public void EndUnboundLoad() { if (lockUnbound > 0) lockUnbound--; }
        /// <summary>
        /// BeginInit does nothing in this stub, and EndInit only marks the layout for a repaint;
        /// DevExpress's TreeList defers its layout and updates from BeginInit until EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() => Changed();

        internal void Changed()
        {
            layoutDirty = true;
            if (lockUpdate == 0) Invalidate();
        }

        private int RowHeight => Math.Max(18, Font.Height + 4);
        private int PreviewHeight => OptionsView.ShowPreview ? Font.Height + 4 : 0;
        private int HeaderHeight => Font.Height + 8;
        private int FittingRows => Math.Max(1, viewInfo.ViewRects.Rows.Height / (RowHeight + PreviewHeight));
        private Rectangle ColumnButtonBounds => new Rectangle(0, 0, IndicatorWidth, HeaderHeight);

        private void AddShown(TreeListNodes nodes)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i];
                shown.Add(node);
                if (node.askGen < 0) Ask(node);
                if (node.expanded) AddShown(node.Nodes);
            }
        }

        /// <summary>Lays out the shown nodes, the columns and the rows in view; nodes first shown are asked for their children.</summary>
        private void EnsureLayout()
        {
            if (!layoutDirty || layingOut) return;
            layoutDirty = false;
            layingOut = true;
            try { LayoutRows(); }
            finally { layingOut = false; }
            if (layoutDirty) Invalidate();
        }

        private void LayoutRows()
        {
            shown.Clear();
            AddShown(Nodes);
            shownColumns = Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex < 0 ? int.MaxValue : c.VisibleIndex).ToList();
            int header = HeaderHeight, rowHeight = RowHeight, step = rowHeight + PreviewHeight;
            int height = Math.Max(0, ClientSize.Height - header), fit = Math.Max(1, height / step);
            bool scroll = shown.Count > fit;
            int width = Math.Max(0, ClientSize.Width - (scroll ? scrollBar.Width : 0));
            viewInfo.ViewRects.Rows = new Rectangle(0, header, width, height);
            topIndex = Math.Max(0, Math.Min(topIndex, shown.Count - fit));

            // The columns fill the width: fixed-width columns keep theirs, the others share the rest.
            int fixedWidth = shownColumns.Where(c => c.OptionsColumn.FixedWidth).Sum(c => c.Width);
            int flexWidth = shownColumns.Where(c => !c.OptionsColumn.FixedWidth).Sum(c => c.Width);
            scale = flexWidth > 0 ? Math.Max(0, width - IndicatorWidth - fixedWidth) / (double)flexWidth : 1;
            headers.Clear();
            int x = IndicatorWidth;
            foreach (var c in shownColumns)
            {
                int w = c.OptionsColumn.FixedWidth ? c.Width : Math.Max(c.MinWidth, (int)(c.Width * scale));
                headers[c] = new Rectangle(x, 0, w, header);
                x += w;
            }

            var rows = viewInfo.RowsInfo.rows;
            rows.Clear();
            for (int i = topIndex, y = header; i < shown.Count && y < ClientSize.Height; i++, y += step)
            {
                var node = shown[i];
                // Shown again after a refresh: a node without children may have got some since.
                if (node.Nodes.Count == 0 && node.askGen != refreshGen && Ask(node) && node.expanded) layoutDirty = true;
                var row = new RowInfo(node, new Rectangle(0, y, width, step));
                foreach (var c in shownColumns) row.cells.Add(new CellInfo(c, new Rectangle(headers[c].X, y, headers[c].Width, rowHeight)));
                rows.Add(row);
            }
            scrollBar.SetBounds(width, header, scrollBar.Width, height);
            scrollBar.Maximum = Math.Max(0, shown.Count - 1);
            scrollBar.LargeChange = fit;
            scrollBar.Value = topIndex;
            scrollBar.Visible = scroll;
        }

        private void MakeVisible(TreeListNode node)
        {
            for (var p = node.ParentNode; p != null; p = p.ParentNode)
                if (!p.expanded) { p.expanded = true; layoutDirty = true; }
            EnsureLayout();
            int index = shown.IndexOf(node), fit = FittingRows;
            if (index >= 0 && index < topIndex) ScrollTo(index);
            else if (index >= topIndex + fit) ScrollTo(index - fit + 1);
        }

        private void ScrollTo(int top)
        {
            top = Math.Max(0, Math.Min(top, shown.Count - FittingRows));
            if (top == topIndex) return;
            CloseEditor(false);
            topIndex = top;
            Changed();
        }

        private struct NodeParts
        {
            public Rectangle Button, Check, Image, Text;
            public bool HasCheck;
            public int ImageIndex;
        }

        /// <summary>Where the tree column's parts lie: indent, expand button, check box, state image, text.</summary>
        private NodeParts GetParts(TreeListNode node, Rectangle cell)
        {
            var p = new NodeParts { ImageIndex = -1 };
            int x = cell.X + node.Level * Indent;
            p.Button = new Rectangle(x, cell.Y, Indent, cell.Height);
            x += Indent;
            if (OptionsView.ShowCheckBoxes)
            {
                var e = new CustomDrawNodeCheckBoxEventArgs(node);
                CustomDrawNodeCheckBox?.Invoke(this, e);
                p.HasCheck = !e.Handled;
                p.Check = new Rectangle(x, cell.Y, Indent, cell.Height);
                x += Indent;
            }
            if (StateImageList != null)
            {
                var e = new GetStateImageEventArgs(node);
                GetStateImage?.Invoke(this, e);
                p.ImageIndex = e.NodeImageIndex;
                p.Image = new Rectangle(x, cell.Y, Indent, cell.Height);
                x += Indent;
            }
            p.Text = Rectangle.FromLTRB(Math.Min(x, cell.Right), cell.Y, cell.Right, cell.Bottom);
            return p;
        }

        public TreeListHitInfo CalcHitInfo(Point point)
        {
            EnsureLayout();
            var hit = new TreeListHitInfo { HitInfoType = HitInfoType.Empty };
            if (scrollBar.Visible && scrollBar.Bounds.Contains(point)) hit.HitInfoType = HitInfoType.VScrollBar;
            else if (point.Y < viewInfo.ViewRects.Rows.Top)
            {
                if (ColumnButtonBounds.Contains(point)) hit.HitInfoType = HitInfoType.ColumnButton;
                foreach (var h in headers)
                    if (h.Value.Contains(point)) { hit.HitInfoType = HitInfoType.Column; hit.Column = h.Key; }
            }
            else if (viewInfo.RowsInfo.rows.Find(r => r.Bounds.Contains(point)) is RowInfo row)
            {
                hit.Node = row.Node;
                var cell = row.cells.Find(c => c.Bounds.Contains(point));
                hit.Column = cell?.Column;
                hit.HitInfoType = point.X < IndicatorWidth ? HitInfoType.RowIndicator
                    : point.Y >= row.Bounds.Top + RowHeight ? HitInfoType.RowPreview
                    : cell == null ? HitInfoType.Row : HitInfoType.Cell;
                if (hit.HitInfoType == HitInfoType.Cell && cell.Column == shownColumns[0])
                {
                    var p = GetParts(row.Node, cell.Bounds);
                    if (point.X < p.Button.Right) hit.HitInfoType = point.X >= p.Button.X && row.Node.HasChildren ? HitInfoType.Button : HitInfoType.RowIndent;
                    else if (OptionsView.ShowCheckBoxes && p.Check.Contains(point)) hit.HitInfoType = p.HasCheck ? HitInfoType.NodeCheckBox : HitInfoType.RowIndent;
                    else if (p.Image.Contains(point)) hit.HitInfoType = HitInfoType.StateImage;
                }
            }
            return hit;
        }

        private Font GetFont(FontStyle delta)
        {
            if (!fonts.TryGetValue(delta, out var font)) fonts[delta] = font = new Font(Font, Font.Style | delta);
            return font;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            foreach (var font in fonts.Values) font.Dispose();
            fonts.Clear();
            base.OnFontChanged(e);
            Changed();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Changed();
        }

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (layingOut)
            {
                // A paint in the middle of a layout (a child shown or hidden) waits for the layout.
                BeginInvoke((Action)Invalidate);
                return;
            }
            EnsureLayout();
            var g = e.Graphics;
            const TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            g.FillRectangle(SystemBrushes.Control, 0, 0, ClientSize.Width, HeaderHeight);
            ControlPaint.DrawButton(g, ColumnButtonBounds, ButtonState.Normal);
            foreach (var h in headers)
            {
                ControlPaint.DrawBorder3D(g, h.Value, Border3DStyle.RaisedInner);
                TextRenderer.DrawText(g, h.Key.Caption, Font, Rectangle.Inflate(h.Value, -4, 0), SystemColors.ControlText, flags);
            }
            var rowsArea = viewInfo.ViewRects.Rows;
            g.FillRectangle(SystemBrushes.Control, 0, rowsArea.Top, IndicatorWidth, rowsArea.Height);
            foreach (var row in viewInfo.RowsInfo.rows)
            {
                var node = row.Node;
                var bounds = row.Bounds;
                var fore = ForeColor;
                if (node == focusedNode)
                {
                    g.FillRectangle(Focused ? SystemBrushes.Highlight : SystemBrushes.ControlLight, Rectangle.FromLTRB(IndicatorWidth, bounds.Top, bounds.Right, bounds.Bottom));
                    if (Focused) fore = SystemColors.HighlightText;
                    int mid = bounds.Top + RowHeight / 2;
                    g.FillPolygon(SystemBrushes.ControlText, new[] { new Point(4, mid - 4), new Point(8, mid), new Point(4, mid + 4) });
                }
                int textLeft = IndicatorWidth;
                foreach (var cell in row.cells)
                {
                    var r = cell.Bounds;
                    var args = new CustomDrawNodeCellEventArgs(node, cell.Column, new AppearanceObject());
                    CustomDrawNodeCell?.Invoke(this, args);
                    if (args.Handled) continue;
                    g.SetClip(r);
                    if (cell.Column == shownColumns[0])
                    {
                        var p = GetParts(node, r);
                        if (node.HasChildren)
                        {
                            var box = new Rectangle(p.Button.X + 4, p.Button.Y + (p.Button.Height - 9) / 2, 8, 8);
                            g.FillRectangle(SystemBrushes.Window, box);
                            g.DrawRectangle(SystemPens.ControlDark, box);
                            g.DrawLine(SystemPens.ControlText, box.X + 2, box.Y + 4, box.X + 6, box.Y + 4);
                            if (!node.expanded) g.DrawLine(SystemPens.ControlText, box.X + 4, box.Y + 2, box.X + 4, box.Y + 6);
                        }
                        if (p.HasCheck)
                            ControlPaint.DrawCheckBox(g, new Rectangle(p.Check.X + 2, p.Check.Y + (p.Check.Height - 13) / 2, 13, 13), GetChecked(node) ? ButtonState.Checked : ButtonState.Normal);
                        var images = StateImageList?.Images;
                        if (images != null && p.ImageIndex >= 0 && p.ImageIndex < images.Count)
                            g.DrawImage(images[p.ImageIndex], p.Image.X + 1, p.Image.Y + (p.Image.Height - 16) / 2, 16, 16);
                        r = p.Text;
                        textLeft = p.Button.Right;
                    }
                    var value = GetNodeValue(node, cell.Column);
                    if (value is Image image)
                    {
                        int size = Math.Min(16, r.Height);
                        g.DrawImage(image, r.X + (r.Width - size) / 2, r.Y + (r.Height - size) / 2, size, size);
                    }
                    else TextRenderer.DrawText(g, Convert.ToString(value), GetFont(args.Appearance.FontStyleDelta), Rectangle.Inflate(r, -2, 0), fore, flags);
                    if (OptionsView.ShowVertLines) g.DrawLine(SystemPens.ControlLight, cell.Bounds.Right - 1, r.Top, cell.Bounds.Right - 1, r.Bottom);
                    if (node == focusedNode && cell.Column == focusedColumn && Focused) ControlPaint.DrawFocusRectangle(g, cell.Bounds);
                    g.ResetClip();
                }
                if (OptionsView.ShowPreview)
                {
                    var e2 = new GetPreviewTextEventArgs(node);
                    GetPreviewText?.Invoke(this, e2);
                    var r = Rectangle.FromLTRB(textLeft, bounds.Top + RowHeight, bounds.Right, bounds.Bottom);
                    var font = GetFont(Appearance.Preview.FontStyleDelta);
                    TextRenderer.DrawText(g, e2.PreviewText, font, r, node == focusedNode && Focused ? fore : SystemColors.GrayText, flags);
                }
                if (OptionsView.ShowHorzLines) g.DrawLine(SystemPens.ControlLight, IndicatorWidth, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
            }
        }

        /// <summary>Mono under X passes the Menu key without a key code (its X keycode is in the scan code bits): it is the Apps key.</summary>
        protected override void WndProc(ref Message m)
        {
            long scan = (m.LParam.ToInt64() >> 16) & 0xFF;
            if (m.Msg == 0x100 && m.WParam == IntPtr.Zero && (scan == 135 || scan == 117)) m.WParam = (IntPtr)Keys.Apps;
            base.WndProc(ref m);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right: case Keys.Enter: case Keys.Apps:
                case Keys.Home: case Keys.End: case Keys.PageUp: case Keys.PageDown: return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>Raises KeyDown first; unhandled keys move the focus, expand, collapse, check or open the editor.</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || e.Control || e.Alt) return;
            EnsureLayout();
            var node = focusedNode;
            int index = shown.IndexOf(node);
            var columns = shownColumns.FindAll(c => c.OptionsColumn.AllowFocus);
            int column = columns.IndexOf(focusedColumn);
            switch (e.KeyCode)
            {
                case Keys.Up: FocusAt(index - 1); break;
                case Keys.Down: FocusAt(index + 1); break;
                case Keys.Home: FocusAt(0); break;
                case Keys.End: FocusAt(shown.Count - 1); break;
                case Keys.PageUp: FocusAt(index - FittingRows); break;
                case Keys.PageDown: FocusAt(index + FittingRows); break;
                case Keys.Add: if (node != null) node.Expanded = true; break;
                case Keys.Subtract: if (node != null) node.Expanded = false; break;
                case Keys.Right:
                    if (column <= 0 && node != null && !node.expanded && (node.HasChildren || Ask(node))) node.Expanded = true;
                    else if (column + 1 < columns.Count) FocusedColumn = columns[column + 1];
                    break;
                case Keys.Left:
                    if (column > 0) FocusedColumn = columns[column - 1];
                    else if (node != null && node.expanded) node.Expanded = false;
                    else if (node?.ParentNode != null) FocusedNode = node.ParentNode;
                    break;
                case Keys.Space:
                    if (node != null && OptionsView.ShowCheckBoxes && GetParts(node, Rectangle.Empty).HasCheck) ToggleChecked(node);
                    break;
                case Keys.F2: case Keys.Enter: ShowEditor(); break;
                default: return;
            }
            e.Handled = true;
        }

        private void FocusAt(int index)
        {
            if (shown.Count > 0) FocusedNode = shown[Math.Max(0, Math.Min(index, shown.Count - 1))];
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!Focused) Focus();
            var hit = CalcHitInfo(e.Location);
            bool left = e.Button == MouseButtons.Left;
            if (left && hit.HitInfoType == HitInfoType.ColumnButton) ColumnButtonClick?.Invoke(this, EventArgs.Empty);
            else if (left && hit.HitInfoType == HitInfoType.Column && e.X >= headers[hit.Column].Right - 4) StartSizing(hit.Column, e.X);
            else if (left && hit.HitInfoType == HitInfoType.Button) hit.Node.Expanded = !hit.Node.Expanded;
            else if (hit.Node != null)
            {
                FocusedNode = hit.Node;
                if (hit.Column != null && hit.Column.OptionsColumn.AllowFocus) FocusedColumn = hit.Column;
                if (left && hit.HitInfoType == HitInfoType.NodeCheckBox) ToggleChecked(hit.Node);
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            var hit = CalcHitInfo(e.Location);
            if (e.Button != MouseButtons.Left || hit.HitInfoType != HitInfoType.Cell) return;
            if (!ShowEditor() && hit.Node.HasChildren && hit.Column == shownColumns[0]) hit.Node.Expanded = !hit.Node.Expanded;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            EnsureLayout();
            ScrollTo(topIndex - e.Delta / 40);
        }

        /// <summary>Dragging a header's right edge resizes the column; the next column gives or takes the room.</summary>
        private void StartSizing(TreeListColumn column, int x)
        {
            if (!column.OptionsColumn.AllowSize || column.OptionsColumn.FixedWidth) return;
            sizing = column;
            sizingNext = shownColumns.Skip(shownColumns.IndexOf(column) + 1).FirstOrDefault(c => !c.OptionsColumn.FixedWidth);
            sizingX = x;
            sizingWidth = column.Width;
            sizingNextWidth = sizingNext?.Width ?? 0;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (sizing != null)
            {
                int total = sizingWidth + sizingNextWidth;
                int width = Math.Max(sizing.MinWidth, sizingWidth + (int)((e.X - sizingX) / Math.Max(scale, 0.01)));
                if (sizingNext != null) width = Math.Min(width, total - sizingNext.MinWidth);
                sizing.Width = width;
                if (sizingNext != null) sizingNext.Width = total - width;
                Changed();
                return;
            }
            var hit = e.Button == MouseButtons.None ? CalcHitInfo(e.Location) : null;
            Cursor = hit?.HitInfoType == HitInfoType.Column && e.X >= headers[hit.Column].Right - 4 ? Cursors.VSplit : Cursors.Default;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            sizing = null;
            base.OnMouseUp(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ToolTipController = null;
                foreach (var font in fonts.Values) font.Dispose();
                fonts.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
