/*
 * Tests the main window's logging panel. WithConsole routes Console output through a ConsoleWriter
 * into the form's log TextBox. It restores Console.Out and resets MainForm.IsLogging afterwards,
 * because both are process-wide and would otherwise leak into other tests.
 */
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
        /// <summary>Runs the test on the main window with Console's output going through its ConsoleWriter, as Program sets it up.</summary>
        private static void WithConsole(Action<MainForm, TextBox> test)
        {
            // The current writer is saved here so that the finally block can put it back.
            var console = Console.Out;
            Ui.Run(async () =>
            {
                var writer = new ConsoleWriter();
                Console.SetOut(writer);
                try
                {
                    using (var form = Ui.StartMainForm(writer)) test(form, Ui.Field<TextBox>(form, "_textBox"));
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
        public void ConsoleOutputReachesTheLogOnlyWhileLoggingIsEnabled() => WithConsole((form, box) =>
        {
            var panel = Ui.Field<DockPanel>(form, "dockPanelLogging");
            IButton Button(string tag) => panel.CustomHeaderButtons.First(b => (string)b.Properties.Tag == tag);

            Console.WriteLine("before");
            // The LOGGING header button toggles logging and swaps its caption between "Enable
            // Logging" and "Disable Logging".
            panel.PerformClick(Button("LOGGING"));
            Assert.Equal("Disable Logging", Button("LOGGING").Properties.Caption);
            Console.WriteLine("while on");
            Console.Write("part");
            panel.PerformClick(Button("LOGGING"));
            Console.WriteLine("after");

            // Only text written while logging was on remains, including "part", which has no line
            // ending; "before" and "after" are dropped.
            Assert.Equal("while on" + Environment.NewLine + "part", box.Text);
            Assert.Equal("Enable Logging", Button("LOGGING").Properties.Caption);

            panel.PerformClick(Button("CLEAR"));
            Assert.Equal("", box.Text);
        });

        [Fact]
        public void PastSixThousandLinesTheOldestThousandGo() => WithConsole((form, box) =>
        {
            MainForm.IsLogging = true;
            Console.Write(string.Concat(Enumerable.Range(0, 5999).Select(i => "line " + i + Environment.NewLine)));
            Assert.Equal("line 0", box.Lines[0]);
            Console.WriteLine("line 5999");

            Assert.Equal("line 1000", box.Lines[0]);
            Assert.Equal(5000, box.Lines.Count(l => l.Length > 0));
        });
    }
}
