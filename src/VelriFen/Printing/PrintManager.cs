/*
 * Prints or previews any control that implements IPrintable, using a printing system that lives
 * only for the call. The public overloads only test the control's type and forward defaults to a
 * private worker (no dialog, portrait, no scaling, no header or footer). Controls that are not
 * IPrintable are ignored without notice. Both workers build a link, copy the default page
 * settings, set the component and orientation, optionally replace header and footer text, then
 * create the document. One worker prints it and the other shows it in a modal preview with preset
 * export options. Exceptions are swallowed, so callers get neither a result nor an error.
 */
using DevExpress.LookAndFeel;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Preview;
using DevExpress.XtraPrintingLinks;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Windows.Forms;

namespace VelriFen.Printing {
    [Obfuscation(Exclude = true)]
    public static class PrintManager {
        public static void Print(Control control) {
            if (control is IPrintable) {
                Print(control as IPrintable, false, false, null, null);
            }
        }

        public static void Print(Control control, bool showDialog) {
            if (control is IPrintable) {
                Print(control as IPrintable, showDialog, false, null, null);
            }
        }

        public static void Print(Control control, bool showDialog, bool landscape) {
            if (control is IPrintable) {
                Print(control as IPrintable, showDialog, landscape, null, null);
            }
        }

        public static void Print(Control control, bool showDialog, bool landscape, string[] header, string[] footer) {
            if (control is IPrintable) {
                Print(control as IPrintable, showDialog, landscape, header, footer);
            }
        }

        /// <summary>
        /// ApplyPageSettings first copies the default orientation, and the caller's landscape flag
        /// is then set over it, so the argument always decides the orientation.
        /// </summary>
        private static void Print(IPrintable component, bool showDialog, bool landscape, string[] header, string[] footer) {
            if (component == null) return;
            try {
                using (var printer = new PrintingSystem()) {
                    var link = new PrintableComponentLink(printer);
                    ApplyPageSettings(link, printer.PageSettings.PageSettings);
                    link.Component = component;
                    link.Landscape = landscape;

                    // Only a side that is given is cleared and refilled, so a null header or
                    // footer keeps the link's default content. Each side is guarded on its own, so
                    // a failing header still lets the footer be set.
                    if (header != null || footer != null) {
                        var pg = (link.PageHeaderFooter as PageHeaderFooter);
                        if (header != null) {
                            try {
                                pg.Header.Content.Clear();
                                pg.Header.Content.AddRange(header);
                            }
                            catch { }
                        }
                        if (footer != null) {
                            try {
                                pg.Footer.Content.Clear();
                                pg.Footer.Content.AddRange(footer);
                            }
                            catch { }
                        }
                    }

                    // The document must be built from the component before printing, because
                    // printing uses the pages it produces.
                    link.CreateDocument();
                    printer.Links.Add(link);

                    // False prints at once without asking the user, and true shows the print
                    // dialog first.
                    if (showDialog == false) {
                        printer.Print();
                    }
                    else {
                        printer.PrintDlg();
                    }
                }
            }
            catch { }
        }

        public static void ShowPrintPreview(Control control, IWin32Window owner, string documentName) {
            if (control is IPrintable) {
                ShowPrintPreview(control as IPrintable, owner, false, false, documentName, null, null);
            }
        }

        public static void ShowPrintPreview(Control control, IWin32Window owner, bool landscape, bool scaleToPage, string documentName) {
            if (control is IPrintable) {
                ShowPrintPreview(control as IPrintable, owner, landscape, scaleToPage, documentName, null, null);
            }
        }

        public static void ShowPrintPreview(Control control, IWin32Window owner, bool landscape, bool scaleToPage, string documentName, string[] header, string[] footer) {
            if (control is IPrintable) {
                ShowPrintPreview(control as IPrintable, owner, landscape, scaleToPage, documentName, header, footer);
            }
        }

        /// <summary>
        /// Same steps as the print worker, plus export settings and command visibility, before the
        /// preview is shown.
        /// </summary>
        private static void ShowPrintPreview(IPrintable component, IWin32Window owner, bool landscape, bool scaleToPage, string documentName, string[] header, string[] footer) {
            if (component == null) return;
            try {
                using (var printer = new PrintingSystem()) {
                    var link = new PrintableComponentLink(printer);
                    ApplyPageSettings(link, printer.PageSettings.PageSettings);

                    // These options apply to export and send actions started from the preview
                    // window. Exported files are opened after saving, a save dialog asks for the
                    // path, and format options are shown first. documentName is the default file
                    // name and the title in the PDF, HTML and MHT output.
                    var expOptions = printer.ExportOptions;
                    expOptions.PrintPreview.ActionAfterExport = ActionAfterExport.Open;
                    // Export and send use the same default command value.
                    expOptions.PrintPreview.DefaultExportFormat = (PrintingSystemCommand)30;
                    expOptions.PrintPreview.DefaultSendFormat = (PrintingSystemCommand)30;
                    expOptions.PrintPreview.DefaultFileName = documentName;
                    expOptions.PrintPreview.SaveMode = SaveMode.UsingSaveFileDialog;
                    expOptions.PrintPreview.ShowOptionsBeforeExport = true;

                    expOptions.Image.Format = System.Drawing.Imaging.ImageFormat.Jpeg;

                    expOptions.Pdf.Compressed = true;
                    expOptions.Pdf.ImageQuality = PdfJpegImageQuality.High;
                    expOptions.Pdf.NeverEmbeddedFonts = "Tahoma;Courier New";
                    expOptions.Pdf.DocumentOptions.Application = "VelriFen ONAIR";
                    expOptions.Pdf.DocumentOptions.Title = documentName;

                    expOptions.Csv.QuoteStringsWithSeparators = true;
                    expOptions.Csv.Encoding = System.Text.Encoding.UTF8;
                    // Follows the current culture's list separator, for example "," under en-US
                    // and ";" under de-DE, and strings that contain it are quoted.
                    expOptions.Csv.Separator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;

                    expOptions.Html.ExportMode = HtmlExportMode.SingleFile;
                    expOptions.Html.EmbedImagesInHTML = true;
                    expOptions.Html.CharacterSet = "UTF-8";
                    expOptions.Html.RemoveSecondarySymbols = false;
                    expOptions.Html.Title = documentName;

                    expOptions.Mht.ExportMode = HtmlExportMode.SingleFile;
                    expOptions.Mht.CharacterSet = "UTF-8";
                    expOptions.Mht.RemoveSecondarySymbols = false;
                    expOptions.Mht.Title = documentName;

                    expOptions.Xls.ExportMode = XlsExportMode.SingleFile;
                    expOptions.Xls.ShowGridLines = true;
                    expOptions.Xls.SheetName = "Page 1";

                    expOptions.Xlsx.ShowGridLines = true;
                    expOptions.Xlsx.SheetName = "Page 1";

                    expOptions.Rtf.ExportMode = RtfExportMode.SingleFile;

                    // Makes each listed command visible in the preview. Any command not listed
                    // keeps the printing system's default visibility.
                    printer.SetCommandVisibility((PrintingSystemCommand)32, CommandVisibility.All);
                    printer.SetCommandVisibility((PrintingSystemCommand)38, CommandVisibility.All);
                    printer.SetCommandVisibility((PrintingSystemCommand)33, CommandVisibility.All);
                    printer.SetCommandVisibility((PrintingSystemCommand)34, CommandVisibility.All);
                    printer.SetCommandVisibility((PrintingSystemCommand)35, CommandVisibility.All);
                    printer.SetCommandVisibility((PrintingSystemCommand)36, CommandVisibility.All);
                    printer.SetCommandVisibility((PrintingSystemCommand)28, CommandVisibility.All);
                    printer.SetCommandVisibility((PrintingSystemCommand)41, CommandVisibility.All);
                    printer.SetCommandVisibility((PrintingSystemCommand)47, CommandVisibility.All);
                    printer.SetCommandVisibility((PrintingSystemCommand)45, CommandVisibility.All);
                    printer.SetCommandVisibility((PrintingSystemCommand)46, CommandVisibility.All);
                    printer.SetCommandVisibility((PrintingSystemCommand)43, CommandVisibility.All);
                    printer.SetCommandVisibility((PrintingSystemCommand)44, CommandVisibility.All);

                    // Set after ApplyPageSettings, so the caller's orientation overrides the
                    // printer's default.
                    link.Component = component;
                    link.Landscape = landscape;

                    if (header != null || footer != null) {
                        var pg = (link.PageHeaderFooter as PageHeaderFooter);
                        if (header != null) {
                            try {
                                pg.Header.Content.Clear();
                                pg.Header.Content.AddRange(header);
                            }
                            catch { }
                        }
                        if (footer != null) {
                            try {
                                pg.Footer.Content.Clear();
                                pg.Footer.Content.AddRange(footer);
                            }
                            catch { }
                        }
                    }

                    // Here the printing system is passed in, while the print worker calls the
                    // parameterless overload.
                    link.CreateDocument(printer);
                    printer.Links.Add(link);

                    // Scales the content so it fits one page wide. This is skipped when no
                    // document was produced.
                    if (scaleToPage && printer.Document != null) {
                        printer.Document.AutoFitToPagesWidth = 1;
                    }

                    // The form is shown modally, so the printing system is disposed only after the
                    // preview closes; a non-modal show would leave the form with a disposed
                    // printing system.
                    using (var frm = new PrintPreviewRibbonFormEx()) {
                        frm.Text = "Preview - " + documentName;
                        frm.PrintingSystem = printer;
                        frm.ShowDialog(new DevExpress.LookAndFeel.UserLookAndFeel(owner));
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Copies paper kind, paper name, orientation and margins. A custom size is set only when
        /// the kind is Custom and both dimensions are nonzero. For example, Custom 850×1100
        /// (hundredths of an inch) sets CustomPaperSize, while Custom 0×1100 leaves it unchanged.
        /// </summary>
        private static void ApplyPageSettings(PrintableComponentLink link, PageSettings pageSettings) {
            link.PaperKind = pageSettings.PaperSize.Kind;
            if (pageSettings.PaperSize.Kind == PaperKind.Custom && pageSettings.PaperSize.Width != 0 && pageSettings.PaperSize.Height != 0) {
                link.CustomPaperSize = new Size(pageSettings.PaperSize.Width, pageSettings.PaperSize.Height);
            }
            link.PaperName = pageSettings.PaperSize.PaperName;
            link.Landscape = pageSettings.Landscape;
            link.Margins = pageSettings.Margins;
        }
    }
}
