/*
 * Builds job files for a separate document converter and offers two helpers for jobs that print or
 * write files. Each Excel or Word request becomes a one-row DataTable. The table is written with
 * its schema to an XML file whose name is a new ID, inside the folder named in a shared settings
 * file, and the method returns that file's path. The Excel and Word classes each declare the full
 * column set for every output kind but fill only the columns for the outputs asked for, with
 * RESULT and each per-output result column starting at "0". The helpers list the installed
 * printers and poll until a named file appears or a time limit passes.
 */
using System;
using System.IO;
using System.Data;
using System.Drawing.Printing;
using System.Collections;
using System.Threading;
using System.Web;
using System.Management;

namespace AlmeTo
{
    /// <summary>
    /// Adds a fixed prefix to every message, so "Could not find file" becomes "eDocuConvException :
    /// Could not find file".
    /// </summary>
    class eDocuConvException : System.ApplicationException
    {
        public eDocuConvException(String msg)
            : base("eDocuConvException : " + msg)
        { }



    }



    /// <summary>
    /// Holds the settings lookup, the ID source and the helper methods, and nests one job builder
    /// per input kind. The job builders call the static members directly and need no instance of
    /// this class.
    /// </summary>
    class eDocuConverter
    {
        /// <summary>
        /// Reads the settings file again on every access; nothing is cached. The value is used as a
        /// plain prefix to "&lt;id&gt;.xml", so it must end with a path separator for the job file
        /// to go inside the folder. Each job builder reads this property twice: once to write the
        /// file and once to build the path it returns.
        /// </summary>
        public static String xml_convert_file
        {
            get
            {
                try
                {

                    String filename = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\rdsoftware\eDocuConverter\settings\eDocuConvSettings.xml";
                    DataSet ds = new DataSet();
                    ds.ReadXml(filename);
                    // Only the first row of the eDocuConvSettings table is used. Any other rows in
                    // the file are ignored.
                    string value = ds.Tables["eDocuConvSettings"].Rows[0]["ConvertXmlFolder"].ToString();
                    return value;
                }
                catch (Exception ex)
                {
                    // Any failure to read the settings (missing file, missing table, no rows or no
                    // column) stops the job, which the converter would not find elsewhere.
                    throw new eDocuConvException(ex.Message);
                }
            }
        }

        public eDocuConverter()
        { }

        /// <summary>
        /// The tick count of the last ID handed out. It starts at 0, so the first call simply takes
        /// the current time. Because the field is static, the check against repeats covers every
        /// call made in this process.
        /// </summary>
        private static long lastIdTicks;

        /// <summary>
        /// A job ID from the local time, one tick later than the last one when the clock has not
        /// moved on since, so that no two jobs share an ID or a job file.
        /// </summary>
        internal static string newId()
        {
            // For example, if the clock reads 100 ticks on two calls in a row, the first call
            // stores 100. The second computes max(100, 101) = 101, so the two IDs differ in the
            // last of the seven fraction digits. If the clock has moved ahead, its own value wins.
            lastIdTicks = Math.Max(DateTime.Now.Ticks, lastIdTicks + 1);
            // The result is always 21 digits long, from year down to the 100-nanosecond tick. IDs
            // therefore sort in time order as plain text, and the same text becomes the job file's
            // name.
            return new DateTime(lastIdTicks).ToString("yyyyMMddHHmmssfffffff");
        }

        /// <summary>
        /// Copies the printer names in the order the system reports them. If no printer is
        /// installed, the list is empty.
        /// </summary>
        public ArrayList getPrinterList()
        {
            ArrayList al = new ArrayList();

            PrinterSettings.StringCollection sc = PrinterSettings.InstalledPrinters;
            foreach (String printerName in sc)
            {
                al.Add(printerName);
            }

            return al;
        }

        /// <summary>
        /// Returns the same names as getPrinterList, but as a one-column table with one row per
        /// printer, which suits data binding. If no printer is installed, the table still has the
        /// PRINTER_NAME column but no rows.
        /// </summary>
        public DataTable getPrinterListDt()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("PRINTER_NAME", typeof(string));
            PrinterSettings.StringCollection sc = PrinterSettings.InstalledPrinters;
            foreach (String printerName in sc)
            {
                DataRow dr = dt.NewRow();
                dr[0] = printerName;
                dt.Rows.Add(dr);
            }
            return dt;
        }


        /// <summary>
        /// Polls every 500 ms for the file. Returns true as soon as it exists, or false once the
        /// counted wait passes maxWaitMillisecond. Only existence is checked, so a file that is
        /// still being written counts as created.
        /// </summary>
        public bool waitForCreateFile(String fileName, long maxWaitMillisecond)
        {
            long passMillisecond = 0;
            bool isFileCreate = false;
            while (true)
            {
                // The count rises before each check, so the limit is compared with the wait plus
                // one more step. With a limit of 1000, the method checks at 0, 500 and 1000 ms
                // elapsed, sleeps twice, and on the third miss the count reaches 1500 > 1000 and
                // it stops.
                passMillisecond += 500;
                FileInfo fi = new FileInfo(fileName);

                if (fi.Exists)
                {
                    isFileCreate = true;
                    //stop while 2007/7/22
                    break;
                }
                else
                {
                    // With a limit of 0 or less, the first miss gives 500 > limit. The method then
                    // returns after a single check and never sleeps.
                    if (passMillisecond > maxWaitMillisecond)
                    {
                        //stop while 2007/7/22
                        break;
                    }
                    // The count assumes each sleep takes exactly 500 ms. Time spent checking the
                    // file is not added, so the real wait can run a little longer than the limit.
                    System.Threading.Thread.Sleep(500);
                }
                //wait file create
            }

            return isFileCreate;
        }

        





        /// <summary>
        /// Builds job files for spreadsheet input. Each public method creates a fresh table, fills
        /// one row, and writes it to a new file named by a fresh ID, so no call changes a file
        /// written before it.
        /// </summary>
        public class Excel
        {
            /// <summary>
            /// Quality texts that callers may place in the quality column. This code writes
            /// whatever quality string it is given and does not check it against these values.
            /// </summary>
            public const String QualityStandard = "xlQualityStandard";
            public const String QualityMinimum = "xlQualityMinimum";


            /// <summary>
            /// Flags are written as "1" or "0" text, the same form the hard-coded flags in this
            /// class use.
            /// </summary>
            private String boolToString(Boolean value)
            {
                if (value == true)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }

            /// <summary>
            /// Declares every column for all five output kinds, even when a job fills only one
            /// kind. Each kind has a request flag, options, a result marker, a file name and an
            /// error column. Every column is typed string, so numbers end up stored as text.
            /// </summary>
            private DataTable createPrinterStatusDataTable()
            {
                // The table name becomes the element name for the row in the written XML, so
                // changing it changes the job file's layout.
                DataTable dt = new DataTable("Excel2007");

                dt.Columns.Add("ID", typeof(string));
                dt.Columns.Add("RESULT", typeof(string));
                dt.Columns.Add("RESULT_ERROR", typeof(string));

                dt.Columns.Add("INPUT_FILENAME", typeof(string));

                dt.Columns.Add("OUTPUT_XLS", typeof(string));
                dt.Columns.Add("RESULT_OUTPUT_XLS", typeof(string));
                dt.Columns.Add("RESULT_FILENAME_XLS", typeof(string));
                dt.Columns.Add("RESULT_ERROR_XLS", typeof(string));

                dt.Columns.Add("OUTPUT_PDF_MS", typeof(string));
                dt.Columns.Add("OUTPUT_PDF_MS_QUALITY", typeof(string));
                dt.Columns.Add("OUTPUT_PDF_MS_STARTPAGE", typeof(string));
                dt.Columns.Add("OUTPUT_PDF_MS_ENDPAGE", typeof(string));
                dt.Columns.Add("OUTPUT_PDF_MS_SHEETS", typeof(string));
                dt.Columns.Add("RESULT_OUTPUT_PDF_MS", typeof(string));
                dt.Columns.Add("RESULT_FILENAME_PDF_MS", typeof(string));
                dt.Columns.Add("RESULT_ERROR_PDF_MS", typeof(string));

                dt.Columns.Add("OUTPUT_XPS_MS", typeof(string));
                dt.Columns.Add("OUTPUT_XPS_MS_QUALITY", typeof(string));
                dt.Columns.Add("OUTPUT_XPS_MS_STARTPAGE", typeof(string));
                dt.Columns.Add("OUTPUT_XPS_MS_ENDPAGE", typeof(string));
                dt.Columns.Add("OUTPUT_XPS_MS_SHEETS", typeof(string));
                dt.Columns.Add("RESULT_OUTPUT_XPS_MS", typeof(string));
                dt.Columns.Add("RESULT_FILENAME_XPS_MS", typeof(string));
                dt.Columns.Add("RESULT_ERROR_XPS_MS", typeof(string));

                dt.Columns.Add("OUTPUT_XDW", typeof(string));
                dt.Columns.Add("OUTPUT_XDW_QUALITY", typeof(string));
                dt.Columns.Add("OUTPUT_XDW_STARTPAGE", typeof(string));
                dt.Columns.Add("OUTPUT_XDW_ENDPAGE", typeof(string));
                dt.Columns.Add("OUTPUT_XDW_SHEETS", typeof(string));
                dt.Columns.Add("RESULT_OUTPUT_XDW", typeof(string));
                dt.Columns.Add("RESULT_FILENAME_XDW", typeof(string));
                dt.Columns.Add("RESULT_ERROR_XDW", typeof(string));


                dt.Columns.Add("OUTPUT_PRT", typeof(string));
                dt.Columns.Add("OUTPUT_PRT_STARTPAGE", typeof(string));
                dt.Columns.Add("OUTPUT_PRT_ENDPAGE", typeof(string));
                dt.Columns.Add("OUTPUT_PRT_COPIES", typeof(string));
                dt.Columns.Add("OUTPUT_PRT_SHEETS", typeof(string));
                dt.Columns.Add("RESULT_OUTPUT_PRT", typeof(string));
                dt.Columns.Add("RESULT_FILENAME_PRT", typeof(string));
                dt.Columns.Add("OUTPUT_PRT_PRINTERNAME", typeof(string));
                dt.Columns.Add("RESULT_ERROR_PRT", typeof(string));

                return dt;
            }
            /// <summary>
            /// Requests any mix of XLS, PDF, XPS and printed output in one job, with one boolean
            /// per kind. Quality, page range, sheet and copy columns are left unset. A file name is
            /// recorded even when its flag is false.
            /// </summary>
            public String convertXmlCreate(
                String inputFileName,

                Boolean outputXls,
                String outputXlsFilename,

                Boolean outputPdf,
                String outputPdfFilename,

                Boolean outputXps,
                String outputXpsFilename,

                Boolean outputPrinter,
                String outputPrintername
                )
            {

                DataTable dt = createPrinterStatusDataTable();

                // One ID serves as both the row's ID value and the file name, which links the XML
                // content to its file.
                string id = eDocuConverter.newId();
                DataRow dr = dt.NewRow();

                dr["ID"] = id;
                // Every result marker starts at "0" when the job is created.
                dr["RESULT"] = "0";

                dr["INPUT_FILENAME"] = inputFileName;
                dr["OUTPUT_XLS"] = boolToString(outputXls);
                dr["RESULT_OUTPUT_XLS"] = "0";
                dr["RESULT_FILENAME_XLS"] = outputXlsFilename;
                dr["OUTPUT_PDF_MS"] = boolToString(outputPdf);
                dr["RESULT_OUTPUT_PDF_MS"] = "0";
                dr["RESULT_FILENAME_PDF_MS"] = outputPdfFilename;
                dr["OUTPUT_XPS_MS"] = boolToString(outputXps);
                dr["RESULT_OUTPUT_XPS_MS"] = "0";
                dr["RESULT_FILENAME_XPS_MS"] = outputXpsFilename;
                dr["OUTPUT_PRT"] = boolToString(outputPrinter);
                dr["RESULT_OUTPUT_PRT"] = "0";
                // Printed output has no result file, so its file name column is set to an empty
                // string rather than left unset.
                dr["RESULT_FILENAME_PRT"] = "";
                dr["OUTPUT_PRT_PRINTERNAME"] = outputPrintername;


                dt.Rows.Add(dr);


                // The DataSet name becomes the root element of the job XML.
                DataSet ds = new DataSet("eDcouConverter");
                ds.Tables.Add(dt);

                // WriteSchema puts the table's column definitions into the file ahead of the data.
                // A DataSet reading the file back gets the same columns even for fields that hold
                // no value.
                ds.WriteXml((eDocuConverter.xml_convert_file + id + ".xml"), XmlWriteMode.WriteSchema);




                // Builds the path again through the settings property. The settings file is read a
                // second time, so this path matches the written file only if the folder setting
                // has not changed in the meantime.
                return (eDocuConverter.xml_convert_file + id + ".xml");
            }




            /// <summary>
            /// A PDF-only job with quality, page range and an optional sheet list. The XLS, XPS and
            /// printer flags are set to "0". The XDW flag is left unset.
            /// </summary>
            public String convertXmlCreateMsPdf(String inputFileName,String outputPdfFilename, String outputPdfQuality, int outputPdfStartPage, int outputPdfEndPage,String[] outputPdfSheets)
            {

                bool outputPdf=true;

                DataTable dt = createPrinterStatusDataTable();

                string id = eDocuConverter.newId();
                DataRow dr = dt.NewRow();

                dr["ID"] = id;
                dr["RESULT"] = "0";

                dr["INPUT_FILENAME"] = inputFileName;
                dr["OUTPUT_XLS"] = "0";
                dr["OUTPUT_PDF_MS"] = boolToString(outputPdf);
                dr["OUTPUT_PDF_MS_QUALITY"] = outputPdfQuality;
                // The page numbers go into string columns, so they are stored as text; for
                // example, 3 is stored as "3".
                dr["OUTPUT_PDF_MS_STARTPAGE"] = outputPdfStartPage;
                dr["OUTPUT_PDF_MS_ENDPAGE"] = outputPdfEndPage;
                // Sheet names are joined with "/", so {"Sheet1","Sheet2"} becomes "Sheet1/Sheet2".
                // A null list is passed on as null instead of being joined.
                dr["OUTPUT_PDF_MS_SHEETS"] = outputPdfSheets == null ? null : string.Join("/", outputPdfSheets);
                dr["RESULT_OUTPUT_PDF_MS"] = "0";
                dr["RESULT_FILENAME_PDF_MS"] = outputPdfFilename;
                dr["OUTPUT_XPS_MS"] = "0";
                dr["OUTPUT_PRT"] = "0";


                dt.Rows.Add(dr);


                DataSet ds = new DataSet("eDcouConverter");
                ds.Tables.Add(dt);

                ds.WriteXml((eDocuConverter.xml_convert_file + id + ".xml"), XmlWriteMode.WriteSchema);




                return (eDocuConverter.xml_convert_file + id + ".xml");
            }  


            /// <summary>
            /// Covers the case with no sheet selection by passing a null sheet list to the full
            /// overload.
            /// </summary>
            public String convertXmlCreateMsPdf(String inputFileName, String outputPdfFilename, String outputPdfQuality, int outputPdfStartPage, int outputPdfEndPage)
            {

                return convertXmlCreateMsPdf(inputFileName, outputPdfFilename, outputPdfQuality, outputPdfStartPage, outputPdfEndPage,null);
               
            } 




            /// <summary>
            /// An XPS-only job that works like the PDF builder but uses the XPS columns. The XLS,
            /// PDF and printer flags are set to "0".
            /// </summary>
            public String convertXmlCreateMsXps(String inputFileName, String outputXpsFilename, String outputXpsQuality, int outputXpsStartPage, int outputXpsEndPage, String[] outputXpsSheets)
            {
                bool outputXps = true;

                DataTable dt = createPrinterStatusDataTable();

                string id = eDocuConverter.newId();
                DataRow dr = dt.NewRow();

                dr["ID"] = id;
                dr["RESULT"] = "0";

                dr["INPUT_FILENAME"] = inputFileName;
                dr["OUTPUT_XLS"] = "0";
                dr["OUTPUT_PDF_MS"] = "0";
                dr["OUTPUT_XPS_MS"] = boolToString(outputXps);
                dr["OUTPUT_XPS_MS_QUALITY"] = outputXpsQuality;
                dr["OUTPUT_XPS_MS_STARTPAGE"] = outputXpsStartPage;
                dr["OUTPUT_XPS_MS_ENDPAGE"] = outputXpsEndPage;
                dr["OUTPUT_XPS_MS_SHEETS"] = outputXpsSheets == null ? null : string.Join("/", outputXpsSheets);
                dr["RESULT_OUTPUT_XPS_MS"] = "0";
                dr["RESULT_FILENAME_XPS_MS"] = outputXpsFilename;
                dr["OUTPUT_PRT"] = "0";


                dt.Rows.Add(dr);


                DataSet ds = new DataSet("eDcouConverter");
                ds.Tables.Add(dt);

                ds.WriteXml((eDocuConverter.xml_convert_file + id + ".xml"), XmlWriteMode.WriteSchema);




                return (eDocuConverter.xml_convert_file + id + ".xml");
            }


            public String convertXmlCreateMsXps(String inputFileName, String outputXpsFilename, String outputXpsQuality, int outputXpsStartPage, int outputXpsEndPage)
            {
                // Passes a null sheet list, so no sheets are selected.
                return convertXmlCreateMsXps(inputFileName, outputXpsFilename, outputXpsQuality, outputXpsStartPage, outputXpsEndPage, null);
            }







            /// <summary>
            /// Sets only the XLS columns. The other output flags are left without a value rather
            /// than set to "0".
            /// </summary>
            public String convertXmlCreateXls(String inputFileName, String outputXlsFilename)
            {
                bool outputXls = true;

                DataTable dt = createPrinterStatusDataTable();

                string id = eDocuConverter.newId();
                DataRow dr = dt.NewRow();

                dr["ID"] = id;
                dr["RESULT"] = "0";

                dr["INPUT_FILENAME"] = inputFileName;
                dr["OUTPUT_XLS"] = boolToString(outputXls);
                dr["RESULT_OUTPUT_XLS"] = "0";
                dr["RESULT_FILENAME_XLS"] = outputXlsFilename;

                dt.Rows.Add(dr);


                DataSet ds = new DataSet("eDcouConverter");
                ds.Tables.Add(dt);

                ds.WriteXml((eDocuConverter.xml_convert_file + id + ".xml"), XmlWriteMode.WriteSchema);




                return (eDocuConverter.xml_convert_file + id + ".xml");
            }




            /// <summary>
            /// A printer job with page range, copies and an optional sheet list. Only the printer
            /// columns are filled. The other output flags are left unset, and RESULT_FILENAME_PRT
            /// is empty because printing produces no file.
            /// </summary>
            public String convertXmlCreatePrinter(String inputFileName, String outputPrintername, int outputPrinterStartPage, int outputPrinterEndPage, int outputPrinterCopies, String[] outputPrinterSheets)
            {

                bool outputPrinter = true;

                DataTable dt = createPrinterStatusDataTable();

                string id = eDocuConverter.newId();
                DataRow dr = dt.NewRow();

                dr["ID"] = id;
                dr["RESULT"] = "0";

                dr["INPUT_FILENAME"] = inputFileName;
                dr["OUTPUT_PRT"] = boolToString(outputPrinter);
                dr["OUTPUT_PRT_STARTPAGE"] = outputPrinterStartPage;
                dr["OUTPUT_PRT_ENDPAGE"] = outputPrinterEndPage;
                // The copy count is stored as text like the page numbers, for example 2 becomes
                // "2".
                dr["OUTPUT_PRT_COPIES"] = outputPrinterCopies;
                dr["OUTPUT_PRT_SHEETS"] = outputPrinterSheets == null ? null : string.Join("/", outputPrinterSheets);
                dr["RESULT_OUTPUT_PRT"] = "0";
                dr["RESULT_FILENAME_PRT"] = "";
                dr["OUTPUT_PRT_PRINTERNAME"] = outputPrintername;


                dt.Rows.Add(dr);


                DataSet ds = new DataSet("eDcouConverter");
                ds.Tables.Add(dt);

                ds.WriteXml((eDocuConverter.xml_convert_file + id + ".xml"), XmlWriteMode.WriteSchema);




                return (eDocuConverter.xml_convert_file + id + ".xml");
            }


            public String convertXmlCreatePrinter(String inputFileName, String outputPrintername, int outputPrinterStartPage, int outputPrinterEndPage, int outputPrinterCopies)
            {
                // Passes a null sheet list, so no sheets are selected.
                return convertXmlCreatePrinter(inputFileName, outputPrintername, outputPrinterStartPage, outputPrinterEndPage, outputPrinterCopies, null);

            } 





            /// <summary>
            /// An XDW job with page range and optional sheets. No output file name is recorded, and
            /// the XPS flag is left unset while the XLS, PDF and printer flags are set to "0".
            /// </summary>
            public String convertXmlCreateXdw(String inputFileName, int outputXdwStartPage, int outputXdwEndPage, String[] outputXdwSheets)
            {

                bool outputXdw = true;

                DataTable dt = createPrinterStatusDataTable();

                string id = eDocuConverter.newId();
                DataRow dr = dt.NewRow();

                dr["ID"] = id;
                dr["RESULT"] = "0";

                dr["INPUT_FILENAME"] = inputFileName;
                dr["OUTPUT_XLS"] = "0";
                dr["OUTPUT_PDF_MS"] = "0";
                // The flag is written as the literal "1" rather than through boolToString; both
                // give the same text.
                dr["OUTPUT_XDW"] = "1";
                dr["OUTPUT_XDW_STARTPAGE"] = outputXdwStartPage;
                dr["OUTPUT_XDW_ENDPAGE"] = outputXdwEndPage;
                dr["OUTPUT_XDW_SHEETS"] = outputXdwSheets == null ? null : string.Join("/", outputXdwSheets);
                dr["RESULT_OUTPUT_XDW"] = "0";
                dr["OUTPUT_PRT"] = "0";


                dt.Rows.Add(dr);


                DataSet ds = new DataSet("eDcouConverter");
                ds.Tables.Add(dt);

                ds.WriteXml((eDocuConverter.xml_convert_file + id + ".xml"), XmlWriteMode.WriteSchema);




                return (eDocuConverter.xml_convert_file + id + ".xml");
            }


            public String convertXmlCreateXdw(String inputFileName, int outputXdwStartPage, int outputXdwEndPage)
            {

                // Passes a null sheet list, so no sheets are selected.
                return convertXmlCreateXdw(inputFileName, outputXdwStartPage, outputXdwEndPage,null);
            }  


        }


        /// <summary>
        /// Builds job files for word-processor input. It follows the same scheme as Excel, with DOC
        /// columns in place of XLS and a table named "Word2007". The PDF, XPS and printer builders
        /// here take no quality or sheet arguments.
        /// </summary>
        public class Word
        {
            /// <summary>
            /// Flags are written as "1" or "0" text, as in the Excel builder.
            /// </summary>
            private String boolToString(Boolean value)
            {
                if (value == true)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }

            /// <summary>
            /// Declares the same column set as the Excel table except that DOC replaces XLS. The
            /// sheet columns are still declared even though only the XDW builder here fills one.
            /// </summary>
            private DataTable createPrinterStatusDataTable()
            {
                DataTable dt = new DataTable("Word2007");

                dt.Columns.Add("ID", typeof(string));
                dt.Columns.Add("RESULT", typeof(string));
                dt.Columns.Add("RESULT_ERROR", typeof(string));

                dt.Columns.Add("INPUT_FILENAME", typeof(string));

                dt.Columns.Add("OUTPUT_DOC", typeof(string));
                dt.Columns.Add("RESULT_OUTPUT_DOC", typeof(string));
                dt.Columns.Add("RESULT_FILENAME_DOC", typeof(string));
                dt.Columns.Add("RESULT_ERROR_DOC", typeof(string));

                dt.Columns.Add("OUTPUT_PDF_MS", typeof(string));
                dt.Columns.Add("OUTPUT_PDF_MS_QUALITY", typeof(string));
                dt.Columns.Add("OUTPUT_PDF_MS_STARTPAGE", typeof(string));
                dt.Columns.Add("OUTPUT_PDF_MS_ENDPAGE", typeof(string));
                dt.Columns.Add("OUTPUT_PDF_MS_SHEETS", typeof(string));
                dt.Columns.Add("RESULT_OUTPUT_PDF_MS", typeof(string));
                dt.Columns.Add("RESULT_FILENAME_PDF_MS", typeof(string));
                dt.Columns.Add("RESULT_ERROR_PDF_MS", typeof(string));

                dt.Columns.Add("OUTPUT_XPS_MS", typeof(string));
                dt.Columns.Add("OUTPUT_XPS_MS_QUALITY", typeof(string));
                dt.Columns.Add("OUTPUT_XPS_MS_STARTPAGE", typeof(string));
                dt.Columns.Add("OUTPUT_XPS_MS_ENDPAGE", typeof(string));
                dt.Columns.Add("OUTPUT_XPS_MS_SHEETS", typeof(string));
                dt.Columns.Add("RESULT_OUTPUT_XPS_MS", typeof(string));
                dt.Columns.Add("RESULT_FILENAME_XPS_MS", typeof(string));
                dt.Columns.Add("RESULT_ERROR_XPS_MS", typeof(string));

                dt.Columns.Add("OUTPUT_XDW", typeof(string));
                dt.Columns.Add("OUTPUT_XDW_QUALITY", typeof(string));
                dt.Columns.Add("OUTPUT_XDW_STARTPAGE", typeof(string));
                dt.Columns.Add("OUTPUT_XDW_ENDPAGE", typeof(string));
                dt.Columns.Add("OUTPUT_XDW_SHEETS", typeof(string));
                dt.Columns.Add("RESULT_OUTPUT_XDW", typeof(string));
                dt.Columns.Add("RESULT_FILENAME_XDW", typeof(string));
                dt.Columns.Add("RESULT_ERROR_XDW", typeof(string));


                dt.Columns.Add("OUTPUT_PRT", typeof(string));
                dt.Columns.Add("OUTPUT_PRT_STARTPAGE", typeof(string));
                dt.Columns.Add("OUTPUT_PRT_ENDPAGE", typeof(string));
                dt.Columns.Add("OUTPUT_PRT_COPIES", typeof(string));
                dt.Columns.Add("OUTPUT_PRT_SHEETS", typeof(string));
                dt.Columns.Add("RESULT_OUTPUT_PRT", typeof(string));
                dt.Columns.Add("RESULT_FILENAME_PRT", typeof(string));
                dt.Columns.Add("OUTPUT_PRT_PRINTERNAME", typeof(string));
                dt.Columns.Add("RESULT_ERROR_PRT", typeof(string));

                return dt;
            }



            /// <summary>
            /// Requests any mix of DOC, PDF, XPS and printed output in one job, with the same
            /// layout as the Excel all-in-one builder.
            /// </summary>
            public String convertXmlCreate(
                String inputFileName,

                Boolean outputDoc,
                String outputDocFilename,

                Boolean outputPdf,
                String outputPdfFilename,

                Boolean outputXps,
                String outputXpsFilename,

                Boolean outputPrinter,
                String outputPrintername
                )
            {

                DataTable dt = createPrinterStatusDataTable();

                // As in the Excel builder, the ID names both the row and the file.
                string id = eDocuConverter.newId();
                DataRow dr = dt.NewRow();

                dr["ID"] = id;
                dr["RESULT"] = "0";

                dr["INPUT_FILENAME"] = inputFileName;
                dr["OUTPUT_DOC"] = boolToString(outputDoc);
                dr["RESULT_OUTPUT_DOC"] = "0";
                dr["RESULT_FILENAME_DOC"] = outputDocFilename;
                dr["OUTPUT_PDF_MS"] = boolToString(outputPdf);
                dr["RESULT_OUTPUT_PDF_MS"] = "0";
                dr["RESULT_FILENAME_PDF_MS"] = outputPdfFilename;
                dr["OUTPUT_XPS_MS"] = boolToString(outputXps);
                dr["RESULT_OUTPUT_XPS_MS"] = "0";
                dr["RESULT_FILENAME_XPS_MS"] = outputXpsFilename;
                dr["OUTPUT_PRT"] = boolToString(outputPrinter);
                dr["RESULT_OUTPUT_PRT"] = "0";
                dr["RESULT_FILENAME_PRT"] = "";
                dr["OUTPUT_PRT_PRINTERNAME"] = outputPrintername;


                dt.Rows.Add(dr);


                DataSet ds = new DataSet("eDcouConverter");
                ds.Tables.Add(dt);

                // Written with its schema, like every other job file.
                ds.WriteXml((eDocuConverter.xml_convert_file + id + ".xml"), XmlWriteMode.WriteSchema);




                return (eDocuConverter.xml_convert_file + id + ".xml");

            }





            /// <summary>
            /// Takes no quality or sheet arguments. Those columns are written as empty strings,
            /// unlike the Excel builder, which can leave them null.
            /// </summary>
            public String convertXmlCreateMsPdf(String inputFileName, String outputPdfFilename, int outputPdfStartPage, int outputPdfEndPage)
            {
                bool outputPdf = true;

                DataTable dt = createPrinterStatusDataTable();

                string id = eDocuConverter.newId();
                DataRow dr = dt.NewRow();

                dr["ID"] = id;
                dr["RESULT"] = "0";


                dr["INPUT_FILENAME"] = inputFileName;
                dr["OUTPUT_DOC"] = "0";
                dr["OUTPUT_PDF_MS"] = boolToString(outputPdf);
                dr["OUTPUT_PDF_MS_QUALITY"] = "";
                // The page numbers are stored as text in string columns.
                dr["OUTPUT_PDF_MS_STARTPAGE"] = outputPdfStartPage;
                dr["OUTPUT_PDF_MS_ENDPAGE"] = outputPdfEndPage;
                dr["OUTPUT_PDF_MS_SHEETS"] = "";
                dr["RESULT_OUTPUT_PDF_MS"] = "0";
                dr["RESULT_FILENAME_PDF_MS"] = outputPdfFilename;
                dr["OUTPUT_XPS_MS"] = "0";
                dr["OUTPUT_PRT"] = "0";


                dt.Rows.Add(dr);


                DataSet ds = new DataSet("eDcouConverter");
                ds.Tables.Add(dt);

                ds.WriteXml((eDocuConverter.xml_convert_file + id + ".xml"), XmlWriteMode.WriteSchema);




                return (eDocuConverter.xml_convert_file + id + ".xml");
            }


            /// <summary>
            /// An XPS-only job. Quality and sheets are written as empty strings; the DOC, PDF and
            /// printer flags are set to "0".
            /// </summary>
            public String convertXmlCreateMsXps(String inputFileName, String outputXpsFilename, int outputXpsStartPage, int outputXpsEndPage)
            {
                bool outputXps = true;

                DataTable dt = createPrinterStatusDataTable();

                string id = eDocuConverter.newId();
                DataRow dr = dt.NewRow();

                dr["ID"] = id;
                dr["RESULT"] = "0";

                dr["INPUT_FILENAME"] = inputFileName;
                dr["OUTPUT_DOC"] = "0";
                dr["OUTPUT_PDF_MS"] = "0";
                dr["OUTPUT_XPS_MS"] = boolToString(outputXps);
                dr["OUTPUT_XPS_MS_QUALITY"] = "";
                dr["OUTPUT_XPS_MS_STARTPAGE"] = outputXpsStartPage;
                dr["OUTPUT_XPS_MS_ENDPAGE"] = outputXpsEndPage;
                dr["OUTPUT_XPS_MS_SHEETS"] = "";
                dr["RESULT_OUTPUT_XPS_MS"] = "0";
                dr["RESULT_FILENAME_XPS_MS"] = outputXpsFilename;
                dr["OUTPUT_PRT"] = "0";


                dt.Rows.Add(dr);


                DataSet ds = new DataSet("eDcouConverter");
                ds.Tables.Add(dt);

                ds.WriteXml((eDocuConverter.xml_convert_file + id + ".xml"), XmlWriteMode.WriteSchema);




                return (eDocuConverter.xml_convert_file + id + ".xml");
            }




            /// <summary>
            /// Sets only the DOC columns. The other output flags are left without a value.
            /// </summary>
            public String convertXmlCreateDoc(String inputFileName, String outputDocFilename)
            {
                bool outputDoc = true;

                DataTable dt = createPrinterStatusDataTable();

                string id = eDocuConverter.newId();
                DataRow dr = dt.NewRow();

                dr["ID"] = id;
                dr["RESULT"] = "0";

                dr["INPUT_FILENAME"] = inputFileName;
                dr["OUTPUT_DOC"] = boolToString(outputDoc);
                dr["RESULT_OUTPUT_DOC"] = "0";
                dr["RESULT_FILENAME_DOC"] = outputDocFilename;

                dt.Rows.Add(dr);


                DataSet ds = new DataSet("eDcouConverter");
                ds.Tables.Add(dt);

                ds.WriteXml((eDocuConverter.xml_convert_file + id + ".xml"), XmlWriteMode.WriteSchema);




                return (eDocuConverter.xml_convert_file + id + ".xml");
            }





            /// <summary>
            /// A printer job with no sheet selection; only the printer columns are filled.
            /// </summary>
            public String convertXmlCreatePrinter(String inputFileName, String outputPrintername, int outputPrinterStartPage, int outputPrinterEndPage, int outputPrinterCopies)
            {

                bool outputPrinter = true;

                DataTable dt = createPrinterStatusDataTable();

                string id = eDocuConverter.newId();
                DataRow dr = dt.NewRow();

                dr["ID"] = id;
                dr["RESULT"] = "0";

                dr["INPUT_FILENAME"] = inputFileName;
                dr["OUTPUT_PRT"] = boolToString(outputPrinter);
                dr["OUTPUT_PRT_STARTPAGE"] = outputPrinterStartPage;
                dr["OUTPUT_PRT_ENDPAGE"] = outputPrinterEndPage;
                dr["OUTPUT_PRT_COPIES"] = outputPrinterCopies;
                // Written as an empty string rather than null, so the column is present but holds
                // no sheets.
                dr["OUTPUT_PRT_SHEETS"] = "";
                dr["RESULT_OUTPUT_PRT"] = "0";
                // Printing produces no file, so the file name column is empty.
                dr["RESULT_FILENAME_PRT"] = "";
                dr["OUTPUT_PRT_PRINTERNAME"] = outputPrintername;


                dt.Rows.Add(dr);


                DataSet ds = new DataSet("eDcouConverter");
                ds.Tables.Add(dt);

                ds.WriteXml((eDocuConverter.xml_convert_file + id + ".xml"), XmlWriteMode.WriteSchema);




                return (eDocuConverter.xml_convert_file + id + ".xml");
            }




            /// <summary>
            /// The same XDW job as the Excel builder, except that the DOC flag is set to "0" in
            /// place of XLS.
            /// </summary>
            public String convertXmlCreateXdw(String inputFileName, int outputXdwStartPage, int outputXdwEndPage, String[] outputXdwSheets)
            {

                bool outputXdw = true;

                DataTable dt = createPrinterStatusDataTable();

                string id = eDocuConverter.newId();
                DataRow dr = dt.NewRow();

                dr["ID"] = id;
                dr["RESULT"] = "0";

                dr["INPUT_FILENAME"] = inputFileName;
                dr["OUTPUT_DOC"] = "0";
                dr["OUTPUT_PDF_MS"] = "0";
                dr["OUTPUT_XDW"] = "1";
                dr["OUTPUT_XDW_STARTPAGE"] = outputXdwStartPage;
                dr["OUTPUT_XDW_ENDPAGE"] = outputXdwEndPage;
                // Sheet names are joined with "/"; a null list stays null.
                dr["OUTPUT_XDW_SHEETS"] = outputXdwSheets == null ? null : string.Join("/", outputXdwSheets);
                dr["RESULT_OUTPUT_XDW"] = "0";
                dr["OUTPUT_PRT"] = "0";


                dt.Rows.Add(dr);


                DataSet ds = new DataSet("eDcouConverter");
                ds.Tables.Add(dt);

                ds.WriteXml((eDocuConverter.xml_convert_file + id + ".xml"), XmlWriteMode.WriteSchema);




                return (eDocuConverter.xml_convert_file + id + ".xml");
            }


            public String convertXmlCreateXdw(String inputFileName, int outputXdwStartPage, int outputXdwEndPage)
            {

                // Passes a null sheet list, so no sheets are selected.
                return convertXmlCreateXdw(inputFileName, outputXdwStartPage, outputXdwEndPage, null);
            }  



        }






    }





}
