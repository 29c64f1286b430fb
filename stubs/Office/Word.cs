// Stand-in for Microsoft.Office.Interop.Word (see OfficeHost.cs): only what eDcouConv uses.
using System;

namespace Microsoft.Office.Interop.Word
{
    public enum WdAlertLevel { wdAlertsNone = 0 }
    public enum WdExportFormat { wdExportFormatPDF = 17, wdExportFormatXPS = 18 }
    public enum WdExportOptimizeFor { wdExportOptimizeForPrint = 0 }
    public enum WdExportRange { wdExportAllDocument = 0, wdExportFromTo = 3 }
    public enum WdExportItem { wdExportDocumentContent = 0 }
    public enum WdExportCreateBookmarks { wdExportCreateWordBookmarks = 2 }
    public enum WdPrintOutRange { wdPrintAllDocument = 0, wdPrintFromTo = 3 }
    public enum WdPrintOutPages { wdPrintAllPages = 0 }
    public enum WdSaveFormat { wdFormatDocument = 0 }
    public enum WdLineEndingType { wdCRLF = 0 }

    public class _Application
    {
        private static readonly string startPrinter = OfficeHost.DefaultPrinter();
        private string activePrinter = startPrinter;
        public WdAlertLevel DisplayAlerts { get; set; }
        public bool Visible { get; set; }
        public bool ShowWindowsInTaskbar { get; set; }
        public Documents Documents { get; }

        public _Application() { Documents = new Documents(this); }

        public string ActivePrinter
        {
            get { return activePrinter; }
            set { activePrinter = value == startPrinter ? value : OfficeHost.CheckPrinter(value); }
        }

        /// <summary>
        /// Nothing happens here, unlike Word, which quits the application.
        /// </summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { }
    }

    public class ApplicationClass : _Application { }

    public class Documents
    {
        private readonly _Application application;
        internal Documents(_Application application) { this.application = application; }

        public _Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            return new _Document(application, OfficeHost.Open(FileName.ToString()));
        }
    }

    public class _Document
    {
        private readonly _Application application;
        private readonly string path;
        internal _Document(_Application application, string path) { this.application = application; this.path = path; }

        public void Select() { }

        /// <summary>
        /// Only Range, From, To and Copies are read, along with the application's printer; Word
        /// would also honour OutputFileName, PrintToFile, Pages and the other options, which this
        /// stub ignores.
        /// </summary>
        public void PrintOut(ref object Background, ref object Append, ref object Range, ref object OutputFileName, ref object From,
            ref object To, ref object Item, ref object Copies, ref object Pages, ref object PageType, ref object PrintToFile,
            ref object Collate, ref object ActivePrinterMacGX, ref object ManualDuplexPrint, ref object PrintZoomColumn,
            ref object PrintZoomRow, ref object PrintZoomPaperWidth, ref object PrintZoomPaperHeight)
        {
            bool range = Range is WdPrintOutRange && (WdPrintOutRange)Range == WdPrintOutRange.wdPrintFromTo;
            OfficeHost.Print(path, application.ActivePrinter, Copies, range ? From : null, range ? To : null);
        }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            // FileFormat and the other options are ignored here, so the output is always "doc",
            // whereas Word saves in the format asked for.
            OfficeHost.Convert(path, "doc", FileName.ToString());
        }

        /// <summary>
        /// XPS, which Word can write, throws here; only the PDF range is honoured, while
        /// OptimizeFor, Item, bookmarks, structure tags and PDF/A are ignored.
        /// </summary>
        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport,
            WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProps,
            bool KeepIRM, WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags, bool BitmapMissingFonts,
            bool UseISO19005_1, ref object FixedFormatExtClassPtr)
        {
            if (ExportFormat == WdExportFormat.wdExportFormatXPS)
                throw new NotSupportedException("XPS output is not available here.");
            OfficeHost.Convert(path, "pdf", OutputFileName, "writer_pdf_Export", Range == WdExportRange.wdExportFromTo ? From + "-" + To : null);
        }

        /// <summary>
        /// Nothing is closed or saved here, whatever SaveChanges says, unlike Word.
        /// </summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { }
    }
}
