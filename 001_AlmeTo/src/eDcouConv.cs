/*
 * Drives Excel and Word through COM interop to turn one input file, described by a DataRow, into
 * the outputs that row asks for: a printout, a print to a printer fixed by name, a re-saved native
 * file, and PDF or XPS exports. xlsxConverter and docxConverter each start their own Office
 * instance. Each opens the file with retries, runs the requested steps in a fixed order, and
 * writes per-step status codes and stack traces back into the same row. Printer names pass from
 * getPrinterList to createPrinterList, which probes port suffixes in a separate Excel instance;
 * checkPrinterName then looks the requested name up in that table. After Word quits,
 * wordButtonClick scans top-level windows to press OK on a leftover Word dialog.
 */
using System;
using System.Data;
using System.Web;
using System.IO;
using System.Text;
using System.Management;
using System.Collections;
using System.Threading;
using System.Runtime.InteropServices;

using Word = Microsoft.Office.Interop.Word;
using Excel = Microsoft.Office.Interop.Excel;

namespace AlmeTo
{
	/// <summary>
	/// The converter methods keep their COM objects in locals. Each call creates, uses and quits
	/// its own Office application, so separate calls share no Office objects.
	/// </summary>
	public class eDcouConv
	{
		/// <summary>
		/// Callback shape for EnumWindows and EnumChildWindows. Returning nonzero keeps the
		/// enumeration going, and both callbacks in wordButtonClick always return 1.
		/// </summary>
		private delegate int EnumWindowsDelegate(IntPtr hWnd, int lParam);
		private delegate int EnumChildCallBack(IntPtr hWndParent, int lpEnumFunc, int lParam);
		private static EnumWindowsDelegate u;
        [DllImport("user32.dll")]
        private static extern int EnumWindows(EnumWindowsDelegate lpEnumFunc, int lParam);
        [DllImport("User32.dll")]
        private static extern int EnumChildWindows(IntPtr hWndParent, EnumWindowsDelegate lpEnumFunc, int lParam);
        [DllImport("user32.dll")]
        private static extern int IsWindowVisible(IntPtr hWnd);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder lpString, int nMaxCount);
        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int GetClassName(IntPtr hWnd, System.Text.StringBuilder s, int nMaxCount);
        /// <summary>
        /// Places a message in the window's queue and returns without waiting for it to be handled.
        /// wordButtonClick uses it to press a dialog button.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool PostMessage(IntPtr hhwnd, uint msg, uint wparam, IntPtr lparam);

		/// <summary>
		/// プリンター取得
		/// </summary>
		public ArrayList getPrinterList()
		{
			// Copies the installed printer names from System.Drawing into an ArrayList in
			// enumeration order. createPrinterList probes exactly this list of names.
			ArrayList printerList = new ArrayList();
			System.Drawing.Printing.PrinterSettings.StringCollection printers =System.Drawing.Printing.PrinterSettings.InstalledPrinters;
			foreach(string printer in printers)
			{ 
				printerList.Add(printer);
			}
			return printerList;
		}

		/// <summary>
		/// ExcelConvert
		/// </summary>
		public Boolean xlsxConverter(DataRow dr)
		{
			// Overall outcome code. It stays "0" when every requested step succeeded, becomes "9"
			// when a step or the main block throws, and becomes "8" when the workbook could not be
			// opened or Excel could not be created. It decides the return value at the end.
			string convertResult = "0";

			// RESULT becomes "1" only at the end when nothing failed, or "9" at the first failure.
			// The per-step columns carry the finer detail.
			dr["RESULT"]		= "0";

			try
			{
				string inputFileName = dr["INPUT_FILENAME"].ToString();

				// Excel is created inside the outer try, so a failure here lands in the outer
				// catch and is reported as "create object error" with code "8".
				Excel.ApplicationClass		excelApp	= new Excel.ApplicationClass();
				Excel.Workbook	workBook = null;

				object m_objOpt	= System.Reflection.Missing.Value;

				Object missing	= System.Type.Missing;

				string fileName		= inputFileName;
				object paramMissing = System.Type.Missing;
				bool readOnly		= false;
				// isVisible and editable are not used for window or file state. They are passed to
				// ExportAsFixedFormat as include-document-properties (true) and ignore-print-areas
				// (false).
				bool isVisible		= true;
				bool editable		= false;
				object paramFalse	= false;
				try
				{
					// Excelファイルを開く
					// 処理中はファイルが開けないことがあるので、20秒待つ
					for (int i = 0; i < 20; i++)
					{
						try
						{
							// Only the file name is passed. Any exception, such as the file still
							// being held by another process, is swallowed and the open is retried,
							// up to 20 times with a one-second pause after each failure; on
							// success the break skips the pause.
							workBook = excelApp.Workbooks.Open(
								fileName,
								paramMissing, paramMissing, paramMissing, paramMissing,
								paramMissing, paramMissing, paramMissing, paramMissing, paramMissing, paramMissing, paramMissing, paramMissing, paramMissing, paramMissing
								);
							break;
						}
						catch
						{
						}
						Thread.Sleep(1000);
					}
					// workBook is still null here only when all 20 open attempts failed, which
					// sends the row to the "open error" branch.
					if (workBook != null)
					{
						// 画面およびダイアログを非表示にして印刷する
						excelApp.DisplayAlerts	= false;
						// Alerts are switched off so that prompts raised by the later print, save
						// and export calls do not wait for user input.
						excelApp.Visible		= false;

						// 印刷
						if (dr["OUTPUT_PRT"].ToString() == "1")
						{
							try
							{
								Object printFrom;
								Object printTo;
								printFrom	= missing;
								printTo		= missing;
								// Page bounds work like this: DBNull or "0" leaves the bound as
								// Missing, meaning the first or last page. Any other value is
								// converted to int, and a non-numeric value throws into this
								// step's catch. Example: START=2 and END="0" prints from page 2 to
								// the end.
								if(dr["OUTPUT_PRT_STARTPAGE"].GetType() != typeof(DBNull))
								{
									if(dr["OUTPUT_PRT_STARTPAGE"].ToString() != "0")
									{
										printFrom	= Convert.ToInt32(dr["OUTPUT_PRT_STARTPAGE"]);
									}
								}
								if(dr["OUTPUT_PRT_ENDPAGE"].GetType() != typeof(DBNull))
								{
									if(dr["OUTPUT_PRT_ENDPAGE"].ToString() != "0")
									{
										printTo		= Convert.ToInt32(dr["OUTPUT_PRT_ENDPAGE"]);
									}
								}
								// Resolves the requested name to its probed "name on NeNN:" form;
								// an unknown name yields an empty string, which is passed on as
								// is. createPrinterList starts and quits a separate Excel instance
								// on every call, which makes this step slow.
								string printer	= checkPrinterName(dr["OUTPUT_PRT_PRINTERNAME"].ToString() , createPrinterList(getPrinterList()) );
								// The active printer is saved before printing and put back
								// afterwards, because naming a printer in PrintOutEx changes the
								// active printer of the whole Excel instance.
								string wkDefaultPrinter	= excelApp.ActivePrinter;
								// Arguments in order: from, to, copies taken raw from
								// OUTPUT_PRT_COPIES, no preview, target printer, not to file,
								// collate on, no file name, print areas honoured.
								if (workBook != null) workBook.PrintOutEx(printFrom, printTo, dr["OUTPUT_PRT_COPIES"], missing, printer, missing, true, missing, paramFalse);
								excelApp.ActivePrinter	= wkDefaultPrinter;
								dr["RESULT_OUTPUT_PRT"]	= "1";
							}
							catch (Exception ex)
							{
								// Only the stack trace is stored, not the message. The row is
								// marked failed, but the remaining steps still run on the same
								// workbook.
								dr["RESULT_ERROR_PRT"]		= ex.StackTrace;
								dr["RESULT_OUTPUT_PRT"]		= "9";
								convertResult				= "9";
								dr["RESULT"]				= "9";
							}
						}

						// DocuWorks出力
						if (dr["OUTPUT_XDW"].ToString() == "1")
						{
							try
							{
								Object printFrom;
								Object printTo;
								printFrom	= missing;
								printTo		= missing;
								if(dr["OUTPUT_XDW_STARTPAGE"].GetType() != typeof(DBNull))
								{
									if(dr["OUTPUT_XDW_STARTPAGE"].ToString() != "0")
									{
										printFrom	= Convert.ToInt32(dr["OUTPUT_XDW_STARTPAGE"]);
									}
								}
								if(dr["OUTPUT_XDW_ENDPAGE"].GetType() != typeof(DBNull))
								{
									if(dr["OUTPUT_XDW_ENDPAGE"].ToString() != "0")
									{
										printTo		= Convert.ToInt32(dr["OUTPUT_XDW_ENDPAGE"]);
									}
								}
								// Prints to a printer chosen by a name fixed in the code rather
								// than a column. It uses its own page bounds and the default copy
								// count, since copies is passed as Missing.
								string printer	= checkPrinterName("DocuWorks Printer" , createPrinterList(getPrinterList()) );
								// An empty result means the fixed printer was not among the probed
								// ones. The step is marked "9", but unlike a thrown error this
								// leaves RESULT and the return value unchanged.
								if(printer != "")
								{
									string wkDefaultPrinter	= excelApp.ActivePrinter;
									if (workBook != null) workBook.PrintOutEx(printFrom, printTo, missing, missing, printer, missing, true, missing, paramFalse);
									excelApp.ActivePrinter	= wkDefaultPrinter;
									dr["RESULT_OUTPUT_XDW"]	= "1";
								}
								else
								{
									dr["RESULT_OUTPUT_XDW"]	= "9";
								}
							}
							catch (Exception ex)
							{
								dr["RESULT_ERROR_XDW"]		= ex.StackTrace;
								dr["RESULT_OUTPUT_XDW"]		= "9";
								convertResult				= "9";
								dr["RESULT"]				= "9";
							}
						}

						// Excel出力
						if (dr["OUTPUT_XLS"].ToString() == "1")
						{
							// A row whose Excel output already shows "1" is skipped, so running
							// the row again only redoes outputs that did not succeed. Printing has
							// no such check and prints again.
							if(dr["RESULT_OUTPUT_XLS"].ToString() != "1")
							{
								Excel.XlFileFormat	excelFileFormat;
								// xlExcel8 is the Excel 97-2003 binary format, whatever extension
								// RESULT_FILENAME_XLS carries.
								excelFileFormat	= Excel.XlFileFormat.xlExcel8;

								Excel.XlSaveAsAccessMode saveAccessMode;
								saveAccessMode	= Excel.XlSaveAsAccessMode.xlNoChange;
								try
								{
									string			strOut;
									string			strTempOut;
									Boolean			xcvResult;

									strOut		= dr["RESULT_FILENAME_XLS"].ToString();
									strTempOut	= strOut;
									xcvResult	= false;
									// ファイル削除
									// 処理中はファイルが開けないので、retryCountの回数ループする
									int retryCount	= 10;
									// Clears the target before SaveAs. The loop ends on the first
									// pass if the file is absent or was deleted. If Delete throws,
									// for example while the file is locked, it waits a second and
									// retries; after ten failures xcvResult stays false.
									for (int j = 0; j < retryCount; j++)
									{
										try
										{
											// ファイル削除
											FileInfo file = new FileInfo(strTempOut);
											if (file.Exists)
											{
												file.Delete();
												xcvResult = true;
												break;
											}
											else
											{
												xcvResult = true;
												break;
											}
										}
										catch
										{
										}
										Thread.Sleep(1000);
									}
									if (xcvResult)
									{
										// Saves with read-only-recommended on, no backup copy and
										// the access mode unchanged. Afterwards the open workbook
										// refers to the saved file, and the later export steps
										// read from it.
										if (workBook != null) workBook.SaveAs(strTempOut,
											excelFileFormat,
											missing, missing,
											true, false,
											saveAccessMode,
											missing, missing, missing, missing, missing
											);
										dr["RESULT_OUTPUT_XLS"]	= "1";
									}
									else
									{
										// "99" marks a target that could not be cleared. This case
										// does not change RESULT or the return value.
										dr["RESULT_OUTPUT_XLS"]	= "99";
									}
								}
								catch (Exception ex)
								{
									dr["RESULT_ERROR_XLS"]		= ex.StackTrace;
									dr["RESULT_OUTPUT_XLS"]		= "9";
									convertResult				= "9";
									dr["RESULT"]				= "9";
								}
							}
						}

						// PDF-MS出力
						if (dr["OUTPUT_PDF_MS"].ToString() == "1")
						{
							if(dr["RESULT_OUTPUT_PDF_MS"].ToString() != "1")
							{
								Excel.XlFixedFormatType	fileFormat;
								Excel.XlFixedFormatQuality	fileQuality;
								fileFormat		= Excel.XlFixedFormatType.xlTypePDF;
								fileQuality		= Excel.XlFixedFormatQuality.xlQualityStandard;
								// Only the two exact strings are recognised. Any other non-null
								// value keeps standard quality.
								if(dr["OUTPUT_PDF_MS_QUALITY"].GetType() != typeof(DBNull))
								{
									if(dr["OUTPUT_PDF_MS_QUALITY"].ToString() == "xlQualityMinimum")
									{
										fileQuality		= Excel.XlFixedFormatQuality.xlQualityMinimum;
									}
									if(dr["OUTPUT_PDF_MS_QUALITY"].ToString() == "xlQualityStandard")
									{
										fileQuality		= Excel.XlFixedFormatQuality.xlQualityStandard;
									}
								}
								Object exportFrom;
								Object exportTo;
								exportFrom	= missing;
								exportTo	= missing;
								if(dr["OUTPUT_PDF_MS_STARTPAGE"].GetType() != typeof(DBNull))
								{
									if(dr["OUTPUT_PDF_MS_STARTPAGE"].ToString() != "0")
									{
										exportFrom	= Convert.ToInt32(dr["OUTPUT_PDF_MS_STARTPAGE"]);
									}
								}
								if(dr["OUTPUT_PDF_MS_ENDPAGE"].GetType() != typeof(DBNull))
								{
									if(dr["OUTPUT_PDF_MS_ENDPAGE"].ToString() != "0")
									{
										exportTo	= Convert.ToInt32(dr["OUTPUT_PDF_MS_ENDPAGE"]);
									}
								}

								try
								{
									string	strOut;
									string strTempOut;

									strOut		= dr["RESULT_FILENAME_PDF_MS"].ToString();
									strTempOut	= strOut;
									// Arguments: type, path, quality, document properties
									// included, print areas honoured, page bounds (Missing meaning
									// the whole workbook), and the file not opened afterwards.
									if (workBook != null) workBook.ExportAsFixedFormat(fileFormat, strTempOut, fileQuality, isVisible, editable, exportFrom, exportTo, paramFalse, missing);
									dr["RESULT_OUTPUT_PDF_MS"]	= "1";
								}
								catch (Exception ex)
								{
									dr["RESULT_ERROR_PDF_MS"]	= ex.StackTrace;
									dr["RESULT_OUTPUT_PDF_MS"]	= "9";
									convertResult				= "9";
									dr["RESULT"]				= "9";
								}
							}
						}

						// XPS-MS出力
						if (dr["OUTPUT_XPS_MS"].ToString() == "1")
						{
							// Same flow as the PDF step, with XPS as the type and its own quality,
							// page and file-name columns.
							if(dr["RESULT_OUTPUT_XPS_MS"].ToString() != "1")
							{
								Excel.XlFixedFormatType	fileFormat;
								Excel.XlFixedFormatQuality	fileQuality;
								fileFormat	= Excel.XlFixedFormatType.xlTypeXPS;
								fileQuality	= Excel.XlFixedFormatQuality.xlQualityStandard;
								if(dr["OUTPUT_XPS_MS_QUALITY"].GetType() != typeof(DBNull))
								{
									if(dr["OUTPUT_XPS_MS_QUALITY"].ToString() == "xlQualityMinimum")
									{
										fileQuality		= Excel.XlFixedFormatQuality.xlQualityMinimum;
									}
									if(dr["OUTPUT_XPS_MS_QUALITY"].ToString() == "xlQualityStandard")
									{
										fileQuality		= Excel.XlFixedFormatQuality.xlQualityStandard;
									}
								}
								Object exportFrom;
								Object exportTo;
								exportFrom	= missing;
								exportTo	= missing;
								if(dr["OUTPUT_XPS_MS_STARTPAGE"].GetType() != typeof(DBNull))
								{
									if(dr["OUTPUT_XPS_MS_STARTPAGE"].ToString() != "0")
									{
										exportFrom	= Convert.ToInt32(dr["OUTPUT_XPS_MS_STARTPAGE"]);
									}
								}
								if(dr["OUTPUT_XPS_MS_ENDPAGE"].GetType() != typeof(DBNull))
								{
									if(dr["OUTPUT_XPS_MS_ENDPAGE"].ToString() != "0")
									{
										exportTo	= Convert.ToInt32(dr["OUTPUT_XPS_MS_ENDPAGE"]);
									}
								}

								try
								{
									string strOut;
									string strTempOut;

									strOut		= dr["RESULT_FILENAME_XPS_MS"].ToString();
									strTempOut	= strOut;
									if (workBook != null) workBook.ExportAsFixedFormat(fileFormat, strTempOut, fileQuality, isVisible, editable, exportFrom, exportTo, paramFalse, missing);
									dr["RESULT_OUTPUT_XPS_MS"]	= "1";
								}
								catch (Exception ex)
								{
									dr["RESULT_ERROR_XPS_MS"]	= ex.StackTrace;
									dr["RESULT_OUTPUT_XPS_MS"]	= "9";
									convertResult				= "9";
									dr["RESULT"]				= "9";
								}
							}
						}
					}
					else
					{
						// An open failure uses code "8". RESULT is "9", but the method still
						// returns true, unlike a step failure.
						convertResult				= "8";
						dr["RESULT"]				= "9";
						// RESULT_ERROR is written inside its own try, so a table lacking that
						// column does not turn this branch into an exception.
						try
						{
							dr["RESULT_ERROR"]		= "open error";
						}
						catch
						{
						}
					}
				}
				catch (Exception ex)
				{
					// Anything thrown outside the per-step catches skips the remaining steps and
					// reports "9". An example is a missing column read in a step's guard.
					convertResult				= "9";
					dr["RESULT"]				= "9";
				}
				finally
				{
					// Runs whether or not opening or the steps failed. The workbook is closed
					// without saving and Excel is quit, and the references are dropped before the
					// collections so the interop wrappers can be finalized.
					if (workBook != null)
					{
						workBook.Close(false, missing, missing);
						workBook = null;
					}
					if (excelApp != null)
					{
						excelApp.Quit();
						excelApp = null;
					}
					System.GC.Collect();						// 解放されていないCOMオブジェクトの開放
					System.GC.WaitForPendingFinalizers();		// ファイナライザスレッドがオブジェクト保持するメモリを解放するまで、一時停止する
					// The second collect-and-wait pass reclaims objects whose finalizers ran in
					// the first pass.
					System.GC.Collect();
					System.GC.WaitForPendingFinalizers();
				}
			}
			catch
			{
				convertResult				= "8";
				dr["RESULT"]				= "9";
				try
				{
					dr["RESULT_ERROR"]		= "create object error";
				}
				catch
				{
				}
			}
			// Returns true for full success and also for code "8" (open or create failure), and
			// false only for "9". Read RESULT, not the return value, to learn whether the row
			// succeeded.
			if (convertResult == "0")
			{
				dr["RESULT"]				= "1";
				return true;
			}
			else if(convertResult == "8")
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// WordConvert
		/// </summary>
		public Boolean docxConverter(DataRow dr)
		{
			// Uses the same outcome codes as xlsxConverter: "0" success, "9" a failed step or
			// block, "8" an open or create failure.
			string convertResult = "0";

			dr["RESULT"]		= "0";

			try
			{
				string                  inputFileName   = dr["INPUT_FILENAME"].ToString();

				// Word is created inside the outer try, so a failure here becomes code "8" with
				// "create object error".
				Word._Application		wordApp			= new Word.ApplicationClass();
				Word._Document			wordDoc			= null;

				object m_objOpt = System.Reflection.Missing.Value;

				// word計用
				object oMissing		= System.Reflection.Missing.Value;
				object oFalse		= false;

				object fileName		= inputFileName;

				try
				{
					try
					{
						// 画面およびダイアログを非表示にする
						wordApp.DisplayAlerts			= Word.WdAlertLevel.wdAlertsNone;
						// Alerts, the window and the taskbar entry are hidden before opening, so
						// the document is never shown on screen.
						wordApp.Visible					= false;
						wordApp.ShowWindowsInTaskbar	= false;

						// The document is opened read-only and invisible. New files come only from
						// SaveAs and the exports, never from edits to the source.
						object oReadOnly	= true;
						object oVisible		= false;

						// Wordファイルを開く
						// 処理中はファイルが開けないことがあるので、20秒待つ
						for (int i = 0; i < 20; i++)
						{
							try
							{
								// Up to 20 attempts one second apart, as in xlsxConverter.
								// Exceptions from a locked or half-written file are swallowed.
								wordDoc = wordApp.Documents.Open(
									ref fileName, ref m_objOpt, ref oReadOnly,
									ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt,
									ref oVisible, ref m_objOpt, ref m_objOpt, ref m_objOpt, ref m_objOpt
									);
								break;
							}
							catch
							{
							}
							Thread.Sleep(1000);
						}

						if(wordDoc != null)
						{
							// Word.ExportAsFixedFormat 用
							Word.WdExportFormat	eExportFormat	= Word.WdExportFormat.wdExportFormatPDF;
							bool bOpenAfterExport				= false;
							Word.WdExportOptimizeFor eOptimizeFor = Word.WdExportOptimizeFor.wdExportOptimizeForPrint;
							// Export defaults: whole document, optimized for print, content only,
							// with document properties, Word bookmarks, structure tags and bitmaps
							// for missing fonts, not PDF/A. The PDF and XPS steps change only the
							// format and range fields.
							Word.WdExportRange eRange			= Word.WdExportRange.wdExportAllDocument;
							int iStartPage						= 0;
							int iEndPage						= 0;
							Word.WdExportItem items				= Word.WdExportItem.wdExportDocumentContent;
							bool bIncludeDocProps				= true;
							bool bKeepIRM						= false;
							Word.WdExportCreateBookmarks eCreateBookmarks = Word.WdExportCreateBookmarks.wdExportCreateWordBookmarks;
							bool bDocStructureTags				= true;
							bool bBitmapMissingFonts			= true;
							bool bUseISO19005_1					= false;

							// Word.PrintOut用
							object oBackground					= false;
							object oAppend						= false;
							object eRangeOut					= Word.WdPrintOutRange.wdPrintAllDocument;
							object oOutputFileName				= m_objOpt;
							object oFrom						= m_objOpt;
							object oTo							= m_objOpt;
							object oItem						= m_objOpt;
							// Copies come from OUTPUT_PRT_COPIES and are used for both the
							// requested printer and the fixed-name printer.
							object oCopies						= dr["OUTPUT_PRT_COPIES"];
							object oPages						= m_objOpt;
							object oPageType					= Word.WdPrintOutPages.wdPrintAllPages;
							object oPrintToFile					= false;
							object oCollate						= false;
							object oActivePrinterMacGX			= m_objOpt;
							object oManualDuplexPrint			= false;
							object oPrintZoomColumn				= 1;
							object oPrintZoomRow				= 1;
							object oPrintZoomPaperWidth			= m_objOpt;
							object oPrintZoomPaperHeight		= m_objOpt;

							// Word.SaveAs用
							object oFilename					= dr["RESULT_FILENAME_DOC"].ToString();
							object oFileFormat					= Word.WdSaveFormat.wdFormatDocument;
							object oLockComments				= oFalse;
							object oAddToRecentFiles			= true;
							object oReadOnlyRecommended			= false;
							object oEmbedTrueTypeFonts			= false;
							object oSaveNativePictureFormat		= true;
							object oSaveFormsData				= true;
							object oSaveAsAOCELetter			= false;
							object oInsertLineBreaks			= false;
							object oAllowSubstitutions			= false;
							object oLineEnding					= Word.WdLineEndingType.wdCRLF;
							object oAddBiDiMarks				= false;

							// 印刷
							if (dr["OUTPUT_PRT"].ToString() == "1")
							{
								try
								{
									// Same page rules as in xlsxConverter: DBNull or "0" keeps
									// Missing, and any other value is converted to int, throwing
									// into this step's catch if it is not numeric.
									if(dr["OUTPUT_PRT_STARTPAGE"].GetType() != typeof(DBNull))
									{
										if(dr["OUTPUT_PRT_STARTPAGE"].ToString() != "0")
										{
											oFrom	= Convert.ToInt32(dr["OUTPUT_PRT_STARTPAGE"]);
										}
									}
									if(dr["OUTPUT_PRT_ENDPAGE"].GetType() != typeof(DBNull))
									{
										if(dr["OUTPUT_PRT_ENDPAGE"].ToString() != "0")
										{
											oTo		= Convert.ToInt32(dr["OUTPUT_PRT_ENDPAGE"]);
										}
									}
									// These are reference comparisons against the Missing
									// sentinel, so they hold exactly when both bounds were
									// assigned. With only one bound, eRangeOut keeps its current
									// value. Example: START=3, END=5 prints pages 3 to 5.
									if(oFrom != m_objOpt && oTo != m_objOpt)
									{
										eRangeOut	= Word.WdPrintOutRange.wdPrintFromTo;
									}
									string wkDefaultPrinter	= wordApp.ActivePrinter;
									// Word's printer is switched through the application property
									// rather than a PrintOut argument. It is restored after
									// printing so the change does not outlive this step.
									wordApp.ActivePrinter	= checkPrinterName(dr["OUTPUT_PRT_PRINTERNAME"].ToString() , createPrinterList(getPrinterList()) );
									wordDoc.Select();
									if(wordDoc != null) wordDoc.PrintOut(
										ref oBackground, ref oAppend, ref eRangeOut,
										ref oOutputFileName, ref oFrom, ref oTo, ref oItem,
										ref oCopies, ref oPages, ref oPageType, ref oPrintToFile,
										ref oCollate, ref oActivePrinterMacGX, ref oManualDuplexPrint,
										ref oPrintZoomColumn, ref oPrintZoomRow, ref oPrintZoomPaperWidth, ref oPrintZoomPaperHeight
										);
									wordApp.ActivePrinter	= wkDefaultPrinter;
									dr["RESULT_OUTPUT_PRT"]	= "1";
								}
								catch (Exception se)
								{
									dr["RESULT_ERROR_PRT"]		= se.StackTrace;
									dr["RESULT_OUTPUT_PRT"]		= "9";
									convertResult				= "9";
									dr["RESULT"]				= "9";
								}
							}

							// DocuWorks出力
							if (dr["OUTPUT_XDW"].ToString() == "1")
							{
								try
								{
									if(dr["OUTPUT_XDW_STARTPAGE"].GetType() != typeof(DBNull))
									{
										if(dr["OUTPUT_XDW_STARTPAGE"].ToString() != "0")
										{
											oFrom	= Convert.ToInt32(dr["OUTPUT_XDW_STARTPAGE"]);
										}
									}
									if(dr["OUTPUT_XDW_ENDPAGE"].GetType() != typeof(DBNull))
									{
										if(dr["OUTPUT_XDW_ENDPAGE"].ToString() != "0")
										{
											oTo		= Convert.ToInt32(dr["OUTPUT_XDW_ENDPAGE"]);
										}
									}
									if(oFrom != m_objOpt && oTo != m_objOpt)
									{
										eRangeOut	= Word.WdPrintOutRange.wdPrintFromTo;
									}
									string wkDefaultPrinter	= wordApp.ActivePrinter;
									// Looks up the fixed-name printer. If it is not found, the
									// step records "9" without touching RESULT, and Word's active
									// printer is left as it was.
									string printer	= checkPrinterName("DocuWorks Printer" , createPrinterList(getPrinterList()) );
									if(printer != "")
									{
										wordApp.ActivePrinter	= printer;
										wordDoc.Select();
										if(wordDoc != null) wordDoc.PrintOut(
											ref oBackground, ref oAppend, ref eRangeOut,
											ref oOutputFileName, ref oFrom, ref oTo, ref oItem,
											ref oCopies, ref oPages, ref oPageType, ref oPrintToFile,
											ref oCollate, ref oActivePrinterMacGX, ref oManualDuplexPrint,
											ref oPrintZoomColumn, ref oPrintZoomRow, ref oPrintZoomPaperWidth, ref oPrintZoomPaperHeight
											);
										wordApp.ActivePrinter	= wkDefaultPrinter;
										dr["RESULT_OUTPUT_XDW"]	= "1";
									}
									else
									{
										dr["RESULT_OUTPUT_XDW"]	= "9";
									}
								}
								catch (Exception se)
								{
									dr["RESULT_ERROR_XDW"]		= se.StackTrace;
									dr["RESULT_OUTPUT_XDW"]		= "9";
									convertResult				= "9";
									dr["RESULT"]				= "9";
								}
							}

							// Word出力
							if (dr["OUTPUT_DOC"].ToString() == "1")
							{
								try
								{
									// Only the file name and format are passed. Because the source
									// was opened read-only, saving under a new name leaves it
									// unchanged, and the open document then refers to the new
									// file.
									if(wordDoc != null) wordDoc.SaveAs(ref oFilename, ref oFileFormat, ref oMissing,
										ref oMissing, ref oMissing, ref oMissing, ref oMissing,
										ref oMissing,
										ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);
									dr["RESULT_OUTPUT_DOC"]		= "1";
								}
								catch (Exception se)
								{
									dr["RESULT_ERROR_DOC"]		= se.StackTrace;
									dr["RESULT_OUTPUT_DOC"]		= "9";
									convertResult				= "9";
									dr["RESULT"]				= "9";
								}
							}

							// PDF-MS出力
							if (dr["OUTPUT_PDF_MS"].ToString() == "1")
							{
								try
								{
									eExportFormat	= Word.WdExportFormat.wdExportFormatPDF;

									object pageFrom,pageTo;
									pageFrom	= m_objOpt;
									pageTo		= m_objOpt;
									if(dr["OUTPUT_PDF_MS_STARTPAGE"].GetType() != typeof(DBNull))
									{
										if(dr["OUTPUT_PDF_MS_STARTPAGE"].ToString() != "0")
										{
											// Unlike the print steps, a non-numeric page value is
											// swallowed here. It leaves that bound as Missing,
											// which keeps the range from being applied.
											try
											{
												pageFrom	= Convert.ToInt32(dr["OUTPUT_PDF_MS_STARTPAGE"]);
											}
											catch
											{
											}
										}
									}
									if(dr["OUTPUT_PDF_MS_ENDPAGE"].GetType() != typeof(DBNull))
									{
										if(dr["OUTPUT_PDF_MS_ENDPAGE"].ToString() != "0")
										{
											try
											{
												pageTo		= Convert.ToInt32(dr["OUTPUT_PDF_MS_ENDPAGE"]);
											}
											catch
											{
											}
										}
									}
									// The range is applied only when both the start and end pages
									// are parsed. These values feed the PrintOut settings and the
									// export range of ExportAsFixedFormat below.
									if(pageFrom != m_objOpt && pageTo != m_objOpt)
									{
										//印刷範囲（開始ページから終了ページまで）
										eRangeOut	= Word.WdPrintOutRange.wdPrintFromTo;

										//開始ページを指定。
										oFrom		= pageFrom;
										//終了ページを指定。
										oTo			= pageTo;
										// pageFrom holds a boxed int here, so the casts unbox it.
										// Example: START=2, END=4 exports pages 2 to 4. Without
										// both bounds, eRange, iStartPage and iEndPage keep
										// whatever values they last held.
										eRange		= Word.WdExportRange.wdExportFromTo;
										iStartPage	= (int)pageFrom;
										iEndPage	= (int)pageTo;
									}

									// The inner catch handles the export call. The outer catch
									// covers failures while reading the range columns, and both
									// report under the PDF columns.
									try
									{
										string	strOut;
										string	strTempOut;

										strOut		= dr["RESULT_FILENAME_PDF_MS"].ToString();
										strTempOut	= strOut;
										if (wordDoc != null)
										{
											wordDoc.ExportAsFixedFormat(
												strTempOut,
												eExportFormat,
												bOpenAfterExport,
												eOptimizeFor,
												eRange,
												iStartPage, iEndPage,
												items,
												bIncludeDocProps,
												bKeepIRM,
												eCreateBookmarks,
												bDocStructureTags,
												bBitmapMissingFonts,
												bUseISO19005_1,
											ref m_objOpt
											);
										}
										dr["RESULT_OUTPUT_PDF_MS"]	= "1";
									}
									catch (Exception se)
									{
										dr["RESULT_ERROR_PDF_MS"]	= se.StackTrace;
										dr["RESULT_OUTPUT_PDF_MS"]	= "9";
										convertResult				= "9";
										dr["RESULT"]				= "9";
									}
								}
								catch (Exception se)
								{
									dr["RESULT_ERROR_PDF_MS"]	= se.StackTrace;
									dr["RESULT_OUTPUT_PDF_MS"]	= "9";
									convertResult				= "9";
									dr["RESULT"]				= "9";
								}
							}

							// XPS-MS出力
							if (dr["OUTPUT_XPS_MS"].ToString() == "1")
							{
								try
								{
									// Switches the shared format to XPS. eRange, iStartPage and
									// iEndPage are not reset, so a range applied by the PDF step
									// carries over when this row gives no complete XPS range.
									eExportFormat	= Word.WdExportFormat.wdExportFormatXPS;

									object pageFrom,pageTo;
									pageFrom	= m_objOpt;
									pageTo		= m_objOpt;
									if(dr["OUTPUT_XPS_MS_STARTPAGE"].GetType() != typeof(DBNull))
									{
										if(dr["OUTPUT_XPS_MS_STARTPAGE"].ToString() != "0")
										{
											try
											{
												pageFrom	= Convert.ToInt32(dr["OUTPUT_XPS_MS_STARTPAGE"]);
											}
											catch
											{
											}
										}
									}
									if(dr["OUTPUT_XPS_MS_ENDPAGE"].GetType() != typeof(DBNull))
									{
										if(dr["OUTPUT_XPS_MS_ENDPAGE"].ToString() != "0")
										{
											try
											{
												pageTo		= Convert.ToInt32(dr["OUTPUT_XPS_MS_ENDPAGE"]);
											}
											catch
											{
											}
										}
									}
									if(pageFrom != m_objOpt && pageTo != m_objOpt)
									{
										//印刷範囲（開始ページから終了ページまで）
										eRangeOut	= Word.WdPrintOutRange.wdPrintFromTo;

										//開始ページを指定。
										oFrom		= pageFrom;
										//終了ページを指定。
										oTo			= pageTo;
										eRange		= Word.WdExportRange.wdExportFromTo;
										iStartPage	= (int)pageFrom;
										iEndPage	= (int)pageTo;
									}
									try
									{
										string	strOut;
										string	strTempOut;

										strOut		= dr["RESULT_FILENAME_XPS_MS"].ToString();
										strTempOut	= strOut;
										if (wordDoc != null)
										{
											wordDoc.ExportAsFixedFormat(
												strTempOut,
												eExportFormat,
												bOpenAfterExport,
												eOptimizeFor,
												eRange,
												iStartPage, iEndPage,
												items,
												bIncludeDocProps,
												bKeepIRM,
												eCreateBookmarks,
												bDocStructureTags,
												bBitmapMissingFonts,
												bUseISO19005_1,
											ref m_objOpt
											);
										}
										dr["RESULT_OUTPUT_XPS_MS"]	= "1";
									}
									catch (Exception se)
									{
										dr["RESULT_ERROR_XPS_MS"]	= se.StackTrace;
										dr["RESULT_OUTPUT_XPS_MS"]	= "9";
										convertResult				= "9";
										dr["RESULT"]				= "9";
									}
								}
								catch (Exception se)
								{
									dr["RESULT_ERROR_XPS_MS"]	= se.StackTrace;
									dr["RESULT_OUTPUT_XPS_MS"]	= "9";
									convertResult				= "9";
									dr["RESULT"]				= "9";
								}
							}
						}
						else
						{
							// Same open-failure handling as xlsxConverter: code "8", RESULT "9",
							// and a return value of true.
							convertResult				= "8";
							dr["RESULT"]				= "9";
							try
							{
								dr["RESULT_ERROR"]		= "open error";
							}
							catch
							{
							}
						}
					}
					catch
					{
						// Any other exception in the open-and-steps block, such as a missing guard
						// column, ends processing with "9".
						convertResult				= "9";
						dr["RESULT"]				= "9";
					}
				}
				finally
				{
					// Cleanup mirrors xlsxConverter: close without saving, quit without saving,
					// then collect twice.
					if (wordDoc != null)
					{
						wordDoc.Close(ref oFalse, ref oMissing, ref oMissing);
						wordDoc = null;
					}
					if (wordApp != null)
					{
						wordApp.Quit(ref oFalse, ref oMissing, ref oMissing);
						wordApp = null;
						// Gives Word half a second to raise any dialog while shutting down before
						// wordButtonClick scans for it. Errors from the scan are ignored so that
						// the collections still run.
						Thread.Sleep(500);
						try
						{
							// ダイアログ制御（閉じる）
							wordButtonClick();
						}
						catch
						{
						}
					}
					System.GC.Collect();						// 解放されていないCOMオブジェクトの開放
					System.GC.WaitForPendingFinalizers();		// ファイナライザスレッドがオブジェクト保持するメモリを解放するまで、一時停止する
					System.GC.Collect();
					System.GC.WaitForPendingFinalizers();
				}
			}
			catch
			{
				convertResult				= "8";
				dr["RESULT"]				= "9";
				try
				{
					dr["RESULT_ERROR"]		= "create object error";
				}
				catch
				{
				}
			}
			// Same mapping as xlsxConverter: code "8" still returns true while RESULT holds "9".
			if (convertResult == "0")
			{
				dr["RESULT"]				= "1";
				return true;
			}
			else if(convertResult == "8")
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// checkPrinterName
		/// </summary>
        public string checkPrinterName(string printerName, DataTable dtPrinterList)
		{
			// Exact, case-sensitive comparison on PRINTER_NAME. Returns the first matching row's
			// PRINTER_NAME_NE, or the empty string when no row matches.
			string PrinterName	="";
			for (int i = 0; i < dtPrinterList.Rows.Count; i++)
			{
				if (dtPrinterList.Rows[i]["PRINTER_NAME"].ToString() == printerName)
				{
					PrinterName	= dtPrinterList.Rows[i]["PRINTER_NAME_NE"].ToString();
					break;
				}
			}
			return PrinterName;
		}

		/// <summary>
		/// createPrinterList
		/// </summary>
		public DataTable createPrinterList(ArrayList printerArray)
		{
			// Builds a two-column table that maps each installed printer name to the "name on
			// NeNN:" form Excel accepted as ActivePrinter.
			Object obj = System.Type.Missing;
			DataTable dt = new DataTable();

			dt.Columns.Add("PRINTER_NAME");
			dt.Columns.Add("PRINTER_NAME_NE");

			try
			{
				// A scratch workbook in a separate Excel instance exists only so that
				// ActivePrinter can be tried. The finally block closes it unsaved and quits the
				// instance.
				Excel.ApplicationClass	e	= new Excel.ApplicationClass();
				Excel.Workbook			w	= e.Workbooks.Add(obj);

				try
				{
					//PrinterのList部分
					for (int i = 0; i < printerArray.Count; i++)
					{
						DataRow dr = dt.NewRow();

						//最大200ポート分を検索
						for (int j = 0; j < 200; j++)
						{
							//Excelのアクティブプリンター名を現在のものに固定し、
							//Ne00～Ne199の何ポートが正解か1つずつ見ていく
							try
							{
								string strdefaultprinter	= e.ActivePrinter;
								// Tries ports Ne00 to Ne199 in order. PadLeft pads to at least two
								// digits, so j=7 gives "Ne07" and j=150 gives "Ne150". Excel
								// throws for a name it does not accept, the catch moves to the
								// next j, and the first accepted string is stored.
								e.ActivePrinter				= printerArray[i].ToString() + " on Ne" + j.ToString().PadLeft(2, '0') + ":";

								dr["PRINTER_NAME"]	= printerArray[i].ToString();
								dr["PRINTER_NAME_NE"]	= printerArray[i].ToString() + " on Ne" + j.ToString().PadLeft(2, '0') + ":";
								break;
							}
							catch
							{
							}
						}
						// The row is added even when no port was accepted, with both columns left
						// empty, so the table gets one row per printer probed before any failure.
						dt.Rows.Add(dr);
					}
				}
				catch (Exception se)
				{
				}
				finally
				{
					if (w != null)
					{
						w.Close(false, obj, obj);
						w = null;
					}
					if (e != null)
					{
						e.Quit();
						e = null;
					}
					System.GC.Collect();						// 解放されていないCOMオブジェクトの開放
					System.GC.WaitForPendingFinalizers();		// ファイナライザスレッドがオブジェクト保持するメモリを解放するまで、一時停止する
					System.GC.Collect();
					System.GC.WaitForPendingFinalizers();
				}
			}
			catch
			{
			}
			// Any failure is swallowed, so callers may receive a partial or empty table;
			// checkPrinterName then finds no match and returns an empty string.
			return dt;
		}

		/// <summary>
		/// wordButtonClick
		/// </summary>
		public void wordButtonClick()
		{
			// Walks every top-level window. For each visible one whose title and class both read
			// back non-empty, it compares them case-insensitively with Word's window title and the
			// standard dialog class "#32770".
			EnumWindows(new EnumWindowsDelegate( delegate(IntPtr hWnd, int lParam)
			{
				// The buffers hold 4132 characters; GetWindowText and GetClassName truncate longer
				// text to fit.
				StringBuilder sb = new StringBuilder(4132);
				StringBuilder sb2 = new StringBuilder(4132);
				if (IsWindowVisible(hWnd) != 0)
				{ 
					int length = GetWindowText(hWnd, sb, sb.Capacity);
					int classLength = GetClassName(hWnd, sb2, sb2.Capacity);
					if (length != 0 && classLength != 0)
					{
						if (sb.ToString().ToLower() == "Microsoft Office Word".ToLower() && sb2.ToString().ToLower() == "#32770".ToLower())
						{
							IntPtr clickBtn = IntPtr.Zero;
							bool target = false;
							// Scans every child of a matching dialog. It remembers the handle of a
							// Button titled "OK" (the last one found if there are several) and
							// marks the dialog as the target when any child's text contains
							// ".dotm".
							EnumChildWindows(hWnd, new EnumWindowsDelegate(delegate(IntPtr c_hWnd, int c_lParam)
						    {
								StringBuilder c_sb = new StringBuilder(4132);
								StringBuilder c_sb2 = new StringBuilder(4132);
								int c_length = GetWindowText(c_hWnd, c_sb, c_sb.Capacity);
								int c_class = GetClassName(c_hWnd, c_sb2, c_sb2.Capacity);
								if (c_sb2.ToString().ToLower() == "button" && c_sb.ToString().ToLower() == "ok")
								{
									clickBtn = c_hWnd;
								}
								if (c_sb.ToString().ToLower().IndexOf(".dotm") > -1)
								{
									target = true;
								}
								return 1;
							}), 0);
							// Only a dialog mentioning a .dotm file gets its OK button pressed;
							// other Word dialogs are left alone.
							if (target == true)
							{
								// Posts focus to the button, pauses 500 ms, then posts a
								// left-button down with the button flag and a left-button up,
								// which the button handles as a click.
								PostMessage(clickBtn, 0x07, 0, IntPtr.Zero);
								Thread.Sleep(500);
								PostMessage(clickBtn, 0x0201, 1, IntPtr.Zero);
								PostMessage(clickBtn, 0x0202, 0, IntPtr.Zero);
							}
						}
					}
				}
				// Returning 1 keeps EnumWindows going, so every matching dialog on screen is
				// handled, not only the first.
				return 1;
			}), 0);
		}
	}
}
