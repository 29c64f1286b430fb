// Stand-in for Microsoft.Office.Interop.Excel (see OfficeHost.cs): only what eDcouConv uses.
using System;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat { xlExcel8 = 56 }
    public enum XlSaveAsAccessMode { xlNoChange = 1 }
    public enum XlFixedFormatType { xlTypePDF = 0, xlTypeXPS = 1 }
    public enum XlFixedFormatQuality { xlQualityStandard = 0, xlQualityMinimum = 1 }

    public class ApplicationClass
    {
        private static readonly string startPrinter = OfficeHost.DefaultPrinter();
        private string activePrinter = startPrinter;
        public Workbooks Workbooks { get; } = new Workbooks();
        public bool DisplayAlerts { get; set; }
        public bool Visible { get; set; }

        public string ActivePrinter
        {
            get { return activePrinter; }
            set { activePrinter = value == startPrinter ? value : OfficeHost.CheckPrinter(value); }
        }

        public void Quit() { }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword,
            object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter,
            object AddToMru, object Local, object CorruptLoad)
        {
            return new Workbook(OfficeHost.Open(Filename));
        }

        /// <summary>
        /// Excel creates a new workbook from Template; this stub ignores the argument and returns a
        /// workbook with a null path and no file behind it.
        /// </summary>
        public Workbook Add(object Template) { return new Workbook(null); }
    }

    public class Workbook
    {
        private readonly string path;
        internal Workbook(string path) { this.path = path; }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local)
        {
            OfficeHost.Convert(path, "xls", Filename.ToString());
        }

        /// <summary>
        /// XPS, which Excel can write, throws here; Quality, From, To and the other options are
        /// ignored, so the whole workbook is converted, whereas Excel exports only the From to To
        /// pages.
        /// </summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename, object Quality, object IncludeDocProperties,
            object IgnorePrintAreas, object From, object To, object OpenAfterPublish, object FixedFormatExtClassPtr)
        {
            if (Type == XlFixedFormatType.xlTypeXPS)
                throw new NotSupportedException("XPS output is not available here.");
            OfficeHost.Convert(path, "pdf", Filename.ToString());
        }

        public void PrintOutEx(object From, object To, object Copies, object Preview, object ActivePrinter, object PrintToFile,
            object Collate, object PrToFileName, object IgnorePrintAreas)
        {
            OfficeHost.Print(path, ActivePrinter as string, Copies, From, To);
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook) { }
    }
}
