/*
 * Sets up conversion and printing requests for workbooks and documents by packing each request
 * into one DataRow and passing it to the converter held in edoc. Every public method follows the
 * same order: build a row from the shared schema, stamp a time-based ID, turn on one output flag
 * with its options, check that the input file exists, expand the paths to full form, call
 * xlsxConverter or docxConverter, then read RESULT and RESULT_ERROR back from that same row. A
 * missing input file ends the call with result "9" before the converter runs. Results reach the
 * caller only through the two out strings.
 */
using System;
using System.Data;
using System.IO;
using System.Drawing.Printing;

namespace AlmeTo{
    public class moconv{
		/// <summary>
		/// One converter instance serves every call on this object. Each call hands it a fresh row,
		/// so no request data is kept here between calls.
		/// </summary>
		private eDcouConv edoc = new eDcouConv();
		/// <summary>
		/// String values a caller can pass as the quality argument of xlsxToPdf or xlsxToXps. Those
		/// methods store the quality text unchanged in the row.
		/// </summary>
		public const string QualityStandard = "xlQualityStandard";
		public const string QualityMinimum = "xlQualityMinimum";

		/// <summary>
		/// Turns a flag into the "1" or "0" text that the OUTPUT_ flag columns hold, since every
		/// column in the schema is typed string.
		/// </summary>
		private string boolToString(bool value){
			if (value){
				return "1";
			}else{
				return "0";
			}
		}

		/// <summary>
		/// Builds the column layout that the converter reads and writes. Each output target follows
		/// one pattern: an OUTPUT_ flag, its option columns, then RESULT_OUTPUT_, RESULT_FILENAME_
		/// and RESULT_ERROR_. ID, RESULT and RESULT_ERROR cover the request as a whole. A new table
		/// is built on each call, so rows from different calls never share a table.
		/// </summary>
		private DataTable createPrinterStatusDataTable(){
			DataTable pStatus = new DataTable("Office2007");
			pStatus.Columns.Add("ID", typeof(string));
			pStatus.Columns.Add("RESULT", typeof(string));
			pStatus.Columns.Add("RESULT_ERROR", typeof(string));

			pStatus.Columns.Add("INPUT_FILENAME", typeof(string)); // フルファイル名

			pStatus.Columns.Add("OUTPUT_XLS", typeof(string)); //0 or 1
			pStatus.Columns.Add("RESULT_OUTPUT_XLS", typeof(string));
			pStatus.Columns.Add("RESULT_FILENAME_XLS", typeof(string)); // Excel出力ファイル名
			pStatus.Columns.Add("RESULT_ERROR_XLS", typeof(string));

			pStatus.Columns.Add("OUTPUT_DOC", typeof(string)); //0 or 1
			pStatus.Columns.Add("RESULT_OUTPUT_DOC", typeof(string));
			pStatus.Columns.Add("RESULT_FILENAME_DOC", typeof(string)); // Microsoft Office コンバート機能保存ファイル名
			pStatus.Columns.Add("RESULT_ERROR_DOC", typeof(string));

			pStatus.Columns.Add("OUTPUT_PDF_MS", typeof(string)); //0 or 1
			pStatus.Columns.Add("OUTPUT_PDF_MS_QUALITY", typeof(string)); // Excel出力品質
			pStatus.Columns.Add("OUTPUT_PDF_MS_STARTPAGE", typeof(string)); // 開始ページ
			pStatus.Columns.Add("OUTPUT_PDF_MS_ENDPAGE", typeof(string)); // 終了ページ
			pStatus.Columns.Add("OUTPUT_PDF_MS_SHEETS", typeof(string)); // 出力対象シート
			pStatus.Columns.Add("RESULT_OUTPUT_PDF_MS", typeof(string));
			pStatus.Columns.Add("RESULT_FILENAME_PDF_MS", typeof(string)); // Microsoft Office コンバート機能保存ファイル名
			pStatus.Columns.Add("RESULT_ERROR_PDF_MS", typeof(string));

			pStatus.Columns.Add("OUTPUT_XPS_MS", typeof(string)); //0 or 1
			pStatus.Columns.Add("OUTPUT_XPS_MS_QUALITY", typeof(string)); // Excel出力品質
			pStatus.Columns.Add("OUTPUT_XPS_MS_STARTPAGE", typeof(string)); // 開始ページ
			pStatus.Columns.Add("OUTPUT_XPS_MS_ENDPAGE", typeof(string)); // 終了ページ
			pStatus.Columns.Add("OUTPUT_XPS_MS_SHEETS", typeof(string)); // 出力対象シート
			pStatus.Columns.Add("RESULT_OUTPUT_XPS_MS", typeof(string));
			pStatus.Columns.Add("RESULT_FILENAME_XPS_MS", typeof(string)); // Microsoft Office コンバート機能保存ファイル名
			pStatus.Columns.Add("RESULT_ERROR_XPS_MS", typeof(string));

			pStatus.Columns.Add("OUTPUT_XDW", typeof(string)); //0 or 1
			pStatus.Columns.Add("OUTPUT_XDW_QUALITY", typeof(string)); // Excel出力品質
			pStatus.Columns.Add("OUTPUT_XDW_STARTPAGE", typeof(string)); // 開始ページ
			pStatus.Columns.Add("OUTPUT_XDW_ENDPAGE", typeof(string)); // 終了ページ
			pStatus.Columns.Add("OUTPUT_XDW_SHEETS", typeof(string)); // 出力対象シート
			pStatus.Columns.Add("RESULT_OUTPUT_XDW", typeof(string));
			pStatus.Columns.Add("RESULT_FILENAME_XDW", typeof(string));
			pStatus.Columns.Add("RESULT_ERROR_XDW", typeof(string));

			pStatus.Columns.Add("OUTPUT_PRT", typeof(string)); //0 or 1
			pStatus.Columns.Add("OUTPUT_PRT_STARTPAGE", typeof(string)); // 開始ページ
			pStatus.Columns.Add("OUTPUT_PRT_ENDPAGE", typeof(string)); // 終了ページ
			pStatus.Columns.Add("OUTPUT_PRT_COPIES", typeof(string)); // 部数
			pStatus.Columns.Add("OUTPUT_PRT_SHEETS", typeof(string)); // 出力対象シート
			pStatus.Columns.Add("RESULT_OUTPUT_PRT", typeof(string));
			pStatus.Columns.Add("RESULT_FILENAME_PRT", typeof(string));
			pStatus.Columns.Add("OUTPUT_PRT_PRINTERNAME", typeof(string)); // プリンタ名
			pStatus.Columns.Add("RESULT_ERROR_PRT", typeof(string));

			return pStatus;
		}

		/// <summary>
		/// Asks for a PDF export of a workbook. The quality, page range and sheet list go into the
		/// PDF_MS columns. The XLS, XPS and printer flags are set to "0", so only the PDF flag is
		/// "1".
		/// </summary>
		public void xlsxToPdf(string inputFileName, string outputPdfFilename, string outputPdfQuality, int outputPdfStartPage, int outputPdfEndPage, string[] outputPdfSheets, out string result, out string resultMessage){
			bool createPdfMS = true;
			DataTable dtDataSource = createPrinterStatusDataTable();
			// Gives 21 digits: four for the year, two each for month, day, hour, minute and
			// second, then seven digits of fractional seconds. Two calls that read the same
			// DateTime.Now value get the same ID.
			string docKey = System.DateTime.Now.ToString("yyyyMMddHHmmssfffffff");

			// NewRow gives a row with the table's columns, each holding DBNull until it is
			// assigned. DataRow is a reference type, so whatever the converter writes into it is
			// visible here afterwards.
			DataRow dataSourceRow = dtDataSource.NewRow();
			dataSourceRow["ID"] = docKey;
			// RESULT starts as "0". If the converter leaves it unchanged, "0" is what the caller
			// receives.
			dataSourceRow["RESULT"] = "0";
			dataSourceRow["INPUT_FILENAME"] = inputFileName;

			dataSourceRow["OUTPUT_XLS"] = "0";

			dataSourceRow["OUTPUT_PDF_MS"] = boolToString(createPdfMS);
			dataSourceRow["OUTPUT_PDF_MS_QUALITY"] = outputPdfQuality;
			// The column is typed string, so the int is stored as its text; for example, 3 becomes
			// "3".
			dataSourceRow["OUTPUT_PDF_MS_STARTPAGE"] = outputPdfStartPage;
			dataSourceRow["OUTPUT_PDF_MS_ENDPAGE"] = outputPdfEndPage;
			// The sheet names are joined with "/", which no sheet name can hold.
			dataSourceRow["OUTPUT_PDF_MS_SHEETS"] = outputPdfSheets == null ? null : string.Join("/", outputPdfSheets);
			// The RESULT_OUTPUT_ column also starts at "0". This method never reads it back, only
			// RESULT and RESULT_ERROR.
			dataSourceRow["RESULT_OUTPUT_PDF_MS"] = "0";
			dataSourceRow["RESULT_FILENAME_PDF_MS"] = outputPdfFilename;

			dataSourceRow["OUTPUT_XPS_MS"] = "0";

			dataSourceRow["OUTPUT_PRT"] = "0";

			// Only the input file is checked. If it is missing, result is "9" with a Japanese
			// "file not found" message, and the converter is never called. The output path is not
			// checked.
			FileInfo fInfo = new FileInfo(inputFileName);
			if (!fInfo.Exists){
				result = "9";
				resultMessage = "ファイルが見つかりません。";
				return;
			}
			// FullName turns a relative path into an absolute one against the process's current
			// directory, so the converter always receives an absolute path. For example,
			// "book.xlsx" with current directory C:\data becomes C:\data\book.xlsx.
			dataSourceRow["INPUT_FILENAME"] = fInfo.FullName;

			// The raw output name stored above is replaced by its full form here. A null or empty
			// name makes the FileInfo constructor throw, and that happens after the input check
			// has passed.
			FileInfo fInfopdfMs = new FileInfo(outputPdfFilename);
			dataSourceRow["RESULT_FILENAME_PDF_MS"] = fInfopdfMs.FullName;

			// The row is the whole request: the converter receives no other argument from this
			// method.
			edoc.xlsxConverter(dataSourceRow);

			// ToString on a DBNull value gives an empty string, so an unset RESULT_ERROR comes
			// back as "".
			result = dataSourceRow["RESULT"].ToString();
			resultMessage = dataSourceRow["RESULT_ERROR"].ToString();
		}

		/// <summary>
		/// Same flow as xlsxToPdf, but with the XPS_MS columns; here the PDF flag is "0" instead.
		/// </summary>
		public void xlsxToXps(string inputFileName, string outputXpsFilename, string outputXpsQuality, int outputXpsStartPage, int outputXpsEndPage, string[] outputXpsSheets, out string result, out string resultMessage){
			bool createXpsMS = true;
			DataTable dtDataSource = createPrinterStatusDataTable();
			string docKey = System.DateTime.Now.ToString("yyyyMMddHHmmssfffffff");

			DataRow dataSourceRow = dtDataSource.NewRow();
			dataSourceRow["ID"] = docKey;
			dataSourceRow["RESULT"] = "0";
			dataSourceRow["INPUT_FILENAME"] = inputFileName;

			dataSourceRow["OUTPUT_XLS"] = "0";

			dataSourceRow["OUTPUT_PDF_MS"] = "0";

			dataSourceRow["OUTPUT_XPS_MS"] = boolToString(createXpsMS);
			dataSourceRow["OUTPUT_XPS_MS_QUALITY"] = outputXpsQuality;
			dataSourceRow["OUTPUT_XPS_MS_STARTPAGE"] = outputXpsStartPage;
			dataSourceRow["OUTPUT_XPS_MS_ENDPAGE"] = outputXpsEndPage;
			// Sheets are joined the same way as for PDF. A null array stays null rather than
			// becoming an empty string.
			dataSourceRow["OUTPUT_XPS_MS_SHEETS"] = outputXpsSheets == null ? null : string.Join("/", outputXpsSheets);
			dataSourceRow["RESULT_OUTPUT_XPS_MS"] = "0";
			dataSourceRow["RESULT_FILENAME_XPS_MS"] = outputXpsFilename;

			dataSourceRow["OUTPUT_PRT"] = "0";

			FileInfo fInfo = new FileInfo(inputFileName);
			if (!fInfo.Exists){
				result = "9";
				resultMessage = "ファイルが見つかりません。";
				return;
			}
			dataSourceRow["INPUT_FILENAME"] = fInfo.FullName;

			FileInfo fInfopxs = new FileInfo(outputXpsFilename);
			dataSourceRow["RESULT_FILENAME_XPS_MS"] = fInfopxs.FullName;

			edoc.xlsxConverter(dataSourceRow);

			result = dataSourceRow["RESULT"].ToString();
			resultMessage = dataSourceRow["RESULT_ERROR"].ToString();
		}

		/// <summary>
		/// Requests the XLS output for a workbook. Only OUTPUT_XLS and its result columns are
		/// filled, so the PDF, XPS and printer flags keep the row's DBNull default instead of "0".
		/// </summary>
		public void xlsxToXls(string inputFileName, string outputXlsFilename, out string result, out string resultMessage){
			bool createXls = true;
			DataTable dtDataSource = createPrinterStatusDataTable();
			string docKey = System.DateTime.Now.ToString("yyyyMMddHHmmssfffffff");

			DataRow dataSourceRow = dtDataSource.NewRow();
			dataSourceRow["ID"] = docKey;
			dataSourceRow["RESULT"] = "0";
			dataSourceRow["INPUT_FILENAME"] = inputFileName;

			dataSourceRow["OUTPUT_XLS"] = boolToString(createXls);
			dataSourceRow["RESULT_OUTPUT_XLS"] = "0";
			dataSourceRow["RESULT_FILENAME_XLS"] = outputXlsFilename;

			FileInfo fInfo = new FileInfo(inputFileName);
			if (!fInfo.Exists){
				result = "9";
				resultMessage = "ファイルが見つかりません。";
				return;
			}
			dataSourceRow["INPUT_FILENAME"] = fInfo.FullName;

			FileInfo fInfopxs = new FileInfo(outputXlsFilename);
			dataSourceRow["RESULT_FILENAME_XLS"] = fInfopxs.FullName;

			edoc.xlsxConverter(dataSourceRow);

			result = dataSourceRow["RESULT"].ToString();
			resultMessage = dataSourceRow["RESULT_ERROR"].ToString();
		}

		/// <summary>
		/// Sends a workbook to a printer. The printer name, page range, copies and sheet list go
		/// into the PRT columns. The XLS, PDF and XPS flags are not set here and keep their DBNull
		/// default.
		/// </summary>
		public void xlsxToPrinter(string inputFileName, string outputPrintername, int outputPrinterStartPage, int outputPrinterEndPage, int outputPrinterCopies, string[] outputPrinterSheets, out string result, out string resultMessage){
			bool createPrint = true;
			DataTable dtDataSource = createPrinterStatusDataTable();
			string docKey = System.DateTime.Now.ToString("yyyyMMddHHmmssfffffff");

			DataRow dataSourceRow = dtDataSource.NewRow();
			dataSourceRow["ID"] = docKey;
			dataSourceRow["RESULT"] = "0";
			dataSourceRow["INPUT_FILENAME"] = inputFileName;

			dataSourceRow["OUTPUT_PRT"] = boolToString(createPrint);
			dataSourceRow["OUTPUT_PRT_STARTPAGE"] = outputPrinterStartPage;
			dataSourceRow["OUTPUT_PRT_ENDPAGE"] = outputPrinterEndPage;
			dataSourceRow["OUTPUT_PRT_COPIES"] = outputPrinterCopies;
			dataSourceRow["OUTPUT_PRT_SHEETS"] = outputPrinterSheets == null ? null : string.Join("/", outputPrinterSheets);
			dataSourceRow["RESULT_OUTPUT_PRT"] = "0";
			// Printing makes no output file, so RESULT_FILENAME_PRT is "". Unlike the export
			// methods, no output path is expanded later.
			dataSourceRow["RESULT_FILENAME_PRT"] = "";
			dataSourceRow["OUTPUT_PRT_PRINTERNAME"] = outputPrintername;

			FileInfo fInfo = new FileInfo(inputFileName);
			if (!fInfo.Exists){
				result = "9";
				resultMessage = "ファイルが見つかりません。";
				return;
			}
			dataSourceRow["INPUT_FILENAME"] = fInfo.FullName;

			edoc.xlsxConverter(dataSourceRow);

			result = dataSourceRow["RESULT"].ToString();
			resultMessage = dataSourceRow["RESULT_ERROR"].ToString();
		}

		/// <summary>
		/// Asks for a PDF export of a document through docxConverter. OUTPUT_DOC is set to "0" in
		/// place of OUTPUT_XLS, and the method takes no quality or sheet argument.
		/// </summary>
		public void docxToPdf(string inputFileName, string outputPdfFilename, int outputPdfStartPage, int outputPdfEndPage, out string result, out string resultMessage){
			bool createPdfMS = true;
			DataTable dtDataSource = createPrinterStatusDataTable();
			string docKey = System.DateTime.Now.ToString("yyyyMMddHHmmssfffffff");

			DataRow dataSourceRow = dtDataSource.NewRow();
			dataSourceRow["ID"] = docKey;
			dataSourceRow["RESULT"] = "0";
			dataSourceRow["INPUT_FILENAME"] = inputFileName;

			dataSourceRow["OUTPUT_DOC"] = "0";

			dataSourceRow["OUTPUT_PDF_MS"] = boolToString(createPdfMS);
			// Because no quality or sheet list is passed, both columns get empty strings rather
			// than the DBNull default.
			dataSourceRow["OUTPUT_PDF_MS_QUALITY"] = "";
			dataSourceRow["OUTPUT_PDF_MS_STARTPAGE"] = outputPdfStartPage;
			dataSourceRow["OUTPUT_PDF_MS_ENDPAGE"] = outputPdfEndPage;
			dataSourceRow["OUTPUT_PDF_MS_SHEETS"] = "";
			dataSourceRow["RESULT_OUTPUT_PDF_MS"] = "0";
			dataSourceRow["RESULT_FILENAME_PDF_MS"] = outputPdfFilename;

			dataSourceRow["OUTPUT_XPS_MS"] = "0";

			dataSourceRow["OUTPUT_PRT"] = "0";

			FileInfo fInfo = new FileInfo(inputFileName);
			if (!fInfo.Exists){
				result = "9";
				resultMessage = "ファイルが見つかりません。";
				return;
			}
			dataSourceRow["INPUT_FILENAME"] = fInfo.FullName;

			FileInfo fInfopdfMs = new FileInfo(outputPdfFilename);
			dataSourceRow["RESULT_FILENAME_PDF_MS"] = fInfopdfMs.FullName;

			edoc.docxConverter(dataSourceRow);

			result = dataSourceRow["RESULT"].ToString();
			resultMessage = dataSourceRow["RESULT_ERROR"].ToString();
		}

		/// <summary>
		/// Asks for an XPS export of a document. It mirrors docxToPdf, using the XPS_MS columns and
		/// setting the PDF flag to "0".
		/// </summary>
		public void docxToXps(string inputFileName, string outputXpsFilename, int outputXpsStartPage, int outputXpsEndPage, out string result, out string resultMessage){
			bool createXpsMS = true;
			DataTable dtDataSource = createPrinterStatusDataTable();
			string docKey = System.DateTime.Now.ToString("yyyyMMddHHmmssfffffff");

			DataRow dataSourceRow = dtDataSource.NewRow();
			dataSourceRow["ID"] = docKey;
			dataSourceRow["RESULT"] = "0";
			dataSourceRow["INPUT_FILENAME"] = inputFileName;

			dataSourceRow["OUTPUT_DOC"] = "0";

			dataSourceRow["OUTPUT_PDF_MS"] = "0";

			dataSourceRow["OUTPUT_XPS_MS"] = boolToString(createXpsMS);
			dataSourceRow["OUTPUT_XPS_MS_QUALITY"] = "";
			dataSourceRow["OUTPUT_XPS_MS_STARTPAGE"] = outputXpsStartPage;
			dataSourceRow["OUTPUT_XPS_MS_ENDPAGE"] = outputXpsEndPage;
			dataSourceRow["OUTPUT_XPS_MS_SHEETS"] = "";
			dataSourceRow["RESULT_OUTPUT_XPS_MS"] = "0";
			dataSourceRow["RESULT_FILENAME_XPS_MS"] = outputXpsFilename;

			dataSourceRow["OUTPUT_PRT"] = "0";

			FileInfo fInfo = new FileInfo(inputFileName);
			if (!fInfo.Exists){
				result = "9";
				resultMessage = "ファイルが見つかりません。";
				return;
			}
			dataSourceRow["INPUT_FILENAME"] = fInfo.FullName;

			FileInfo fInfopxs = new FileInfo(outputXpsFilename);
			dataSourceRow["RESULT_FILENAME_XPS_MS"] = fInfopxs.FullName;

			edoc.docxConverter(dataSourceRow);

			result = dataSourceRow["RESULT"].ToString();
			resultMessage = dataSourceRow["RESULT_ERROR"].ToString();
		}

		/// <summary>
		/// Requests the DOC output for a document. Only OUTPUT_DOC and its result columns are
		/// filled; the other output flags keep the DBNull default.
		/// </summary>
		public void docxToDoc(string inputFileName, string outputDocFilename, out string result, out string resultMessage){
			bool createDoc = true;
			DataTable dtDataSource = createPrinterStatusDataTable();
			string docKey = System.DateTime.Now.ToString("yyyyMMddHHmmssfffffff");

			DataRow dataSourceRow = dtDataSource.NewRow();
			dataSourceRow["ID"] = docKey;
			dataSourceRow["RESULT"] = "0";
			dataSourceRow["INPUT_FILENAME"] = inputFileName;

			dataSourceRow["OUTPUT_DOC"] = boolToString(createDoc);
			dataSourceRow["RESULT_OUTPUT_DOC"] = "0";
			dataSourceRow["RESULT_FILENAME_DOC"] = outputDocFilename;

			FileInfo fInfo = new FileInfo(inputFileName);
			if (!fInfo.Exists){
				result = "9";
				resultMessage = "ファイルが見つかりません。";
				return;
			}
			dataSourceRow["INPUT_FILENAME"] = fInfo.FullName;

			FileInfo fInfopdf = new FileInfo(outputDocFilename);
			dataSourceRow["RESULT_FILENAME_DOC"] = fInfopdf.FullName;

			edoc.docxConverter(dataSourceRow);

			result = dataSourceRow["RESULT"].ToString();
			resultMessage = dataSourceRow["RESULT_ERROR"].ToString();
		}

		/// <summary>
		/// Prints a document using the same PRT columns as xlsxToPrinter. OUTPUT_PRT_SHEETS is an
		/// empty string here because no sheet list is passed.
		/// </summary>
		public void docxToPrinter(string inputFileName, string outputPrintername, int outputPrinterStartPage, int outputPrinterEndPage, int outputPrinterCopies, out string result, out string resultMessage){
			bool createPrint = true;
			DataTable dtDataSource = createPrinterStatusDataTable();
			string docKey = System.DateTime.Now.ToString("yyyyMMddHHmmssfffffff");

			DataRow dataSourceRow = dtDataSource.NewRow();
			dataSourceRow["ID"] = docKey;
			dataSourceRow["RESULT"] = "0";
			dataSourceRow["INPUT_FILENAME"] = inputFileName;

			dataSourceRow["OUTPUT_PRT"] = boolToString(createPrint);
			dataSourceRow["OUTPUT_PRT_STARTPAGE"] = outputPrinterStartPage;
			dataSourceRow["OUTPUT_PRT_ENDPAGE"] = outputPrinterEndPage;
			dataSourceRow["OUTPUT_PRT_COPIES"] = outputPrinterCopies;
			dataSourceRow["OUTPUT_PRT_SHEETS"] = "";
			dataSourceRow["RESULT_OUTPUT_PRT"] = "0";
			dataSourceRow["RESULT_FILENAME_PRT"] = "";
			dataSourceRow["OUTPUT_PRT_PRINTERNAME"] = outputPrintername;

			FileInfo fInfo = new FileInfo(inputFileName);
			if (!fInfo.Exists){
				result = "9";
				resultMessage = "ファイルが見つかりません。";
				return;
			}
			dataSourceRow["INPUT_FILENAME"] = fInfo.FullName;

			// The row goes to docxConverter rather than xlsxConverter. The choice of converter is
			// the only thing that routes a workbook request apart from a document request, since
			// both use the same schema.
			edoc.docxConverter(dataSourceRow);

			result = dataSourceRow["RESULT"].ToString();
			resultMessage = dataSourceRow["RESULT_ERROR"].ToString();
		}
	}
}
