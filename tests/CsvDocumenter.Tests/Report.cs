using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;

namespace CsvDocumenter.Tests
{
    /// <summary>
    /// Runs CsvDocumenter's report (createReport, behind the licence check) in a working folder
    /// of its own, with the messages, log mode and edition set the way Main and licensecheck set
    /// them, and the other static state as a new process has it.
    /// </summary>
    static class Report
    {
        static readonly Type Program = typeof(AlmeTo.eCapture).Assembly.GetType("AlmeTo.CsvDocumenter");
        static readonly string[] IoColumns = { "AssainPartToIO", "FileName", "SheetName", "PageRowCount", "CSVEncoding", "CSVColumnNameFlag" };
        static readonly string[] DefColumns = { "ColumnName", "OutputLabelName", "ColumnType", "ColumnExpression", "ColumnFilter", "FormatString", "PageBreakFlag", "AscSort", "DescSort" };

        public static string Data(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }

        public static string Folder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "csvdoc" + Path.GetRandomFileName().Replace(".", ""));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Writes def.xml: DefIO rows (AssainPartToIO, FileName, SheetName, PageRowCount, CSVEncoding, CSVColumnNameFlag) and DefColumn rows.</summary>
        public static void Definition(string folder, string[][] io, string[][] columns)
        {
            new XElement("Definition",
                io.Select(r => new XElement("DefIO", IoColumns.Select((n, i) => new XElement(n, i < r.Length ? r[i] : "")))),
                columns.Select(r => new XElement("DefColumn", DefColumns.Select((n, i) => new XElement(n, i < r.Length ? r[i] : "")))))
                .Save(Path.Combine(folder, "def.xml"));
        }

        /// <summary>Runs the report and returns what it printed; the report's own exception is thrown as it is.</summary>
        public static string Run(string folder, string edition, string logMode, params string[] args)
        {
            DataSet messages = new DataSet();
            messages.ReadXml(Program.Assembly.GetManifestResourceStream("AlmeTo.ErrorMessage_en_US.xml"));
            Set("error_str_dt", messages.Tables["ErrorMsg"]);
            Set("logwritestr", logMode);
            Set("editionstr", edition);
            Set("LogSaveFilePath", "printlog<date><time>.log");
            Set("csvHeadRowCount", 0);
            Set("csvdata", null);
            TextWriter console = Console.Out;
            string directory = Environment.CurrentDirectory;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Environment.CurrentDirectory = folder;
            try
            {
                Program.GetMethod("createReport", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                Console.SetOut(console);
                Environment.CurrentDirectory = directory;
            }
            return output.ToString();
        }

        static void Set(string field, object value)
        {
            Program.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        public static AlmeTo.eCapture Sheet(string xlsx, string sheet)
        {
            AlmeTo.eCapture capture = new AlmeTo.eCapture();
            capture.readSheet(xlsx, sheet);
            return capture;
        }

        /// <summary>One XML part of an OOXML package.</summary>
        public static XDocument Part(string package, string part)
        {
            using (ZipArchive zip = ZipFile.OpenRead(package))
            using (Stream s = zip.GetEntry(part).Open())
                return XDocument.Load(s);
        }

        public static string[] Parts(string package, string prefix)
        {
            using (ZipArchive zip = ZipFile.OpenRead(package))
                return zip.Entries.Select(e => e.FullName).Where(n => n.StartsWith(prefix)).ToArray();
        }

        /// <summary>The completed jobs of the CUPS queue PDF, e.g. "PDF-7".</summary>
        public static string[] CompletedJobs()
        {
            return Output("lpstat", "-W completed -o PDF").Split('\n').Where(l => l.StartsWith("PDF-")).Select(l => l.Split(' ')[0]).ToArray();
        }

        /// <summary>Waits for the one job that completes after those given and returns its IPP attributes as ipptool shows them.</summary>
        public static string NewJob(string[] before)
        {
            for (int wait = 0; wait < 30 && CompletedJobs().Length == before.Length; wait++)
                System.Threading.Thread.Sleep(1000);
            return Output("ipptool", "-tv ipp://localhost/jobs/" + CompletedJobs().Except(before).Single().Substring(4) + " get-job-attributes.test");
        }

        static string Output(string program, string arguments)
        {
            using (Process p = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        /// <summary>The rows of the first sheet that are hidden.</summary>
        public static int[] HiddenRows(string xlsx)
        {
            return Part(xlsx, "xl/worksheets/sheet1.xml").Descendants().Where(e => e.Name.LocalName == "row" && (string)e.Attribute("hidden") == "1")
                .Select(e => (int)e.Attribute("r")).ToArray();
        }
    }
}
