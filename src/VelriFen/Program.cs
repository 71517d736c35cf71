using System;
using System.Windows.Forms;

namespace VelriFen
{
    static class Program
    {
        /// <summary>
        /// Console output (the S101 logger writes to Console.Out) goes through the ConsoleWriter,
        /// whose events feed the main window's log panel.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var consoleWriter = new ConsoleWriter();
            Console.SetOut(consoleWriter);

            Application.Run(new MainForm(consoleWriter));
        }
    }
}
