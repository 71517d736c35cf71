/*
 * Tests PrintManager on a virtual-mode TreeList that sits in a shown form, running the whole body
 * on the shared UI thread through Ui.Run. The tree pulls rows and cells from two event handlers
 * over the Item array. Because the preview is modal, the test registers Ui.OnNextModal first, and
 * that handler reads and closes the preview. The Print checks compare the temp folder before and
 * after each call.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using VelriFen.Printing;
using Xunit;

namespace VelriFen.Tests
{
    public class PrintTests
    {
        private class Item
        {
            public string Name, Value;
            public Item[] Children = new Item[0];
        }

        // The preview shows the tree's rows (children under expanded parents, no image column)
        // between header and footer; Print writes that document to the temp folder; other controls are ignored.
        [Fact]
        public void PreviewAndPrintTheTree()
        {
            Ui.Run(async () =>
            {
                var top = new[]
                {
                    new Item { Name = "Studio", Children = new[] { new Item { Name = "gain", Value = "-6" } } },
                    new Item { Name = "video", Children = new[] { new Item { Name = "hidden", Value = "1" } } },
                };
                var header = new[] { "User: tester", "Ember+ Provider Tree", "host:9000" };
                var footer = new[] { "[Page # of Pages #]", "VelriFen Ember+ Viewer", "[Date Printed][Time Printed]" };
                using (var owner = new Form())
                {
                    var tree = new TreeList { Dock = DockStyle.Fill };
                    var node = new TreeListColumn { Caption = "Node", Visible = true, VisibleIndex = 0 };
                    var type = new TreeListColumn { Caption = "Type", Visible = true, VisibleIndex = 1 };
                    var value = new TreeListColumn { Caption = "Value", Visible = true, VisibleIndex = 2 };
                    tree.Columns.AddRange(new[] { node, type, value });
                    // The root node handed in is the top array itself, so the comparison with top
                    // yields the two top-level items; any other node yields its Item's Children.
                    tree.VirtualTreeGetChildNodes += (s, e) => e.Children = e.Node == top ? top : ((Item)e.Node).Children;
                    // The Type column gets a 16x16 bitmap, which is why the expected heading lists
                    // only Node and Value.
                    tree.VirtualTreeGetCellValue += (s, e) => e.CellData = e.Column == node ? ((Item)e.Node).Name
                        : e.Column == type ? (object)new Bitmap(16, 16) : ((Item)e.Node).Value;
                    owner.Controls.Add(tree);
                    owner.Show();
                    tree.DataSource = top;
                    // Nodes appear only once the message loop runs, so awaiting lets it pump until
                    // both top-level nodes exist before expanding one.
                    await Ui.Until(() => tree.Nodes.Count == 2);
                    // Only Studio is expanded, so the child of video must stay out of the preview.
                    tree.Nodes.FirstNode.Expanded = true;

                    string title = null, text = null;
                    // This must be registered before ShowPrintPreview blocks in its modal form.
                    // The timer fires on the same message loop, and closing the form lets the call
                    // return.
                    Ui.OnNextModal(form =>
                    {
                        title = form.Text;
                        text = form.Controls.OfType<TextBox>().Single().Text;
                        form.Close();
                    });
                    PrintManager.ShowPrintPreview(tree, owner, false, true, "host:9000", header, footer);
                    Assert.Equal("Preview - host:9000", title);
                    // The header line and the line after it are skipped before the rows are
                    // compared.
                    var lines = text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                    Assert.Matches(@"^User: tester +Ember\+ Provider Tree +host:9000$", lines[0]);
                    Assert.Equal(new[] { "Node    Value", "Studio", "  gain  -6", "video" }, lines.Skip(2).Take(4));
                    // Only the date is checked. The following space separates it from the printed
                    // time.
                    Assert.Matches(@"^Page 1 of 1 +VelriFen Ember\+ Viewer +" + Regex(DateTime.Now.ToShortDateString()) + " ", lines.Last());
                    Assert.DoesNotContain("hidden", text);

                    // A snapshot taken first means the new file is found by difference, and older
                    // files are left out.
                    var printed = Directory.GetFiles(Path.GetTempPath(), "VelriFen-print-*.txt");
                    // A Button is not a TreeList, so no file should appear.
                    PrintManager.Print(new Button());
                    Assert.Equal(printed, Directory.GetFiles(Path.GetTempPath(), "VelriFen-print-*.txt"));
                    PrintManager.Print(tree);
                    var file = Directory.GetFiles(Path.GetTempPath(), "VelriFen-print-*.txt").Except(printed).Single();
                    Assert.Contains("Studio" + Environment.NewLine + "  gain  -6" + Environment.NewLine + "video", File.ReadAllText(file));
                    File.Delete(file);
                }
            });
        }

        /// <summary>
        /// Escapes the date so separators such as '.' or '/' match literally.
        /// </summary>
        private static string Regex(string text) => System.Text.RegularExpressions.Regex.Escape(text);
    }
}
