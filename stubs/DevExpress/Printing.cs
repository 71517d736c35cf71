// Stand-in for DevExpress WinForms (not the real library): printing system, link and preview.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.LookAndFeel;

namespace DevExpress.XtraPrinting
{
    /// <summary>A control whose content a link can turn into a document.</summary>
    public interface IPrintable
    {
        /// <summary>The printable rows as lines of text.</summary>
        IEnumerable<string> GetPrintLines();
    }

    public enum ActionAfterExport { None, Open, AskUser }
    public enum SaveMode { UsingDefaultPath, UsingSaveFileDialog }
    public enum PdfJpegImageQuality { Lowest, Low, Medium, High, Highest }
    public enum HtmlExportMode { SingleFile, SingleFilePageByPage, DifferentFiles }
    public enum XlsExportMode { SingleFile, SingleFilePageByPage, DifferentFiles }
    public enum RtfExportMode { SingleFile, SingleFilePageByPage }
    public enum CommandVisibility { None, Menu, Toolbar, All }
    public enum PrintingSystemCommand { None }

    public class PrintPreviewExportOptions
    {
        public ActionAfterExport ActionAfterExport { get; set; }
        public PrintingSystemCommand DefaultExportFormat { get; set; }
        public PrintingSystemCommand DefaultSendFormat { get; set; }
        public string DefaultFileName { get; set; }
        public SaveMode SaveMode { get; set; }
        public bool ShowOptionsBeforeExport { get; set; }
    }

    public class ImageExportOptions { public System.Drawing.Imaging.ImageFormat Format { get; set; } }
    public class PdfDocumentOptions { public string Application { get; set; } public string Title { get; set; } }

    public class PdfExportOptions
    {
        public bool Compressed { get; set; }
        public PdfJpegImageQuality ImageQuality { get; set; }
        public string NeverEmbeddedFonts { get; set; }
        public PdfDocumentOptions DocumentOptions { get; } = new PdfDocumentOptions();
    }

    public class CsvExportOptions
    {
        public bool QuoteStringsWithSeparators { get; set; }
        public System.Text.Encoding Encoding { get; set; }
        public string Separator { get; set; }
    }

    public class HtmlExportOptions
    {
        public HtmlExportMode ExportMode { get; set; }
        public bool EmbedImagesInHTML { get; set; }
        public string CharacterSet { get; set; }
        public bool RemoveSecondarySymbols { get; set; }
        public string Title { get; set; }
    }

    public class MhtExportOptions : HtmlExportOptions { }

    public class XlsExportOptions
    {
        public XlsExportMode ExportMode { get; set; }
        public bool ShowGridLines { get; set; }
        public string SheetName { get; set; }
    }

    public class XlsxExportOptions
    {
        public bool ShowGridLines { get; set; }
        public string SheetName { get; set; }
    }

    public class RtfExportOptions { public RtfExportMode ExportMode { get; set; } }

    public class ExportOptions
    {
        public PrintPreviewExportOptions PrintPreview { get; } = new PrintPreviewExportOptions();
        public ImageExportOptions Image { get; } = new ImageExportOptions();
        public PdfExportOptions Pdf { get; } = new PdfExportOptions();
        public CsvExportOptions Csv { get; } = new CsvExportOptions();
        public HtmlExportOptions Html { get; } = new HtmlExportOptions();
        public MhtExportOptions Mht { get; } = new MhtExportOptions();
        public XlsExportOptions Xls { get; } = new XlsExportOptions();
        public XlsxExportOptions Xlsx { get; } = new XlsxExportOptions();
        public RtfExportOptions Rtf { get; } = new RtfExportOptions();
    }

    public class XtraPageSettings
    {
        /// <summary>The default printer's page settings; with no printer installed, A4 portrait with 1-inch margins.</summary>
        public PageSettings PageSettings { get; } = CreatePageSettings();

        private static PageSettings CreatePageSettings()
        {
            var page = new PageSettings();
            if (page.PrinterSettings.IsValid) return page;
            page.PaperSize = new PaperSize("A4", 827, 1169) { RawKind = (int)PaperKind.A4 };
            page.Margins = new Margins(100, 100, 100, 100);
            page.Landscape = false;
            // Mono reads page settings only of a printer its CUPS service lists; with none installed, the
            // stand-in's text-file printer is put on that list (Mono internals; elsewhere nothing changes).
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            var printers = typeof(PageSettings).Assembly.GetType("System.Drawing.Printing.PrintingServicesUnix")?.GetField("installed_printers", flags)?.GetValue(null) as Hashtable;
            var name = typeof(PrinterSettings).GetField("printer_name", flags);
            if (printers == null || name == null) return page;
            if (!printers.ContainsKey(PrintingSystem.PrinterName)) printers.Add(PrintingSystem.PrinterName, null);
            name.SetValue(page.PrinterSettings, PrintingSystem.PrinterName);
            return page;
        }
    }

    public class PrintingDocument
    {
        internal PrintingDocument(List<string> pages, int width)
        {
            Text = string.Join(Environment.NewLine + new string('=', width) + Environment.NewLine, pages);
        }

        public int AutoFitToPagesWidth { get; set; }
        /// <summary>The pages' text (header and footer included), a line of '=' between two pages.</summary>
        internal string Text { get; }
    }

    public class PageArea
    {
        public List<string> Content { get; } = new List<string>();
    }

    public class PageHeaderFooter
    {
        public PageArea Header { get; } = new PageArea();
        public PageArea Footer { get; } = new PageArea();
    }

    public class PrintingSystemBase : IDisposable
    {
        public ExportOptions ExportOptions { get; } = new ExportOptions();
        public XtraPageSettings PageSettings { get; } = new XtraPageSettings();
        public List<DevExpress.XtraPrintingLinks.PrintableComponentLink> Links { get; } = new List<DevExpress.XtraPrintingLinks.PrintableComponentLink>();
        public PrintingDocument Document { get; internal set; }

        /// <summary>
        /// SetCommandVisibility ignores both arguments in this stub, while DevExpress shows or
        /// hides the given command in the preview's toolbar and menu.
        /// </summary>
        public void SetCommandVisibility(PrintingSystemCommand command, CommandVisibility visibility) { }

        /// <summary>
        /// Dispose releases nothing in this stub, unlike the DevExpress printing system, which
        /// frees its document and pages.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>Its printer is a device that writes the document's text to a file in the temp folder.</summary>
    public class PrintingSystem : PrintingSystemBase
    {
        internal const string PrinterName = "Text file in the temp folder";

        /// <summary>
        /// Print writes the document's text to a temp file and logs the path to the console;
        /// DevExpress sends the document to the default printer instead.
        /// </summary>
        public void Print() => Console.WriteLine("Printed to " + WriteFile());
        /// <summary>
        /// PrintDlg shows a message with the written file's path instead of the print dialog in
        /// which DevExpress lets the user pick a printer before printing.
        /// </summary>
        public void PrintDlg() => PrintDlg(null);

        internal void PrintDlg(IWin32Window owner) => MessageBox.Show(owner, "The document was printed to " + WriteFile(), "Print");

        private string WriteFile()
        {
            var path = Path.Combine(Path.GetTempPath(), $"VelriFen-print-{DateTime.Now:yyyyMMdd-HHmmss-fff}.txt");
            File.WriteAllText(path, Document?.Text ?? string.Empty);
            return path;
        }
    }
}

namespace DevExpress.XtraPrintingLinks
{
    using DevExpress.XtraPrinting;

    public class PrintableComponentLink
    {
        public PrintableComponentLink(PrintingSystem printingSystem) { PrintingSystem = printingSystem; }

        public PrintingSystem PrintingSystem { get; }
        public IPrintable Component { get; set; }
        public bool Landscape { get; set; }
        public PaperKind PaperKind { get; set; }
        public Size CustomPaperSize { get; set; }
        public string PaperName { get; set; }
        public Margins Margins { get; set; }
        public object PageHeaderFooter { get; } = new PageHeaderFooter();

        public void CreateDocument() => CreateDocument(PrintingSystem);

        /// <summary>Lays the component's lines out on pages (6 lines and 10 characters an inch, widened to the
        /// longest line) under the header and above the footer, and makes them the printing system's document.</summary>
        public void CreateDocument(PrintingSystem printingSystem)
        {
            // Only Custom (with a size) and Letter are honoured, and every other PaperKind is laid
            // out as A4, whereas DevExpress uses the size of the chosen paper kind.
            var paper = PaperKind == PaperKind.Custom && !CustomPaperSize.IsEmpty ? CustomPaperSize
                : PaperKind == PaperKind.Letter ? new Size(850, 1100) : new Size(827, 1169);
            if (Landscape) paper = new Size(paper.Height, paper.Width);
            var margins = Margins ?? new Margins(100, 100, 100, 100);
            var rows = Component?.GetPrintLines().ToList() ?? new List<string>();
            var headerFooter = (PageHeaderFooter)PageHeaderFooter;
            var header = headerFooter.Header.Content.Count > 0;
            var footer = headerFooter.Footer.Content.Count > 0;
            // The document is plain text rather than the drawn pages DevExpress builds. With A4
            // portrait and 1-inch margins, (827 − 200) / 10 gives 62 characters a line, and (1169
            // − 200) × 6 / 100 = 58 lines, less 2 each for a header and a footer, leaves 54 rows a
            // page.
            int width = Math.Max((paper.Width - margins.Left - margins.Right) / 10, rows.Select(r => r.Length).DefaultIfEmpty().Max());
            int perPage = Math.Max(1, (paper.Height - margins.Top - margins.Bottom) * 6 / 100 - (header ? 2 : 0) - (footer ? 2 : 0));
            int count = Math.Max(1, (rows.Count + perPage - 1) / perPage);
            var now = DateTime.Now;
            var pages = new List<string>();
            for (int page = 1; page <= count; page++)
            {
                string Fill(string field) => field.Replace("[Page # of Pages #]", $"Page {page} of {count}").Replace("][", "] [")
                    .Replace("[Date Printed]", now.ToShortDateString()).Replace("[Time Printed]", now.ToShortTimeString());
                var lines = new List<string>();
                if (header) lines.AddRange(new[] { Spread(headerFooter.Header.Content.Select(Fill).ToList(), width), new string('-', width) });
                lines.AddRange(rows.Skip((page - 1) * perPage).Take(perPage));
                if (footer)
                {
                    lines.AddRange(Enumerable.Repeat(string.Empty, perPage - Math.Min(perPage, rows.Count - (page - 1) * perPage)));
                    lines.AddRange(new[] { new string('-', width), Spread(headerFooter.Footer.Content.Select(Fill).ToList(), width) });
                }
                pages.Add(string.Join(Environment.NewLine, lines));
            }
            printingSystem.Document = new PrintingDocument(pages, width);
        }

        /// <summary>The parts left, centred and right (further parts join the right one) on a line of the width.</summary>
        private static string Spread(List<string> parts, int width)
        {
            while (parts.Count < 3) parts.Add(string.Empty);
            string left = parts[0], center = parts[1], right = string.Join(" ", parts.Skip(2));
            var line = left.PadRight(Math.Max(left.Length + 2, (width - center.Length) / 2)) + center;
            return (line.PadRight(Math.Max(line.Length + 2, width - right.Length)) + right).TrimEnd();
        }
    }
}

namespace DevExpress.XtraPrinting.Preview
{
    public class PrintPreviewRibbonFormExBase : Form
    {
        public DevExpress.XtraPrinting.PrintingSystemBase PrintingSystem { get; set; }

        /// <summary>Shows the document's pages read-only, with Print and Close buttons, modal over the owner.</summary>
        public DialogResult ShowDialog(UserLookAndFeel lookAndFeel)
        {
            var print = new Button { Text = "Print", AutoSize = true };
            var close = new Button { Text = "Close", AutoSize = true, DialogResult = DialogResult.Cancel };
            print.Click += (s, e) => (PrintingSystem as DevExpress.XtraPrinting.PrintingSystem)?.PrintDlg(this);
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            bar.Controls.AddRange(new Control[] { print, close });
            Controls.Add(new TextBox
            {
                Multiline = true, ReadOnly = true, WordWrap = false, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill,
                BackColor = Color.White, Font = new Font(FontFamily.GenericMonospace, 9f), Text = PrintingSystem?.Document?.Text ?? string.Empty,
            });
            Controls.Add(bar);
            ActiveControl = print;
            CancelButton = close;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(720, 820);
            return ShowDialog(lookAndFeel?.Owner as IWin32Window);
        }
    }

    public class PrintPreviewRibbonFormEx : PrintPreviewRibbonFormExBase { }
}
