/*
 * These tests drive the main window as a user would: they fill the host and port fields, click the
 * connect button, and wait until the last tab's viewer has a root and the status bar shows the
 * ready text. One test stops the provider and starts a new one on the same port, and checks that
 * the tree empties and then reloads. Another leaves the provider down and checks the give-up
 * status and the number of reconnect lines in the log. The third checks the viewer's layout
 * handling. Closing(false) drops the client without writing the layout key, while closing the tab
 * disposes the viewer and saves the column width that the next viewer reads back.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using Microsoft.Win32;
using Xunit;

namespace VelriFen.Tests
{
    /// <summary>Connection loss, reconnect and closing a tab, through MainForm's Connect as a user does it.</summary>
    public class ConnectionTests
    {
        /// <summary>
        /// ConnectAsync and the reconnect test compare the status caption to this exact text, so
        /// any change to the form's wording has to be copied here.
        /// </summary>
        private const string Ready = "Ready! Provider database synchronized.";

        private static string Status(MainForm form) => Ui.Field<BarStaticItem>(form, "barStaticItemStatus").Caption;

        private static async Task<EmberPathSelector> ConnectAsync(MainForm form, int port)
        {
            Ui.Field<BarEditItem>(form, "iHost").EditValue = "127.0.0.1";
            Ui.Field<BarEditItem>(form, "iPort").EditValue = port;
            Ui.Field<BarButtonItem>(form, "iConnectProvider").PerformClick();
            // The new viewer is taken as the last document of the tabbed view, so this relies on
            // the click appending its tab at the end.
            var viewer = (EmberPathSelector)Ui.Field<TabbedView>(form, "tabbedView").Documents.Last().Control;
            // The test waits on both the root and the status so that the tree is filled before any
            // test reads it.
            await Ui.Until(() => Ui.Field<object>(viewer, "_root") != null && Status(form) == Ready);
            return viewer;
        }


        [Fact]
        public void ALostProviderThatComesBackGetsTheTreeReloaded()
        {
            var provider = ProviderFixture.On(ProviderFixture.FreePort());
            Ui.Run(async () =>
            {
                using (var form = Ui.StartMainForm())
                {
                    var viewer = await ConnectAsync(form, provider.Port);
                    var tree = Ui.Field<TreeList>(viewer, "treeListEmber");
                    Assert.NotEqual(0, tree.Nodes.Count);

                    provider.Dispose();
                    await Ui.Until(() => Status(form).StartsWith("Connection to provider lost... (trying to reconnect): "));
                    // On a lost connection the tree is expected to be cleared right away, before
                    // any reconnect succeeds.
                    Assert.Equal(0, tree.Nodes.Count);

                    // The new provider uses the same port so that the form's reconnect attempts
                    // reach it. The captured variable is reassigned, so the Dispose after Ui.Run
                    // closes this second provider.
                    provider = ProviderFixture.On(provider.Port);
                    await Ui.Until(() => Status(form) == Ready);
                    Assert.Equal("Studio", tree.Nodes.FirstNode.GetValue(Ui.Field<TreeListColumn>(viewer, "treeListColumnNode")));
                }
            });
            provider.Dispose();
        }

        [Fact]
        public void ReconnectingGivesUpAfterSixAttempts()
        {
            var provider = ProviderFixture.On(ProviderFixture.FreePort());
            Ui.Run(async () =>
            {
                using (var form = Ui.StartMainForm())
                {
                    await ConnectAsync(form, provider.Port);
                    provider.Dispose();
                    await Ui.Until(() => Status(form) == "Connection to provider finally lost... (giving up after 5 retries)!");
                    var log = Ui.Field<TextBox>(form, "_textBox").Lines;
                    // The status names 5 retries, while the log is expected to hold six
                    // "Reconnecting..." lines, and the test pins both counts.
                    Assert.Equal(6, log.Count(l => l == "Reconnecting..."));
                }
            });
        }

        [Fact]
        public void ClosingATabDisconnectsAndKeepsTheLayoutForTheNextViewer()
        {
            // Removing any saved layout first lets the Null check below prove that Closing(false)
            // wrote nothing. The false argument keeps the call from throwing when the key is
            // absent.
            Registry.CurrentUser.DeleteSubKeyTree(@"VelriFen Ember+ Viewer\TreeListData", false);
            var provider = ProviderFixture.On(ProviderFixture.FreePort());
            Ui.Run(async () =>
            {
                using (var form = Ui.StartMainForm())
                {
                    var tabs = Ui.Field<TabbedView>(form, "tabbedView");
                    TreeListColumn Value(EmberPathSelector v) => Ui.Field<TreeListColumn>(v, "treeListColumnValue");

                    // The error paths' Closing(false) disconnects without saving the layout; closing the tab saves it.
                    var viewer = await ConnectAsync(form, provider.Port);
                    // Adding 100 makes the width differ from the default, so the final equality
                    // can only hold if the saved layout was loaded.
                    int width = Value(viewer).Width + 100;
                    Value(viewer).Width = width;
                    viewer.Closing(false);
                    Assert.Null(Ui.Field<object>(viewer, "_client"));
                    Assert.Null(Registry.CurrentUser.OpenSubKey(@"VelriFen Ember+ Viewer\TreeListData"));

                    viewer = await ConnectAsync(form, provider.Port);
                    Value(viewer).Width = width;
                    tabs.Close(tabs.Documents.Last());
                    Assert.True(viewer.IsDisposed);
                    Assert.Null(Ui.Field<object>(viewer, "_client"));

                    // A third viewer is opened, and its value column must come back with the width
                    // saved when the tab was closed.
                    Assert.Equal(width, Value(await ConnectAsync(form, provider.Port)).Width);
                }
            });
            provider.Dispose();
            // The key is removed again so that later runs start from the default layout.
            Registry.CurrentUser.DeleteSubKeyTree(@"VelriFen Ember+ Viewer\TreeListData", false);
        }
    }
}
