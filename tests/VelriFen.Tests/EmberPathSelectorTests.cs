/*
 * Drives an EmberPathSelector placed in a shown form against the shared provider fixture, and
 * checks what a user would see and do: lazy and whole-tree loading, live values, editors,
 * selection, copying, tooltips and menus. OpenAsync must run first, because every helper reads the
 * viewer and tree fields it sets and it waits for the Ready status. Show expands nodes one path
 * segment at a time, and WatchAsync opens a second consumer whose objects are disposed with the
 * test instance. Keys and mouse presses reach the tree through Control's protected handlers,
 * called by reflection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Lawo.EmberPlusSharp.Model;
using VelriFen.Ember;
using Xunit;

namespace VelriFen.Tests
{
    /// <summary>EmberPathSelector as MainForm creates it, in a shown form, against the sample provider.</summary>
    [Collection("Provider")]
    public class EmberPathSelectorTests : IDisposable
    {
        /// <summary>
        /// OpenAsync compares this with the last reported status, so any status reported after it
        /// would keep the wait going.
        /// </summary>
        private const string Ready = "Ready! Provider database synchronized.";
        private readonly ProviderFixture provider;
        /// <summary>
        /// Receives every status text the selector reports, in order; the focus test reads the path
        /// text from its last entry.
        /// </summary>
        private readonly List<string> status = new List<string>();
        /// <summary>
        /// Filled by WatchAsync, consumer first and then client, so Dispose releases each consumer
        /// before its connection.
        /// </summary>
        private readonly List<IDisposable> owned = new List<IDisposable>();
        /// <summary>
        /// Null until OpenAsync runs; Column, Cell and Bounds all depend on it.
        /// </summary>
        private EmberPathSelector viewer;
        private TreeList tree;

        public EmberPathSelectorTests(ProviderFixture provider) { this.provider = provider; }

        /// <summary>
        /// xUnit creates a new instance for each test and disposes it afterwards, so the watchers
        /// opened by one test are closed before the next test starts.
        /// </summary>
        public void Dispose() => owned.ForEach(o => o.Dispose());

        /// <summary>
        /// Reads the selector's private column field; Cell(n, "Node") therefore reads the field
        /// treeListColumnNode.
        /// </summary>
        private TreeListColumn Column(string name) => Ui.Field<TreeListColumn>(viewer, "treeListColumn" + name);
        private object Cell(TreeListNode node, string column = "Value") => node.GetValue(Column(column));
        /// <summary>
        /// Takes the rectangle from the tree's current view info, so the node has to be laid out in
        /// the visible rows.
        /// </summary>
        private Rectangle Bounds(TreeListNode node, string column = "Value") => tree.ViewInfo.RowsInfo[node][Column(column)].Bounds;

        /// <summary>Calls the control's own input handling (keys, mouse) as a user's input would.</summary>
        private static void Raise(Control control, string method, EventArgs e) =>
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });

        /// <summary>
        /// Combined keys such as Keys.Control | Keys.C travel in a single KeyEventArgs.
        /// </summary>
        private static void Key(Control control, Keys keys) => Raise(control, "OnKeyDown", new KeyEventArgs(keys));
        /// <summary>
        /// Sends only a mouse-down, with no mouse-up. The tests pass the point (1, 1) to hit the
        /// column button in the top-left corner.
        /// </summary>
        private void Click(Point point, MouseButtons button = MouseButtons.Left) => Raise(tree, "OnMouseDown", new MouseEventArgs(button, 1, point.X, point.Y, 0));

        private async Task<Form> OpenAsync(int dynamicLoading)
        {
            // The dynamicLoading argument picks the loading mode: 2 and 1 load lazily, while 0 and
            // -1 load the whole tree. Each status the selector reports is appended to the status
            // list.
            viewer = new EmberPathSelector(provider.Host, provider.Port, status.Add, null, dynamicLoading, null) { Dock = DockStyle.Fill };
            tree = Ui.Field<TreeList>(viewer, "treeListEmber");
            var form = new Form { Size = new Size(800, 700) };
            form.Controls.Add(viewer);
            // Showing the form creates the handles and the layout that ViewInfo, hit tests and the
            // editors need.
            form.Show();
            // The caller disposes the returned form with using, and that also disposes the viewer
            // inside it.
            await Ui.Until(() => status.LastOrDefault() == Ready);
            return form;
        }

        /// <summary>The node at the path, expanding the nodes on the way as a user does (lazy children come later).</summary>
        private async Task<TreeListNode> Show(string path)
        {
            TreeListNode node = null;
            // "/Studio/audio" splits into "", "Studio" and "audio"; Skip(1) drops the empty
            // leading piece.
            foreach (var id in path.Split('/').Skip(1))
            {
                // The first segment is looked up among the root nodes, without waiting.
                var nodes = node?.Nodes ?? tree.Nodes;
                // The assignment inside the lambda sets Expanded again on every poll and always
                // yields true, so the wait only ends when a child with this id has been added,
                // which lazy loading does some time after expanding.
                if (node != null) await Ui.Until(() => (node.Expanded = true) && nodes.Any(n => Equals(Cell(n, "Node"), id)));
                // First throws when no node carries the id, for example a root segment that is
                // absent.
                node = nodes.First(n => Equals(Cell(n, "Node"), id));
            }
            return node;
        }

        /// <summary>A second consumer's view of a parameter, as the provider has it.</summary>
        private async Task<Func<string, IParameter>> WatchAsync()
        {
            var client = await EmberHelper.ConnectAsync(provider.Host, provider.Port, null);
            var consumer = await Consumer<MyRoot>.CreateAsync(client, 60000, 0);
            owned.Add(consumer);
            owned.Add(client);
            // The lookup searches the consumer's root each time it is called, so values the
            // provider sends later are seen.
            return path => ProviderFixture.Find<IParameter>(consumer.Root, path);
        }

        [Fact]
        public void LazyLoadingShowsCellsAndFetchesChildrenOneLevelAheadOfWhatIsShown()
        {
            Ui.Run(async () =>
            {
                using (await OpenAsync(2))
                {
                    var audio = await Show("/Studio/audio");
                    // Shown nodes' children are asked for (audio's eq), not those of nodes not yet shown (band1).
                    var eq = (INode)((INode)Cell(audio, "Element")).Children.First(c => c.Identifier == "eq");
                    // eq's children arrive in the model while eq itself is still collapsed in the
                    // tree.
                    await Ui.Until(() => eq.Children.Count > 0);
                    Assert.Equal(ChildrenRetrievalPolicy.None, ((INode)eq.Children[0]).ChildrenRetrievalPolicy);
                    // Showing band1's frequency expands band1, which starts its fetch; the Value
                    // cell then holds a long.
                    Assert.Equal(1000L, Cell(await Show("/Studio/audio/eq/band1/frequency")));
                    // Studio's third online node comes with the last partial batch; the offline one is never asked.
                    await Show("/Studio/labels/targets/t0");
                    var spare = await Show("/Studio/spare");
                    Assert.False(spare.HasChildren);
                    Assert.Equal(ChildrenRetrievalPolicy.None, ((INode)Cell(spare, "Element")).ChildrenRetrievalPolicy);

                    // Each pair is a path under /Studio and the exact text of its Value cell. The
                    // secret parameter's cell is null.
                    foreach (var (path, text) in new[] { ("audio/mode", "1 (on)"), ("identity/source", "2 (stream)"), ("identity/tag", "0X0A 0XFF "),
                        ("identity/secret", null), ("router", "[4, 4]  2"), ("add", "Adds two integers") })
                        Assert.Equal(text, Cell(await Show("/Studio/" + path)));
                    // Audio's first child has an icon in its Type column rather than text.
                    Assert.IsAssignableFrom<Image>(Cell(audio.Nodes[0], "Type"));

                    // Parameters are drawn bold, and italic too when not writable.
                    var fonts = new Dictionary<object, FontStyle>();
                    // Records the font style delta for each drawn row, keyed by the text in its
                    // Node cell.
                    tree.CustomDrawNodeCell += (s, e) => { if (e.Column == Column("Node")) fonts[Cell(e.Node, "Node")] = e.Appearance.FontStyleDelta; };
                    // Refresh repaints the tree, and the handler fires for each visible row.
                    tree.Refresh();
                    Assert.Equal("Bold|Bold, Italic|Regular", string.Join("|", new[] { "gain", "peak", "audio" }.Select(n => fonts[n])));

                    // The column button only collapses in lazy mode.
                    Click(new Point(1, 1));
                    Click(new Point(1, 1));
                    Assert.False(tree.Nodes.FirstNode.Expanded);
                }
            });
        }

        /// <summary>
        /// Modes 0 and -1 both load the whole tree at once.
        /// </summary>
        [Theory, InlineData(0), InlineData(-1)]
        public void WholeTreeModesExpandAllAndTheColumnButtonToggles(int dynamicLoading)
        {
            Ui.Run(async () =>
            {
                using (await OpenAsync(dynamicLoading))
                {
                    TreeListNode frequency = null;
                    // Visits every node and keeps the last one named frequency; nodes with other
                    // names leave the variable as it was.
                    tree.NodesIterator.DoOperation(n => frequency = Equals(Cell(n, "Node"), "frequency") ? n : frequency);
                    // Open requires frequency's parent, its grandparent and the first root to all
                    // be expanded.
                    bool Open() => frequency.ParentNode.Expanded && frequency.ParentNode.ParentNode.Expanded && tree.Nodes.FirstNode.Expanded;
                    Assert.True(Open());
                    Click(new Point(1, 1));
                    Assert.False(tree.Nodes.FirstNode.Expanded);
                    Click(new Point(1, 1));
                    Assert.True(Open());
                }
            });
        }

        [Fact]
        public void ValuesChangedByAnotherConsumerShowInTheTree()
        {
            Ui.Run(async () =>
            {
                using (await OpenAsync(1))
                {
                    var level = await Show("/Studio/audio/level");
                    var watch = await WatchAsync();
                    // The value is written through the second consumer, so the change reaches the
                    // selector only by way of the provider.
                    watch("/Studio/audio/level").Value = 0.5;
                    await Ui.Until(() => Equals(Cell(level), 0.5));
                    // A second write checks that the cell keeps following changes after the first
                    // one.
                    watch("/Studio/audio/level").Value = 0.75;
                    await Ui.Until(() => Equals(Cell(level), 0.75));
                }
            });
        }

        [Fact]
        public void TheValueCellOpensTheEditorOfItsTypeAndTheValueReachesTheProvider()
        {
            Ui.Run(async () =>
            {
                using (await OpenAsync(1))
                {
                    var watch = await WatchAsync();
                    // Focuses the node's Value cell and presses F2. The result is the active
                    // editor, or null when none opens.
                    async Task<Control> Edit(string path)
                    {
                        tree.FocusedNode = await Show("/Studio/" + path);
                        tree.FocusedColumn = Column("Value");
                        Key(tree, Keys.F2);
                        return tree.ActiveEditor;
                    }
                    async Task Enter(string path, string text, object expected)
                    {
                        var editor = await Edit(path);
                        // Combo boxes take the label as their selected item; every other editor
                        // takes the text directly.
                        if (editor is ComboBox box) box.SelectedItem = text; else editor.Text = text;
                        Key(editor, Keys.Enter);
                        Assert.Null(tree.ActiveEditor);
                        // Arrays are compared by their contents, because Equals on two byte arrays
                        // compares references.
                        await Ui.Until(() => Equals(watch("/Studio/" + path).Value, expected) || (expected is byte[] b && b.SequenceEqual((byte[])watch("/Studio/" + path).Value)));
                    }

                    var spin = (NumericUpDown)await Edit("audio/gain");
                    // The spin editor takes its range and starting value from the parameter: -60
                    // to 12, starting at -6.
                    Assert.Equal(new[] { -60m, 12m, -6m }, new[] { spin.Minimum, spin.Maximum, spin.Value });
                    Key(spin, Keys.Escape);
                    await Enter("audio/gain", "-7", -7L);
                    // Writing -6 again restores the value the hover test expects to see as "gain =
                    // -6".
                    await Enter("audio/gain", "-6", -6L);
                    // Enum labels map back to their values; octets are written and read as hex, decimal or "text".
                    await Enter("audio/mode", "auto", 2L);
                    await Enter("audio/mode", "on", 1L);
                    // 0x01 gives 1, 2 gives 2 and "AB" gives 65 and 66; the token 300, which is
                    // outside a byte's range, adds no byte.
                    await Enter("identity/tag", "0x01 2 \"AB\" 300", new byte[] { 1, 2, 65, 66 });
                    // The cell's own display format is accepted as input. It restores the bytes 10
                    // and 255 that the cell check in the lazy test reads back as "0X0A 0XFF ".
                    await Enter("identity/tag", "0X0A 0XFF ", new byte[] { 10, 255 });

                    // Not writable: a read-only editor; triggers and nodes have none.
                    Assert.True(((TextBox)await Edit("audio/peak")).ReadOnly);
                    Key(tree.ActiveEditor, Keys.Escape);
                    Assert.Null(await Edit("audio/reset"));
                    Assert.Null(await Edit("audio"));
                }
            });
        }

        [Fact]
        public void FocusShowsThePathAndCheckBoxesSelectReadableOnlineParameters()
        {
            Ui.Run(async () =>
            {
                using (await OpenAsync(1))
                {
                    var gain = await Show("/Studio/audio/gain");
                    var secret = await Show("/Studio/identity/secret");
                    tree.FocusedNode = gain;
                    // The status shows host:port followed by the Ember path of the focused node.
                    Assert.Equal($"127.0.0.1:{provider.Port}/Studio/audio/gain", status.Last());
                    Assert.Equal(new[] { "/Studio/audio/gain" }, viewer.SelectedEmberPaths);
                    tree.FocusedNode = secret;
                    // With secret focused, nothing is selected.
                    Assert.Empty(viewer.SelectedEmberPaths);

                    viewer.AllowMultipleSelection = true;
                    // Scans one row of pixels, 5 px below the top of the Node cell, from left to
                    // right. It returns the first point that hits a node checkbox, or null when
                    // the row has none.
                    Point? Box(TreeListNode node)
                    {
                        var cell = Bounds(node, "Node");
                        var at = Enumerable.Range(cell.Left, cell.Width).Select(x => new Point(x, cell.Top + 5));
                        return at.Cast<Point?>().FirstOrDefault(p => tree.CalcHitInfo(p.Value).HitInfoType == HitInfoType.NodeCheckBox);
                    }
                    Assert.Null(Box(secret));
                    // audio is a node, not a parameter, so it gets no checkbox.
                    Assert.Null(Box(gain.ParentNode));
                    Click(Box(gain).Value);
                    Assert.Equal(new[] { "/Studio/audio/gain" }, viewer.SelectedEmberPaths);

                    // Ctrl+C copies the checked paths, Ctrl+X all loaded parameters' paths, each with a message.
                    var copied = new List<string>();
                    foreach (var keys in new[] { Keys.Control | Keys.C, Keys.Control | Keys.X })
                    {
                        Form box = null;
                        // Each key press pops up a message box; the handler records that box and
                        // closes it so the test can continue.
                        Ui.OnNextModal(f => { box = f; f.Close(); });
                        Key(tree, keys);
                        Assert.NotNull(box);
                        copied.Add(Clipboard.GetText());
                    }
                    Assert.Equal("/Studio/audio/gain", copied[0]);
                    // The trailing newline keeps /Studio/audio from matching as a prefix of
                    // /Studio/audio/gain, and the unreadable secret still appears in the full
                    // list.
                    Assert.Contains("/Studio/identity/secret" + Environment.NewLine, copied[1]);
                    Assert.DoesNotContain("/Studio/audio" + Environment.NewLine, copied[1]);
                    // A second click on the same box unchecks gain.
                    Click(Box(gain).Value);
                    Assert.Empty(viewer.SelectedEmberPaths);
                    // Nothing checked: nothing to copy, the clipboard keeps what it had.
                    Key(tree, Keys.Control | Keys.C);
                    Assert.Equal(copied[1], Clipboard.GetText());
                }
            });
        }

        [Fact]
        public void HoveringValueAndTypeCellsShowsDetailsAndTheMenuKeysWork()
        {
            Ui.Run(async () =>
            {
                using (await OpenAsync(1))
                {
                    string tip = null;
                    Ui.Field<ToolTipController>(viewer, "toolTipController").GetActiveObjectInfo += (s, e) => tip = e.Info?.Text;
                    foreach (var (path, column, text) in new[] { ("audio/gain", "Value", "gain = -6"), ("identity/secret", "Type", "secret = n/a"), ("router", "Value", "Sources: 4") })
                    {
                        var cell = Bounds(await Show("/Studio/" + path), column);
                        tip = null;
                        // Moves the pointer 2 px inside the cell. The tip text then arrives after
                        // a delay, so the test polls for it.
                        Raise(tree, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, cell.X + 2, cell.Y + 2, 0));
                        await Ui.Until(() => tip != null);
                        Assert.Contains(text, tip);
                    }

                    // The Apps key's menu opens under the focused cell; Ctrl+D flips the description preview.
                    var gain = await Show("/Studio/audio/gain");
                    // A right-click on gain's Value cell focuses that cell.
                    Click(new Point(Bounds(gain).X + 2, Bounds(gain).Y + 2), MouseButtons.Right);
                    // The menu position is the screen point at the bottom-left corner of the
                    // focused cell.
                    Assert.Equal(tree.PointToScreen(new Point(Bounds(gain).Left, Bounds(gain).Bottom)), TreeListHelper.CalcPopupMenuPosition(tree));
                    Key(tree, Keys.Control | Keys.D);
                    // Ctrl+D switches the tree's preview and the viewer's ShowDescription on
                    // together.
                    Assert.True(tree.OptionsView.ShowPreview && viewer.ShowDescription);
                }
            });
        }

        [Fact]
        public void SortAndTheUnboundLoadCounterServeOtherCode() => Ui.Run(async () =>
        {
            // A bare TreeList with no selector exercises extension helpers shared with other code.
            var tree = new TreeList();
            // The virtual tree's root gives "a" and "b", and each one-letter id gives id + "1" and
            // id + "2". Longer ids give null, so the tree is a(a1, a2) and b(b1, b2).
            tree.VirtualTreeGetChildNodes += (s, e) => e.Children = e.Node is string id ? (id.Length == 1 ? new[] { id + "1", id + "2" } : null) : new[] { "a", "b" };
            tree.DataSource = new object();
            tree.FocusedNode = tree.Nodes[1];
            // With only b focused, the selection sorts to just that node.
            Assert.Equal(new[] { tree.Nodes[1] }, tree.Selection.Sort());
            // Nodes under different parents come in the order shown, none dropped.
            tree.ExpandAll();
            var a = tree.Nodes[0];
            tree.FocusedNode = tree.Nodes[1].Nodes[0];
            // Adds a1 and then a directly to the selection's private list, deliberately out of
            // display order.
            Ui.Field<List<TreeListNode>>(tree.Selection, "nodes").AddRange(new[] { a.Nodes[0], a });
            // Sort returns display order: a, a1, then the focused b1.
            Assert.Equal(new[] { a, a.Nodes[0], tree.FocusedNode }, tree.Selection.Sort());
            // Sort is called on a null selection and returns an empty sequence.
            Assert.Empty(((TreeListMultiSelection)null).Sort());
            tree.BeginUnboundLoad();
            tree.BeginUnboundLoad();
            Assert.True(TreeListHelper.IsUnboundLoad(tree));
            // The counter counts nested BeginUnboundLoad calls, and each EndUnboundLoad lowers it
            // by one.
            Assert.Equal(2, TreeListHelper.UnboundLoadCounter(tree));
            tree.EndUnboundLoad();
            tree.EndUnboundLoad();
            Assert.False(TreeListHelper.IsUnboundLoad(tree));
            Assert.Equal(0, TreeListHelper.UnboundLoadCounter(tree));
            tree.Dispose();
            await Task.Yield();
        });
    }
}
