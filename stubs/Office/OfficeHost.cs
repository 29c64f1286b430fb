// Stand-in for Office, which these machines lack: only the types and members that eDcouConv
// uses. It reproduces no Office behaviour beyond what eDcouConv relies on. Conversions go to
// LibreOffice (soffice --headless --convert-to), printing goes to CUPS (lp).
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop
{
    internal static class OfficeHost
    {
        /// <summary>The file must exist, as Office requires when it opens one.</summary>
        internal static string Open(string path)
        {
            if (!File.Exists(path))
                throw new COMException("File not found: " + path);
            return Path.GetFullPath(path);
        }

        /// <summary>
        /// Converts with LibreOffice ("pdf", "xls", "doc") and puts the result at outputPath; with
        /// pages ("2-3"), LibreOffice's export filter (e.g. "writer_pdf_Export") exports only those.
        /// </summary>
        internal static void Convert(string inputPath, string format, string outputPath, string filter = null, string pages = null)
        {
            string work = Path.Combine(Path.GetTempPath(), "officehost" + Path.GetRandomFileName().Replace(".", ""));
            Directory.CreateDirectory(work);
            try
            {
                // A fresh profile per call, so that calls never share one.
                // Mono splits the arguments as a shell does, so single quotes keep the JSON whole.
                string target = pages == null ? format
                    : "'" + format + ":" + filter + ":{\"PageRange\":{\"type\":\"string\",\"value\":\"" + pages + "\"}}'";
                Run("soffice", "--headless -env:UserInstallation=file://" + work + "/profile --convert-to " + target
                    + " --outdir \"" + work + "\" \"" + inputPath + "\"");
                string result = Path.Combine(work, Path.GetFileNameWithoutExtension(inputPath) + "." + format);
                if (!File.Exists(result))
                    throw new COMException("Conversion to " + format + " failed: " + inputPath);
                if (File.Exists(outputPath)) File.Delete(outputPath);
                File.Move(result, outputPath);
            }
            finally
            {
                Directory.Delete(work, true);
            }
        }

        /// <summary>The system's default printer in Office's "name on port:" form, or "" when there is none.</summary>
        internal static string DefaultPrinter()
        {
            string name = new System.Drawing.Printing.PrinterSettings().PrinterName;
            return string.IsNullOrEmpty(name) ? "" : name + " on Ne00:";
        }

        /// <summary>Accepts "name on port:" for an installed printer only, as Office does.</summary>
        internal static string CheckPrinter(string value)
        {
            int on = value == null ? -1 : value.LastIndexOf(" on ", StringComparison.Ordinal);
            if (on > 0 && value.EndsWith(":"))
                foreach (string printer in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                    if (printer == value.Substring(0, on))
                        return value;
            throw new COMException("Unknown printer: " + value);
        }

        /// <summary>Prints the document as PDF on the CUPS queue named by "name on port:".</summary>
        internal static void Print(string inputPath, string activePrinter, object copies, object from, object to)
        {
            string name = CheckPrinter(activePrinter);
            name = name.Substring(0, name.LastIndexOf(" on ", StringComparison.Ordinal));
            string pdf = Path.Combine(Path.GetTempPath(), "officehost" + Path.GetRandomFileName().Replace(".", "") + ".pdf");
            Convert(inputPath, "pdf", pdf);
            try
            {
                string options = "-d \"" + name + "\" -n " + (copies is int || copies is string ? System.Convert.ToInt32(copies) : 1);
                if (from is int || to is int)
                    options += " -P " + (from is int ? from.ToString() : "1") + "-" + (to is int ? to.ToString() : "");
                Run("lp", options + " \"" + pdf + "\"");
            }
            finally
            {
                File.Delete(pdf);
            }
        }

        static void Run(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(info))
            {
                string error = p.StandardError.ReadToEnd();
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new COMException(program + " failed (" + p.ExitCode + "): " + error);
            }
        }
    }
}
