/*
 * Checks the main window's layout and its provider connection paths. Bar items are found through
 * the controls that show them: each such control's Tag is the bar item or menu held in the form
 * field of the given name. Tests that change process-wide state, such as the skin or the
 * recent-providers list, save it first and restore it in finally.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraTreeList;
using DevExpress.XtraWaitForm;
using Xunit;

namespace VelriFen.Tests
{
    public class MainFormTests
    {

        /// <summary>
        /// Searches depth-first through all descendants of root, excluding root itself, and returns
        /// every control of type T.
        /// </summary>
        private static IEnumerable<T> All<T>(Control root) =>
            root.Controls.Cast<Control>().SelectMany(c => (c is T t ? new[] { t } : new T[0]).Concat(All<T>(c)));

        /// <summary>The control that shows the form's bar item (or drop-down menu) of that field name.</summary>
        private static T Shows<T>(MainForm form, string field) where T : Control =>
            All<T>(form).Single(c => c.Tag == Ui.Field<object>(form, field));


        [Fact]
        public void TheMainWindowShowsRibbonStatusBarAndLogPanel()
        {
            // The default skin is process-wide, and the gallery below changes it, so it is saved
            // here and restored in finally.
            var skin = UserLookAndFeel.Default.SkinName;
            Ui.Run(async () =>
            {
                try
                {
                    using (var form = Ui.StartMainForm())
                    {
                        // The host text box is bound to the iHost edit item in both directions;
                        // this direction is text box to item.
                        var host = Shows<TextBox>(form, "iHost");
                        Assert.Equal("Provider IP or DNS", host.Text);
                        host.Text = "10.0.0.9";
                        Assert.Equal("10.0.0.9", Ui.Field<BarEditItem>(form, "iHost").EditValue);
                        var port = Shows<NumericUpDown>(form, "iPort");
                        Assert.Equal((9000m, 1m, 65535m), (port.Value, port.Minimum, port.Maximum));
                        // The reverse direction: setting the item's EditValue moves the spin box.
                        Ui.Field<BarEditItem>(form, "iPort").EditValue = 9100;
                        Assert.Equal(9100m, port.Value);
                        Assert.Equal(new[] { "Provider", "Appearance", "Config" }, All<GroupBox>(form).Select(g => g.Text));
                        Assert.Equal("Connect to Provider", Shows<Button>(form, "iConnectProvider").Text);
                        Assert.Equal(new[] { "Options", "Print", "About" }, new[] { "iConfig", "iPrint", "iAbout" }.Select(f => Shows<Button>(form, f).Text));
                        // The status label starts with the ready text.
                        Assert.Equal("Ready! © 2017 cylero, John Doe, Germany.", Shows<Label>(form, "barStaticItemStatus").Text);

                        var gallery = Shows<ListBox>(form, "skinRibbonGalleryBarItem");
                        Assert.Equal("Office 2016 Colorful", gallery.SelectedItem);
                        gallery.SelectedItem = "Office 2016 Dark";
                        Assert.Equal("Office 2016 Dark", UserLookAndFeel.Default.SkinName);

                        var log = Ui.Field<TextBox>(form, "_textBox");
                        // The hidden log panel's container ends exactly where the status bar
                        // begins.
                        Assert.Equal(Ui.Field<Control>(form, "ribbonStatusBar").Top, Ui.Field<Control>(form, "hideContainerBottom").Bottom);
                        Assert.True(log.Height > 100 && log.ReadOnly && log.Multiline);
                        Assert.Equal(new[] { "Clear", "Enable Logging" }, All<Button>(Ui.Field<Control>(form, "dockPanelLogging")).Select(b => b.Text));
                    }
                }
                finally
                {
                    UserLookAndFeel.Default.SkinName = skin;
                }
                await System.Threading.Tasks.Task.Yield();
            });
        }

        [Fact]
        public void ATabForAnUnreachableProviderSaysWhy()
        {
            Ui.Run(async () =>
            {
                using (var form = Ui.StartMainForm())
                {
                    // A port with no provider listening on it, so the connection attempt fails.
                    int port = ProviderFixture.FreePort();
                    var statuses = new List<string>();
                    // The status changes several times during the attempt, so every text is
                    // recorded rather than only the last.
                    Shows<Label>(form, "barStaticItemStatus").TextChanged += (s, e) => statuses.Add(((Label)s).Text);
                    Ui.Field<BarEditItem>(form, "iPort").EditValue = port;
                    Shows<Button>(form, "iConnectProvider").PerformClick();
                    await Ui.Until(() => statuses.Any(t => t.StartsWith("Cannot synchronize database with provider...")));
                    Assert.Contains(statuses, t => t.StartsWith("No provider connection possible!"));
                    // The wait form shown during the connection attempt has been closed.
                    Assert.Empty(Application.OpenForms.OfType<WaitForm>());

                    var view = Ui.Field<TabbedView>(form, "tabbedView");
                    var document = Assert.Single(view.Documents);
                    // An empty host means localhost.
                    Assert.Equal($"Provider localhost:{port}", document.Caption);
                    Assert.Same(document, view.ActiveDocument);

                    // The column button over the empty tree does nothing.
                    var tree = Ui.Field<TreeList>(document.Control, "treeListEmber");
                    // A left press at (1, 1), the column button, on a tree that has no nodes.
                    typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0) });
                    Assert.Equal(0, tree.Nodes.Count);
                }
            });
        }

        [Fact]
        public void TheDropDownListsRecentProvidersNewestFirstAndAClickConnects()
        {
            // The recent-providers list is shared with the other tests and is put back in finally.
            var saved = Ui.RecentProviders.ToList();
            Ui.Run(async () =>
            {
                try
                {
                    using (var form = Ui.StartMainForm())
                    {
                        Ui.RecentProviders.Clear();
                        int port = ProviderFixture.FreePort();
                        MainForm.AddMRUProvider("127.0.0.1", port, "older");
                        // The later entry goes first in the list.
                        MainForm.AddMRUProvider("localhost", port, "newer");
                        var menu = Ui.Field<PopupMenu>(form, "popupMenuAddProvider");
                        Shows<Button>(form, "popupMenuAddProvider").PerformClick();
                        Assert.True(menu.Visible);
                        // Captions read host:port/name, with the newest entry first.
                        Assert.Equal(new[] { $"localhost:{port}/newer", $"127.0.0.1:{port}/older" }, menu.ItemLinks.Select(l => l.Item.Caption));

                        menu.ItemLinks[1].Item.PerformClick(menu.ItemLinks[1]);
                        menu.HidePopup();
                        // After the popup is hidden, its item links are removed.
                        await Ui.Until(() => menu.ItemLinks.Count == 0);
                        var view = Ui.Field<TabbedView>(form, "tabbedView");
                        Assert.Equal($"Provider 127.0.0.1:{port}", Assert.Single(view.Documents).Caption);
                        await Ui.Until(() => Ui.Field<BarStaticItem>(form, "barStaticItemStatus").Caption.StartsWith("Cannot synchronize"));
                    }
                }
                finally
                {
                    Ui.RecentProviders.Clear();
                    Ui.RecentProviders.AddRange(saved);
                }
            });
        }
    }
}
