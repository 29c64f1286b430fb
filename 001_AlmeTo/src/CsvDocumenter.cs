/*
 * Turns a delimited text file into an Excel or Word report by binding its rows into a template
 * file, after checking a licence key read from a settings file. Main loads the message table and
 * calls licensecheck, whose read of licenseNo also sets the log level and may switch the message
 * language. It then calls createReport, which reads a definition file of I/O rows and column rows,
 * parses the data with csv or tsv into columns named Cols1Cole, Cols2Cole and so on, builds a
 * typed output table and hands it to the template binder. Extra outputs (xls/doc, PDF, XPS,
 * printer) go through moco only when editionstr is "Enterprise". All of this shares static fields,
 * so the call order in Main must be kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Reflection;
using System.Drawing.Printing;

namespace AlmeTo
{
    /// <summary>
    /// Every member is static and they share the fields below, so one process runs one report;
    /// createReport relies on values that Main and licensecheck leave in these fields.
    /// </summary>
    class CsvDocumenter
    {
        /// <summary>
        /// Used only by licensecheck: it produces the encoded check part of the key, the install
        /// date string and the operating system kind.
        /// </summary>
        static LicenseChecker licch = new LicenseChecker();
        static eDocutool.Excel edoce = new eDocutool.Excel();
        /// <summary>
        /// Reads the IOFile and CSVColumnName sheets when the definition file is not XML; readSheet
        /// chooses the sheet that the following captureColumn calls read.
        /// </summary>
        static eCapture ecap = new eCapture();
        static eDocuConverter edcon = new eDocuConverter();
        /// <summary>
        /// Performs every extra output in the Enterprise path; each call reports success by setting
        /// its result out parameter to "1", and anything else is logged as a failure.
        /// </summary>
        static moconv moco = new moconv();
        /// <summary>
        /// Parsed input data: one column per field, named "Cols" + number + "Cole". The markers
        /// replace the brackets of the definition's [1], [2] notation, so DataTable expressions can
        /// name the columns and "Cols1Cole" can never match inside "Cols11Cole".
        /// </summary>
        static DataTable csvdata;
        /// <summary>
        /// Definition rows for inputs and outputs; each row's role is in the AssainPartToI/O column
        /// and its path in FileName, which createReport may overwrite from the command line.
        /// </summary>
        static DataTable IOFiledt;
        /// <summary>
        /// One row per output column, with CSVColumnNo, OutputLabelName, ColumnType,
        /// ColumnExpression, ColumnFilter, FormatString, PageBreakFlag, AscSort and DescSort; csv
        /// and tsv also read it to choose decimal input columns, so it must be loaded before they
        /// run.
        /// </summary>
        static DataTable CSVColumnNamedt;
        /// <summary>
        /// Log text built up line by line, each line starting with a timestamp; Main's catch
        /// appends the error message to it, and logSave writes it out at the end of a run.
        /// </summary>
        static string outstring;
        /// <summary>
        /// Set by licensecheck from the edition digit of the key; only the value "Enterprise"
        /// unlocks the xls/doc, PDF, XPS and printer outputs.
        /// </summary>
        static string editionstr;
        /// <summary>
        /// Log level from the settings: "all" writes a log for every run, "error" only for failed
        /// ones, compared ignoring case. It stays null when the settings were never read, which is
        /// why Main's catch tests for null.
        /// </summary>
        static string logwritestr;
        /// <summary>
        /// Rows have a name column and a MsgStr column; errorStrRead looks messages up by name, so
        /// every thrown message depends on this table being loaded first.
        /// </summary>
        static DataTable error_str_dt; //エラーメッセージ用
        /// <summary>
        /// Text that csv and tsv replace with CRLF in every field, so multi-line cell text can be
        /// written on one line of the file; an empty string means no replacement.
        /// </summary>
        static string SpecialLineFeedCharacter;
        /// <summary>
        /// Number of leading lines that csv and tsv drop before parsing; when it is not zero, the
        /// separate header flag is ignored.
        /// </summary>
        static int csvHeadRowCount;
        /// <summary>
        /// The log name that the error handler in Main uses; createReport sets it from the outputs.
        /// </summary>
        static string LogSaveFilePath;



        /// <summary>
        /// 
        /// </summary>
        private static string setPath
        {
            // The settings XML sits at a fixed path under the machine-wide common application data
            // folder, so all users of the machine share one settings file and licence key.
            get { return System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\rdsoftware\CsvDocumenter\settings\CsvDocumenterSettings.xml"; }
        }

        /// <summary>
        /// 
        /// </summary>
        static string licenseNo
        {
            // Reading this property has side effects: it sets logwritestr and may replace
            // error_str_dt, so licensecheck reads it once before any message that should follow
            // the configured language.
            get
            {
                // The settings are read into a DataSet each time the property is read; a missing
                // file throws with text from the table Main loaded.
                DataSet ds = new DataSet();
                if (System.IO.File.Exists(setPath))
                {
                    // ReadXml infers the tables from the file, so the CsvDocumenterSettings table
                    // and its columns exist only if the file has them.
                    ds.ReadXml(setPath);
                }
                else
                {
                    //エラー処理
                    throw new Exception(errorStrRead("licenseNotFound"));
                }
                //Edition Enterprise用追加
                try
                {
                    // Only the first settings row is used. If the logWrite column or the table is
                    // missing, the lookup throws and the level falls back to "All", so every run
                    // gets logged.
                    logwritestr = ds.Tables["CsvDocumenterSettings"].Rows[0]["logWrite"].ToString();
                }
                catch (Exception)
                {
                    // Fallback level; the same value is used when settings lack the column
                    // entirely.
                    logwritestr = "All";
                }

                //ライセンス用追加 エラー用
                try
                {
                    // Only "jp" and "en" switch the message language; any other value, or a
                    // failure to read the resource, leaves the table Main chose from the input
                    // language, since the catch below ignores every error.
                    DataSet language = new DataSet();

                    // The lang value is compared exactly, so "JP" or "ja" keeps Main's choice.
                    switch (ds.Tables["CsvDocumenterSettings"].Rows[0]["lang"].ToString())
                    {
                        case "jp":
                            language.ReadXml(Assembly.GetExecutingAssembly().GetManifestResourceStream("AlmeTo.ErrorMessage_ja_JP.xml"));
                            error_str_dt = language.Tables["ErrorMsg"];
                            break;
                        case "en":
                            language.ReadXml(Assembly.GetExecutingAssembly().GetManifestResourceStream("AlmeTo.ErrorMessage_en_US.xml"));
                            error_str_dt = language.Tables["ErrorMsg"];
                            break;
                    }
                }
                catch (Exception)
                {
                }

                // The licence key is returned as text; if the table or the Key column is missing,
                // the exception leaves the getter and ends up in Main's catch.
                return ds.Tables["CsvDocumenterSettings"].Rows[0]["Key"].ToString();
            }
        }

        /// <summary>
        /// CSVDocumenterのメイン処理
        /// </summary>
        /// <param name="args">コマンドライン引数</param>
        static void Main(string[] args)
        {
            //エラー用メソッド
            string FormatProviderStr = System.Windows.Forms.InputLanguage.DefaultInputLanguage.Culture.Name;
            // Default log name used when a failure happens before createReport knows its outputs;
            // the placeholders are filled in the catch below.
            LogSaveFilePath = "printlog<date><time>.log";

            // Any exception from message loading, the licence check or the report ends in the
            // catch, which prints and logs the message and exits with code 9.
            try
            {
                // Messages are loaded first because every later error text, including the licence
                // errors, is read from error_str_dt.
                DataSet messages = new DataSet();
                // The culture of the default input language picks the first message table: "ja-JP"
                // gives Japanese, every other culture English, so errors thrown before the
                // settings are read still have text.
                switch (FormatProviderStr)
                {
                    case "ja-JP":
                        messages.ReadXml(Assembly.GetExecutingAssembly().GetManifestResourceStream("AlmeTo.ErrorMessage_ja_JP.xml"));
                        error_str_dt = messages.Tables["ErrorMsg"];
                        break;
                    case "en-US":
                        messages.ReadXml(Assembly.GetExecutingAssembly().GetManifestResourceStream("AlmeTo.ErrorMessage_en_US.xml"));
                        error_str_dt = messages.Tables["ErrorMsg"];
                        break;
                    default:
                        // The default case loads the same English resource as "en-US", so
                        // error_str_dt is never left empty on this path.
                        messages.ReadXml(Assembly.GetExecutingAssembly().GetManifestResourceStream("AlmeTo.ErrorMessage_en_US.xml"));
                        error_str_dt = messages.Tables["ErrorMsg"];
                        break;
                }

                //ライセンス判定
                licensecheck();

                // Runs only when licensecheck returns without throwing; it also relies on
                // editionstr and logwritestr, which licensecheck sets.
                createReport(args);
                // Exit code 0 marks success; the catch exits with 9, so callers can tell the
                // outcomes apart.
                System.Environment.Exit(0);
            }
            catch (Exception ex)
            {
                // The raw message goes to the console; only the log copy has the column markers
                // turned back into brackets.
                Console.WriteLine(ex.Message);
                // "Cols" and "Cole" are turned back into brackets so messages show the
                // definition's own notation, e.g. a filter error mentioning "Cols3Cole" reads
                // "[3]".
                outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + ex.Message.Replace("Cols", "[").Replace("Cole", "]");
                // A failure log is written only for levels "error" or "all"; a null level
                // (settings never read) writes none.
                if (logwritestr != null && (logwritestr.ToLower() == "error" || logwritestr.ToLower() == "all"))
                {
                    // The name gets the current date (yyyyMMdd) and the time to hundredths of a
                    // second (HHmmssff) in place of its placeholders.
                    logSave(outstring, LogSaveFilePath.Replace("<date>", System.DateTime.Now.ToString("yyyyMMdd")).Replace("<time>", System.DateTime.Now.ToString("HHmmssff")).Replace(".xlsx", ".log"));
                }
                System.Environment.Exit(9);
            }

        }

        /// <summary>
        /// The report itself, behind the licence check: Main calls it only after licensecheck().
        /// </summary>
        private static void createReport(string[] args)
        {
            // FOutflg is set only when the main xlsx or docx output has a name; OutPDFflag is set
            // when any extra target (xls/doc, PDF, XPS or printer) is named. At least one must end
            // up true.
            bool FOutflg = false;
            bool OutPDFflag = false;

            outstring = "";
            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)System.Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute));
            // Assembly.FullName has the form "Name, Version=..., Culture=..., PublicKeyToken=...";
            // parts 0 and 1 give the name and the version text.
            outstring = outstring + assembly.FullName.Split(',')[0] + "," + assembly.FullName.Split(',')[1] + "\r\n";
            outstring = outstring + copyright.Copyright + "\r\n\r\n";

            //コマンドライン引数判定
            for (int i = 0; i < args.Length; i++)
            {
                // Every argument is echoed to the console before validation, which helps when a
                // wrong count is reported.
                Console.WriteLine("argument" + i + ":" + args[i]);
            }
            // Accepted forms: [0] definition file, [1] row filter, [2] data file that replaces the
            // definition's, [3] template file that replaces the definition's; an empty string in
            // slot 1, 2 or 3 leaves that part as defined.
            if (args.Length != 1 && args.Length != 2 && args.Length != 3 && args.Length != 4)
            {
                //エラー処理
                throw new Exception(errorStrRead("argumentOver"));
            }
            // The definition file must exist; any later read error of it is reported as
            // definitionFormError instead.
            if (!System.IO.File.Exists(args[0]))
            {
                //エラー処理
                throw new Exception(errorStrRead("fileNotFound"));
            }
            // "ReadStart" messages carry {0} for a file name, which is filled with the definition
            // path here.
            Console.WriteLine(errorStrRead("ReadStart").Replace("{0}", args[0]));
            outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("ReadStart").Replace("{0}", args[0]) + "\r\n";

            // Any failure in reading or reshaping the definition, in either format, is replaced by
            // definitionFormError and the original message is dropped.
            try
            {
                // The format is chosen by the last four characters: exactly ".xml"
                // (case-sensitive) reads XML tables, anything else is read as a workbook through
                // ecap.
                if (args[0].Substring(args[0].Length - 4) == ".xml")
                {
                    // The XML must hold DefIO and DefColumn tables; a missing table leaves null
                    // and the next line throws into the definitionFormError catch.
                    DataSet dsIOFile = new DataSet();
                    dsIOFile.ReadXml(args[0]);
                    IOFiledt = dsIOFile.Tables["DefIO"];
                    CSVColumnNamedt = dsIOFile.Tables["DefColumn"];

                    // The XML uses AssainPartToIO and ColumnName, while the workbook path yields
                    // AssainPartToI/O and CSVColumnNo; each value is copied into the new column
                    // and the old one removed, so the rest of the method sees one shape.
                    IOFiledt.Columns.Add("AssainPartToI/O", typeof(string));
                    for (int i = 0; i < IOFiledt.Rows.Count; i++)
                        IOFiledt.Rows[i]["AssainPartToI/O"] = IOFiledt.Rows[i]["AssainPartToIO"];
                    IOFiledt.Columns.Remove("AssainPartToIO");

                    // Same renaming for the column rows: ColumnName becomes CSVColumnNo, holding
                    // text such as "[3]" or an expression.
                    CSVColumnNamedt.Columns.Add("CSVColumnNo", typeof(string));
                    for (int i = 0; i < CSVColumnNamedt.Rows.Count; i++)
                        CSVColumnNamedt.Rows[i]["CSVColumnNo"] = CSVColumnNamedt.Rows[i]["ColumnName"];
                    CSVColumnNamedt.Columns.Remove("ColumnName");
                }
                else
                {
                    // The sheet names IOFile and CSVColumnName are fixed; the true argument to
                    // captureColumn treats the first row as the header.
                    ecap.readSheet(args[0], "IOFile");
                    try
                    {
                        // Columns A to G are tried first; if that fails, A to F is read. Later
                        // code looks SpecialLineFeedCharacter up by column name, so a table
                        // without that column still works.
                        IOFiledt = ecap.captureColumn("A", "G", true);
                    }
                    catch (Exception)
                    {
                        IOFiledt = ecap.captureColumn("A", "F", true);
                    }
                    ecap.readSheet(args[0], "CSVColumnName");
                    // The column sheet is always read from A to I; a sheet that fails this read
                    // ends in definitionFormError.
                    CSVColumnNamedt = ecap.captureColumn("A", "I", true);
                }
            }
            catch (Exception)
            {
                //エラー処理
                throw new Exception(errorStrRead("definitionFormError"));
            }
            // These hold the paths and settings chosen by the I/O loop below; an empty string
            // means "not given".
            string modelfilePath = "";
            string modelSheetName = "";
            string outputFile = "";
            string inputcsvFile = "";
            string output2003File = "";
            string outputPdfPath = "";
            string outputxpsFile = "";
            string outputprinterstr = "";
            string templateKind = "";
            int PageRowCount = 0;
            // Reset before the loop so a value from an earlier input row is not carried over when
            // the current row has none.
            SpecialLineFeedCharacter = "";
            // Rows are handled in table order. The first InputExcelFile or InputWordFile row sets
            // templateKind; OutputExcelFile, OutputWordFile and the 2003 rows count only when
            // their template row came earlier, while PDF, XPS and printer rows do not depend on
            // order.
            for (int i = 0; i < IOFiledt.Rows.Count; i++)
            {
                // The CSV and TSV branches are identical except for the parser they call; both set
                // csvdata, so with several input rows the last one read wins.
                if (IOFiledt.Rows[i]["AssainPartToI/O"].ToString() == "InputCSVFile")
                {
                    // With three or four arguments, a non-empty args[2] replaces the data file
                    // name before it is used, and the log shows that name.
                    if (args.Length == 3 || args.Length == 4)
                        if (args[2] != "")
                            IOFiledt.Rows[i]["FileName"] = args[2];
                    // The column is looked up by name because the workbook path may yield a table
                    // without it.
                    for (int j = 0; j < IOFiledt.Columns.Count; j++)
                    {
                        if (IOFiledt.Columns[j].ColumnName == "SpecialLineFeedCharacter")
                            if (IOFiledt.Rows[i][j].ToString() != "")
                                SpecialLineFeedCharacter = IOFiledt.Rows[i][j].ToString();
                    }
                    // Kept for the log lines and for the <dsname> placeholder in output names.
                    inputcsvFile = IOFiledt.Rows[i]["FileName"].ToString();
                    // An empty CSVEncoding uses the overloads that default to "sjis"; otherwise
                    // the name is passed to Encoding.GetEncoding, which throws for an unknown
                    // name.
                    if (IOFiledt.Rows[i]["CSVEncoding"].ToString() != "")
                    {
                        // An empty CSVColumnNameFlag means the file has no header. A number N sets
                        // csvHeadRowCount, so N lines are skipped and no header row is dropped;
                        // any other text makes TryParse give 0, so the first row is dropped as a
                        // header. For example, "2" skips two lines.
                        if (IOFiledt.Rows[i]["CSVColumnNameFlag"].ToString() == "")
                        {
                            csvdata = csv(IOFiledt.Rows[i]["FileName"].ToString(), System.Text.Encoding.GetEncoding(IOFiledt.Rows[i]["CSVEncoding"].ToString()));
                        }
                        else
                        {
                            Int32.TryParse(IOFiledt.Rows[i]["CSVColumnNameFlag"].ToString(), out csvHeadRowCount);
                            // csvHeadRowCount is set before the call because csv reads it from the
                            // static field, not from a parameter.
                            csvdata = csv(IOFiledt.Rows[i]["FileName"].ToString(), System.Text.Encoding.GetEncoding(IOFiledt.Rows[i]["CSVEncoding"].ToString()), true);
                        }
                    }
                    else
                    {
                        if (IOFiledt.Rows[i]["CSVColumnNameFlag"].ToString() == "")
                        {
                            csvdata = csv(IOFiledt.Rows[i]["FileName"].ToString());
                        }
                        else
                        {
                            Int32.TryParse(IOFiledt.Rows[i]["CSVColumnNameFlag"].ToString(), out csvHeadRowCount);
                            csvdata = csv(IOFiledt.Rows[i]["FileName"].ToString(), true);
                        }
                    }
                }
                else if (IOFiledt.Rows[i]["AssainPartToI/O"].ToString() == "InputTSVFile")
                {
                    // As for CSV, a non-empty args[2] replaces the file name.
                    if (args.Length == 3 || args.Length == 4)
                        if (args[2] != "")
                            IOFiledt.Rows[i]["FileName"] = args[2];
                    for (int j = 0; j < IOFiledt.Columns.Count; j++)
                    {
                        if (IOFiledt.Columns[j].ColumnName == "SpecialLineFeedCharacter")
                            if (IOFiledt.Rows[i][j].ToString() != "")
                                SpecialLineFeedCharacter = IOFiledt.Rows[i][j].ToString();
                    }
                    inputcsvFile = IOFiledt.Rows[i]["FileName"].ToString();
                    if (IOFiledt.Rows[i]["CSVEncoding"].ToString() != "")
                    {
                        if (IOFiledt.Rows[i]["CSVColumnNameFlag"].ToString() == "")
                        {
                            // tsv splits on tabs instead of commas; all other handling matches
                            // csv.
                            csvdata = tsv(IOFiledt.Rows[i]["FileName"].ToString(), System.Text.Encoding.GetEncoding(IOFiledt.Rows[i]["CSVEncoding"].ToString()));
                        }
                        else
                        {
                            Int32.TryParse(IOFiledt.Rows[i]["CSVColumnNameFlag"].ToString(), out csvHeadRowCount);
                            csvdata = tsv(IOFiledt.Rows[i]["FileName"].ToString(), System.Text.Encoding.GetEncoding(IOFiledt.Rows[i]["CSVEncoding"].ToString()), true);
                        }
                    }
                    else
                    {
                        if (IOFiledt.Rows[i]["CSVColumnNameFlag"].ToString() == "")
                        {
                            csvdata = tsv(IOFiledt.Rows[i]["FileName"].ToString());
                        }
                        else
                        {
                            Int32.TryParse(IOFiledt.Rows[i]["CSVColumnNameFlag"].ToString(), out csvHeadRowCount);
                            csvdata = tsv(IOFiledt.Rows[i]["FileName"].ToString(), true);
                        }
                    }
                }
                else if (IOFiledt.Rows[i]["AssainPartToI/O"].ToString() == "InputExcelFile")
                {
                    // With four arguments, a non-empty args[3] replaces the template path on every
                    // Excel and Word input row, but only the first of those rows is used.
                    if (args.Length == 4)
                        if (args[3] != "")
                            IOFiledt.Rows[i]["FileName"] = args[3];

                    // Only the first template row counts; a second InputExcelFile or InputWordFile
                    // row is ignored, so one run binds one template.
                    if (templateKind == "")
                    {
                        templateKind = "Excel";
                        modelfilePath = IOFiledt.Rows[i]["FileName"].ToString();
                        // The sheet name may contain [n] placeholders, which are filled from the
                        // first data row further down.
                        modelSheetName = IOFiledt.Rows[i]["SheetName"].ToString();
                        if (IOFiledt.Rows[i]["PageRowCount"].ToString() != "")
                        {
                            // Convert.ToInt32 throws on non-numeric text, and that exception
                            // reaches Main; an empty cell leaves PageRowCount at 0, meaning no row
                            // count is passed on.
                            PageRowCount = Convert.ToInt32(IOFiledt.Rows[i]["PageRowCount"]);
                        }
                    }
                }
                else if (IOFiledt.Rows[i]["AssainPartToI/O"].ToString() == "InputWordFile")
                {
                    if (args.Length == 4)
                        if (args[3] != "")
                            IOFiledt.Rows[i]["FileName"] = args[3];

                    if (templateKind == "")
                    {
                        // Word templates have no sheet name; the rest of the setup matches the
                        // Excel row.
                        templateKind = "Word";
                        modelfilePath = IOFiledt.Rows[i]["FileName"].ToString();
                        if (IOFiledt.Rows[i]["PageRowCount"].ToString() != "")
                        {
                            PageRowCount = Convert.ToInt32(IOFiledt.Rows[i]["PageRowCount"]);
                        }
                    }
                }
                else if (IOFiledt.Rows[i]["AssainPartToI/O"].ToString() == "OutputExcelFile")
                {
                    // An Excel output row is used only when an Excel template was chosen earlier;
                    // otherwise it is skipped without error.
                    if (templateKind == "Excel")
                    {
                        outputFile = IOFiledt.Rows[i]["FileName"].ToString();
                        // Known placeholders are removed before the name is checked, so any "<" or
                        // ">" left over means an unknown placeholder. For example
                        // "rep_<date>.xlsx" becomes "rep_.xlsx" and passes, while
                        // "rep_<name>.xlsx" fails; "\" and ":" are not checked, so paths are
                        // allowed.
                        string preOutput = outputFile.Replace("<date>", "").Replace("<time>", "");
                        preOutput = preOutput.Replace("<year>", "").Replace("<month>", "").Replace("<day>", "");
                        preOutput = preOutput.Replace("<hour>", "").Replace("<minute>", "");
                        preOutput = preOutput.Replace("<second>", "").Replace("<ms>", "");
                        preOutput = preOutput.Replace("<random>", "");
                        preOutput = preOutput.Replace("<dsname>", "");
                        preOutput = preOutput.Replace("<defname>", "");
                        preOutput = preOutput.Replace("<repformname>", "");
                        // Any of < > * " | ? left in the name throws outputFileNameError, with {0}
                        // filled with the file type.
                        if (preOutput.Contains("<") || preOutput.Contains(">") || preOutput.Contains("*") || preOutput.Contains("\"") || preOutput.Contains("|") || preOutput.Contains("?"))
                        {
                            throw new Exception(errorStrRead("outputFileNameError").Replace("{0}", "xlsx"));
                        }
                        // An empty FileName leaves FOutflg false; if the run then has only extra
                        // outputs, the binder writes to a temporary file instead.
                        if (outputFile != "")
                            FOutflg = true;
                    }
                }
                else if (IOFiledt.Rows[i]["AssainPartToI/O"].ToString() == "OutputWordFile")
                {
                    // Same rules as the Excel output row, but only for a Word template, and the
                    // error names docx.
                    if (templateKind == "Word")
                    {
                        outputFile = IOFiledt.Rows[i]["FileName"].ToString();
                        string preOutput = outputFile.Replace("<date>", "").Replace("<time>", "");
                        preOutput = preOutput.Replace("<year>", "").Replace("<month>", "").Replace("<day>", "");
                        preOutput = preOutput.Replace("<hour>", "").Replace("<minute>", "");
                        preOutput = preOutput.Replace("<second>", "").Replace("<ms>", "");
                        preOutput = preOutput.Replace("<random>", "");
                        preOutput = preOutput.Replace("<dsname>", "");
                        preOutput = preOutput.Replace("<defname>", "");
                        preOutput = preOutput.Replace("<repformname>", "");
                        if (preOutput.Contains("<") || preOutput.Contains(">") || preOutput.Contains("*") || preOutput.Contains("\"") || preOutput.Contains("|") || preOutput.Contains("?"))
                        {
                            throw new Exception(errorStrRead("outputFileNameError").Replace("{0}", "docx"));
                        }
                        if (outputFile != "")
                            FOutflg = true;
                    }
                }
                else if (IOFiledt.Rows[i]["AssainPartToI/O"].ToString() == "OutputExcel2003File")
                {
                    // The legacy xls row applies only to an Excel template; its error names xls.
                    if (templateKind == "Excel")
                    {
                        // The legacy .xls target sets OutPDFflag. Every output except the main
                        // xlsx or docx goes through the Enterprise-only conversion path.
                        output2003File = IOFiledt.Rows[i]["FileName"].ToString();
                        if (output2003File != "")
                            OutPDFflag = true;
                        string preOutput = output2003File.Replace("<date>", "").Replace("<time>", "");
                        preOutput = preOutput.Replace("<year>", "").Replace("<month>", "").Replace("<day>", "");
                        preOutput = preOutput.Replace("<hour>", "").Replace("<minute>", "");
                        preOutput = preOutput.Replace("<second>", "").Replace("<ms>", "");
                        preOutput = preOutput.Replace("<random>", "");
                        preOutput = preOutput.Replace("<dsname>", "");
                        preOutput = preOutput.Replace("<defname>", "");
                        preOutput = preOutput.Replace("<repformname>", "");
                        if (preOutput.Contains("<") || preOutput.Contains(">") || preOutput.Contains("*") || preOutput.Contains("\"") || preOutput.Contains("|") || preOutput.Contains("?"))
                        {
                            throw new Exception(errorStrRead("outputFileNameError").Replace("{0}", "xls"));
                        }
                    }
                }
                else if (IOFiledt.Rows[i]["AssainPartToI/O"].ToString() == "OutputWord2003File")
                {
                    // The legacy doc row applies only to a Word template; its error names doc.
                    if (templateKind == "Word")
                    {
                        output2003File = IOFiledt.Rows[i]["FileName"].ToString();
                        if (output2003File != "")
                            OutPDFflag = true;
                        string preOutput = output2003File.Replace("<date>", "").Replace("<time>", "");
                        preOutput = preOutput.Replace("<year>", "").Replace("<month>", "").Replace("<day>", "");
                        preOutput = preOutput.Replace("<hour>", "").Replace("<minute>", "");
                        preOutput = preOutput.Replace("<second>", "").Replace("<ms>", "");
                        preOutput = preOutput.Replace("<random>", "");
                        preOutput = preOutput.Replace("<dsname>", "");
                        preOutput = preOutput.Replace("<defname>", "");
                        preOutput = preOutput.Replace("<repformname>", "");
                        if (preOutput.Contains("<") || preOutput.Contains(">") || preOutput.Contains("*") || preOutput.Contains("\"") || preOutput.Contains("|") || preOutput.Contains("?"))
                        {
                            throw new Exception(errorStrRead("outputFileNameError").Replace("{0}", "doc"));
                        }
                    }
                }
                else if (IOFiledt.Rows[i]["AssainPartToI/O"].ToString() == "OutputPdfFile")
                {
                    // PDF output is taken whatever the template kind; moco picks the xlsx or docx
                    // converter later, from templateKind.
                    outputPdfPath = IOFiledt.Rows[i]["FileName"].ToString();
                    if (outputPdfPath != "")
                        OutPDFflag = true;
                    string preOutput = outputPdfPath.Replace("<date>", "").Replace("<time>", "");
                    preOutput = preOutput.Replace("<year>", "").Replace("<month>", "").Replace("<day>", "");
                    preOutput = preOutput.Replace("<hour>", "").Replace("<minute>", "");
                    preOutput = preOutput.Replace("<second>", "").Replace("<ms>", "");
                    preOutput = preOutput.Replace("<random>", "");
                    preOutput = preOutput.Replace("<dsname>", "");
                    preOutput = preOutput.Replace("<defname>", "");
                    preOutput = preOutput.Replace("<repformname>", "");
                    if (preOutput.Contains("<") || preOutput.Contains(">") || preOutput.Contains("*") || preOutput.Contains("\"") || preOutput.Contains("|") || preOutput.Contains("?"))
                    {
                        throw new Exception(errorStrRead("outputFileNameError").Replace("{0}", "pdf"));
                    }
                }
                else if (IOFiledt.Rows[i]["AssainPartToI/O"].ToString() == "OutputXPSFile")
                {
                    // XPS output, checked the same way as PDF, with xps in the error.
                    outputxpsFile = IOFiledt.Rows[i]["FileName"].ToString();
                    if (outputxpsFile != "")
                        OutPDFflag = true;
                    string preOutput = outputxpsFile.Replace("<date>", "").Replace("<time>", "");
                    preOutput = preOutput.Replace("<year>", "").Replace("<month>", "").Replace("<day>", "");
                    preOutput = preOutput.Replace("<hour>", "").Replace("<minute>", "");
                    preOutput = preOutput.Replace("<second>", "").Replace("<ms>", "");
                    preOutput = preOutput.Replace("<random>", "");
                    preOutput = preOutput.Replace("<dsname>", "");
                    preOutput = preOutput.Replace("<defname>", "");
                    preOutput = preOutput.Replace("<repformname>", "");
                    if (preOutput.Contains("<") || preOutput.Contains(">") || preOutput.Contains("*") || preOutput.Contains("\"") || preOutput.Contains("|") || preOutput.Contains("?"))
                    {
                        throw new Exception(errorStrRead("outputFileNameError").Replace("{0}", "xps"));
                    }

                }
                else if (IOFiledt.Rows[i]["AssainPartToI/O"].ToString() == "OutputPrinter")
                {
                    // The printer text gets no name check because it may carry tags such as
                    // "<copies:2>" and "<DefaultPrinter>", which are parsed in the print step.
                    outputprinterstr = IOFiledt.Rows[i]["FileName"].ToString();
                    if (outputprinterstr != "")
                        OutPDFflag = true;
                }


            }

            //エラー処理
            if (csvdata.Rows.Count == 0)
            {
                // A header-only file, or one whose rows were all skipped, leaves zero rows and
                // stops the run here.
                throw new Exception(errorStrRead("nullCSV"));
            }

            //エラー処理
            if (csvdata.Rows.Count == 1 && csvdata.Columns.Count == 1)
            {
                if (csvdata.Rows[0][0].ToString() == "")
                {
                    throw new Exception(errorStrRead("nullCSV"));
                }
            }

            // args[1] is a DataView row filter written in bracket notation; e.g. "[2]='East'"
            // becomes "Cols2Cole='East'". Only matching rows are kept, and a filter that leaves
            // none throws with the filter text as the user wrote it.
            if (args.Length == 2 || args.Length == 3 || args.Length == 4)
            {
                if (args[1] != "")
                {
                    // dt_sort is called with an empty sort, so row order is kept; a malformed
                    // filter throws from DataView and reaches Main.
                    csvdata = dt_sort(csvdata, "", args[1].Replace("[", "Cols").Replace("]", "Cole"));
                    //エラー処理
                    if (csvdata.Rows.Count == 0)
                    {
                        throw new Exception(errorStrRead("csvExpressionError").Replace("{0}", args[1]));
                    }
                }
            }

            //エラー判定
            if (!FOutflg && !OutPDFflag)
            {
                //エラー処理
                throw new Exception(errorStrRead("noOutFile"));
            }

            // The log name comes from the first named output in the order xlsx/docx, xls/doc, PDF,
            // XPS, with its extension turned into ".log"; with only a printer target, Main's
            // default name stays.
            if (outputFile != "")
            {
                if (templateKind == "Excel")
                {
                    LogSaveFilePath = outputFile.Replace(".xlsx", ".log");
                }
                else if (templateKind == "Word")
                {
                    LogSaveFilePath = outputFile.Replace(".docx", ".log");
                }
            }
            else if (output2003File != "")
            {
                if (templateKind == "Excel")
                {
                    LogSaveFilePath = output2003File.Replace(".xls", ".log");
                }
                else
                {
                    LogSaveFilePath = output2003File.Replace(".doc", ".log");
                }
            }
            else if (outputPdfPath != "")
            {
                LogSaveFilePath = outputPdfPath.Replace(".pdf", ".log");
            }
            else if (outputxpsFile != "")
            {
                LogSaveFilePath = outputxpsFile.Replace(".xps", ".log");
            }

            // "[n]" in the sheet name is replaced by field n of the first data row; e.g.
            // "Report_[2]" with "East" in field 2 gives "Report_East". Fields are numbered from 1.
            for (int i = 0; i < csvdata.Columns.Count; i++)
                modelSheetName = modelSheetName.Replace("[" + (i + 1).ToString() + "]", csvdata.Rows[0][i].ToString());

            Console.WriteLine(errorStrRead("ReadEnd").Replace("{0}", args[0]));
            outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("ReadEnd").Replace("{0}", args[0]) + "\r\n";
            Console.WriteLine(errorStrRead("ReadStart").Replace("{0}", inputcsvFile));
            outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("ReadStart").Replace("{0}", inputcsvFile) + "\r\n";
            // The typed output table that the binder receives: one column per definition row,
            // named by OutputLabelName, in definition order.
            DataTable csvout = new DataTable();
            string HiddenString = "";
            for (int i = 0; i < CSVColumnNamedt.Rows.Count; i++)
            {
                // Only the text before the first comma sets the type; unknown types become string.
                switch (CSVColumnNamedt.Rows[i]["ColumnType"].ToString().Split(',')[0])
                {
                    case "decimal":
                        // A decimal column stays decimal only for Excel templates; for Word it is
                        // stored as text.
                        if (templateKind == "Excel")
                        {
                            csvout.Columns.Add(CSVColumnNamedt.Rows[i]["OutputLabelName"].ToString(), typeof(decimal));
                        }
                        else
                        {
                            csvout.Columns.Add(CSVColumnNamedt.Rows[i]["OutputLabelName"].ToString(), typeof(string));
                        }
                        break;
                    case "string":
                        csvout.Columns.Add(CSVColumnNamedt.Rows[i]["OutputLabelName"].ToString(), typeof(string));
                        break;
                    case "datetime":
                        csvout.Columns.Add(CSVColumnNamedt.Rows[i]["OutputLabelName"].ToString(), typeof(DateTime));
                        break;
                    default:
                        csvout.Columns.Add(CSVColumnNamedt.Rows[i]["OutputLabelName"].ToString(), typeof(string));
                        break;
                }
                // A second part "hidden" (any case) adds the label to a comma list passed to the
                // binder as RowHiddenString.
                if (CSVColumnNamedt.Rows[i]["ColumnType"].ToString().Split(',').Length != 1)
                {
                    if (CSVColumnNamedt.Rows[i]["Columntype"].ToString().Split(',')[1].ToLower() == "hidden")
                    {
                        HiddenString = HiddenString + CSVColumnNamedt.Rows[i]["OutputLabelName"].ToString() + ",";
                    }
                }
            }
            if (HiddenString.Length != 0)
            {
                // Removes the trailing comma, so "A,B," becomes "A,B".
                HiddenString = HiddenString.Substring(0, HiddenString.Length - 1);
            }
            // First pass for each input row: a definition whose CSVColumnNo, after bracket
            // conversion, equals an input column name copies that field. For example, "[3]"
            // matches Cols3Cole, and the value goes to the output column with that definition's
            // label.
            for (int i = 0; i < csvdata.Rows.Count; i++)
            {
                DataRow row = csvout.NewRow();
                for (int j = 0; j < csvdata.Columns.Count; j++)
                {
                    for (int k = 0; k < csvout.Columns.Count; k++)
                    {
                        for (int m = 0; m < CSVColumnNamedt.Rows.Count; m++)
                        {
                            if (csvdata.Columns[j].ToString() == CSVColumnNamedt.Rows[m]["CSVColumnNo"].ToString().Replace("[", "Cols").Replace("]", "Cole"))
                            {
                                if (CSVColumnNamedt.Rows[m]["OutputLabelName"].ToString() == csvout.Columns[k].ToString())
                                {
                                    decimal dateNumber = 0;
                                    // An empty field in a decimal column becomes 0 rather than a
                                    // failed conversion.
                                    if (csvout.Columns[k].DataType == typeof(decimal) && csvdata.Rows[i][j].ToString() == "")
                                    {
                                        row[k] = 0;
                                    }
                                    else if (csvout.Columns[k].DataType == typeof(DateTime) && csvdata.Rows[i][j].ToString().Length == 8 && decimal.TryParse(csvdata.Rows[i][j].ToString(), out dateNumber))
                                    {
                                        // Eight digits are read as yyyyMMdd: slashes are inserted
                                        // after the fourth and sixth digits and the result goes
                                        // through Convert.ToDateTime, which throws on an
                                        // impossible date.
                                        string dateText = csvdata.Rows[i][j].ToString();
                                        row[k] = Convert.ToDateTime(dateText.Substring(0, 4) + "/" + dateText.Substring(4, 2) + "/" + dateText.Substring(6, 2));
                                    }
                                    else if (csvout.Columns[k].DataType == typeof(DateTime) && (csvdata.Rows[i][j].ToString() == "" || csvdata.Rows[i][j].ToString() == "0"))
                                    {
                                        // An empty or "0" field in a date column becomes DateTime
                                        // with zero ticks, i.e. DateTime.MinValue.
                                        row[k] = new DateTime(0);
                                    }
                                    else
                                    {
                                        // Other text is stored as is; the DataRow converts it to
                                        // the column type and throws if it cannot.
                                        row[k] = csvdata.Rows[i][j].ToString();
                                    }
                                }
                            }
                        }
                    }
                }
                // The row is added before the second pass so that csvout.Rows[i] refers to this
                // new row.
                csvout.Rows.Add(row);
                // Second pass: only cells still empty get a computed value, from either a
                // CSVColumnNo expression or a ColumnExpression aggregate.
                for (int j = 0; j < csvout.Columns.Count; j++)
                {
                    if (csvout.Rows[i][j].ToString() == "")
                    {
                        for (int k = 0; k < CSVColumnNamedt.Rows.Count; k++)
                        {
                            if (csvout.Columns[j].ToString() == CSVColumnNamedt.Rows[k]["OutputLabelName"].ToString())
                            {
                                // CSVColumnNo here holds an expression rather than one column,
                                // e.g. "[2]*[3]", converted to marker form.
                                string sumString = CSVColumnNamedt.Rows[k]["CSVColumnNo"].ToString().Replace("[", "Cols").Replace("]", "Cole");
                                if (sumString != "")
                                {
                                    // "<sequentialNo>" becomes the 1-based row number, so the
                                    // third row gets 3.
                                    sumString = sumString.Replace("<sequentialNo>", Convert.ToString(i + 1));
                                    // Each marker name is replaced by this row's value. Because of
                                    // the "Cole" end marker, "Cols1Cole" cannot hit part of
                                    // "Cols12Cole". For example "Cols2Cole*Cols3Cole" with 4 and 5
                                    // becomes "4*5".
                                    for (int m = 0; m < csvdata.Columns.Count && sumString != ""; m++)
                                    {
                                        if (sumString.Contains(csvdata.Columns[m].ToString()))
                                            sumString = sumString.Replace(csvdata.Columns[m].ToString(), csvdata.Rows[i][m].ToString());
                                    }
                                    if (sumString != "")
                                    {
                                        // Only a ColumnType of exactly "decimal" (any case) sends
                                        // the text to calculator, which would give 20 for "4*5";
                                        // any other type stores the substituted text itself.
                                        if (CSVColumnNamedt.Rows[k]["ColumnType"].ToString().ToLower() == "decimal")
                                        {
                                            try
                                            {
                                                csvout.Rows[i][j] = calculator(sumString);
                                            }
                                            catch (Exception ex)
                                            {
                                                // calculator messages carry {0}, filled here with
                                                // the definition's CSVColumnNo so the failing column
                                                // is named; the exception then reaches Main.
                                                throw new Exception(ex.Message.Replace("{0}", CSVColumnNamedt.Rows[k]["CSVColumnNo"].ToString()));
                                            }
                                        }
                                        else
                                        {
                                            csvout.Rows[i][j] = sumString;
                                        }
                                    }
                                }
                                else
                                {
                                    // Without CSVColumnNo, the cell comes from an aggregate over
                                    // all input rows, e.g. "SUM([4])" computed with
                                    // DataTable.Compute.
                                    if (CSVColumnNamedt.Rows[k]["ColumnExpression"].ToString() != "")
                                    {
                                        // "SUM([4])" becomes "SUM(Cols4Cole)"; csv and tsv typed
                                        // column 4 as decimal because they saw SUM([4]) in
                                        // ColumnExpression, which Compute needs for numeric
                                        // aggregates.
                                        string aggregateExpression = CSVColumnNamedt.Rows[k]["ColumnExpression"].ToString().Replace("[", "Cols").Replace("]", "Cole");
                                        string filterString = "";
                                        string filterExp = CSVColumnNamedt.Rows[k]["ColumnFilter"].ToString().Replace("[", "Cols").Replace("]", "Cole");
                                        if (filterExp != "")
                                        {
                                            // ColumnFilter lists columns that must equal this
                                            // row's values, joined with AND, with single quotes
                                            // doubled. For example "[2],[5]" with values East and
                                            // it's gives "Cols2Cole='East' AND Cols5Cole='it''s'
                                            // ".
                                            string[] filterList = filterExp.Split(',');
                                            for (int l = 0; l < filterList.Length; l++)
                                            {
                                                if (l != 0)
                                                    filterString += "AND ";
                                                filterString += filterList[l] + "='" + csvdata.Rows[i][filterList[l]].ToString().Replace("'", "''") + "' ";
                                            }
                                            if (filterString != "")
                                                csvout.Rows[i][j] = csvdata.Compute(aggregateExpression, filterString);
                                        }
                                        else
                                        {
                                            // With no filter the aggregate covers the whole table,
                                            // so every row gets the same value, e.g. a grand
                                            // total.
                                            csvout.Rows[i][j] = csvdata.Compute(aggregateExpression, null);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Formatting pass: the first row decides, per column, whether FormatString applies;
            // later rows follow that choice.
            bool[] formatStringFlag = new bool[csvout.Columns.Count];
            for (int i = 0; i < csvout.Rows.Count; i++)
            {
                if (i == 0)
                {
                    for (int j = 0; j < csvout.Columns.Count; j++)
                    {
                        for (int k = 0; k < CSVColumnNamedt.Rows.Count; k++)
                        {
                            if (csvout.Columns[j].ToString() == CSVColumnNamedt.Rows[k]["OutputLabelName"].ToString())
                            {
                                // Only types other than "string" are formatted: the value is
                                // converted to decimal and formatted with a .NET numeric format,
                                // e.g. "#,0" turns 1234 into "1,234" where the culture groups with
                                // commas. DateTime values fail Convert.ToDecimal, so date columns
                                // keep their values.
                                if (CSVColumnNamedt.Rows[k]["ColumnType"].ToString() != "string")
                                {
                                    if (CSVColumnNamedt.Rows[k]["FormatString"].ToString() != "")
                                    {
                                        try
                                        {
                                            csvout.Rows[i][j] = Convert.ToDecimal(csvout.Rows[i][j]).ToString(CSVColumnNamedt.Rows[k]["FormatString"].ToString());
                                            // The flag is set only if row 0 converted and
                                            // formatted without an exception.
                                            formatStringFlag[j] = true;
                                        }
                                        catch (Exception)
                                        {
                                            // A failure on row 0 turns formatting off for the
                                            // whole column.
                                            formatStringFlag[j] = false;
                                        }
                                    }
                                    else
                                    {
                                        formatStringFlag[j] = false;
                                    }
                                }
                                else
                                {
                                    formatStringFlag[j] = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < csvout.Columns.Count; j++)
                    {
                        // Rows after the first are formatted only in columns whose flag was set on
                        // row 0.
                        if (formatStringFlag[j])
                        {
                            for (int k = 0; k < CSVColumnNamedt.Rows.Count; k++)
                            {
                                if (csvout.Columns[j].ToString() == CSVColumnNamedt.Rows[k]["OutputLabelName"].ToString())
                                {
                                    try
                                    {
                                        csvout.Rows[i][j] = Convert.ToDecimal(csvout.Rows[i][j]).ToString(CSVColumnNamedt.Rows[k]["FormatString"].ToString());
                                    }
                                    catch (Exception) { }
                                }
                            }
                        }
                    }
                }
            }



            Console.WriteLine(errorStrRead("ReadEnd").Replace("{0}", inputcsvFile));
            outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("ReadEnd").Replace("{0}", inputcsvFile) + "\r\n";
            Console.WriteLine(errorStrRead("dataOutputStart"));
            outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("dataOutputStart") + "\r\n";

            // Labels of all rows with a non-empty PageBreakFlag, comma-joined in definition order,
            // become the binder's page-change condition.
            string pageBreakStr = "";
            for (int i = 0; i < CSVColumnNamedt.Rows.Count; i++)
            {
                if (CSVColumnNamedt.Rows[i]["PageBreakFlag"].ToString() != "")
                {
                    if (pageBreakStr == "")
                        pageBreakStr += CSVColumnNamedt.Rows[i]["OutputLabelName"].ToString();
                    else
                        pageBreakStr += "," + CSVColumnNamedt.Rows[i]["OutputLabelName"].ToString();
                }
            }

            // Builds the sort string from the numbers in AscSort and DescSort: first the row
            // holding 1, then 2, and so on, stopping at the first missing number. For example,
            // "Code" with AscSort 1 and "Amount" with DescSort 2 give "Code ASC,Amount DESC"; if 2
            // is missing, 3 is never reached.
            bool sortFlag = true;
            int SortNo = 1;
            string sortStr = "";
            while (sortFlag)
            {
                sortFlag = false;
                for (int i = 0; i < CSVColumnNamedt.Rows.Count; i++)
                {
                    // The break takes the first row, in definition order, that holds the number,
                    // so a duplicate number is used once.
                    if (CSVColumnNamedt.Rows[i]["AscSort"].ToString() == SortNo.ToString())
                    {
                        sortFlag = true;
                        if (SortNo != 1)
                        {
                            sortStr += ",";
                        }
                        sortStr += CSVColumnNamedt.Rows[i]["OutputLabelName"].ToString() + " ASC";
                        SortNo++;
                        break;
                    }
                    else if (CSVColumnNamedt.Rows[i]["DescSort"].ToString() == SortNo.ToString())
                    {
                        sortFlag = true;
                        if (SortNo != 1)
                        {
                            sortStr += ",";
                        }
                        sortStr += CSVColumnNamedt.Rows[i]["OutputLabelName"].ToString() + " DESC";
                        SortNo++;
                        break;
                    }
                }
            }

            // With only extra outputs there is no main file name, so the binder writes to a file
            // in the temp folder named from the date and time.
            if (outputFile == "")
            {
                if (templateKind == "Excel")
                {
                    outputFile = System.IO.Path.GetTempPath() + @"print<date><time>.xlsx";
                }
                else
                {
                    outputFile = System.IO.Path.GetTempPath() + @"print<date><time>.docx";
                }
            }
            // Date and time are read once, so every output name in this run gets the same stamp.
            string dateString = System.DateTime.Now.ToString("yyyyMMdd");
            string timeString = System.DateTime.Now.ToString("HHmmssff");


            //辞書式に検索しにくくてすみません・・・
            outputFile = outputFile.Replace("<date>", dateString).Replace("<time>", timeString);
            // The date text is split 4/2/2 into year, month and day.
            outputFile = outputFile.Replace("<year>", dateString.Substring(0, 4)).Replace("<month>", dateString.Substring(4, 2)).Replace("<day>", dateString.Substring(6, 2));
            // The time text is HHmmssff, split into hour, minute, second and the two hundredths
            // digits used for <ms>.
            outputFile = outputFile.Replace("<hour>", timeString.Substring(0, 2)).Replace("<minute>", timeString.Substring(2, 2));
            outputFile = outputFile.Replace("<second>", timeString.Substring(4, 2)).Replace("<ms>", timeString.Substring(6, 2));
            // GetRandomFileName is called separately for each output, so each gets its own
            // <random> value; the dot is removed.
            outputFile = outputFile.Replace("<random>", System.IO.Path.GetRandomFileName().Replace(".", ""));
            // <dsname>, <defname> and <repformname> take the data file, definition file and
            // template names without their extensions.
            outputFile = outputFile.Replace("<dsname>", new System.IO.FileInfo(inputcsvFile).Name.Replace(new System.IO.FileInfo(inputcsvFile).Extension, ""));
            outputFile = outputFile.Replace("<defname>", new System.IO.FileInfo(args[0]).Name.Replace(new System.IO.FileInfo(args[0]).Extension, ""));
            outputFile = outputFile.Replace("<repformname>", new System.IO.FileInfo(modelfilePath).Name.Replace(new System.IO.FileInfo(modelfilePath).Extension, ""));
            // A relative name becomes an absolute path against the current directory.
            outputFile = System.IO.Path.GetFullPath(outputFile);

            // The xls/doc name is expanded with the same placeholders, only when one is given.
            if (output2003File != "")
            {
                output2003File = output2003File.Replace("<date>", dateString).Replace("<time>", timeString);
                output2003File = output2003File.Replace("<year>", dateString.Substring(0, 4)).Replace("<month>", dateString.Substring(4, 2)).Replace("<day>", dateString.Substring(6, 2));
                output2003File = output2003File.Replace("<hour>", timeString.Substring(0, 2)).Replace("<minute>", timeString.Substring(2, 2));
                output2003File = output2003File.Replace("<second>", timeString.Substring(4, 2)).Replace("<ms>", timeString.Substring(6, 2));
                output2003File = output2003File.Replace("<random>", System.IO.Path.GetRandomFileName().Replace(".", ""));
                output2003File = output2003File.Replace("<dsname>", new System.IO.FileInfo(inputcsvFile).Name.Replace(new System.IO.FileInfo(inputcsvFile).Extension, ""));
                output2003File = output2003File.Replace("<defname>", new System.IO.FileInfo(args[0]).Name.Replace(new System.IO.FileInfo(args[0]).Extension, ""));
                output2003File = output2003File.Replace("<repformname>", new System.IO.FileInfo(modelfilePath).Name.Replace(new System.IO.FileInfo(modelfilePath).Extension, ""));
                output2003File = System.IO.Path.GetFullPath(output2003File);
            }

            // The PDF name is expanded the same way.
            if (outputPdfPath != "")
            {
                outputPdfPath = outputPdfPath.Replace("<date>", dateString).Replace("<time>", timeString);
                outputPdfPath = outputPdfPath.Replace("<year>", dateString.Substring(0, 4)).Replace("<month>", dateString.Substring(4, 2)).Replace("<day>", dateString.Substring(6, 2));
                outputPdfPath = outputPdfPath.Replace("<hour>", timeString.Substring(0, 2)).Replace("<minute>", timeString.Substring(2, 2));
                outputPdfPath = outputPdfPath.Replace("<second>", timeString.Substring(4, 2)).Replace("<ms>", timeString.Substring(6, 2));
                outputPdfPath = outputPdfPath.Replace("<random>", System.IO.Path.GetRandomFileName().Replace(".", ""));
                outputPdfPath = outputPdfPath.Replace("<dsname>", new System.IO.FileInfo(inputcsvFile).Name.Replace(new System.IO.FileInfo(inputcsvFile).Extension, ""));
                outputPdfPath = outputPdfPath.Replace("<defname>", new System.IO.FileInfo(args[0]).Name.Replace(new System.IO.FileInfo(args[0]).Extension, ""));
                outputPdfPath = outputPdfPath.Replace("<repformname>", new System.IO.FileInfo(modelfilePath).Name.Replace(new System.IO.FileInfo(modelfilePath).Extension, ""));
                outputPdfPath = System.IO.Path.GetFullPath(outputPdfPath);
            }

            // The XPS name is expanded the same way.
            if (outputxpsFile != "")
            {
                outputxpsFile = outputxpsFile.Replace("<date>", dateString).Replace("<time>", timeString);
                outputxpsFile = outputxpsFile.Replace("<year>", dateString.Substring(0, 4)).Replace("<month>", dateString.Substring(4, 2)).Replace("<day>", dateString.Substring(6, 2));
                outputxpsFile = outputxpsFile.Replace("<hour>", timeString.Substring(0, 2)).Replace("<minute>", timeString.Substring(2, 2));
                outputxpsFile = outputxpsFile.Replace("<second>", timeString.Substring(4, 2)).Replace("<ms>", timeString.Substring(6, 2));
                outputxpsFile = outputxpsFile.Replace("<random>", System.IO.Path.GetRandomFileName().Replace(".", ""));
                outputxpsFile = outputxpsFile.Replace("<dsname>", new System.IO.FileInfo(inputcsvFile).Name.Replace(new System.IO.FileInfo(inputcsvFile).Extension, ""));
                outputxpsFile = outputxpsFile.Replace("<defname>", new System.IO.FileInfo(args[0]).Name.Replace(new System.IO.FileInfo(args[0]).Extension, ""));
                outputxpsFile = outputxpsFile.Replace("<repformname>", new System.IO.FileInfo(modelfilePath).Name.Replace(new System.IO.FileInfo(modelfilePath).Extension, ""));
                outputxpsFile = System.IO.Path.GetFullPath(outputxpsFile);
            }

            // Excel route: the binder writes the output workbook, and the extra outputs are then
            // made from that file.
            if (templateKind == "Excel")
            {
                //テンプレートシートにCSVの内容をバインド//
                directoryCreate(outputFile);
                // The binder takes the typed table, page breaks, sort, hidden labels and template;
                // the flags also turn on binding into images, shapes, SmartArt, WordArt, links and
                // headers/footers.
                eDocuToolDataBinder.Excel.PageControl pc = new eDocuToolDataBinder.Excel.PageControl();
                pc.DataSource = csvout;
                pc.ChangingPageConditionString = pageBreakStr;
                // A PageRowCount of 0 leaves the binder's row count unset.
                if (PageRowCount != 0)
                {
                    pc.ChangingPageRowCount = PageRowCount;
                }
                pc.sourceXlsxFileName = modelfilePath;
                pc.sourceXlsxSheetName = modelSheetName;
                pc.outputXlsxFileName = outputFile;
                pc.SortConditionString = sortStr;
                pc.RowHiddenString = HiddenString;
                pc.ImageDataBinding = true;
                pc.ShapeTextDataBinding = true;
                pc.SmartArtTextDataBinding = true;
                pc.WordArtTextDataBinding = true;
                pc.LinkURLDataBinding = true;
                pc.ClearRowHidden = true;
                pc.headerFooterBinding = true;

                // DataBind writes outputFile; any exception from it goes to Main.
                pc.DataBind();

                // Only a warning in the log; the run goes on with the output as bound.
                if (pc.row_break_max_over)
                {
                    Console.WriteLine(errorStrRead("rowBreakMaxOver"));
                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("rowBreakMaxOver") + "\r\n";
                }


                Console.WriteLine(errorStrRead("dataOutputEnd"));
                outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("dataOutputEnd") + "\r\n";
                // The creation message is logged only for a named output; a temporary output is
                // not announced.
                if (FOutflg)
                {

                    Console.WriteLine(errorStrRead("fileCreate").Replace("{0}", "xlsx").Replace("{1}", outputFile));
                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreate").Replace("{0}", "xlsx").Replace("{1}", outputFile) + "\r\n";
                }
                // Extra outputs: with the Enterprise edition each named target is made in turn;
                // otherwise each is refused with a log message.
                if (OutPDFflag)
                {
                    if (editionstr == "Enterprise")
                    {
                        // Source for the converters; it stays outputFile when no main output was
                        // named, and that temporary file is then the one deleted at the end.
                        string outptmpfile = outputFile;
                        string excelRet = "";
                        string excelMsg = "";
                        string excelxlsRet = "";
                        string excelxlsMsg = "";
                        string excelxpsRet = "";
                        string excelxpsMsg = "";
                        string excelprintRet = "";
                        string excelprintMsg = "";

                        //.Net Framework 3.0以降のみの問題クリア処理
                        if (FOutflg)
                        {
                            // With a named output, converters read a copy in the temp folder
                            // instead, e.g. "rep.xlsx" is copied to "rep_P.xlsx" there. The copy
                            // is deleted after all conversions, so the user's file is left as is.
                            outptmpfile = System.IO.Path.GetTempPath() + new System.IO.FileInfo(outputFile).Name.Replace(".xlsx", "_P.xlsx");
                            byte[] copydata = System.IO.File.ReadAllBytes(outputFile);
                            System.IO.File.WriteAllBytes(outptmpfile, copydata);
                        }

                        // Each target is wrapped in its own try, so one failed conversion is
                        // logged and the next target still runs.
                        if (output2003File != "")
                        {
                            try
                            {
                                directoryCreate(output2003File);
                                // A result of "1" means success; any other value is logged as a
                                // failure without stopping the run.
                                moco.xlsxToXls(outptmpfile, output2003File, out excelxlsRet, out excelxlsMsg);
                                if (excelxlsRet == "1")
                                {
                                    Console.WriteLine(errorStrRead("fileCreate").Replace("{0}", "xls").Replace("{1}", output2003File));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreate").Replace("{0}", "xls").Replace("{1}", output2003File) + "\r\n";
                                }
                                else
                                {
                                    Console.WriteLine(errorStrRead("fileCreateFail").Replace("{0}", "XLS"));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreateFail").Replace("{0}", "XLS") + "\r\n";
                                }
                            }
                            catch (Exception)
                            {
                                Console.WriteLine(errorStrRead("fileCreateFail").Replace("{0}", "XLS"));
                                outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreateFail").Replace("{0}", "XLS") + "\r\n";
                            }
                        }

                        if (outputPdfPath != "")
                        {
                            try
                            {
                                directoryCreate(outputPdfPath);
                                // PDF from the workbook copy; the result code is handled the same
                                // way as for xls.
                                moco.xlsxToPdf(outptmpfile, outputPdfPath, "", 0, 0, null, out excelRet, out excelMsg);
                                if (excelRet == "1")
                                {
                                    Console.WriteLine(errorStrRead("fileCreate").Replace("{0}", "pdf").Replace("{1}", outputPdfPath));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreate").Replace("{0}", "pdf").Replace("{1}", outputPdfPath) + "\r\n";
                                }
                                else
                                {
                                    Console.WriteLine(errorStrRead("fileCreateFail").Replace("{0}", "PDF"));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreateFail").Replace("{0}", "PDF") + "\r\n";
                                }
                            }
                            catch (Exception)
                            {
                                Console.WriteLine(errorStrRead("fileCreateFail").Replace("{0}", "PDF"));
                                outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreateFail").Replace("{0}", "PDF") + "\r\n";
                            }
                        }
                        if (outputxpsFile != "")
                        {
                            try
                            {
                                directoryCreate(outputxpsFile);
                                // XPS follows the same pattern.
                                moco.xlsxToXps(outptmpfile, outputxpsFile, "", 0, 0, null, out excelxpsRet, out excelxpsMsg);
                                if (excelxpsRet == "1")
                                {
                                    Console.WriteLine(errorStrRead("fileCreate").Replace("{0}", "xps").Replace("{1}", outputxpsFile));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreate").Replace("{0}", "xps").Replace("{1}", outputxpsFile) + "\r\n";
                                }
                                else
                                {
                                    Console.WriteLine(errorStrRead("fileCreateFail").Replace("{0}", "XPS"));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreateFail").Replace("{0}", "XPS") + "\r\n";
                                }
                            }
                            catch (Exception)
                            {
                                Console.WriteLine(errorStrRead("fileCreateFail").Replace("{0}", "XPS"));
                                outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreateFail").Replace("{0}", "XPS") + "\r\n";
                            }
                        }
                        // Printer target: the printer text may carry a "<copies:n>" tag and
                        // "<DefaultPrinter>", which are parsed out before printing.
                        if (outputprinterstr != "")
                        {
                            try
                            {

                                // One copy unless a tag gives a number.
                                Int32 xlscopies = 1;
                                string xlscopiestr = "";
                                string xlscopiesdigits = "";
                                string xlsprinterstr = "";
                                // Looks for "<copies:" in any case, followed by digits and ">".
                                // For "PrinterA<copies:3>" the tag text becomes "<copies:3>" and
                                // the digits "3"; a non-digit before ">" drops the tag and the
                                // search goes on after it.
                                for (int i = 0; i < outputprinterstr.Length; i++)
                                {
                                    if (outputprinterstr.Substring(i, 1) == "<")
                                    {
                                        xlscopiestr = outputprinterstr.Substring(i, 8);
                                        if (xlscopiestr.ToLower() == "<copies:")
                                        {
                                            for (int j = i + 8; j < outputprinterstr.Length; j++)
                                            {
                                                if (isNum(outputprinterstr.Substring(j, 1)))
                                                {
                                                    xlscopiesdigits = xlscopiesdigits + outputprinterstr.Substring(j, 1);
                                                }
                                                else
                                                {
                                                    if (outputprinterstr.Substring(j, 1) != ">")
                                                    {
                                                        i = j;
                                                        xlscopiestr = "";
                                                        xlscopiesdigits = "";
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        if (isNum(xlscopiesdigits))
                                                        {
                                                            xlscopiestr = xlscopiestr + xlscopiesdigits + ">";
                                                            // The tag is complete, so nothing after it is read.
                                                            i = outputprinterstr.Length;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                if (xlscopiestr != "")
                                {
                                    // Removing the tag leaves the printer name, e.g. "PrinterA".
                                    xlsprinterstr = outputprinterstr.Replace(xlscopiestr, "");
                                }
                                else
                                {
                                    xlsprinterstr = outputprinterstr;
                                }

                                if (xlscopiesdigits != "")
                                {
                                    // The parsed digits become the copy count passed to moco.
                                    xlscopies = Convert.ToInt32(xlscopiesdigits);
                                }

                                // After the copies tag is removed, a printer text of exactly
                                // "<DefaultPrinter>" is replaced by the default printer's name. So
                                // "<DefaultPrinter><copies:2>" prints two copies on the default
                                // printer.
                                if (xlsprinterstr == "<DefaultPrinter>")
                                {
                                    PrintDocument pd = new PrintDocument();
                                    xlsprinterstr = xlsprinterstr.Replace("<DefaultPrinter>", pd.PrinterSettings.PrinterName);
                                }

                                // Any other "<...>" spans are removed from the name; after each
                                // removal the scan starts again from the front.
                                if (xlsprinterstr.Contains("<"))
                                {
                                    bool xlsfindflag = false;
                                    for (int i = 0; i < xlsprinterstr.Length; i++)
                                    {
                                        if (xlsfindflag)
                                        {
                                            xlsfindflag = false;
                                            i = 0;
                                        }
                                        if ((xlsprinterstr.Substring(i, 1)) == "<")
                                        {
                                            for (int j = i; j < xlsprinterstr.Length; j++)
                                            {
                                                if ((xlsprinterstr.Substring(j, 1)) == ">")
                                                {
                                                    xlsprinterstr = xlsprinterstr.Replace(xlsprinterstr.Substring(i, j - i + 1), "");
                                                    xlsfindflag = true;
                                                }
                                                else if ((xlsprinterstr.Substring(j, 1)) == "<")
                                                {
                                                    i = j;
                                                }
                                            }
                                        }
                                    }
                                }

                                //Mod x64 Print Exception
                                var xlsprinters = getPrinterList();
                                // The name is compared with the installed printers. A mismatch
                                // only logs a warning; printing is still attempted and its own
                                // result decides success.
                                bool xlsPrintFind = false;
                                for (int i = 0; i < xlsprinters.Count; i++)
                                {
                                    if (xlsprinters[i].ToString() == xlsprinterstr)
                                    {
                                        xlsPrintFind = true;
                                        break;
                                    }
                                }

                                if (!xlsPrintFind)
                                {
                                    Console.WriteLine(errorStrRead("noPrinter"));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("noPrinter") + "\r\n";
                                }

                                // Prints from the workbook copy with the parsed copy count.
                                moco.xlsxToPrinter(outptmpfile, xlsprinterstr, 0, 0, xlscopies, null, out excelprintRet, out excelprintMsg);
                                if (excelprintRet == "1")
                                {
                                    // The success message shows the printer text as given, tags
                                    // included.
                                    Console.WriteLine(errorStrRead("printEnd").Replace("{0}", outputprinterstr));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("printEnd").Replace("{0}", outputprinterstr) + "\r\n";
                                }
                                else
                                {
                                    Console.WriteLine(errorStrRead("printFail"));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("printFail") + "\r\n";
                                }
                            }
                            catch (Exception)
                            {
                                Console.WriteLine(errorStrRead("printFail"));
                                outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("printFail") + "\r\n";
                            }
                        }
                        // The source copy is removed once all extra outputs are done; if no main
                        // output was named, this deletes the temporary bound file itself.
                        System.IO.File.Delete(outptmpfile);
                    }
                    else
                    {
                        // Without the Enterprise edition, each requested extra output gets a
                        // refusal message and nothing is made; the main xlsx has already been
                        // written.
                        if (output2003File != "")
                        {
                            Console.WriteLine(errorStrRead("EnterpriseNoInstallErrorFile").Replace("{0}", "xls"));
                            outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("EnterpriseNoInstallErrorFile").Replace("{0}", "xls") + "\r\n";
                        }
                        if (outputPdfPath != "")
                        {
                            Console.WriteLine(errorStrRead("EnterpriseNoInstallErrorFile").Replace("{0}", "pdf"));
                            outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("EnterpriseNoInstallErrorFile").Replace("{0}", "pdf") + "\r\n";
                        }
                        if (outputxpsFile != "")
                        {
                            Console.WriteLine(errorStrRead("EnterpriseNoInstallErrorFile").Replace("{0}", "xps"));
                            outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("EnterpriseNoInstallErrorFile").Replace("{0}", "xps") + "\r\n";
                        }
                        if (outputprinterstr != "")
                        {
                            Console.WriteLine(errorStrRead("EnterpriseNoInstallErrorPrinter"));
                            outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("EnterpriseNoInstallErrorPrinter");
                        }
                    }
                }
            }
            else if (templateKind == "Word")
            {
                //テンプレートシートにCSVの内容をバインド//
                directoryCreate(outputFile);
                // Word route: same binding flow, but the binder gets no sheet name, sort, hidden
                // labels or header/footer flag.
                eDocuToolDataBinder.Word.PageControl pc = new eDocuToolDataBinder.Word.PageControl();
                pc.DataSource = csvout;
                // Page breaks and the page row count are passed as in the Excel route.
                pc.ChangingPageConditionString = pageBreakStr;
                if (PageRowCount != 0)
                {
                    pc.ChangingPageRowCount = PageRowCount;
                }
                pc.sourceDocxFileName = modelfilePath;
                pc.outputDocxFileName = outputFile;
                pc.ImageDataBinding = true;
                pc.ShapeTextDataBinding = true;
                pc.SmartArtTextDataBinding = true;
                pc.WordArtTextDataBinding = true;
                pc.DataBind();

                Console.WriteLine(errorStrRead("dataOutputEnd"));
                outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("dataOutputEnd") + "\r\n";
                // As in the Excel route, only a named docx output is announced.
                if (FOutflg)
                {
                    Console.WriteLine(errorStrRead("fileCreate").Replace("{0}", "docx").Replace("{1}", outputFile));
                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreate").Replace("{0}", "docx").Replace("{1}", outputFile) + "\r\n";
                }
                if (OutPDFflag)
                {
                    if (editionstr == "Enterprise")
                    {
                        // Source for the Word converters, with the same temp-copy rule as in the
                        // Excel route.
                        string outptmpfile = outputFile;
                        string wordRet = "";
                        string wordMsg = "";
                        string wordpdfRet = "";
                        string wordpdfMsg = "";
                        string wordxpsRet = "";
                        string wordxpsMsg = "";
                        string wordprintRet = "";
                        string wordprintMsg = "";

                        //.Net Framework 3.0以降のみの問題クリア処理
                        if (FOutflg)
                        {
                            // The docx is copied to a "_P.docx" name in the temp folder for the
                            // converters, and the copy is deleted at the end.
                            outptmpfile = System.IO.Path.GetTempPath() + new System.IO.FileInfo(outputFile).Name.Replace(".docx", "_P.docx");
                            byte[] copydata = System.IO.File.ReadAllBytes(outputFile);
                            System.IO.File.WriteAllBytes(outptmpfile, copydata);
                        }

                        if (output2003File != "")
                        {
                            try
                            {
                                directoryCreate(output2003File);
                                // Legacy doc output; result "1" means success.
                                moco.docxToDoc(outptmpfile, output2003File, out wordRet, out wordMsg);
                                if (wordRet == "1")
                                {
                                    Console.WriteLine(errorStrRead("fileCreate").Replace("{0}", "doc").Replace("{1}", output2003File));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreate").Replace("{0}", "doc").Replace("{1}", output2003File) + "\r\n";
                                }
                                else
                                {
                                    Console.WriteLine(errorStrRead("fileCreateFail").Replace("{0}", "DOC"));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreateFail").Replace("{0}", "DOC") + "\r\n";
                                }
                            }
                            catch (Exception)
                            {
                                Console.WriteLine(errorStrRead("fileCreateFail").Replace("{0}", "DOC"));
                                outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreateFail").Replace("{0}", "DOC") + "\r\n";
                            }
                        }

                        if (outputPdfPath != "")
                        {
                            try
                            {
                                directoryCreate(outputPdfPath);
                                // PDF from the document copy, logged the same way.
                                moco.docxToPdf(outptmpfile, outputPdfPath, 0, 0, out wordpdfRet, out wordpdfMsg);
                                if (wordpdfRet == "1")
                                {
                                    Console.WriteLine(errorStrRead("fileCreate").Replace("{0}", "pdf").Replace("{1}", outputPdfPath));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreate").Replace("{0}", "pdf").Replace("{1}", outputPdfPath) + "\r\n";
                                }
                                else
                                {
                                    Console.WriteLine(errorStrRead("fileCreateFail").Replace("{0}", "PDF"));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreateFail").Replace("{0}", "PDF") + "\r\n";
                                }
                            }
                            catch (Exception)
                            {
                                Console.WriteLine(errorStrRead("fileCreateFail").Replace("{0}", "PDF"));
                                outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreateFail").Replace("{0}", "PDF") + "\r\n";
                            }
                        }
                        if (outputxpsFile != "")
                        {
                            try
                            {
                                directoryCreate(outputxpsFile);
                                // XPS from the document copy.
                                moco.docxToXps(outptmpfile, outputxpsFile, 0, 0, out wordxpsRet, out wordxpsMsg);
                                if (wordxpsRet == "1")
                                {
                                    Console.WriteLine(errorStrRead("fileCreate").Replace("{0}", "xps").Replace("{1}", outputxpsFile));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreate").Replace("{0}", "xps").Replace("{1}", outputxpsFile) + "\r\n";
                                }
                                else
                                {
                                    Console.WriteLine(errorStrRead("fileCreateFail").Replace("{0}", "XPS"));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreateFail").Replace("{0}", "XPS") + "\r\n";
                                }
                            }
                            catch (Exception)
                            {
                                Console.WriteLine(errorStrRead("fileCreateFail").Replace("{0}", "XPS"));
                                outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("fileCreateFail").Replace("{0}", "XPS") + "\r\n";
                            }
                        }
                        if (outputprinterstr != "")
                        {
                            try
                            {

                                // The copies tag and default printer are parsed exactly as in the
                                // Excel route.
                                Int32 wordcopies = 1;
                                string wordcopiestr = "";
                                string wordcopiesdigits = "";
                                string wordprinterstr = "";
                                for (int i = 0; i < outputprinterstr.Length; i++)
                                {
                                    if (outputprinterstr.Substring(i, 1) == "<")
                                    {
                                        wordcopiestr = outputprinterstr.Substring(i, 8);
                                        if (wordcopiestr.ToLower() == "<copies:")
                                        {
                                            for (int j = i + 8; j < outputprinterstr.Length; j++)
                                            {
                                                if (isNum(outputprinterstr.Substring(j, 1)))
                                                {
                                                    wordcopiesdigits = wordcopiesdigits + outputprinterstr.Substring(j, 1);
                                                }
                                                else
                                                {
                                                    if (outputprinterstr.Substring(j, 1) != ">")
                                                    {
                                                        i = j;
                                                        wordcopiestr = "";
                                                        wordcopiesdigits = "";
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        if (isNum(wordcopiesdigits))
                                                        {
                                                            wordcopiestr = wordcopiestr + wordcopiesdigits + ">";
                                                            // The tag is complete, so nothing after it is read.
                                                            i = outputprinterstr.Length;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                if (wordcopiestr != "")
                                {
                                    wordprinterstr = outputprinterstr.Replace(wordcopiestr, "");
                                }
                                else
                                {
                                    wordprinterstr = outputprinterstr;
                                }

                                if (wordcopiesdigits != "")
                                {
                                    wordcopies = Convert.ToInt32(wordcopiesdigits);
                                }

                                // As in the Excel route, the default printer applies only when
                                // nothing but "<DefaultPrinter>" is left.
                                if (wordprinterstr == "<DefaultPrinter>")
                                {
                                    PrintDocument pd = new PrintDocument();
                                    wordprinterstr = wordprinterstr.Replace("<DefaultPrinter>", pd.PrinterSettings.PrinterName);
                                }


                                if (wordprinterstr.Contains("<"))
                                {
                                    bool wordfindflag = false;
                                    for (int i = 0; i < wordprinterstr.Length; i++)
                                    {
                                        if (wordfindflag)
                                        {
                                            wordfindflag = false;
                                            i = 0;
                                        }
                                        if ((wordprinterstr.Substring(i, 1)) == "<")
                                        {
                                            for (int j = i; j < wordprinterstr.Length; j++)
                                            {
                                                if ((wordprinterstr.Substring(j, 1)) == ">")
                                                {
                                                    wordprinterstr = wordprinterstr.Replace(wordprinterstr.Substring(i, j - i + 1), "");
                                                    wordfindflag = true;
                                                }
                                                else if ((wordprinterstr.Substring(j, 1)) == "<")
                                                {
                                                    i = j;
                                                }
                                            }
                                        }
                                    }
                                }
                                //Mod x64 Print Exception
                                var wordprinters = getPrinterList();
                                // A printer name not found among the installed printers only logs
                                // a warning.
                                bool wordPrintFind = false;
                                for (int i = 0; i < wordprinters.Count; i++)
                                {
                                    if (wordprinters[i].ToString() == wordprinterstr)
                                    {
                                        wordPrintFind = true;
                                        break;
                                    }
                                }

                                if (!wordPrintFind)
                                {
                                    Console.WriteLine(errorStrRead("noPrinter"));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("noPrinter") + "\r\n";
                                }

                                // Prints the document copy with the parsed copy count.
                                moco.docxToPrinter(outptmpfile, wordprinterstr, 0, 0, wordcopies, out wordprintRet, out wordprintMsg);
                                if (wordprintRet == "1")
                                {
                                    Console.WriteLine(errorStrRead("printEnd").Replace("{0}", outputprinterstr));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("printEnd").Replace("{0}", outputprinterstr) + "\r\n";
                                }
                                else
                                {
                                    Console.WriteLine(errorStrRead("printFail"));
                                    outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("printFail") + "\r\n";
                                }
                            }
                            catch (Exception)
                            {
                                Console.WriteLine(errorStrRead("printFail"));
                                outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("printFail") + "\r\n";
                            }
                        }
                        // Removes the source copy, or the temporary output when no docx was named.
                        System.IO.File.Delete(outptmpfile);
                    }
                    else
                    {
                        // Without the Enterprise edition, each requested Word extra output is
                        // refused with a message.
                        if (output2003File != "")
                        {
                            Console.WriteLine(errorStrRead("EnterpriseNoInstallErrorFile").Replace("{0}", "doc"));
                            outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("EnterpriseNoInstallErrorFile").Replace("{0}", "doc") + "\r\n";
                        }
                        if (outputPdfPath != "")
                        {
                            Console.WriteLine(errorStrRead("EnterpriseNoInstallErrorFile").Replace("{0}", "pdf"));
                            outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("EnterpriseNoInstallErrorFile").Replace("{0}", "pdf") + "\r\n";
                        }
                        if (outputxpsFile != "")
                        {
                            Console.WriteLine(errorStrRead("EnterpriseNoInstallErrorFile").Replace("{0}", "xps"));
                            outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("EnterpriseNoInstallErrorFile").Replace("{0}", "xps") + "\r\n";
                        }
                        if (outputprinterstr != "")
                        {
                            Console.WriteLine(errorStrRead("EnterpriseNoInstallErrorPrinter"));
                            outstring = outstring + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + errorStrRead("EnterpriseNoInstallErrorPrinter");
                        }
                    }
                }
            }

            // A log of a successful run is written only at level "all"; an "error" level writes
            // nothing here.
            if (logwritestr.ToLower() == "all")
            {
                logSave(outstring, LogSaveFilePath.Replace("<date>", dateString).Replace("<time>", timeString));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        private static decimal calculator(string expression)
        {
            // Sign pairs are folded once before parsing: "5--3" becomes "5+3" and "2+-1" becomes
            // "2-1".
            string expressionWork = expression.Replace("+-", "-").Replace("--", "+").Replace("++", "+");
            // Only digits, + - * / ( ) and "." are allowed; a substituted value with a space, a
            // letter or a group comma such as "1,000" fails here.
            for (int i = 0; i < expressionWork.Length; i++)
            {
                switch (expressionWork.Substring(i, 1))
                {
                    case "0":
                    case "1":
                    case "2":
                    case "3":
                    case "4":
                    case "5":
                    case "6":
                    case "7":
                    case "8":
                    case "9":
                    case "+":
                    case "-":
                    case "*":
                    case "/":
                    case "(":
                    case ")":
                    case ".":
                        break;
                    default:
                        throw new Exception(errorStrRead("expressionStringError"));
                }
            }
            // Only the counts of "(" and ")" are compared here; a ")" before its "(" is caught in
            // the bracket pass below.
            int bracketCountIn = 0;
            int bracketCountOut = 0;
            for (int i = 0; i < expressionWork.Length; i++)
            {
                if (expressionWork.Substring(i, 1) == "(")
                {
                    bracketCountIn++;
                }
                else if (expressionWork.Substring(i, 1) == ")")
                {
                    bracketCountOut++;
                }
            }
            if (bracketCountIn != bracketCountOut)
            {
                throw new Exception(errorStrRead("expressionStringError"));
            }
            // Loops until the text is a single number by isNum's rule; a leading minus is part of
            // the number, so "-8" ends the loop.
            while (!isNum(expressionWork))
            {
                bool bracket = false;
                int bracketPoint = 0;
                // Bracket pass: the last "(" seen before the first ")" is the innermost pair,
                // whose content is evaluated recursively and put back. "((1+2)*3)" becomes "(3*3)"
                // and then "9".
                for (int i = 0; i < expressionWork.Length; i++)
                {
                    if (expressionWork.Substring(i, 1) == "(")
                    {
                        bracket = true;
                        bracketPoint = i;
                    }
                    else if (expressionWork.Substring(i, 1) == ")")
                    {
                        if (bracket)
                        {
                            expressionWork = expressionWork.Replace(expressionWork.Substring(bracketPoint, i - bracketPoint + 1), Convert.ToString(calculator(expressionWork.Substring(bracketPoint + 1, i - bracketPoint - 1))));
                            // Setting i to -1 restarts the scan at index 0, because the text just
                            // got shorter.
                            i = -1;
                        }
                        else
                        {
                            throw new Exception(errorStrRead("expressionStringError"));
                        }
                    }
                }
                // Multiplication and division are done left to right as found, before any
                // addition. The left operand is taken from the digits and dots before the sign;
                // the right may start with "-", so "2*-3" becomes "-6".
                for (int i = 0; i < expressionWork.Length; i++)
                {
                    if (expressionWork.Substring(i, 1) == "*")
                    {
                        string first = "";
                        int firstCount = 1;
                        while ((i - firstCount >= 0) && (isNum(expressionWork.Substring(i - firstCount, 1)) || (firstCount != 1 && expressionWork.Substring(i - firstCount, 1) == ".")))
                        {
                            first = expressionWork.Substring(i - firstCount, 1) + first;
                            firstCount++;
                        }
                        string last = "";
                        int lastCount = 1;
                        while (((i + lastCount) < expressionWork.Length) && (isNum(expressionWork.Substring(i + lastCount, 1)) || (lastCount == 1 && expressionWork.Substring(i + lastCount, 1) == "-") || (lastCount != 1 && expressionWork.Substring(i + lastCount, 1) == ".")))
                        {
                            last = last + expressionWork.Substring(i + lastCount, 1);
                            lastCount++;
                        }
                        // An operand starting with ".", as in ".5*2", is rejected.
                        if (first.Substring(0, 1) == "." || last.Substring(0, 1) == ".")
                        {
                            throw new Exception(errorStrRead("expressionStringError"));
                        }
                        // Only this occurrence of "first*last" is replaced, so the same text inside a
                        // longer number elsewhere stays as it is.
                        expressionWork = expressionWork.Substring(0, i - first.Length) + Convert.ToString(Convert.ToDecimal(first) * Convert.ToDecimal(last)) + expressionWork.Substring(i + last.Length + 1);
                        i = -1;
                    }
                    else if (expressionWork.Substring(i, 1) == "/")
                    {
                        string first = "";
                        int firstCount = 1;
                        while ((i - firstCount >= 0) && (isNum(expressionWork.Substring(i - firstCount, 1)) || (firstCount != 1 && expressionWork.Substring(i - firstCount, 1) == ".")))
                        {
                            first = expressionWork.Substring(i - firstCount, 1) + first;
                            firstCount++;
                        }
                        string last = "";
                        int lastCount = 1;
                        while (((i + lastCount) < expressionWork.Length) && (isNum(expressionWork.Substring(i + lastCount, 1)) || (lastCount == 1 && expressionWork.Substring(i + lastCount, 1) == "-") || (lastCount != 1 && expressionWork.Substring(i + lastCount, 1) == ".")))
                        {
                            last = last + expressionWork.Substring(i + lastCount, 1);
                            lastCount++;
                        }
                        if (first.Substring(0, 1) == "." || last.Substring(0, 1) == ".")
                        {
                            throw new Exception(errorStrRead("expressionStringError"));
                        }
                        // Division uses decimal arithmetic; a zero divisor throws
                        // DivideByZeroException, which createReport reports with the column name.
                        expressionWork = expressionWork.Substring(0, i - first.Length) + Convert.ToString(Convert.ToDecimal(first) / Convert.ToDecimal(last)) + expressionWork.Substring(i + last.Length + 1);
                        i = -1;
                    }
                }
                // Addition and subtraction are done left to right after all products: "10-4+1"
                // takes the "-" first, giving "6+1" and then "7".
                for (int i = 0; i < expressionWork.Length; i++)
                {
                    if (expressionWork.Substring(i, 1) == "+")
                    {
                        string first = "";
                        int firstCount = 1;
                        // For "+", the left operand may include a "-", so that "-2+5" is read as
                        // -2 plus 5. The right operand may start with the "-" of a negative
                        // product, as in "1+-6".
                        while ((i - firstCount >= 0) && ((isNum(expressionWork.Substring(i - firstCount, 1)) || expressionWork.Substring(i - firstCount, 1) == "-") || (firstCount != 1 && expressionWork.Substring(i - firstCount, 1) == ".")))
                        {
                            first = expressionWork.Substring(i - firstCount, 1) + first;
                            firstCount++;
                        }
                        string last = "";
                        int lastCount = 1;
                        while (((i + lastCount) < expressionWork.Length) && (isNum(expressionWork.Substring(i + lastCount, 1)) || (lastCount == 1 && expressionWork.Substring(i + lastCount, 1) == "-") || (lastCount != 1 && expressionWork.Substring(i + lastCount, 1) == ".")))
                        {
                            last = last + expressionWork.Substring(i + lastCount, 1);
                            lastCount++;
                        }
                        if (first.Substring(0, 1) == "." || last.Substring(0, 1) == ".")
                        {
                            throw new Exception(errorStrRead("expressionStringError"));
                        }
                        expressionWork = expressionWork.Substring(0, i - first.Length) + Convert.ToString(Convert.ToDecimal(first) + Convert.ToDecimal(last)) + expressionWork.Substring(i + last.Length + 1);
                        i = -1;
                    }
                    else if (expressionWork.Substring(i, 1) == "-" && i != 0)
                    {
                        string first = "";
                        int firstCount = 1;
                        // As for "+", so that "-5-3" is read as -5 minus 3.
                        while ((i - firstCount >= 0) && ((isNum(expressionWork.Substring(i - firstCount, 1)) || expressionWork.Substring(i - firstCount, 1) == "-") || (firstCount != 1 && expressionWork.Substring(i - firstCount, 1) == ".")))
                        {
                            first = expressionWork.Substring(i - firstCount, 1) + first;
                            firstCount++;
                        }
                        string last = "";
                        int lastCount = 1;
                        while (((i + lastCount) < expressionWork.Length) && (isNum(expressionWork.Substring(i + lastCount, 1)) || (lastCount == 1 && expressionWork.Substring(i + lastCount, 1) == "-") || (lastCount != 1 && expressionWork.Substring(i + lastCount, 1) == ".")))
                        {
                            last = last + expressionWork.Substring(i + lastCount, 1);
                            lastCount++;
                        }
                        if (first.Substring(0, 1) == "." || last.Substring(0, 1) == ".")
                        {
                            throw new Exception(errorStrRead("expressionStringError"));
                        }
                        // The result replaces only this operand-sign-operand span, and the scan
                        // restarts from the front.
                        expressionWork = expressionWork.Substring(0, i - first.Length) + Convert.ToString(Convert.ToDecimal(first) - Convert.ToDecimal(last)) + expressionWork.Substring(i + last.Length + 1);
                        i = -1;
                    }
                }
            }
            // Converts the remaining text to the returned decimal.
            return Convert.ToDecimal(expressionWork);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static bool isNum(string str)
        {
            // Commas are rejected because decimal.TryParse's default style accepts group
            // separators, so "1,5" would count as a number and could end calculator's loop too
            // early.
            if (str.Contains(","))
                return false;
            decimal value;
            // TryParse also accepts a leading sign and surrounding spaces; a lone "-" or "." is
            // not a number, which lets calculator's operand scans stop at signs.
            if (decimal.TryParse(str, out value))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="log"></param>
        /// <param name="path"></param>
        private static void logSave(string log, string path)
        {
            //ログ解析事に開業コードは基本なりません
            if (System.IO.Directory.Exists("log") == false)
            {
                // "log" is relative to the current working directory, not to the program's folder.
                System.IO.Directory.CreateDirectory("log");
            }
            if (System.IO.Directory.Exists("log/"+System.DateTime.Now.ToString("yyyyMMdd")))
            {
            }
            else
            {
                // One subfolder per day, named yyyyMMdd.
                System.IO.Directory.CreateDirectory("log/" + System.DateTime.Now.ToString("yyyyMMdd"));
            }
            // Each call makes a new file named from the clock to ten-thousandths of a second
            // (HHmmssffff), so the whole log text goes into one fresh file.
            System.IO.StreamWriter logfile
                = new System.IO.StreamWriter("log\\" + System.DateTime.Now.ToString("yyyyMMdd") + "\\" + System.DateTime.Now.ToString("HHmmssffff") + ".log");
            logfile.Write(log);
            logfile.Close();
        }

        /// <summary>
        /// 
        /// </summary>
        private static void licensecheck()
        {
            // Reading licenseNo loads the settings and also sets the log level and message
            // language as side effects.
            string licenseKey = licenseNo;
            //エラー
            if (licenseKey.Length != 20)
            {
                // A key of any length other than 20 fails; the message is looked up in the table
                // directly, with the same result as errorStrRead.
                for (int j = 0; j < error_str_dt.Rows.Count; j++)
                {
                    if (error_str_dt.Rows[j]["name"].ToString() == "licenseKeyError")
                    {
                        throw new Exception(error_str_dt.Rows[j]["MsgStr"].ToString());
                    }
                }
            }

            string crptkey = "LICENSE_CRYPT_KEY_PLACEHOLDER";
            // Key layout as used below: characters 0–12 are the plain part, 8 the edition digit, 9
            // the term letter, 10–12 the install date code, and 13–19 the check part.
            string ednstr = licenseKey.Substring(8, 1);
            string crptstr = licenseKey.Substring(13, 7);
            string plaintext = licenseKey.Substring(0, 13);
            System.Text.Encoding utf8 = System.Text.Encoding.GetEncoding("utf-8");
            byte[] crptbytepw = utf8.GetBytes(plaintext);
            // The plain part's UTF-8 bytes are passed to licch with crptkey.
            byte[] bsrcKey = licch.EncryptByTripleDES(crptbytepw, crptkey);

            // The check holds only if the last seven characters equal characters 7–13 of the
            // Base64 text of that result with "/", "+" and "=" removed.
            if (crptstr != Convert.ToBase64String(bsrcKey).Replace("/", "").Replace("+", "").Replace("=", "").Substring(7, 7))
            {
                //エラー            　
                throw new Exception(errorStrRead("licenseKeyError"));
            }

            string ednno = licenseKey.Substring(8, 1);
            string daynumno = licenseKey.Substring(9, 1);
            string licenceStrinfo1 = licenseKey.Substring(10, 1);
            string licenceStrinfo2 = licenseKey.Substring(11, 1);
            string licenceStrinfo3 = licenseKey.Substring(12, 1);

            // The key must also start with "csd".
            if (licenseKey.Substring(0, 3) != "csd")
            {
                //エラー            　
                throw new Exception(errorStrRead("licenseKeyError"));
            }

            int lkdayCount = 0;

            // The term letter sets the days of validity: A none, B 7, C 14, D 30, E 90, F 180; any
            // other letter fails.
            switch (daynumno)
            {
                case "A":
                    //無期限ライセンス//
                    break;
                case "B":
                    lkdayCount = 7;
                    break;
                case "C":
                    lkdayCount = 14;
                    break;
                case "D":
                    lkdayCount = 30;
                    break;
                case "E":
                    lkdayCount = 90;
                    break;
                case "F":
                    lkdayCount = 180;
                    break;
                default:
                    //エラー            　
                    throw new Exception(errorStrRead("licenseKeyError"));
            }
            // ライセンス認証用文字列からインストール年月日へ変換//
            string licenceStringDayStr = licch.licenceStringtoInstallDate(licenceStrinfo1 + licenceStrinfo2 + licenceStrinfo3);

            // licch returns the install date as yyyyMMdd text, split 4/2/2 into year, month and
            // day.
            System.DateTime dt1 = new System.DateTime(Convert.ToInt32(licenceStringDayStr.Substring(0, 4)), Convert.ToInt32(licenceStringDayStr.Substring(4, 2)), Convert.ToInt32(licenceStringDayStr.Substring(6, 2)));
            // Expiry is the install date plus the term; with A the term is 0 and no date check is
            // done.
            System.DateTime dt2 = dt1.AddDays(Convert.ToDouble(lkdayCount));

            // Edition 1 has no expiry check here, whatever the term letter.
            if (ednno == "1")
            {
                ednstr = "Express";
            }
            if (ednno == "2")
            {
                // For editions 2 and 3, a limited term fails once the current time is past install
                // date plus term, e.g. a D key from 31 days after its install date.
                ednstr = "Professional";
                if (lkdayCount > 0)
                {
                    if (System.DateTime.Now > dt2)
                    {
                        //期間切れの為起動不可//
                        throw new Exception(errorStrRead("licenseDateError"));
                    }
                }
            }
            if (ednno == "3")
            {
                ednstr = "Enterprise";
                if (lkdayCount > 0)
                {
                    if (System.DateTime.Now > dt2)
                    {
                        //期間切れの為起動不可//
                        throw new Exception(errorStrRead("licenseDateError"));
                    }
                }
            }

            // A digit other than 1, 2 or 3 leaves the raw digit as the edition, which is never
            // "Enterprise", so the extra outputs are refused.
            editionstr = ednstr;

            // licch reports the OS kind: "server" is refused for edition 2, and an empty result is
            // refused for all editions.
            string PCOsver = licch.getOsVersion();

            if (ednno == "2")
            {
                if (PCOsver == "server")
                {
                    throw new Exception(errorStrRead("licenseServerError"));
                }
            }
            if (PCOsver == "")
            {
                throw new Exception(errorStrRead("licenseOsError"));
            }
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="errorname"></param>
        /// <returns></returns>
        private static string errorStrRead(string errorname)
        {
            // A linear search by message name returns the first match; null when no row has the
            // name.
            for (int j = 0; j < error_str_dt.Rows.Count; j++)
            {
                if (error_str_dt.Rows[j]["name"].ToString() == errorname)
                {
                    return error_str_dt.Rows[j]["MsgStr"].ToString();
                }
            }
            return null;
        }


        /// <summary>
        /// CSVファイルを読み込む
        /// </summary>
        /// <param name="f_name"></param>
        /// <returns></returns>
        private static System.Data.DataTable csv(String f_name)
        {
            // The short overloads default to the "sjis" encoding and no header row.
            return (csv(f_name, System.Text.Encoding.GetEncoding("sjis"), false));
        }
        private static System.Data.DataTable csv(String f_name, System.Text.Encoding enco)
        {
            return (csv(f_name, enco, false));
        }
        private static System.Data.DataTable csv(String f_name, bool columnNameFlg)
        {
            return (csv(f_name, System.Text.Encoding.GetEncoding("sjis"), columnNameFlg));
        }
        /// <summary>
        /// Reads the whole file into memory, then parses it with the quote and comma rules below
        /// into a DataTable; csvHeadRowCount and CSVColumnNamedt must be set first.
        /// </summary>
        private static System.Data.DataTable csv(String f_name, System.Text.Encoding enco, bool columnNameFlg)
        {
            System.IO.StreamReader st1;
            st1 = new System.IO.StreamReader(f_name, enco);
            String Data = st1.ReadToEnd();
            st1.Close();

            int posCR;

            // A non-zero count cuts off that many lines and turns off header dropping, so the
            // count and the flag never both apply.
            if (csvHeadRowCount != 0)
            {
                for (int i = 0; i < csvHeadRowCount; i++)
                {
                    posCR = Data.IndexOf("\n");
                    // Each skip cuts after the next "\n", so LF and CRLF line ends both work.
                    Data = Data.Substring(posCR + 1);
                }
                // The header flag is cleared because the skipped lines already covered any header.
                columnNameFlg = false;
            }
            // Leading and trailing blank lines are removed, so a final newline does not add an
            // empty row.
            Data = Data.Trim('\r', '\n');





            System.Collections.ArrayList rows = new System.Collections.ArrayList();
            System.Collections.ArrayList fields = new System.Collections.ArrayList();

            int len = Data.Length;
            int p = 0;
            int s = 0;
            string f;

            while (true)
            {
                // Spaces and tabs before a field are skipped, so a field is quoted only if "\"" is
                // its first visible character.
                while (p < len && ((Data[p] == ' ') || (Data[p] == '\t')))
                {
                    p++;
                }
                // Quoted field: the closing quote is the first one not followed by another quote,
                // so the text may hold commas and newlines, and a doubled quote inside stands for
                // one.
                if (p < len && Data[p] == '"')
                {
                    s = p;
                    while (true)
                    {
                        s = Data.IndexOf('\"', s + 1);
                        // An opening quote with no closing quote throws.
                        if (s < 0) throw new System.ApplicationException("\"error");
                        if (s + 1 == len || Data[s + 1] != '"')
                        {
                            break;
                        }
                        s++;
                    }

                    f = Data.Substring(p, s - p + 1);
                    // Outer quotes are removed and doubled quotes made single, e.g. "a""b" becomes
                    // a"b.
                    f = f.Substring(1, f.Length - 2).Replace("\"\"", "\""); s++;
                    // Text after the closing quote, up to the next comma or newline, is appended
                    // as it is, less the "\r" of a CRLF line end.
                    while (s < len && Data[s] != ',' && Data[s] != '\n')
                    {
                        if (Data[s] != '\r') f = f + Data[s];
                        s++;
                    }
                }
                else
                {
                    // Unquoted field: runs to the next comma or newline; TrimEnd also removes the
                    // "\r" of a CRLF line end and any trailing spaces.
                    s = p;
                    while (s < len && Data[s] != ',' && Data[s] != '\n')
                    {
                        s++;
                    }
                    f = Data.Substring(p, s - p);
                    f = f.TrimEnd(null);
                }
                fields.Add(f);
                // A newline or the end of the text closes the row; the end of the text also ends
                // the parse.
                if (s >= len || Data[s] == '\n')
                {
                    fields.TrimToSize();
                    rows.Add(fields);
                    // A new list is made for the next row, sized to this row's field count.
                    fields = new System.Collections.ArrayList(fields.Count);
                    if (s >= len)
                    {
                        break;
                    }
                }
                p = s + 1;
            }
            rows.TrimToSize();

            // Every row, the header included, must have as many fields as the first row, or the
            // run stops with columnCountError.
            for (int i = 0; i < rows.Count; i++)
            {
                if (((System.Collections.ArrayList)(rows[0])).Count != ((System.Collections.ArrayList)(rows[i])).Count)
                {
                    //エラー処理
                    throw new Exception(errorStrRead("columnCountError"));
                }
            }
            System.Data.DataTable csvread = new System.Data.DataTable();

            // Column n is typed decimal when any ColumnExpression, upper-cased, contains SUM, AVG,
            // VAR or STDEV of [n], so Compute can aggregate it; all other columns are strings.
            for (int i = 0; i < ((System.Collections.ArrayList)(rows[0])).Count; i++)
            {
                bool colFlag = false;

                // The loop stops at the first matching definition, so each column is added once.
                for (int j = 0; j < CSVColumnNamedt.Rows.Count && !colFlag; j++)
                {
                    if (CSVColumnNamedt.Rows[j]["ColumnExpression"].ToString().ToUpper().Contains("SUM([" + (i + 1).ToString() + "])"))
                    {
                        csvread.Columns.Add("Cols" + (i + 1).ToString() + "Cole", typeof(decimal));
                        colFlag = true;
                    }
                    else if (CSVColumnNamedt.Rows[j]["ColumnExpression"].ToString().ToUpper().Contains("AVG([" + (i + 1).ToString() + "])"))
                    {
                        csvread.Columns.Add("Cols" + (i + 1).ToString() + "Cole", typeof(decimal));
                        colFlag = true;
                    }
                    else if (CSVColumnNamedt.Rows[j]["ColumnExpression"].ToString().ToUpper().Contains("VAR([" + (i + 1).ToString() + "])"))
                    {
                        csvread.Columns.Add("Cols" + (i + 1).ToString() + "Cole", typeof(decimal));
                        colFlag = true;
                    }
                    else if (CSVColumnNamedt.Rows[j]["ColumnExpression"].ToString().ToUpper().Contains("STDEV([" + (i + 1).ToString() + "])"))
                    {
                        csvread.Columns.Add("Cols" + (i + 1).ToString() + "Cole", typeof(decimal));
                        colFlag = true;
                    }
                }
                // String is the default, and values are stored as read.
                if (!colFlag)
                {
                    csvread.Columns.Add("Cols" + (i + 1).ToString() + "Cole", typeof(string));
                }
            }


            for (int i = 0; i < rows.Count; i++)
            {
                // The first row is dropped only when the header flag is still set.
                if (i == 0 && columnNameFlg)
                {
                    continue;
                }
                System.Data.DataRow row = csvread.NewRow();
                for (int j = 0; j < ((System.Collections.ArrayList)(rows[i])).Count; j++)
                {
                    // With a line-feed text set, each of its occurrences in a field becomes CRLF;
                    // e.g. with "##" set, "a##b" becomes two lines.
                    if (SpecialLineFeedCharacter != "")
                        row[j] = ((System.Collections.ArrayList)(rows[i]))[j].ToString().Replace(SpecialLineFeedCharacter, "\r\n");
                    else
                        row[j] = ((System.Collections.ArrayList)(rows[i]))[j];
                }
                csvread.Rows.Add(row);
            }

            return (csvread);
        }

        /// <summary>
        /// TSVファイルを読み込む
        /// </summary>
        /// <param name="f_name"></param>
        /// <returns></returns>
        private static System.Data.DataTable tsv(String f_name)
        {
            // TSV overloads match the CSV ones: "sjis" and no header unless given.
            return (tsv(f_name, System.Text.Encoding.GetEncoding("sjis"), false));
        }
        private static System.Data.DataTable tsv(String f_name, System.Text.Encoding enco)
        {
            return (tsv(f_name, enco, false));
        }
        private static System.Data.DataTable tsv(String f_name, bool columnNameFlg)
        {
            return (tsv(f_name, System.Text.Encoding.GetEncoding("sjis"), columnNameFlg));
        }
        /// <summary>
        /// Same parser as csv, with tab as the field separator.
        /// </summary>
        private static System.Data.DataTable tsv(String f_name, System.Text.Encoding enco, bool columnNameFlg)
        {
            System.IO.StreamReader st1;
            st1 = new System.IO.StreamReader(f_name, enco);
            String Data = st1.ReadToEnd();
            st1.Close();

            int posCR;

            if (csvHeadRowCount != 0)
            {
                for (int i = 0; i < csvHeadRowCount; i++)
                {
                    posCR = Data.IndexOf("\n");
                    Data = Data.Substring(posCR + 1);
                }
                columnNameFlg = false;
            }
            Data = Data.Trim('\r', '\n');





            System.Collections.ArrayList rows = new System.Collections.ArrayList();
            System.Collections.ArrayList fields = new System.Collections.ArrayList();

            int len = Data.Length;
            int p = 0;
            int s = 0;
            string f;

            while (true)
            {
                // Only spaces are skipped before a field, because a tab here ends the field.
                while (p < len && Data[p] == ' ')
                {
                    p++;
                }
                // Quoted fields follow the same rules as in csv, ending at a tab instead of a
                // comma.
                if (p < len && Data[p] == '"')
                {
                    s = p;
                    while (true)
                    {
                        s = Data.IndexOf('\"', s + 1);
                        if (s < 0) throw new System.ApplicationException("\"error");
                        if (s + 1 == len || Data[s + 1] != '"')
                        {
                            break;
                        }
                        s++;
                    }

                    f = Data.Substring(p, s - p + 1);
                    f = f.Substring(1, f.Length - 2).Replace("\"\"", "\""); s++;
                    while (s < len && Data[s] != '\t' && Data[s] != '\n')
                    {
                        if (Data[s] != '\r') f = f + Data[s];
                        s++;
                    }
                }
                else
                {
                    s = p;
                    // An unquoted field runs to the next tab or newline.
                    while (s < len && Data[s] != '\t' && Data[s] != '\n')
                    {
                        s++;
                    }
                    f = Data.Substring(p, s - p);
                    f = f.TrimEnd(null);
                }
                fields.Add(f);
                if (s >= len || Data[s] == '\n')
                {
                    fields.TrimToSize();
                    rows.Add(fields);
                    fields = new System.Collections.ArrayList(fields.Count);
                    if (s >= len)
                    {
                        break;
                    }
                }
                p = s + 1;
            }
            rows.TrimToSize();

            // Rows must have the same field count as the first row.
            for (int i = 0; i < rows.Count; i++)
            {
                if (((System.Collections.ArrayList)(rows[0])).Count != ((System.Collections.ArrayList)(rows[i])).Count)
                {
                    //エラー処理
                    throw new Exception(errorStrRead("columnCountError"));
                }
            }
            System.Data.DataTable csvread = new System.Data.DataTable();

            // Columns are typed decimal by the same ColumnExpression test as in csv.
            for (int i = 0; i < ((System.Collections.ArrayList)(rows[0])).Count; i++)
            {
                bool colFlag = false;
                for (int j = 0; j < CSVColumnNamedt.Rows.Count && !colFlag; j++)
                {
                    if (CSVColumnNamedt.Rows[j]["ColumnExpression"].ToString().ToUpper().Contains("SUM([" + (i + 1).ToString() + "])"))
                    {
                        csvread.Columns.Add("Cols" + (i + 1).ToString() + "Cole", typeof(decimal));
                        colFlag = true;
                    }
                    else if (CSVColumnNamedt.Rows[j]["ColumnExpression"].ToString().ToUpper().Contains("AVG([" + (i + 1).ToString() + "])"))
                    {
                        csvread.Columns.Add("Cols" + (i + 1).ToString() + "Cole", typeof(decimal));
                        colFlag = true;
                    }
                    else if (CSVColumnNamedt.Rows[j]["ColumnExpression"].ToString().ToUpper().Contains("VAR([" + (i + 1).ToString() + "])"))
                    {
                        csvread.Columns.Add("Cols" + (i + 1).ToString() + "Cole", typeof(decimal));
                        colFlag = true;
                    }
                    else if (CSVColumnNamedt.Rows[j]["ColumnExpression"].ToString().ToUpper().Contains("STDEV([" + (i + 1).ToString() + "])"))
                    {
                        csvread.Columns.Add("Cols" + (i + 1).ToString() + "Cole", typeof(decimal));
                        colFlag = true;
                    }
                }
                if (!colFlag)
                {
                    csvread.Columns.Add("Cols" + (i + 1).ToString() + "Cole", typeof(string));
                }
            }


            // Header dropping and line-feed replacement work as in csv.
            for (int i = 0; i < rows.Count; i++)
            {
                if (i == 0 && columnNameFlg)
                {
                    continue;
                }
                System.Data.DataRow row = csvread.NewRow();
                for (int j = 0; j < ((System.Collections.ArrayList)(rows[i])).Count; j++)
                {
                    if (SpecialLineFeedCharacter != "")
                        row[j] = ((System.Collections.ArrayList)(rows[i]))[j].ToString().Replace(SpecialLineFeedCharacter, "\r\n");
                    else
                        row[j] = ((System.Collections.ArrayList)(rows[i]))[j];
                }
                csvread.Rows.Add(row);
            }

            return (csvread);
        }

        /// <summary>
        /// 文字列中の文字の数をカウントします。
        /// </summary>
        /// <param name="cha">カウントする文字</param>
        /// <param name="baseStr">対象の文字列</param>
        /// <returns>Int文字数</returns>
        private static int charCount(char cha, string baseStr)
        {
            // Splitting on the character gives one more part than it has occurrences: "a,b,c" with
            // ',' gives 3 parts, so 2.
            String[] splitWork = baseStr.Split(cha);
            return (splitWork.Length - 1);
        }
        /// <summary>
        /// 指定のパス文字列を解析して存在しないフォルダは作成します。
        /// </summary>
        /// <param name="filepath"></param>
        private static void directoryCreate(string filepath)
        {
            // Makes each missing folder of the file's directory, from the top down, wrapping any
            // failure in directoryCannotCreate with the folder's path.
            System.IO.FileInfo directoryCreateFI = new System.IO.FileInfo(filepath);
            // The full directory path is split on "\\" and built back up one part at a time.
            string[] paths = directoryCreateFI.Directory.FullName.Split('\\');
            string forLoopWork = "";
            for (int i = 0; i < paths.Length; i++)
            {
                if (i != 0)
                {
                    forLoopWork += "\\";
                }
                forLoopWork += paths[i];
                // A drive root such as "C:" is skipped by the length test. A UNC prefix is skipped
                // until a share part follows: for "\\\\srv\\share\\a", "\\\\srv" is skipped and
                // "\\\\srv\\share" is the first path checked.
                if (forLoopWork.Length > 2 && (forLoopWork.Substring(0, 2) != "\\\\" || forLoopWork.Substring(2).Contains("\\")))
                {
                    System.IO.DirectoryInfo dci = new System.IO.DirectoryInfo(forLoopWork);
                    if (!dci.Exists)
                    {
                        try
                        {
                            dci.Create();
                        }
                        catch (Exception)
                        {
                            throw new Exception(errorStrRead("directoryCannotCreate").Replace("{0}", dci.FullName));
                        }
                    }
                }
            }
        }

        private static DataTable dt_sort(DataTable a_dt, string sort, string filter)
        {
            // Clone copies only the schema, so the result has the same column names and types as
            // the input.
            DataTable work = a_dt.Clone();
            DataView dv = new DataView(a_dt);
            dv.Sort = sort;
            // An empty sort keeps row order; the filter uses DataView expression syntax and throws
            // on a malformed expression.
            dv.RowFilter = filter;
            foreach (DataRowView drv in dv)
            {
                // ImportRow copies each visible row into the new table, so the caller gets a
                // filtered table and not a view.
                work.ImportRow(drv.Row);
            }
            return work;
        }

        public static System.Collections.ArrayList getPrinterList()
        {
            System.Collections.ArrayList printlist = new System.Collections.ArrayList();
            // Names of the printers installed on this machine, copied into a list for comparison
            // with the requested printer.
            System.Drawing.Printing.PrinterSettings.StringCollection pcollection = System.Drawing.Printing.PrinterSettings.InstalledPrinters;
            foreach (string data in pcollection)
            {
                printlist.Add(data);
            }
            return printlist;
        }
    }
}
