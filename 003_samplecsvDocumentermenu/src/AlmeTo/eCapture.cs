/*
 * Unpacks an .xlsx workbook into a temporary folder, reads one named sheet's XML through
 * DataSet.ReadXml and loads it into CellTable, a grid of string cells keyed by row number and
 * column letters. readSheet must run first: it sets the temp path and the worksheet DataSet that
 * sharedStringsClear works on, which swaps shared-string indices for their text and blanks formula
 * cells; readSheet then fills CellTable and deletes the folder. The captureCell, exists,
 * captureArea and captureColumn methods only read CellTable, and the defined-name overload of
 * captureArea also uses definedName_dt and the sheet name kept by readSheet. Addresses are split
 * with isNum, and column letters and numbers are converted by number2alphabet and alphabet2number.
 */
using System;
using System.Linq;
using System.Data;
using System.IO;
using Ionic.Utils.Zip;

namespace AlmeTo
{
    public class eCapture
    {
        /// <summary>
        /// Grid built by readSheet: a Rows_Id column holding the row number as text, then one
        /// string column per letter from A up to the sheet's last used column, and one row for each
        /// row number from 1 to the row of the last cell, so row index i holds sheet row i + 1.
        /// </summary>
        public DataTable CellTable;
        /// <summary>
        /// The definedName table read from workbook.xml, with name and definedName_Text columns; it
        /// is null when the workbook defines no names, which captureArea(areaName, ...) tests
        /// before looping.
        /// </summary>
        public DataTable definedName_dt;
        /// <summary>
        /// Parsed worksheet XML; readSheet fills it and sharedStringsClear rewrites its c (cell)
        /// rows in place before readSheet copies them into CellTable.
        /// </summary>
        private DataSet worksheet_ds;

        /// <summary>
        /// Folder the workbook is extracted into; set at the start of readSheet and read by
        /// sharedStringsClear, so that method only works within a readSheet call.
        /// </summary>
        private string developmentPath;
        /// <summary>
        /// Sheet name given to readSheet; captureArea(areaName, ...) accepts only ranges that name
        /// this sheet.
        /// </summary>
        private string sheet_Name;

        /// <summary>
        /// Returns true once the sheet is loaded; a sheet name that matches nothing ends in an
        /// exception, not in false. A second call replaces CellTable, definedName_dt and the kept
        /// sheet name.
        /// </summary>
        public bool readSheet(string fileName, string sheetName)
        {
            sheet_Name = sheetName;

            //ss-解凍した時に保存するファイルの親フォルダ
            string randomStr = DateTime.Now.ToString("yyyyMMddHHssfffff") + Path.GetRandomFileName().Replace(".", "");
            // Example: for C:\data\menu.xlsx the folder is the temp path plus "menu" plus the
            // timestamp and a random file name with its dot removed, so two reads of the same file
            // get different folders.
            developmentPath = Path.GetTempPath() + fileName.Substring(fileName.LastIndexOf('\\') + 1).Replace(@".xlsx", "") + randomStr;

            //ss-ファイル解凍
            using (ZipFile zip = ZipFile.Read(fileName))
            {
                // A failure that lasts through ten tries is thrown.
                for (int retry = 1; ; retry++)
                {
                    try
                    {
                        zip.ExtractAll(developmentPath, true);
                        break;
                    }
                    catch (Exception) when (retry < 10) { }
                }
            }

            DataSet workbook_ds = new DataSet();
            // ReadXml turns each repeated element into a table named after it, so the workbook's
            // sheet elements become the sheet table with their attributes as columns.
            workbook_ds.ReadXml(developmentPath + @"\xl\workbook.xml");
            DataTable sheet_dt = workbook_ds.Tables["sheet"];
            definedName_dt = workbook_ds.Tables["definedName"];

            DataSet rels_ds = new DataSet();
            rels_ds.ReadXml(developmentPath + @"\xl\_rels\workbook.xml.rels");

            int sheetNumber = 0;
            string sheetFile = "";
            // Matches the requested name to a sheet row, then follows that row's id to the
            // Relationship row with the same id, whose Target names the worksheet part; if several
            // rows match, the last one wins.
            for (int i = 0; i < sheet_dt.Rows.Count; i++)
            {
                if (sheet_dt.Rows[i]["name"].ToString() == sheetName)
                {
                    string sheetId = sheet_dt.Rows[i]["id"].ToString();
                    for (int j = 0; j < rels_ds.Tables["Relationship"].Rows.Count; j++)
                    {
                        if (rels_ds.Tables["Relationship"].Rows[j]["id"].ToString() == sheetId)
                        {
                            // Example: Target "worksheets/sheet3.xml" gives sheetNumber 3 and
                            // sheetFile "sheet3.xml".
                            sheetNumber = Convert.ToInt16(rels_ds.Tables["Relationship"].Rows[j]["Target"].ToString().Replace("worksheets/sheet", "").Replace(".xml", ""));
                            sheetFile = rels_ds.Tables["Relationship"].Rows[j]["Target"].ToString().Replace("worksheets/", "");
                        }
                    }
                }
            }

            // No match leaves sheetFile empty; the extracted folder is removed before throwing so
            // the temporary copy does not stay on disk.
            if (sheetFile == "")
            {
                if (Directory.Exists(developmentPath))
                {
                    Directory.Delete(developmentPath, true);
                }
                throw new Exception("指定された名前のシートは存在しません");
            }

            worksheet_ds = new DataSet();
            worksheet_ds.ReadXml(developmentPath + @"\xl\worksheets\" + sheetFile);
            // Must run before CellTable is filled, because it replaces the v values of
            // shared-string cells with their text and clears those of formula cells.
            sharedStringsClear();

            //ss-シートの使用範囲
            string dimension = worksheet_ds.Tables["dimension"].Rows[0][0].ToString();
            string startCell = dimension.Split(':')[0];
            // With no colon, as in the one-cell range "A1", IndexOf gives -1 and Substring(0)
            // returns the whole string, so endCell is "A1".
            string endCell = dimension.Substring(dimension.IndexOf(':') + 1);

            string endColumn = "";
            // Drops leading characters until the rest parses as a number: "D20" gives endColumn
            // "D" and columnCount 4.
            for (string number = endCell; !isNum(number); number = number.Substring(1))
            {
                endColumn += number.Substring(0, 1);
            }
            int columnCount = alphabet2number(endColumn);

            CellTable = new DataTable();
            CellTable.Columns.Add("Rows_Id", typeof(string));
            // Columns are added as A, B, C and so on, so the column with letter number n sits at
            // index n of CellTable, after Rows_Id at index 0.
            for (int i = 0; i < columnCount; i++)
            {
                CellTable.Columns.Add(number2alphabet(i + 1), typeof(string));
            }

            // Rows are built in order starting at row 1; the loop relies on the c rows coming in
            // ascending row order.
            DataRow dr = CellTable.NewRow();
            dr["Rows_Id"] = "1";
            string currentRow = "1";
            // With no cells at all there is no c table, and only the empty row 1 is added after
            // the loop.
            for (int i = 0; worksheet_ds.Tables["c"] != null && i < worksheet_ds.Tables["c"].Rows.Count; i++)
            {
                string rowAddress = worksheet_ds.Tables["c"].Rows[i]["r"].ToString();
                string columnAddress = "";
                // Splits an address such as "AB12" into columnAddress "AB" and rowAddress "12".
                for (; !isNum(rowAddress); rowAddress = rowAddress.Substring(1))
                {
                    columnAddress += rowAddress.Substring(0, 1);
                }

                // A cell in the row being built just sets its column; v is already text or empty
                // after sharedStringsClear.
                if (currentRow == rowAddress)
                {
                    dr[columnAddress] = worksheet_ds.Tables["c"].Rows[i]["v"].ToString();
                }
                else
                {
                    // A jump in row number adds the current row and then one empty row for each
                    // skipped number: cells in rows 1 and 4 produce rows 1, 2, 3 and 4, with 2 and
                    // 3 blank.
                    while (currentRow != rowAddress)
                    {
                        CellTable.Rows.Add(dr);
                        currentRow = Convert.ToString(Convert.ToInt32(currentRow) + 1);
                        dr = CellTable.NewRow();
                        dr["Rows_Id"] = currentRow;
                    }
                    dr[columnAddress] = worksheet_ds.Tables["c"].Rows[i]["v"].ToString();
                }
            }
            // The last row being built is added here, since the loop only adds a row when a later
            // one starts.
            CellTable.Rows.Add(dr);

            // Removes the extracted files; CellTable and definedName_dt keep what was read.
            if (Directory.Exists(developmentPath))
            {
                Directory.Delete(developmentPath, true);
            }
            return true;
        }

        /// <summary>
        /// Rewrites the c rows of worksheet_ds so v holds what CellTable should show: shared-string
        /// cells (t = "s") get their string and t becomes "str", and any cell with a formula has v
        /// cleared, so formula cells read as blank in CellTable.
        /// </summary>
        private void sharedStringsClear()
        {
            DataSet sharedStrings = new DataSet();
            // A workbook without text has no sharedStrings part.
            if (File.Exists(developmentPath + @"\xl\sharedStrings.xml"))
            {
                sharedStrings.ReadXml(developmentPath + @"\xl\sharedStrings.xml");
            }
            // ReadXml makes si_Id only when some si has nested parts (runs, phonetic text); with
            // plain strings only, the index of the si row is its shared-string number.
            if (sharedStrings.Tables["si"] != null && !sharedStrings.Tables["si"].Columns.Contains("si_Id"))
            {
                // Example: three plain si rows get si_Id 0, 1 and 2, matching the indices that
                // cells store in v.
                sharedStrings.Tables["si"].Columns.Add("si_Id", typeof(int));
                for (int j = 0; j < sharedStrings.Tables["si"].Rows.Count; j++)
                {
                    sharedStrings.Tables["si"].Rows[j]["si_Id"] = j;
                }
            }

            if (worksheet_ds.Tables["c"] == null)
            {
            }
            else
            {
                for (int i = 0; i < worksheet_ds.Tables["c"].Rows.Count; i++)
                {
                    // Set false on the first matching si row, so later rows are not compared for
                    // this cell.
                    bool searching = true;
                    if (worksheet_ds.Tables["c"].Columns.Contains("t") && worksheet_ds.Tables["c"].Rows[i]["t"].ToString() == "s")
                    {
                        // A shared-string cell's v is the index of its si entry and is compared as
                        // text with si_Id: v "3" picks the si row whose si_Id is 3.
                        for (int j = 0; j < sharedStrings.Tables["si"].Rows.Count && searching; j++)
                        {
                            if (worksheet_ds.Tables["c"].Rows[i]["v"].ToString() == sharedStrings.Tables["si"].Rows[j]["si_Id"].ToString())
                            {
                                // An empty t on the si row means the text lies in child rows such
                                // as runs; the t values of child rows with the same si_Id are
                                // joined in table order.
                                if (sharedStrings.Tables["si"].Rows[j]["t"].ToString() == "")
                                {
                                    string text = "";
                                    for (int l = 0; l < sharedStrings.Tables["si"].ChildRelations.Count; l++)
                                    {
                                        for (int m = 0; m < sharedStrings.Tables["si"].ChildRelations[l].ChildTable.Rows.Count; m++)
                                        {
                                            if (sharedStrings.Tables["si"].Rows[j]["si_Id"].ToString() == sharedStrings.Tables["si"].ChildRelations[l].ChildTable.Rows[m]["si_Id"].ToString())
                                            {
                                                //ｓｓ-tがあった際であっても、inlineStrのtやその他の可能性があるため、列名をきちんとチェックすること
                                                if (sharedStrings.Tables["si"].ChildRelations[l].ChildTable.Columns.Contains("t"))
                                                {
                                                    text += sharedStrings.Tables["si"].ChildRelations[l].ChildTable.Rows[m]["t"].ToString();
                                                }
                                            }
                                        }
                                    }
                                    worksheet_ds.Tables["c"].Rows[i]["v"] = text;
                                }
                                else { 
                                    worksheet_ds.Tables["c"].Rows[i]["v"] = sharedStrings.Tables["si"].Rows[j]["t"].ToString();
                                }
                                // t is set to "str", so the row no longer marks its v as a
                                // shared-string index.
                                worksheet_ds.Tables["c"].Rows[i]["t"] = "str";
                                // c has an f column only when some cell holds a plain formula;
                                // without it the DataRow indexer throws, and the empty catch lets
                                // the cell keep its text.
                                try
                                {
                                    if (worksheet_ds.Tables["c"].Rows[i]["f"].ToString() != "")
                                    {
                                        worksheet_ds.Tables["c"].Rows[i]["v"] = null;
                                    }
                                }
                                catch (Exception) { }
                                searching = false;
                            }
                        }
                    }

                    // ReadXml gives the formula element its own f table, linked to c through c_id,
                    // when some f element has attributes; otherwise f is a plain column of c,
                    // handled in the else branch.
                    if (worksheet_ds.Tables["c"].ChildRelations.Contains("c_f"))
                    {   //ｓｓ－数式セルの時-基本的に<v>には何も書かれないのでremoveしても問題なし、
                        for (int j = 0; j < worksheet_ds.Tables["c"].ChildRelations["c_f"].ChildTable.Rows.Count; j++)
                        {   //ｓｓＩＭＰ－ベタ。ＲｏｗＩＤでやるべき。
                            // Every f row carrying this cell's c_id clears the cell's v.
                            if (worksheet_ds.Tables["c"].Rows[i]["c_id"].ToString() == worksheet_ds.Tables["c"].ChildRelations["c_f"].ChildTable.Rows[j]["c_id"].ToString())
                            {
                                worksheet_ds.Tables["c"].Rows[i]["v"] = null;
                                // ToString turns a DBNull f_Text into "", so this stores an empty
                                // string in place of a null formula text.
                                if(worksheet_ds.Tables["f"].Rows[j]["f_Text"].ToString() == "")
                                {
                                    worksheet_ds.Tables["f"].Rows[j]["f_Text"] = "";
                                }
                            }
                        }
                    }
                    else
                    {
                        if(worksheet_ds.Tables["c"].Columns.Contains("f"))
                        {
                            // A non-empty formula text in the plain f column clears v the same
                            // way.
                            if (worksheet_ds.Tables["c"].Rows[i]["f"].ToString() != "")
                            {
                                worksheet_ds.Tables["c"].Rows[i]["v"] = null;
                            }
                        }
                    }
                }

            }


            
        }

        /// <summary>
        /// キャプチャしたい座標を指定して取得
        /// 数値の場合はそのままの値 文字の場合は【値】
        /// （範囲外のセルの場合は[ブランク]を返払います）
        /// </summary>
        /// <returns>セルの値</returns>
        public string captureCell(string cellAddress)
        {
            // Columns.Count includes Rows_Id, so with data columns A to D it is 5: "E5" has column
            // number 5 and returns "", while "D5" goes on to search for row "5". A row not in
            // CellTable also returns "", and since rows compare as text, "D05" does not find row
            // 5.
            string columnAddress = "";
            string rowAddress = cellAddress;

            for (; !isNum(rowAddress); rowAddress = rowAddress.Substring(1))
            {
                columnAddress += rowAddress.Substring(0, 1);
            }

            if (alphabet2number(columnAddress) >= CellTable.Columns.Count)
            {   //返却情報としてブランクを返す。
                return "";
            }
            else
            {
                // Linear search over the rows by their Rows_Id text.
                for (int i = 0; i < CellTable.Rows.Count; i++)
                {
                    if (CellTable.Rows[i]["Rows_Id"].ToString() == rowAddress)
                    {
                        return CellTable.Rows[i][columnAddress].ToString();
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Same lookup as the public overload, with the address already split into column letters
        /// and row text.
        /// </summary>
        private string captureCell(string columnAddress, string rowAddress)
        {
            if (alphabet2number(columnAddress) > CellTable.Columns.Count)
            {   //返却情報としてブランクを返す。
                return "";
            }
            else
            {
                for (int i = 0; i < CellTable.Rows.Count; i++)
                {
                    if (CellTable.Rows[i]["Rows_Id"].ToString() == rowAddress)
                    {
                        return CellTable.Rows[i][columnAddress].ToString();
                    }
                }
                return "";
            }
            
        }

        /// <summary>
        /// キャプチャしたい座標を指定（こちらは行座標を行の数値を指定して行う）
        /// 数値の場合はそのままの値 文字の場合は【値】
        /// （範囲外のセルの場合は[ブランク]を返払います）
        /// </summary>
        /// <returns>セルの値</returns>
        private string captureCell(string columnAddress, int rowAddress)
        {
            if (alphabet2number(columnAddress) > CellTable.Columns.Count)
            {   //返却情報としてブランクを返す。
                return "";
            }
            else
            {
                for (int i = 0; i < CellTable.Rows.Count; i++)
                {
                    if (CellTable.Rows[i]["Rows_Id"].ToString() == rowAddress.ToString())
                    {
                        return CellTable.Rows[i][columnAddress].ToString();
                    }
                }
                return "";
            }
        }
        /// <summary>
        /// キャプチャしたい座標を指定～③
        /// 数値の場合はそのままの値 文字の場合は【文字】
        /// （範囲外のセルの場合は[ブランク]を返払いう）
        /// </summary>
        /// <returns>セルの値</returns>
        private string captureCell(int columnPositionNumber, int rowPositionNumber)
        {
            // Example: position 3 becomes "C", which alphabet2number turns back into 3 for the
            // range test.
            string columnAddress = number2alphabet(columnPositionNumber);

            if (alphabet2number(columnAddress) > CellTable.Columns.Count)
            {   //返却情報としてブランクを返す。
                return "";
            }
            else
            {
                for (int i = 0; i < CellTable.Rows.Count; i++)
                {
                    if (CellTable.Rows[i]["Rows_Id"].ToString() == rowPositionNumber.ToString())
                    {
                        return CellTable.Rows[i][columnAddress].ToString();
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// 指定した列が存在するかどうか確認
        /// </summary>
        /// <returns>存在する場合[true]</returns>
        public bool existsColumn(string columnAddress)
        {
            // Row 1 is always the first row of CellTable after readSheet, so this is true for any
            // column within the sheet's used columns and false past them.
            return existsCell(columnAddress + "1");
        }

        /// <summary>
        /// 指定した行が存在するかどうか確認
        /// </summary>
        /// <returns>存在する場合[true]</returns>
        public bool existsRow(string rowAddress)
        {
            // Tests column A, so with at least one column this is true for rows 1 through the last
            // row in CellTable, because readSheet adds every row number in between.
            return existsCell("A" + rowAddress);
        }

        /// <summary>
        /// 指定したセルが存在するかどうか確認
        /// </summary>
        /// <returns>存在する場合[true]</returns>
        public bool existsCell(string cellAddress)
        {
            string columnAddress = "";
            string rowAddress = cellAddress;

            for (; !isNum(rowAddress); rowAddress = rowAddress.Substring(1))
            {
                columnAddress += rowAddress.Substring(0, 1);
            }

            // Same range test and row search as captureCell, but reports whether the row is
            // present instead of returning its value.
            if (alphabet2number(columnAddress) >= CellTable.Columns.Count )
            {
                return false;
            }
            else
            {
                for (int i = 0; i < CellTable.Rows.Count; i++)
                {
                    if (CellTable.Rows[i]["Rows_Id"].ToString() == rowAddress)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// キャプチャしたい領域を指定して取得
        /// columnNameFlagで指定したセルをデータのヘッダーとして使用（初期値：false）
        /// カラム名をUniqueにして更新してください
        /// </summary>
        /// <returns>値をキャプチャした表</returns>
        public DataTable captureArea(string startCell, string endCell, bool columnNameFlag)
        {
            // Splits both corners like captureCell; "B2" and "D5" give columnCount 4 - 2 + 1 = 3.
            string startColumn = "";
            string startRow = startCell;

            for (; !isNum(startRow); startRow = startRow.Substring(1))
            {
                startColumn += startRow.Substring(0, 1);
            }

            string endColumn = "";
            string endRow = endCell;

            for (; !isNum(endRow); endRow = endRow.Substring(1))
            {
                endColumn += endRow.Substring(0, 1);
            }

            //コラム数 算出
            int columnCount = alphabet2number(endColumn) - alphabet2number(startColumn) + 1;

            DataTable table = new DataTable();
            //ヘルパと値を分ける

            if (columnNameFlag)
            {   //１行目にカラム名を含む場合
                //カラム名の作成
                for (int i = Convert.ToInt32(startRow) - 1; i < Convert.ToInt32(endRow); i++)
                {
                    //ヘルパの作成
                    if (i == Convert.ToInt32(startRow) - 1)
                    {
                        // The start row supplies the column names: each cell text in the range
                        // names a column, and columns beyond CellTable's width are named by their
                        // letter.
                        for (int j = 0; j < columnCount; j++)
                        {
                            try
                            {
                                //ss-エクセル上の不正なデータが入っている場合はCHECK!
                                if (CellTable.Columns.Count > alphabet2number(startColumn) + j)
                                {
                                    // Row index i = startRow - 1 relies on CellTable row i holding
                                    // sheet row i + 1.
                                    table.Columns.Add(CellTable.Rows[i][number2alphabet(alphabet2number(startColumn) + j)].ToString());
                                }
                                else
                                {
                                    table.Columns.Add(number2alphabet(alphabet2number(startColumn) + j),typeof(String));
                                }
                            }
                            catch (Exception)
                            {
                                // Any failure while adding a header column, such as a repeated
                                // name, is rethrown with this message asking for unique column
                                // names.
                                throw new Exception("カラムの名前はユニークにしてください。");
                            }
                        }
                    }
                    else if (Convert.ToInt32(startRow) <= Convert.ToInt32(CellTable.Rows[i]["Rows_Id"]) && Convert.ToInt32(endRow) >= Convert.ToInt32(CellTable.Rows[i]["Rows_Id"]))
                    {
                        // Rows after the start row, through endRow, become data: with the flag the
                        // start row is the header and data begins one row below it.
                        DataRow dr = table.NewRow();
                        for (int j = 0; j < table.Columns.Count; j++)
                        {
                            //ss-エクセル上の不正なデータが入っている場合はCHECK!
                            if (CellTable.Columns.Count > alphabet2number(startColumn) + j)
                            {
                                // Column letter number n is at CellTable index n, so startColumn B
                                // reads from index 2; cells past CellTable's width stay null in
                                // the result.
                                dr[j] = CellTable.Rows[i][alphabet2number(startColumn) + j].ToString();
                            }
                            
                        }
                        table.Rows.Add(dr);
                    }
                }
            }
            else
            {
                //カラム名の作成
                for (int i = 0; i < columnCount; i++)
                {
                    // Without the flag the columns take their letter names, and every row from
                    // startRow to endRow becomes data.
                    table.Columns.Add(number2alphabet(alphabet2number(startColumn) + i), typeof(String));
                }
                for (int i = Convert.ToInt32(startRow) - 1; i < Convert.ToInt32(endRow); i++)
                {
                    //ヘルパの作成
                    if (Convert.ToInt32(startRow) <= Convert.ToInt32(CellTable.Rows[i]["Rows_Id"]) && Convert.ToInt32(endRow) >= Convert.ToInt32(CellTable.Rows[i]["Rows_Id"]))
                    {
                        DataRow dr = table.NewRow();
                        for (int j = 0; j < table.Columns.Count; j++)
                        {
                            //ss-エクセル上の不正なデータが入っている場合はCHECK!
                            if (CellTable.Columns.Count > alphabet2number(startColumn)  + j)
                            {
                                dr[j] = CellTable.Rows[i][alphabet2number(startColumn) + j].ToString();
                            }
                        }
                        table.Rows.Add(dr);
                    }
                }
            }

            return table;
        }
        /// <summary>
        /// キャプチャしたい領域を指定して取得
        /// 1行目にカラム名を含まない場合
        /// </summary>
        /// <returns>値をキャプチャした表</returns>
        private DataTable captureArea(string startStr, string endStr)
        {
            return captureArea(startStr, endStr, false);
        }

        /// <summary>
        /// キャプチャしたい領域を指定して取得
        /// columnNameFlagで指定したセルをデータのヘッダーとして使用（初期値：false）
        /// </summary>
        /// <returns>値をキャプチャした表</returns>
        public DataTable captureColumn(string startColumn, string endColumn, bool columnNameFlag)
        {
            //コラム数 算出
            int columnCount = alphabet2number(endColumn) - alphabet2number(startColumn) + 1;

            // Only the column range is given; the rows to copy are found by scanning CellTable
            // from its first row.
            DataTable table = new DataTable();

            if (columnNameFlag)
            {   //１列目にカラム名を含む場合
                //カラム名の作成
                int i = 0;
                bool loopf = true;
                bool headerRead = false;
                // With the flag, rows are skipped until one whose cells in the range are all
                // non-empty; that row gives the column names, and the following rows are copied
                // until the first row with every cell empty, which is dropped and ends the scan.
                while (loopf && i < CellTable.Rows.Count)
                {
                    if (headerRead)
                    {
                        DataRow dr = table.NewRow();
                        // Example: blank rows 1 and 2, a header in row 3, data in rows 4 to 6 and
                        // a blank row 7 give three data rows; rows after 7 are not read.
                        loopf = false;
                        for (int j = 0; j < table.Columns.Count; j++)
                        {
                            dr[j] = CellTable.Rows[i][number2alphabet((j) + alphabet2number(startColumn))].ToString();
                            if (dr[j].ToString() != "")
                            {
                                loopf = true;
                            }
                        }
                        if (loopf)
                        {
                            table.Rows.Add(dr);
                        }
                    }
                    else
                    {
                        // A header needs every cell in the range filled; a partly filled row is
                        // skipped like a blank one, and if no row qualifies the table has no
                        // columns.
                        bool allFilled = true;
                        for (int j = 0; j < columnCount; j++)
                        {
                            if (CellTable.Rows[i][number2alphabet((j) + alphabet2number(startColumn))].ToString() == "")
                            {
                                allFilled = false;
                            }
                        }
                        if (allFilled)
                        {
                            for (int j = 0; j < columnCount; j++)
                            {
                                try
                                {
                                    table.Columns.Add(CellTable.Rows[i][number2alphabet(alphabet2number(startColumn) + j)].ToString(), typeof(String));
                                }
                                catch (Exception)
                                {
                                    throw new Exception("カラムの名前はユニークにしてください。");
                                }

                            }
                            // From here on each row is treated as data, and the header test is not
                            // run again.
                            headerRead = true;
                        }
                    }
                    i++;
                }
            }
            else
            {
                //カラム名の作成
                for (int j = 0; j < columnCount; j++)
                {
                    table.Columns.Add(number2alphabet(alphabet2number(startColumn) + j), typeof(String));
                }
                // Without the flag, leading empty rows are skipped; once a filled row is seen
                // filledSeen stays true, and the first all-empty row after it ends the scan.
                int i = 0;
                bool loopf = true;
                bool filledSeen = false;
                while (loopf && i < CellTable.Rows.Count)
                {
                    for (int j = 0; j < columnCount; j++)
                    {
                        if (CellTable.Rows[i][number2alphabet((j) + alphabet2number(startColumn))].ToString() != "")
                        {
                            filledSeen = true;
                        }
                    }
                    if (filledSeen)
                    {
                        DataRow dr = table.NewRow();
                        loopf = false;
                        for (int j = 0; j < table.Columns.Count; j++)
                        {
                            // Reads by index, letter number n at index n, the same mapping as
                            // captureArea.
                            dr[j] = CellTable.Rows[i][alphabet2number(startColumn) + j].ToString();
                            if (dr[j].ToString() != "")
                            {
                                loopf = true;
                            }
                        }
                        if (loopf)
                        {
                            table.Rows.Add(dr);
                        }
                    }
                    i++;
                }
            }

            return table;
        }
        /// <summary>
        /// キャプチャしたい領域を指定して取得
        /// 1行目にカラム名を含まない場合
        /// </summary>
        /// <returns>値をキャプチャした表</returns>
        private DataTable captureColumn(string startStr, string endStr)
        {
            return captureColumn(startStr, endStr, false);
        }

        /// <summary>
        /// キャプチャしたい領域を指定して取得
        /// columnNameFlagで指定したセルをデータのヘッダーとして使用（初期値：false）
        /// </summary>
        /// <returns>値をキャプチャした表</returns>
        public DataTable captureArea(string areaName, bool columnNameFlag)
        {
            string definedName_Text = "";
            // If several defined names match, the last one's text is used; definedName_Text holds
            // the element's text, such as "Sheet1!$B$2:$D$10".
            for(int i = 0;definedName_dt != null && i < definedName_dt.Rows.Count;i++)
            {
                if (definedName_dt.Rows[i]["name"].ToString() == areaName)
                {
                    definedName_Text = definedName_dt.Rows[i]["definedName_Text"].ToString();
                }
            }
            if(definedName_Text == "")
            {
                throw new Exception("指定された名前の範囲は存在しません。");
            }
            else if(!definedName_Text.Contains(sheet_Name + "!") && !definedName_Text.Contains("'" + sheet_Name + "'!"))
            {
                throw new Exception("指定された名前の範囲はreadSheetで指定されたシート内の範囲ではありません。");
            }

            // Example: "'My Sheet'!$B$2:$D$10" becomes "B2:D10" once the sheet prefix and every $
            // are removed.
            definedName_Text = definedName_Text.Replace("'" + sheet_Name + "'!", "");
            definedName_Text = definedName_Text.Replace(sheet_Name + "!", "");
            definedName_Text = definedName_Text.Replace("$","");
            string[] Cells = definedName_Text.Split(':');
            // A single-cell name such as "$B$2" has no colon and fails here, as does text with
            // more than one colon.
            if(Cells.Length != 2)
            {
                throw new Exception("指定された名前の範囲は読み込めない形になっています。");
            }

            //文字以外が含まれていないかチェック
            for (int i = 0; i < Cells.Length; i++)
            {
                // Takes the letters before each corner's row number and requires every one of them
                // to be a letter; lower case passes this test.
                string s = "";
                for(string search = Cells[i]; !isNum(search); search = search.Substring(1))
                {
                    s += search.Substring(0,1);
                }
                for(int j = 0;j < s.Length ; j++)
                {
                    if(char.IsUpper(s, j))
                    {
                    }
                    else if (char.IsLower(s, j))
                    {
                    }
                    else
                    {
                        throw new Exception("指定された名前の範囲は読み込めない形になっています。");
                    }
                }
            }


            // Delegates with the cleaned corners, for example "B2" and "D10".
            return captureArea(Cells[0], Cells[1], columnNameFlag);
        }
        /// <summary>
        /// キャプチャしたい領域を指定して取得
        /// 1行目にカラム名を含まない場合
        /// </summary>
        /// <returns>値をキャプチャした表</returns>
        private DataTable captureArea(string areaName)
        {
            return captureArea(areaName, false);
        }

        /// <summary>
        /// 列番号を列名（アルファベット）に変換
        /// </summary>
        /// <returns>列名</returns>
        private string number2alphabet(int number)
        {
            string str = "";
            string tmp = "";

            // Bijective base 26 with A = 1 through Z = 26: each step takes 1 off before the
            // remainder, so 28 gives remainder 1 ("B"), then 1 gives remainder 0 ("A"); 0 gives
            // "".
            while (number != 0)
            {
                number--;
                int revalue = number % 26;
                switch (revalue)
                {
                    case 0: { tmp += "A"; break; }
                    case 1: { tmp += "B"; break; }
                    case 2: { tmp += "C"; break; }
                    case 3: { tmp += "D"; break; }
                    case 4: { tmp += "E"; break; }
                    case 5: { tmp += "F"; break; }
                    case 6: { tmp += "G"; break; }
                    case 7: { tmp += "H"; break; }
                    case 8: { tmp += "I"; break; }
                    case 9: { tmp += "J"; break; }
                    case 10: { tmp += "K"; break; }
                    case 11: { tmp += "L"; break; }
                    case 12: { tmp += "M"; break; }
                    case 13: { tmp += "N"; break; }
                    case 14: { tmp += "O"; break; }
                    case 15: { tmp += "P"; break; }
                    case 16: { tmp += "Q"; break; }
                    case 17: { tmp += "R"; break; }
                    case 18: { tmp += "S"; break; }
                    case 19: { tmp += "T"; break; }
                    case 20: { tmp += "U"; break; }
                    case 21: { tmp += "V"; break; }
                    case 22: { tmp += "W"; break; }
                    case 23: { tmp += "X"; break; }
                    case 24: { tmp += "Y"; break; }
                    case 25: { tmp += "Z"; break; }
                }
                number = (number-revalue) / 26;
            }
            // Letters were collected last first, so they are reversed: "BA" becomes "AB".
            for (int i = tmp.Length - 1; i >= 0; i--)
            {
                str += tmp.Substring(i, 1);
            }


            return str;

        }

        /// <summary>
        /// 列名（アルファベット）を列番号に変換
        /// </summary>
        /// <returns>列番号</returns>
        private int alphabet2number(string alphabet)
        {
            // Each letter adds its value 1 to 26 times 26 to the power of the number of letters
            // after it: "AB" = 1 * 26 + 2 = 28. Characters other than capital A to Z add nothing,
            // so "" or lower case gives 0.
            int result = 0;

            for (int i = 0; i < alphabet.Length; i++)
            {
                switch (alphabet.Substring(i, 1))
                {
                    case "A": { result += (1*Pow(26,(alphabet.Length - i - 1))); break; }
                    case "B": { result += (2*Pow(26, (alphabet.Length - i - 1))); break; }
                    case "C": { result += (3 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "D": { result += (4 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "E": { result += (5 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "F": { result += (6 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "G": { result += (7 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "H": { result += (8 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "I": { result += (9 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "J": { result += (10 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "K": { result += (11 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "L": { result += (12 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "M": { result += (13 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "N": { result += (14 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "O": { result += (15 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "P": { result += (16 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "Q": { result += (17 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "R": { result += (18 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "S": { result += (19 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "T": { result += (20 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "U": { result += (21 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "V": { result += (22 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "W": { result += (23 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "X": { result += (24 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "Y": { result += (25 * Pow(26, (alphabet.Length - i - 1))); break; }
                    case "Z": { result += (26 * Pow(26, (alphabet.Length - i - 1))); break; }
                }

            }

            return result;
        }

        /// <summary>
        /// [x]に[y]を乗じた値を算出
        /// </summary>
        /// <returns>乗じた値</returns>
        private int Pow(int x,int y)
        {
            // Math.Pow works in double; Convert.ToInt32 rounds back to int, which is exact for the
            // small powers of 26 that column letters need.
            return Convert.ToInt32(Math.Pow(x, y));
        }
        /// <summary>
        /// [string]が[数値]かどうか算出
        /// </summary>
        /// <returns>string型か[bool]</returns>
        private bool isNum(string str)
        {
            // decimal.TryParse with its default number style accepts group separators, so without
            // this test a text such as "1,000" would count as a number.
            if (str.Contains(","))
            {
                return false;
            }
            else
            {
                decimal num;
                // Uses the current culture and accepts signs, a decimal point and surrounding
                // spaces: "12" and "1.5" are numbers, "B12" and "" are not; the address loops drop
                // letters until this returns true.
                if (decimal.TryParse(str, out num))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

    }

	
}
