/*
 * Connects to an Ember+ provider over S101 and shows its tree in a virtual-mode TreeList, where
 * parameters can be inspected, edited, selected, copied and printed. Load restores the saved
 * column layout and calls ConnectToProvider. That method tears down any earlier connection,
 * connects, creates a Consumer, optionally requests children in batches, and calls LoadTree. The
 * TreeList then reads nodes and cell values straight from the Ember model through its VirtualTree
 * handlers. _client, _consumer, _root and loadRoot are shared by all handlers. Closing,
 * ConnectionLost and Dispose each release them in the same order, removing event subscriptions
 * before disposing.
 */
using Lawo.EmberPlusSharp;
using Lawo.EmberPlusSharp.Model;
using Lawo.EmberPlusSharp.S101;

using VelriFen.Ember;
using VelriFen.Printing;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Columns;

namespace VelriFen
{
    public partial class EmberPathSelector : XtraUserControl
    {
        /// <summary>
        /// The paths the user has picked. In single-selection mode OnFocusedNodeChanged replaces
        /// the whole list with at most one path. With multiple selection, the check boxes add and
        /// remove entries through OnVirtualTreeSetCellValue. CopyPaths reads this list when copying
        /// checked paths.
        /// </summary>
        public List<string> SelectedEmberPaths = new List<String>();

        private Action<string> _setStatusText;
        private Action<string> _addLogText;
        /// <summary>
        /// The host and port used to connect. They also form the host:port prefix of the status
        /// text and the title of the printout.
        /// </summary>
        private string _host;
        private int _port;
        private Lawo.EmberPlusSharp.S101.S101Client _client;
        /// <summary>
        /// A new consumer is created for each connection and replaced on every reconnect. Each
        /// teardown path removes the ConnectionLost subscription before Dispose, so disposing it
        /// cannot start another reconnect loop.
        /// </summary>
        private Consumer<MyRoot> _consumer;
        /// <summary>
        /// Root of the consumer's model; null means no tree is synchronized. ConnectToProvider
        /// treats a non-null value after its connect block as success, and the reconnect loop keeps
        /// trying until it is set.
        /// </summary>
        public INode _root;
        /// <summary>
        /// Selects the loading strategy. Zero creates the consumer without a retrieval policy and
        /// expands the whole tree. A negative value fetches every child through
        /// EmberHelper.RetrieveAllChildrenAsync after connecting. A positive value is a batch size:
        /// child nodes are switched to DirectOnly and SendAsync is called once per that many nodes.
        /// </summary>
        private int _dynamicLoading;
        private bool _allowMultipleSelection;
        private bool _showDescription;
        /// <summary>
        /// True until the TreeList's first child request has been answered with the root's
        /// children. While it is true, incoming data does not refresh cells and copying all paths
        /// does nothing. Every teardown sets it back to true, so the next load starts again at the
        /// root.
        /// </summary>
        private bool loadRoot = true;

        /// <summary>
        /// Only stores the settings; nothing connects until the Load event runs ConnectToProvider.
        /// The two callbacks may be null, because every use goes through ?.Invoke.
        /// </summary>
        public EmberPathSelector(string host, int port, Action<string> setStatusText, Action<string> addLogText, int dynamicLoading = 0, INode root = null)
        {
            InitializeComponent();

            _host = host;
            _port = port;
            _root = root;
            _setStatusText = setStatusText;
            _addLogText = addLogText;

            _dynamicLoading = dynamicLoading;
        }

        //--------------------------------------------------------------------------------------
        public int DynamicLoading
        {
            get { return _dynamicLoading; }
        }

        /// <summary>
        /// Shows or hides the check-box column. Existing entries in SelectedEmberPaths are kept
        /// when the mode changes.
        /// </summary>
        public bool AllowMultipleSelection
        {
            get { return _allowMultipleSelection; }
            set
            {
                _allowMultipleSelection = value;
                if (_allowMultipleSelection)
                {
                    treeListEmber.OptionsView.ShowCheckBoxes = true;
                }
                else
                {
                    treeListEmber.OptionsView.ShowCheckBoxes = false;
                }
            }
        }

        /// <summary>
        /// Setting the same value returns early. Otherwise it turns the TreeList preview rows on or
        /// off, and their text comes from OnGetPreviewText.
        /// </summary>
        public bool ShowDescription
        {
            get { return _showDescription; }
            set
            {
                if (value == _showDescription) return;
                _showDescription = value;
                treeListEmber.OptionsView.ShowPreview = _showDescription;
            }
        }
        //--------------------------------------------------------------------------------------

        private async void EmberPathSelector_Load(object sender, EventArgs e)
        {
            try
            {
                // Uses the same options as SaveLayout, so columns are added or removed to match
                // the designer and appearance is not restored. Any exception, such as a missing
                // saved layout, is swallowed and the designer layout stays in effect.
                var myOptions = new DevExpress.XtraTreeList.OptionsLayoutTreeList();
                myOptions.AddNewColumns = true;
                myOptions.RemoveOldColumns = true;
                myOptions.StoreAppearance = false;
                treeListEmber.RestoreLayoutFromRegistry(@"HKEY_CURRENT_USER\VelriFen Ember+ Viewer\TreeListData", myOptions);
            }
            catch { }
            // Passes the real sender, so ConnectToProvider shows the wait form and the connecting
            // status. Reconnect attempts pass null instead.
            await ConnectToProvider(sender);
        }

        /// <summary>
        /// Unsubscribes before disposing so that disposing the consumer cannot raise ConnectionLost
        /// and start the reconnect loop.
        /// </summary>
        internal void Closing(bool saveLayout = true)
        {
            if (_consumer != null)
            {
                _consumer.ConnectionLost -= _consumer_ConnectionLost;
                _consumer.Dispose();
                _consumer = null;
            }

            if (_client != null)
            {
                _client.EmberDataReceived -= _client_EmberDataReceived;
                _client.Dispose();
                _client = null;
            }

            if (_root != null)
            {
                _root = null;
            }
            // Resetting loadRoot makes the next VirtualTreeGetChildNodes call answer with the
            // root's children again.
            loadRoot = true;

            // ConnectToProvider and its error paths call Closing(false), so the layout is written
            // only when Closing is called with the default argument.
            if (saveLayout) SaveLayout();
        }

        private void SaveLayout()
        {
            // Writes to the same registry key that Load restores from. Any failure is ignored.
            try
            {
                var myOptions = new DevExpress.XtraTreeList.OptionsLayoutTreeList();
                myOptions.AddNewColumns = true;
                myOptions.RemoveOldColumns = true;
                myOptions.StoreAppearance = false;
                treeListEmber.SaveLayoutToRegistry($@"HKEY_CURRENT_USER\VelriFen Ember+ Viewer\TreeListData", myOptions);
            }
            catch { }
        }

        //--------------------------------------------------------------------------------------

        private async Task ConnectToProvider(object sender)
        {
            // Releases any earlier connection in the same order as Closing, so every attempt,
            // including each reconnect, starts with _consumer, _client and _root null and loadRoot
            // true.
            if (_consumer != null)
            {
                _consumer.ConnectionLost -= _consumer_ConnectionLost;
                _consumer.Dispose();
                _consumer = null;
            }

            if (_client != null)
            {
                _client.EmberDataReceived -= _client_EmberDataReceived;
                _client.Dispose();
                _client = null;
            }

            if (_root != null)
            {
                _root = null;
            }
            loadRoot = true;


            // The wait form is created only when sender is non-null, that is, on the call from
            // Load. Reconnect attempts run without it, and a failure to show it is ignored.
            DevExpress.XtraSplashScreen.SplashScreenManager fm = null;
            if (sender != null)
            {
                try
                {
                    fm = new DevExpress.XtraSplashScreen.SplashScreenManager(this.ParentForm, typeof(SimpleWaitForm), false, false);
                    fm.ShowWaitForm();
                    fm.SetWaitFormDescription("Please wait...");
                }
                catch { }
            }

            try
            {
                if (_root == null)
                {
                    if (sender != null) _setStatusText?.Invoke("Please wait, connecting to provider...");
                    // A null client leads to one of two outcomes. On the call from Load it gives
                    // the "No provider connection possible" status with
                    // EmberHelper.LastErrorMessage. During reconnect it gives a one-second
                    // Task.Delay, which spaces the retries of the ConnectionLost loop.
                    _client = await EmberHelper.ConnectAsync(_host, _port, _addLogText);
                    if (_client != null)
                    {
                        _setStatusText?.Invoke("Please wait, getting database from provider...");

                        // The consumer waits four times EmberHelper.EmberTimeout. When dynamic
                        // loading is on, it asks only for direct children, so deeper levels are
                        // requested later, either here or in OnVirtualTreeGetChildNodes.
                        if (_dynamicLoading != 0)
                            _consumer = await Consumer<MyRoot>.CreateAsync(_client, 4 * EmberHelper.EmberTimeout, ChildrenRetrievalPolicy.DirectOnly, EmberHelper.Slot);
                        else
                            _consumer = await Consumer<MyRoot>.CreateAsync(_client, 4 * EmberHelper.EmberTimeout, EmberHelper.Slot);

                        if (_consumer != null)
                        {
                            // Subscribed as soon as the consumer exists, so a loss during the
                            // later retrieval awaits also triggers _consumer_ConnectionLost.
                            _consumer.ConnectionLost += _consumer_ConnectionLost;

                            if (_dynamicLoading != 0)
                            {
                                // Negative mode fetches the whole tree now. A failure is only
                                // logged; the connection is kept and the tree shows whatever was
                                // retrieved.
                                if (_dynamicLoading < 0)
                                {
                                    try
                                    {
                                        await EmberHelper.RetrieveAllChildrenAsync(_consumer, _consumer.Root, _addLogText);
                                    }
                                    catch (Exception ex) { _addLogText?.Invoke($"RetrieveAllChildren Exception: {ex.Message}" + Environment.NewLine); }
                                }
                                else
                                {
                                    // Batching example with _dynamicLoading = 3 and 7 eligible
                                    // root children: SendAsync runs after the 3rd and the 6th
                                    // node, and the final check below sends the remaining 1. With
                                    // 0 eligible children, 0 % 3 is 0 and nothing is sent.
                                    var countRetrieved = 0;
                                    foreach (var c in _consumer.Root.Children)
                                    {
                                        // When EmberHelper.IgnoreMatrices is set, matrices are
                                        // skipped and none of their contents are requested.
                                        if (EmberHelper.IgnoreMatrices && c is IMatrix)
                                            continue;

                                        var n = c as INode;
                                        // Only online nodes whose children have not been requested
                                        // yet are counted. Setting DirectOnly marks the node, and
                                        // the pending requests go out with the next SendAsync.
                                        if (n != null
                                            && n.IsOnline
                                            && n.ChildrenRetrievalPolicy == ChildrenRetrievalPolicy.None)
                                        {
                                            n.ChildrenRetrievalPolicy = ChildrenRetrievalPolicy.DirectOnly;
                                            countRetrieved++;
                                            if ((countRetrieved % _dynamicLoading) == 0)
                                            {
                                                try
                                                {
                                                    await _consumer.SendAsync();
                                                }
                                                catch (Exception ex) { _addLogText?.Invoke($"GetRootChildren Exception: {ex.Message}" + Environment.NewLine); }
                                            }
                                        }
                                    }

                                    // Sends the last partial batch. When the count is an exact
                                    // multiple of the batch size, the loop has already sent
                                    // everything.
                                    if ((countRetrieved % _dynamicLoading) != 0)
                                    {
                                        try
                                        {
                                            await _consumer.SendAsync();
                                        }
                                        catch (Exception ex) { _addLogText?.Invoke($"GetRootChildren Exception: {ex.Message}" + Environment.NewLine); }
                                    }
                                }
                            }

                            // Checked again because the awaits above let _consumer_ConnectionLost
                            // run, and that handler sets _consumer to null. In that case
                            // Closing(false) releases whatever is left.
                            if (_consumer != null)
                            {
                                _root = _consumer?.Root;
                                if (_client != null)
                                {
                                    // The refresh subscription is added only after a complete
                                    // connect, so value cells are refreshed only for a live tree.
                                    _client.EmberDataReceived += _client_EmberDataReceived;

                                    // The name stored in the MRU provider list is the root
                                    // identifier. When that is empty, the identifier of the root's
                                    // first child is used instead.
                                    var idfProvider = _root.Identifier;
                                    if (string.IsNullOrEmpty(idfProvider) && _root.Children != null && _root.Children.Count > 0)
                                        idfProvider = _root.Children[0].Identifier;
                                    
                                    MainForm.AddMRUProvider(_host, _port, idfProvider);
                                }
                            }
                            else
                            {
                                this.Closing(false);
                            }
                        }
                        else if (_client != null)
                        {
                            _client.Dispose();
                            _client = null;
                        }
                    }
                    else if (sender != null)
                        _setStatusText?.Invoke("No provider connection possible! " + EmberHelper.LastErrorMessage);
                    else
                        await Task.Delay(1000);
                }

                if (_root != null)
                {
                    // LoadTree hands the tree to the TreeList. For zero or negative
                    // _dynamicLoading all children are already present, so the whole tree is
                    // expanded. Positive mode expands only as the user opens nodes.
                    LoadTree();

                    if (_dynamicLoading <= 0)
                        treeListEmber.ExpandAll();

                    _setStatusText?.Invoke("Ready! Provider database synchronized.");
                }
                else
                {
                    _setStatusText?.Invoke("Cannot synchronize database with provider... " + EmberHelper.LastErrorMessage);
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown and logged, and Closing(false) drops the partial
                // connection without saving the layout. _root is then null, which the reconnect
                // loop counts as a failed attempt.
                _setStatusText?.Invoke(ex.Message);
                _addLogText?.Invoke($"ConnectToProvider Exception: {ex.Message}" + Environment.NewLine);
                this.Closing(false);
            }

            try
            {
                // The wait form is closed whatever the outcome; errors while closing it are
                // ignored.
                if (fm != null)
                {
                    fm.CloseWaitForm();
                    fm.Dispose();
                }
            }
            catch { }
        }

        //--------------------------------------------------------------------------------------

        internal async void _consumer_ConnectionLost(object sender, Lawo.IO.ConnectionLostEventArgs e)
        {
            // Runs as async void when the consumer reports a lost connection. The TreeList nodes
            // are cleared first so that its rows no longer hold elements of the lost model. The
            // connection is then torn down the same way as in Closing.
            try
            {
                _setStatusText?.Invoke("Connection to provider lost... (trying to reconnect): " + e.Exception?.Message);
                _addLogText?.Invoke($"ConnectionLost: {e.Exception?.Message}" + Environment.NewLine);

                treeListEmber.ClearNodes();

                if (_consumer != null)
                {
                    _consumer.ConnectionLost -= _consumer_ConnectionLost;
                    _consumer.Dispose();
                    _consumer = null;
                }

                if (_client != null)
                {
                    _client.EmberDataReceived -= _client_EmberDataReceived;
                    _client.Dispose();
                    _client = null;
                }

                if (_root != null)
                {
                    _root = null;
                }
                loadRoot = true;

                try
                {
                    // retryCount is decremented after each failed attempt and checked below zero,
                    // so there are at most 6 attempts: the counter goes 4, 3, 2, 1, 0, then -1, at
                    // which point the loop gives up. The loop ends early as soon as an attempt
                    // sets _root.
                    int retryCount = 5;
                    // Each attempt calls ConnectToProvider(null), which catches its own
                    // exceptions, so only _root and the counter decide when the loop ends. The
                    // loop also stops once the control is disposed. A successful reconnect
                    // subscribes the new consumer's ConnectionLost, so a later loss starts a fresh
                    // loop with a full count.
                    while (_root == null)
                    {
                        if (this.IsDisposed) return;

                        _addLogText?.Invoke("Reconnecting..." + Environment.NewLine);
                        await ConnectToProvider(null);

                        if (_root == null && (--retryCount) < 0)
                        {
                            _setStatusText?.Invoke("Connection to provider finally lost... (giving up after 5 retries)!");
                            _addLogText?.Invoke("Reconnecting... (giving up after 5 retries)!" + Environment.NewLine);
                            return;
                        }
                    }
                }
                catch { }
            }
            catch { }
        }

        /// <summary>
        /// Once the tree is loaded, every received Ember message redraws the Value cell of each
        /// node that exists, so OnVirtualTreeGetCellValue reads current parameter values. Before
        /// that, loadRoot is true and nothing is refreshed. Exceptions are ignored.
        /// </summary>
        internal void _client_EmberDataReceived(object sender, Lawo.EmberPlusSharp.S101.MessageReceivedEventArgs e)
        {
            try {
                if (!loadRoot)
                {
                    treeListEmber.NodesIterator.DoOperation((n) =>
                    {
                        treeListEmber.RefreshCell(n, treeListColumnValue);
                    });
                }
            }
            catch { }
        }

        //--------------------------------------------------------------------------------------

        private void LoadTree()
        {
            // Let's load the Tree
            treeListEmber.DataSource = new object();
        }
        
        /// <summary>
        /// Supplies child lists in virtual mode. It is async void, and only the assignments to
        /// e.Children made before the first await reach the TreeList. That is why Children is set
        /// before any SendAsync batch runs.
        /// </summary>
        private async void OnVirtualTreeGetChildNodes(object sender, DevExpress.XtraTreeList.VirtualTreeGetChildNodesInfo e)
        {
            // The previous cursor is restored in the finally block, which runs only after the
            // awaited batches have finished.
            Cursor oldCursor = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            try
            {
                // The first request after LoadTree assigns the DataSource is answered with the
                // root's children. Clearing the flag makes every later request refer to an
                // expanded element.
                if (loadRoot)
                {
                    e.Children = (System.Collections.IList)_root.Children;
                    this.loadRoot = false;
                }
                else
                {
                    try
                    {
                        // In virtual mode each node's data object is the element that was returned
                        // in an earlier Children list, so the cast recovers the Ember element.
                        var element = (IElement)e.Node;
                        if (element is INode node)
                        {
                            e.Children = (System.Collections.IList)node.Children;

                            // In positive mode, expanding a node requests the children of its
                            // online child nodes in batches. Those nodes already have their own
                            // children when the user opens them. The batching is the same as for
                            // the root in ConnectToProvider.
                            if (_dynamicLoading > 0)
                            {
                                try
                                {
                                    // BeginUpdate and EndUpdate stay paired across the awaits
                                    // through try/finally, so redrawing is suspended until every
                                    // batch has been sent, even if one of them throws.
                                    treeListEmber.BeginUpdate();

                                    var countRetrieved = 0;
                                    foreach (var c in node.Children)
                                    {
                                        if (EmberHelper.IgnoreMatrices && c is IMatrix)
                                            continue;
                                        
                                        var n = c as INode;
                                        if (n != null
                                            && n.IsOnline
                                            && n.ChildrenRetrievalPolicy == ChildrenRetrievalPolicy.None)
                                        {
                                            n.ChildrenRetrievalPolicy = ChildrenRetrievalPolicy.DirectOnly;
                                            countRetrieved++;
                                            if ((countRetrieved % _dynamicLoading) == 0)
                                            {
                                                try
                                                {
                                                    await _consumer.SendAsync();
                                                }
                                                catch (Exception ex) { _addLogText?.Invoke($"GetChildren Exception: {ex.Message}" + Environment.NewLine); }
                                            }
                                        }
                                    }

                                    if ((countRetrieved % _dynamicLoading) != 0)
                                    {
                                        try
                                        {
                                            await _consumer.SendAsync();
                                        }
                                        catch (Exception ex) { _addLogText?.Invoke($"GetChildren Exception: {ex.Message}" + Environment.NewLine); }
                                    }
                                }
                                finally
                                {
                                    treeListEmber.EndUpdate();
                                }
                            }
                        }
                        else
                            e.Children = new object[0];
                    }
                    catch { e.Children = new object[0]; }
                }
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = oldCursor;
            }
        }

        /// <summary>
        /// Supplies every cell, and the check state, from the element behind the node. A node whose
        /// data is not an IElement gets no value at all.
        /// </summary>
        private void OnVirtualTreeGetCellValue(object sender, DevExpress.XtraTreeList.VirtualTreeGetCellValueInfo e)
        {
            var element = e.Node as IElement;
            if (element == null) return;
            
            if (e.IsCheckState)
            {
                if (element is IParameter)
                {
                    // The box appears checked only when the parameter's path is in
                    // SelectedEmberPaths. Other elements get no check data.
                    e.CellData = SelectedEmberPaths.Contains(((IParameter)element).GetPath());
                }
            }
            else
            {
                if (e.Column == treeListColumnNode)
                {
                    e.CellData = element.Identifier;
                }
                else if (e.Column == treeListColumnValue)
                {
                    if (element is IParameter)
                    {
                        var prop = (IParameter)element;
                        // Only readable parameters show a value; parameters without read access
                        // show an empty cell.
                        if ((prop.Access & ParameterAccess.Read) == ParameterAccess.Read)
                        {
                            if (prop.Type == ParameterType.Enum && prop.IsOnline)
                            {
                                try
                                {
                                    // The EnumMap entry with the numeric value gives the label
                                    // shown next to it. If that lookup or cast fails, the plain
                                    // value is shown.
                                    e.CellData = $"{prop.Value} ({prop.EnumMap.First(m => m.Value == (int)(long)prop.Value).Key})";
                                }
                                catch
                                {
                                    // When the EnumMap lookup or the cast fails, the plain value
                                    // is shown.
                                    e.CellData = prop.Value;
                                }
                            }
                            else if (prop.Type == ParameterType.Octets)
                            {
                                try
                                {
                                    // Octets are shown as hex text. For example, bytes {10, 255}
                                    // become "0X0A 0XFF ", which HexToByte parses back when the
                                    // cell is edited.
                                    e.CellData = ByteToHex((byte[])prop.Value);
                                }
                                catch
                                {
                                    e.CellData = prop.Value;
                                }
                            }
                            else
                                e.CellData = prop.Value;
                        }
                        else
                            e.CellData = null;
                    }
                    else if (element is IMatrix)
                    {
                        // With matrices enabled, a matrix with 16 sources, 8 targets and 12
                        // connections shows "[16, 8]  12".
                        var mat = (IMatrix)element;
                        if (EmberHelper.IgnoreMatrices)
                            e.CellData = "n/a  (ignorred)";
                        else
                            e.CellData = $"[{mat.Sources.Count}, {mat.Targets.Count}]  {mat.Connections.Count}";
                    }
                    else if (element is IFunction)
                    {
                        var fn = (IFunction)element;
                        // Functions show their description, or their identifier when the
                        // description is null or empty.
                        e.CellData = (string.IsNullOrEmpty(fn.Description) ? fn.Identifier : fn.Description);
                    }
                }
                else if (e.Column == treeListColumnType)
                {
                    if (element is IParameter)
                    {
                        // The image index is the numeric ParameterType value plus 3. Functions use
                        // index 11 (IdfBase.png) and matrices use index 10 (IdfArray.png). Nodes
                        // get no image.
                        e.CellData = myTreeImages.Images[(int)((IParameter)element).Type + 3];
                    }
                    else if (element is IFunction)
                    {
                        e.CellData = myTreeImages.Images[11];
                    }
                    else if (element is IMatrix)
                    {
                        e.CellData = myTreeImages.Images[10];
                    }
                }
                else if (e.Column == treeListColumnElement)
                {
                    // The Element column carries the element object itself. The designer does not
                    // make it visible. Every other handler gets the element through
                    // GetValue(treeListColumnElement).
                    e.CellData = element;
                }
            }
        }

        private void OnGetPreviewText(object sender, DevExpress.XtraTreeList.GetPreviewTextEventArgs e)
        {
            if (e.Node == null) return;
            IElement element = e.Node.GetValue(treeListColumnElement) as IElement;
            if (element == null) return;

            // A description equal to the identifier adds nothing, so the preview row stays empty
            // in that case.
            if (element.Description != element.Identifier)
                e.PreviewText = element.Description;
        }

        private void OnGetStateImage(object sender, DevExpress.XtraTreeList.GetStateImageEventArgs e)
        {
            if (e.Node == null) return;
            IElement element = e.Node.GetValue(treeListColumnElement) as IElement;
            if (element == null) return;

            if (element is INode)
            {
                // Nodes use index 0 (node.png) when online and 1 (node_offline.png) when offline.
                // Parameters use 2 (leaf.png) and 3 (leaf_offline.png) in the same way.
                e.NodeImageIndex = ((INode)element).IsOnline ? 0 : 1;
            }
            else if (element is IParameter)
            {
                e.NodeImageIndex = ((IParameter)element).IsOnline ? 2 : 3;
            }

            // These checks come after the node and parameter branches, so a matrix always ends
            // with 12 (matrix.png) and a function with 13 (function.png), whatever was set before.
            if (element is IMatrix)
                e.NodeImageIndex = 12;

            if (element is IFunction)
                e.NodeImageIndex = 13;
        }

        //--------------------------------------------------------------------------------------

        private void OnFocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
        {
            if (e.Node == null) return;
            IElement element = e.Node.GetValue(treeListColumnElement) as IElement;
            if (element == null) return;

            // In single-selection mode the list is emptied on every focus change. It is refilled
            // only when the focused element is a readable, online parameter, so focusing anything
            // else leaves nothing selected. In multi-selection mode focus does not touch the list.
            if (!_allowMultipleSelection)
            {
                SelectedEmberPaths.Clear();
                if (element is IParameter)
                {
                    var param = (IParameter)element;
                    if ((param.Access & ParameterAccess.Read) == ParameterAccess.Read
                        && param.IsOnline) 
                        SelectedEmberPaths.Add(element.GetPath());
                }
            }

            // The status shows host:port with the element path appended, in both selection modes.
            _setStatusText?.Invoke($"{_host}:{_port}{element.GetPath()}");
        }

        private void OnCustomDrawNodeCell(object sender, DevExpress.XtraTreeList.CustomDrawNodeCellEventArgs e)
        {
            // Styling applies only to the Node column: parameters are bold, parameters without
            // write access are bold italic, and other elements keep the default font.
            if (e.Node == null || e.Column != treeListColumnNode) return;
            IElement element = e.Node.GetValue(treeListColumnElement) as IElement;
            if (element == null) return;

            if (element is IParameter)
            {
                e.Appearance.FontStyleDelta |= System.Drawing.FontStyle.Bold;
                if ((((IParameter)element).Access & ParameterAccess.Write) != ParameterAccess.Write) e.Appearance.FontStyleDelta |= System.Drawing.FontStyle.Italic;
            }
        }

        private void OnColumnButtonClicked(object sender, EventArgs e)
        {
            // In positive dynamic mode the button only collapses. ExpandAll would raise a child
            // request for every node and send retrieval batches for the whole tree. In the other
            // modes it toggles, based on whether the first top-level node is expanded.
            if (_dynamicLoading > 0)
            {
                if (treeListEmber.Nodes.FirstNode?.Expanded == true)
                    treeListEmber.CollapseAll();
            }
            else
            {
                Cursor oldCursor = System.Windows.Forms.Cursor.Current;
                try
                {
                    System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                    if (treeListEmber.Nodes.FirstNode?.Expanded == true)
                        treeListEmber.CollapseAll();
                    else
                        treeListEmber.ExpandAll();
                }
                finally
                {
                    System.Windows.Forms.Cursor.Current = oldCursor;
                }
            }
        }

        /// <summary>
        /// Setting Handled suppresses the default drawing, so a check box appears only for
        /// readable, online parameters. These are the same parameters OnVirtualTreeSetCellValue
        /// accepts.
        /// </summary>
        private void OnCustomDrawNodeCheckBox(object sender, DevExpress.XtraTreeList.CustomDrawNodeCheckBoxEventArgs e)
        {
            if (e.Node == null)
            {
                e.Handled = true;
                return;
            }
            IElement element = e.Node.GetValue(treeListColumnElement) as IElement;
            if (element == null)
            {
                e.Handled = true;
                return;
            }
            
            if (element is IParameter)
            {
                var param = (IParameter)element;
                if ((param.Access & ParameterAccess.Read) == ParameterAccess.Read
                    && param.IsOnline) 
                    return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Only check-state changes are handled here. Edited values reach the Ember model through
        /// treeListEmber_ValidatingEditor instead.
        /// </summary>
        private void OnVirtualTreeSetCellValue(object sender, DevExpress.XtraTreeList.VirtualTreeSetCellValueInfo e)
        {
            if (e.IsCheckState)
            {
                var element = e.Node as IElement;
                if (element == null) return;

                if (element is IParameter)
                {
                    var param = (IParameter)element;
                    if ((param.Access & ParameterAccess.Read) == ParameterAccess.Read
                        && param.IsOnline)
                    {
                        try
                        {
                            // The new state arrives as a boxed bool. Any cast or path failure is
                            // swallowed, and the list stays as it was.
                            if ((bool)e.NewCellData)
                                SelectedEmberPaths.Add(element.GetPath());
                            else
                                SelectedEmberPaths.Remove(element.GetPath());
                        }
                        catch { }
                    }
                }
                else
                    SelectedEmberPaths.Remove(element.GetPath());
            }
        }

        /// <summary>
        /// Builds tooltips only for cells in the Value or Type column. Readable parameters get
        /// their full details, and others get type, access, description and path with the value
        /// shown as "n/a". Functions list their arguments and results, and matrices are described
        /// unless they are ignored. Nodes get no tooltip.
        /// </summary>
        private void toolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.SelectedControl is DevExpress.XtraTreeList.TreeList)
            {
                var hi = ((DevExpress.XtraTreeList.TreeList)e.SelectedControl).CalcHitInfo(e.ControlMousePosition);
                if (hi.HitInfoType == DevExpress.XtraTreeList.HitInfoType.Cell)
                {
                    if (hi.Column == treeListColumnValue || hi.Column == treeListColumnType)
                    {
                        IElement element = hi.Node.GetValue(treeListColumnElement) as IElement;
                        if (element == null) return;

                        if (element is IParameter)
                        {
                            IParameter param = (IParameter)element;
                            var info = new DevExpress.XtraTreeList.ViewInfo.TreeListCellToolTipInfo(hi.Node, hi.Column, null);
                            string text = string.Empty;
                            if ((param.Access & ParameterAccess.Read) == ParameterAccess.Read)
                                text = $"{param.Identifier} = {param.Value}" + Environment.NewLine + Environment.NewLine
                                                            + $"Type: { param.Type }" + Environment.NewLine
                                                            + (param.EnumMap != null ? string.Join(",", param.EnumMap) + Environment.NewLine : "") + Environment.NewLine
                                                            + $"Default: { param.DefaultValue }" + Environment.NewLine
                                                            + $"Access: { param.Access }" + Environment.NewLine
                                                            + $"Schema: { (param.SchemaIdentifiers != null ? string.Join(",", param.SchemaIdentifiers) : string.Empty) }" + Environment.NewLine
                                                            + $"Format: { param.Format }" + Environment.NewLine
                                                            + $"Factor: { param.Factor }" + Environment.NewLine
                                                            + $"Formula: { param.Formula }" + Environment.NewLine
                                                            + $"Min./Max.: {param.Minimum} / {param.Maximum}" + Environment.NewLine + Environment.NewLine
                                                            + $"Description: {param.Description}" + Environment.NewLine
                                                            + $"Path: { param.GetPath() }";
                            else
                                text = $"{param.Identifier} = {"n/a"}" + Environment.NewLine + Environment.NewLine
                                                            + $"Type: { param.Type }" + Environment.NewLine
                                                            + $"Access: { param.Access }" + Environment.NewLine + Environment.NewLine
                                                            + $"Description: {param.Description}" + Environment.NewLine
                                                            + $"Path: { param.GetPath() }";

                            e.Info = new DevExpress.Utils.ToolTipControlInfo(info, text);
                        }
                        else if (element is IFunction)
                        {
                            IFunction fn = (IFunction)element;
                            var info = new DevExpress.XtraTreeList.ViewInfo.TreeListCellToolTipInfo(hi.Node, hi.Column, null);
                            string text = string.Empty;

                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("Arguments:");
                            // Each argument and result is written on its own line as its key
                            // followed by its value in parentheses.
                            foreach (var a in fn.Arguments)
                                sb.AppendFormat("  {0} ({1})\r\n", a.Key, a.Value);
                            sb.AppendLine("Result:");
                            foreach (var a in fn.Result)
                                sb.AppendFormat("  {0} ({1})\r\n", a.Key, a.Value);

                            text = $"{fn.Identifier}" + Environment.NewLine + Environment.NewLine
                                                    + $"Description: {fn.Description}" + Environment.NewLine
                                                    + $"Path: { fn.GetPath() }" + Environment.NewLine + Environment.NewLine
                                                    + $"{sb.ToString()}";
                            e.Info = new DevExpress.Utils.ToolTipControlInfo(info, text);
                        }
                        else if (element is IMatrix && !EmberHelper.IgnoreMatrices)
                        {
                            var mat = (IMatrix)element;
                            var info = new DevExpress.XtraTreeList.ViewInfo.TreeListCellToolTipInfo(hi.Node, hi.Column, null);
                            string text = string.Empty;
                            text = $"{mat.Identifier}" + Environment.NewLine + Environment.NewLine
                                 + $"Description: {mat.Description}" + Environment.NewLine
                                 + $"Path: { mat.GetPath() }" + Environment.NewLine + Environment.NewLine
                                 + $"Sources: {mat.Sources.Count}" + Environment.NewLine
                                 + $"Targets: {mat.Targets.Count}" + Environment.NewLine
                                 + $"Connections: {mat.Connections.Count}" + Environment.NewLine
                                 + $"Labels: {mat.Labels.Count}" + Environment.NewLine
                                 + $"Param.Locations: {mat.ParametersLocation?.Count}"  + Environment.NewLine
                                 + $"Max. Total Connects: {mat.MaximumTotalConnects}"  + Environment.NewLine
                                 + $"Max. Connects per Target: {mat.MaximumConnectsPerTarget}"  + Environment.NewLine
                                 + $"Gain Parameter: {mat.GainParameterNumber}";
                            e.Info = new DevExpress.Utils.ToolTipControlInfo(info, text);
                        }
                    }
                }
            }
        }

        private void treeListEmber_KeyDown(object sender, KeyEventArgs e)
        {
            // Shortcuts act only while no cell editor is open, so keys typed into an editor keep
            // their normal meaning. The copy shortcuts do not set Handled.
            if (treeListEmber.Selection != null && treeListEmber.ActiveEditor == null)
            {
                if (e.KeyCode == Keys.Apps && !e.Shift && !e.Control && !e.Alt)
                {
                    // The Apps key opens the context menu at a position computed by TreeListHelper
                    // from the tree's current state.
                    popupMenuTree.ShowPopup(TreeListHelper.CalcPopupMenuPosition(treeListEmber));
                    e.Handled = true;
                }
                else if ((e.KeyCode == Keys.X) && !e.Shift && e.Control && !e.Alt)
                {
                    // Ctrl+X copies all parameter paths, and Ctrl+C or Ctrl+Insert copies the
                    // selection, matching the shortcut texts shown in the menu.
                    CopyPaths(true);
                }
                else if (((e.KeyCode == Keys.Insert) && !e.Shift && e.Control && !e.Alt) ||
                         ((e.KeyCode == Keys.C) && !e.Shift && e.Control && !e.Alt))
                {
                    CopyPaths(false);
                }
                else if ((e.KeyCode == Keys.P) && !e.Shift && e.Control && !e.Alt)
                {
                    DoPrint();
                    e.Handled = true;
                }
                else if ((e.KeyCode == Keys.D) && !e.Shift && e.Control && !e.Alt)
                {
                    ShowDescription = !ShowDescription;
                    e.Handled = true;
                }
            }
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                var hitInfo = treeListEmber.CalcHitInfo(e.Location);
                if (hitInfo.HitInfoType != DevExpress.XtraTreeList.HitInfoType.Empty)
                {
                    // A right-click anywhere except empty space opens the menu at the mouse
                    // position.
                    popupMenuTree.ShowPopup(Control.MousePosition);
                }
            }
        }

        private void OnBeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Syncs the check item with the current preview state each time before the menu opens.
            iShowDescription.Checked = ShowDescription;
        }

        private void OnShowDescription(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ShowDescription = !ShowDescription;
        }

        private void OnPrintTree(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DoPrint();
        }

        private void OnCopySelected(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            CopyPaths(false);
        }

        private void OnCopyAll(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            CopyPaths(true);
        }

        /// <summary>
        /// With multiple selection and all false, the checked paths are copied one per line. In
        /// every other case, including "copy selected" in single-selection mode, the path of every
        /// parameter node in the TreeList is copied. For example, two checked parameters give two
        /// lines.
        /// </summary>
        private void CopyPaths(bool all = false)
        {
            if (_allowMultipleSelection && !all)
            {
                // With nothing checked there is nothing to copy, and no message is shown.
                if (SelectedEmberPaths.Count == 0) return;
                System.Windows.Forms.Clipboard.SetText(string.Join(Environment.NewLine, SelectedEmberPaths));
                XtraMessageBox.Show(this, "All checked parameter paths are copied to the clipboard");
            }
            else
            {
                try
                {
                    // While loadRoot is still true there is no tree yet, so nothing is copied and
                    // no message is shown.
                    if (!loadRoot)
                    {
                        StringBuilder sb = new StringBuilder();
                        treeListEmber.NodesIterator.DoOperation((n) =>
                        {
                            if (n != null)
                            {
                                IElement element = n.GetValue(treeListColumnElement) as IElement;
                                if (element != null && element is IParameter)
                                    sb.AppendLine(element.GetPath());
                            }
                        });
                        System.Windows.Forms.Clipboard.SetText(sb.ToString());
                        XtraMessageBox.Show(this, "All paths of all parameters are copied to the clipboard");
                    }
                }
                catch { }
            }
        }

        public void DoPrint()
        {
            // The host:port title is used both as the report title and as the last header line,
            // after the user name and a fixed caption.
            var title = $"{_host}:{_port}";
            PrintManager.ShowPrintPreview(treeListEmber, this, false, true,
                                            title,
                                            new[] {
                                                "User: " + Environment.UserName,
                                                "Ember+ Provider Tree",
                                                title
                                            },
                                            new[] {
                                                "[Page # of Pages #]",
                                                "VelriFen Ember+ Viewer",
                                                "[Date Printed][Time Printed]"
                                            });
        }

        /// <summary>
        /// Each byte becomes "0x", two hex digits and a space, so 5 characters per byte as
        /// reserved. ToUpper affects the whole string: {10, 255} gives "0X0A 0XFF ". Null or empty
        /// input gives an empty string.
        /// </summary>
        private static string ByteToHex(byte[] buffer)
        {
            if (buffer == null || buffer.Length == 0) return string.Empty;

            StringBuilder strSysEx = new StringBuilder(buffer.Length * 5);
            foreach (var b in buffer)
            {
                strSysEx.Append("0x" + Convert.ToString(b, 16).PadLeft(2, '0').PadRight(3, ' '));
            }
            return strSysEx.ToString().ToUpper();
        }

        /// <summary>
        /// Splits the text into word tokens and double-quoted strings. Quoted text is added as
        /// ASCII bytes, tokens with a 0x or 0X prefix are parsed as hex, and all others as decimal.
        /// A token that fails to parse, such as "300", is dropped. For example, "\"AB\" 0x01 7"
        /// gives 65, 66, 1, 7.
        /// </summary>
        private static byte[] HexToByte(string bytes)
        {
            List<byte> sysEx = new List<byte>(bytes.Length);
            System.Text.RegularExpressions.Regex.Matches(bytes, @"\w+|"".+?""").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value).ToList()
                .ForEach(s =>
                {
                    try
                    {
                        if (s.StartsWith("\"") && s.EndsWith("\"") && s.Length > 2)
                            sysEx.AddRange(System.Text.Encoding.ASCII.GetBytes(s.Substring(1, s.Length - 2)));
                        else if (s.StartsWith("0x") || s.StartsWith("0X"))
                            sysEx.Add(Convert.ToByte(s, 16));
                        else
                            sysEx.Add(Convert.ToByte(s));
                    }
                    catch { }
                });
            return sysEx.ToArray();
        }

        private void treeListEmber_CustomNodeCellEditForEditing(object sender, DevExpress.XtraTreeList.GetCustomNodeCellEditEventArgs e)
        {
            // Cleared first, so cells outside the Value column and elements that are not
            // parameters get no editor.
            e.RepositoryItem = null;

            //Only show repositoryItem (edit capabilities) for leaves and only in value column 
            if (e.Node == null || e.Column != treeListColumnValue) return;
            IElement element = e.Node.GetValue(treeListColumnElement) as IElement;
            if (element == null) return;

            if (element is IParameter)
            {
                var param = (IParameter)element;
                // get repositoryItem 
                try
                {
                    switch (param.Type)
                    {
                        case ParameterType.Boolean:
                            e.RepositoryItem = repositoryItemComboBoxBoolean;
                            break;
                        case ParameterType.Integer:
                            e.RepositoryItem = repositoryItemSpinEditInteger;
                            // The spin edit is shared by all rows, so its bounds are set for each
                            // parameter. They are reset to zero when the parameter lacks a minimum
                            // or maximum, so the previous parameter's range does not carry over.
                            if (param.Minimum != null && param.Maximum != null)
                            {
                                repositoryItemSpinEditInteger.MinValue = Convert.ToDecimal(param.Minimum);
                                repositoryItemSpinEditInteger.MaxValue = Convert.ToDecimal(param.Maximum);
                            }
                            else
                            {
                                repositoryItemSpinEditInteger.MinValue = decimal.Zero;
                                repositoryItemSpinEditInteger.MaxValue = decimal.Zero;
                            }
                            break;
                        case ParameterType.Real:
                            e.RepositoryItem = repositoryItemSpinEditDouble;
                            if (param.Minimum != null && param.Maximum != null)
                            {
                                repositoryItemSpinEditDouble.MinValue = Convert.ToDecimal(param.Minimum);
                                repositoryItemSpinEditDouble.MaxValue = Convert.ToDecimal(param.Maximum);
                            }
                            else
                            {
                                repositoryItemSpinEditDouble.MinValue = decimal.Zero;
                                repositoryItemSpinEditDouble.MaxValue = decimal.Zero;
                            }
                            break;
                        case ParameterType.String:
                        case ParameterType.Octets:
                            e.RepositoryItem = repositoryItemTextEditString;
                            break;
                        case ParameterType.Enum:
                            // An enum with a map gets the combo box, with its items rebuilt from
                            // the map's labels on every edit. An enum without a map falls back to
                            // the integer spin edit.
                            if (param.EnumMap != null)
                            {
                                e.RepositoryItem = repositoryItemComboBoxEnum;
                                repositoryItemComboBoxEnum.Items.BeginUpdate();
                                repositoryItemComboBoxEnum.Items.Clear();
                                foreach (var j in param.EnumMap)
                                    repositoryItemComboBoxEnum.Items.Add(j.Key);
                                repositoryItemComboBoxEnum.Items.EndUpdate();
                            }
                            else
                            {
                                e.RepositoryItem = repositoryItemSpinEditInteger;
                                if (param.Minimum != null && param.Maximum != null)
                                {
                                    repositoryItemSpinEditInteger.MinValue = Convert.ToDecimal(param.Minimum);
                                    repositoryItemSpinEditInteger.MaxValue = Convert.ToDecimal(param.Maximum);
                                }
                                else
                                {
                                    repositoryItemSpinEditInteger.MinValue = decimal.Zero;
                                    repositoryItemSpinEditInteger.MaxValue = decimal.Zero;
                                }
                            }
                            break;
                    }
                }
                catch { e.RepositoryItem = null; }

                // set readOnly property 
                if (e.RepositoryItem != null)
                {
                    // The shared editor is made read-only when the parameter is offline or has no
                    // write access. It is set on every call so that no earlier state lingers.
                    e.RepositoryItem.ReadOnly = !param.IsOnline || (param.Access & ParameterAccess.Write) != ParameterAccess.Write;
                }
            }
        }

        private void treeListEmber_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Editing is allowed only in the Value column, for an online parameter that is not a
            // Trigger; every other case cancels the editor.
            if (treeListEmber.FocusedNode == null || treeListEmber.FocusedColumn != treeListColumnValue)
            {
                e.Cancel = true;
                return;
            }

            IElement element = treeListEmber.FocusedNode.GetValue(treeListColumnElement) as IElement;
            if (element == null || !element.IsOnline)
            {
                e.Cancel = true;
                return;
            }

            if (!(element is IParameter) || ((IParameter)element).Type == ParameterType.Trigger)
            {
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Writes the edited value into the Ember parameter, converted to the parameter's type.
        /// Offline elements and null values are skipped. A conversion error is swallowed, which
        /// leaves the value unchanged while the editor still closes.
        /// </summary>
        private void treeListEmber_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
        {
            if (treeListEmber.FocusedNode == null || treeListEmber.FocusedColumn != treeListColumnValue)
            {
                return;
            }

            IElement element = treeListEmber.FocusedNode.GetValue(treeListColumnElement) as IElement;
            if (element == null || !element.IsOnline || e.Value == null)
            {
                return;
            }

            if (element is IParameter && ((IParameter)element).Type != ParameterType.Trigger)
            {
                var prop = (IParameter)element;
                try
                {
                    switch (prop.Type)
                    {
                        case ParameterType.Boolean:
                            // The Boolean combo box delivers the strings "True" or "False", which
                            // Convert.ToBoolean parses.
                            if (e.Value is bool)
                                prop.Value = (bool)e.Value;
                            else
                                prop.Value = Convert.ToBoolean(e.Value);
                            break;
                        case ParameterType.Integer:
                            prop.Value = Convert.ToInt64(e.Value);
                            break;
                        case ParameterType.Real:
                            prop.Value = Convert.ToDouble(e.Value);
                            break;
                        case ParameterType.String:
                            prop.Value = Convert.ToString(e.Value);
                            break;
                        case ParameterType.Octets:
                            // Octets are parsed with HexToByte, so the hex text produced by
                            // ByteToHex is written back as the same bytes.
                            prop.Value = HexToByte(Convert.ToString(e.Value));
                            break;
                        case ParameterType.Enum:
                            // A label chosen in the combo box is turned into its numeric value, so
                            // picking a label mapped to 2 writes 2L. A label not found leaves the
                            // value unchanged. A non-string value, as from the spin edit, is
                            // converted to long.
                            if (e.Value is string && prop.EnumMap != null)
                            {
                                string sel = e.Value as string;
                                foreach (var en in prop.EnumMap)
                                    if (en.Key == sel)
                                    {
                                        prop.Value = (long)en.Value;
                                        break;
                                    }
                            }
                            else
                                prop.Value = Convert.ToInt64(e.Value);
                            break;
                    }
                }
                catch { }
            }
        }
        //--------------------------------------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            // Drops the status callback and the root, disposes the designer components, then
            // releases the consumer and client. Each subscription is removed before its Dispose,
            // as in Closing.
            if (disposing)
            {
                _setStatusText = null;

                if (_root != null)
                {
                    _root = null;
                }
                
                if (components != null)
                {
                    components.Dispose();
                }

                if (_consumer != null)
                {
                    _consumer.ConnectionLost -= _consumer_ConnectionLost;
                    _consumer.Dispose();
                    _consumer = null;
                }

                if (_client != null)
                {
                    _client.EmberDataReceived -= _client_EmberDataReceived;
                    _client.Dispose();
                    _client = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
