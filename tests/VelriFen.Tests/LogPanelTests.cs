using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using Xunit;

namespace VelriFen.Tests
{
    public class LogPanelTests
    {
        [Fact]
        public void ConsoleOutputReachesTheLogOnlyWhileLoggingIsEnabled()
        {
            var console = Console.Out;
            Ui.Run(async () =>
            {
                var writer = new ConsoleWriter();
                Console.SetOut(writer);
                try
                {
                    using (var form = new MainForm(writer))
                    {
                        form.Show();
                        var panel = Ui.Field<DockPanel>(form, "dockPanelLogging");
                        var box = Ui.Field<TextBox>(form, "_textBox");
                        IButton Button(string tag) => panel.CustomHeaderButtons.First(b => (string)b.Properties.Tag == tag);

                        Console.WriteLine("before");
                        panel.PerformClick(Button("LOGGING"));
                        Assert.Equal("Disable Logging", Button("LOGGING").Properties.Caption);
                        Console.WriteLine("while on");
                        Console.Write("part");
                        panel.PerformClick(Button("LOGGING"));
                        Console.WriteLine("after");

                        Assert.Equal("while on" + Environment.NewLine + "part", box.Text);
                        Assert.Equal("Enable Logging", Button("LOGGING").Properties.Caption);

                        panel.PerformClick(Button("CLEAR"));
                        Assert.Equal("", box.Text);
                    }
                }
                finally
                {
                    Console.SetOut(console);
                    MainForm.IsLogging = false;
                }
                await System.Threading.Tasks.Task.Yield();
            });
        }

        [Fact]
        public void PastSixThousandLinesTheOldestThousandGo()
        {
            var console = Console.Out;
            Ui.Run(async () =>
            {
                var writer = new ConsoleWriter();
                Console.SetOut(writer);
                try
                {
                    using (var form = new MainForm(writer))
                    {
                        form.Show();
                        var box = Ui.Field<TextBox>(form, "_textBox");
                        MainForm.IsLogging = true;

                        Console.Write(string.Concat(Enumerable.Range(0, 5999).Select(i => "line " + i + Environment.NewLine)));
                        Assert.Equal("line 0", box.Lines[0]);
                        Console.WriteLine("line 5999");

                        Assert.Equal("line 1000", box.Lines[0]);
                        Assert.Equal(5000, box.Lines.Count(l => l.Length > 0));
                    }
                }
                finally
                {
                    Console.SetOut(console);
                    MainForm.IsLogging = false;
                }
                await System.Threading.Tasks.Task.Yield();
            });
        }
    }
}
