/*
 * Fills document templates from ADO.NET data through the eDocutool engine. Excel.PageControl
 * spreads a table's rows over template pages. Excel.LineControl writes a header, repeated detail
 * lines and a footer into one sheet. Word.PageControl fills '#column#' markers in a docx, one
 * table at a time. Each DataBind checks its settings, takes its rows from a DataTable or a
 * DataSet, then walks rows and columns, trying binding modes in a fixed order until one write
 * reports success and counting each outcome in public counters. The engine lives in a field, so
 * startPage, the writes and endPage run in that order on one instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace AlmeTo
{
    /// <summary>
    /// Container only. Excel.PageControl, Excel.LineControl and Word.PageControl each carry their
    /// own settings, counters and engine instance, and their own copy of blankZero and
    /// dbNullChange. A change to one helper or to one type-dispatch chain must be repeated in each
    /// class if their output is to stay alike.
    /// </summary>
    public class eDocuToolDataBinder
    {
        /// <summary>
        /// 帳票雛型にデータのバインディングを行います。(Excel版)
        /// </summary>
        public class Excel
        {
            /// <summary>
            /// 帳票ページを生成します。
            /// </summary>
            public class PageControl
            {
                /// <summary>
                /// 文字列をdecimalに変換する。空文字は0にする。
                /// </summary>
                /// <param name="value">文字列</param>
                /// <returns></returns>
                private decimal blankZero(object value)
                {
                    // Turns a cell value into a decimal for numeric template fields. A value whose
                    // ToString is empty becomes 0; anything else goes through Convert.ToDecimal,
                    // so Int32 42 gives 42m and Double 1.5 gives 1.5m. The callers pass the result
                    // of dbNullChange with mode 1 and returnZero true, so a DBNull cell already
                    // arrives as 0m. A null argument would throw on ToString before this test is
                    // made.
                    if (value.ToString() == "")
                    {
                        // Covers an empty string and DBNull alike, because DBNull.ToString()
                        // returns an empty string.
                        return 0;
                    }
                    else
                    {
                        try
                        {
                            // Accepts the boxed integer and floating types the callers send.
                            // UInt64 18446744073709551615 still fits in a decimal, but a Double of
                            // 1e30 is beyond decimal range and throws.
                            return Convert.ToDecimal(value);
                        }
                        catch
                        {
                            // Every conversion failure, NaN and overflow included, is replaced by
                            // this one fixed message, so neither the column nor the value appears
                            // in the error.
                            throw new eDocuToolDataBinderException("文字列を数値に変換できませんでした。");
                        }
                    }
                }
                /// <summary>
                /// DBNULL対応
                /// </summary>
                /// <param name="value">対象</param>
                /// <param name="mode">0:文字,1:数値</param>
                /// <returns></returns>
                private object dbNullChange(object value, int mode,bool returnZero)
                {
                    // Maps DBNull to a placeholder and returns any other value unchanged. With
                    // mode 1, DBNull becomes 0m when returnZero is true and an empty string when
                    // it is false; any other mode gives an empty string. The test compares the
                    // exact runtime type, so a null reference throws on GetType. DataRow cells
                    // hold DBNull for absent data, not null.
                    if (mode == 1)
                    {
                        //数値型
                        if (value.GetType() == typeof(System.DBNull))
                        {
                            if (returnZero)
                            {
                                // A boxed 0m shows as "0" through ToString, so blankZero converts
                                // it straight back to 0 and a DBNull amount prints as zero.
                                return 0m;
                            }
                            else
                            {
                                return "";
                            }
                        }
                        else
                        {
                            // Non-DBNull values pass through still boxed in their column type, so
                            // an Int32 cell stays an Int32 until blankZero converts it.
                            return value;
                        }
                    }
                    else
                    {
                        //文字型
                        if (value.GetType() == typeof(System.DBNull))
                        {
                            // Mode 0 is the text path: callers call ToString on the result, so
                            // DBNull writes an empty string and a Boolean true writes "True".
                            return "";
                        }
                        else
                        {
                            return value;
                        }
                    }
                }



                /// <summary>
                /// One engine per PageControl, created with the object. DataBind opens the template
                /// on it, writes to it and ends it. The counters and column lists of this class are
                /// not reset by DataBind, so a second call on the same instance adds to the totals
                /// of the first.
                /// </summary>
                eDocutool.Excel edoc = new eDocutool.Excel();

                /// <summary>
                /// 帳票雛型のxlsxファイルを設定します。
                /// </summary>
                public string sourceXlsxFileName = "";

                /// <summary>
                /// 帳票雛型シート名を設定します。
                /// </summary>
                public string sourceXlsxSheetName = "";

                /// <summary>
                /// 帳票出力ファイル名を設定します。
                /// </summary>
                public string outputXlsxFileName = "";

                /// <summary>
                /// ページを変更する切り替え単位件数を設定します。
                /// </summary>
                public int ChangingPageRowCount = 0;

                /// <summary>
                /// ChangingPageConditionStringで指定した列の値が、一つ前のレコードと変わった場合に改ページします。
                /// </summary>
                public string ChangingPageConditionString = "";

                /// <summary>
                /// ソート条件を設定します。
                /// </summary>
                public string SortConditionString = "";

                /// <summary>
                /// 行の非表示にする条件を設定します。
                /// </summary>
                public string RowHiddenString = "";

                /// <summary>
                /// データソースにDataSetを指定せず、テーブルを指定した場合は指定しなくて構いません。
                /// </summary>
                public string TableName = "";

                /// <summary>
                /// フィールドのバインディングモードを設定します。
                /// </summary>
                public bool FieldDataBinding = true;

                /// <summary>
                /// テキストのバインディングモードを設定します。
                /// </summary>
                public bool TextDataBinding = false;

                /// <summary>
                /// 図形テキストのバインディングモードを設定します。
                /// </summary>
                public bool ShapeTextDataBinding = false;

                /// <summary>
                /// ワードアートテキストのバインディングモードを設定します。
                /// </summary>
                public bool WordArtTextDataBinding = false;

                /// <summary>
                /// SmartArtテキストのバインディングモードを設定します。
                /// </summary>
                public bool SmartArtTextDataBinding = false;

                /// <summary>
                /// 画像のバインディングモードを設定します。
                /// </summary>
                public bool ImageDataBinding = false;

                /// <summary>
                /// リンクのバインディングモードを設定。
                /// </summary>
                public bool LinkURLDataBinding = false;

                /// <summary>
                /// 帳票雛型で指定されている列がデータベースには存在しない場合でもエラーにはしないモードを設定します。
                /// </summary>
                public bool OmissionBindingColumns = false;

                /// <summary>
                /// 行の非表示をクリアして再表示にする設定を行います。
                /// </summary>
                public bool ClearRowHidden = false;

                /// <summary>
                /// ヘッダ／フッタのバインディングモードを設定します。
                /// </summary>
                public bool headerFooterBinding = false;

                /// <summary>
                /// 成功した帳票印刷レコード件数を返します。
                /// </summary>
                public int SuccessCount = 0;

                /// <summary>
                /// 失敗した帳票印刷レコード件数を返します。
                /// </summary>
                public int FailureCount = 0;

                /// <summary>
                /// フィールドのレコード件数を返します。
                /// </summary>
                public int FieldDataBindSuccessCount = 0;

                /// <summary>
                /// フィールドのレコード件数を返します。
                /// </summary>
                public int FieldDataBindFailureCount = 0;

                /// <summary>
                /// テキストのレコード件数を返します。
                /// </summary>
                public int TextDataBindSuccessCount = 0;

                /// <summary>
                /// テキストのレコード件数を返します。
                /// </summary>
                public int TextDataBindFailureCount = 0;

                /// <summary>
                /// 図形テキストのレコード件数を返します。
                /// </summary>
                public int ShapeTextDataBindSuccessCount = 0;

                /// <summary>
                /// 図形テキストのレコード件数を返します。
                /// </summary>
                public int ShapeTextDataBindFailureCount = 0;

                /// <summary>
                /// ワードアートテキストのレコード件数を返します。
                /// </summary>
                public int WordArtTextDataBindSuccessCount = 0;

                /// <summary>
                /// ワードアートテキストのレコード件数を返します。
                /// </summary>
                public int WordArtTextDataBindFailureCount = 0;

                /// <summary>
                /// SmartArtテキストのレコード件数を返します。
                /// </summary>
                public int SmartArtTextDataBindSuccessCount = 0;

                /// <summary>
                /// SmartArtテキストのレコード件数を返します。
                /// </summary>
                public int SmartArtTextDataBindFailureCount = 0;

                /// <summary>
                /// 画像のレコード件数を返します。
                /// </summary>
                public int ImageDataBindSuccessCount = 0;

                /// <summary>
                /// 画像のレコード件数を返します。
                /// </summary>
                public int ImageDataBindFailureCount = 0;

                /// <summary>
                /// 帳票印字したページ数を返します。
                /// </summary>
                public int PageCount = 0;

                /// <summary>
                /// バインド成功したデータソースの列を記録しておく
                /// </summary>
                public System.Collections.ArrayList SuccessBindingColumns = new System.Collections.ArrayList();

                /// <summary>
                /// バインド失敗したデータソースの列を記録しておく
                /// </summary>
                public System.Collections.ArrayList FailureBindingColumns = new System.Collections.ArrayList();

                /// <summary>
                /// バインド成功したデータソースの列を記録しておく(改ページ後にクリアされる)
                /// </summary>
                private System.Collections.ArrayList PageSuccessBindingColumns = new System.Collections.ArrayList();

                /// <summary>
                /// バインド失敗したデータソースの列を記録しておく(改ページ後にクリアされる)
                /// </summary>
                private System.Collections.ArrayList PageFailureBindingColumns = new System.Collections.ArrayList();

                /// <summary>
                /// Counts rows bound since the last page break. It is reset to 0 whenever a page is
                /// added and raised after each row's columns are written. With ChangingPageRowCount
                /// 3, rows 0, 1 and 2 bind with the counter at 0, 1 and 2. Row 3 then sees 3 and
                /// starts a new page, so each full page holds 3 rows.
                /// </summary>
                private int counterOfPages = 0;//改ページ後のカウンタ

                /// <summary>
                /// データソースを設定します。
                /// </summary>
                public object DataSource;

                /// <summary>
                /// Copied from the engine after endPage. It is set only when DataBind reaches the
                /// end of the main block without an exception.
                /// </summary>
                public bool row_break_max_over;

                /// <summary>
                /// 帳票への印刷を開始します。
                /// </summary>
                public void DataBind()
                {
                    //------------------------------
                    //事前チェック
                    //------------------------------
                    //帳票固有チェック
                    if (sourceXlsxFileName == "")
                    {
                        // The three names are compared only with the empty string, in this order,
                        // and the first empty one throws. A null or whitespace name passes these
                        // checks and is left to the engine calls below. No check here touches the
                        // engine, so a failure at this stage opens no file.
                        throw new eDocuToolDataBinderException("帳票雛型のxlsxファイル名が指定されていません。");
                    }
                    if (sourceXlsxSheetName == "")
                    {
                        throw new eDocuToolDataBinderException("帳票雛型のシート名が指定されていません。");
                    }
                    if (outputXlsxFileName == "")
                    {
                        // The output name is demanded up front, although endPage uses it only
                        // after every row has been bound, so a run cannot start without a
                        // destination.
                        throw new eDocuToolDataBinderException("帳票出力ファイル名が指定されていません。");
                    }
                    //データソースの指定チェック
                    if (DataSource == null)
                    {
                        // DataSource is tested for null here and for its exact type below. A
                        // DataView or a list of records passes this test and is rejected by the
                        // type test instead.
                        throw new eDocuToolDataBinderException("データソースが指定されていません。");
                    }

                    //一時テーブルの生成
                    DataTable sourceDataTable = new DataTable();//原本の参照元
                    // Both tables start empty. sourceDataTable is then pointed at the caller's
                    // table or at a member of the DataSet. tmpDataTable becomes its Clone, an
                    // empty table with the same columns, and receives rows only when a sort is
                    // requested.
                    DataTable tmpDataTable = new DataTable();//原本に当套借りした土台のテーブル

                    // GetType is compared with typeof, which is an exact match. An instance of a
                    // class derived from DataTable or DataSet therefore falls through to the final
                    // else and is rejected.
                    if (DataSource.GetType() == typeof(DataTable))
                    {
                        sourceDataTable = (DataTable)DataSource;
                        // Without a sort, rows are read straight from the caller's table. Nothing
                        // in this method writes to that table.
                        tmpDataTable = sourceDataTable.Clone();
                    }
                    else if (DataSource.GetType() == typeof(DataSet))
                    {
                        // A DataSet needs TableName to pick the table, and an empty name is
                        // refused before any lookup. No table is ever chosen by position.
                        if (TableName == "")
                        {
                            throw new eDocuToolDataBinderException("データソースがDataSetの場合、TableNameを指定してください。");
                            //単一データテーブルをデータセットのもった場合。
                        }
                        else
                        {
                            try
                            {
                                // The string indexer of DataTableCollection yields null for a name
                                // the DataSet lacks. Clone then throws, and the catch reports that
                                // as an invalid TableName.
                                sourceDataTable = ((DataSet)DataSource).Tables[TableName];
                                tmpDataTable = sourceDataTable.Clone();
                            }
                            catch
                            {
                                throw new eDocuToolDataBinderException("TableNameが不正です。");
                                //単一データテーブルをデータセットのもった場合。
                            }
                        }
                    }
                    else
                    {
                        throw new eDocuToolDataBinderException("データソースは、DataSetまたはDataTableを設定してください。");
                    }

                    //データソートの実行
                    if (SortConditionString != "")
                    {
                        try
                        {
                            // Select with an empty filter returns every row, ordered by the
                            // ADO.NET sort expression, for example "Dept ASC, No DESC". Each row
                            // is imported into the clone, so the caller's table keeps its own row
                            // order.
                            DataRow[] dataRows = sourceDataTable.Select("", SortConditionString);
                            for (int i = 0; i < dataRows.Length; i++)
                            {
                                // ImportRow copies each row's values and state into tmpDataTable.
                                // Because tmpDataTable came from Clone, the column names and order
                                // match the source exactly.
                                tmpDataTable.ImportRow(dataRows[i]);//shallow copy
                            }
                            // From here on, every read in this method goes to the sorted copy
                            // instead of the caller's table.
                            sourceDataTable = tmpDataTable;//tmpのを差し替える
                        }
                        catch
                        {
                            // A malformed expression or an unknown column name raises inside
                            // Select. Whatever the cause, it is reported with this one message.
                            throw new eDocuToolDataBinderException("SortConditionStringの条件が不正です。");
                        }
                    }


                    //------------------------------
                    //帳票印刷のメイン処理
                    //------------------------------
                    try
                    {
                        // Engine order: open the template, select the sheet, then add pages and
                        // write fields row by row. saveSheet and endPage at the end of this try
                        // close the sequence. Everything in the try is wrapped by the catch at its
                        // end.
                        edoc.startPage(sourceXlsxFileName);
                        edoc.selectSheet(sourceXlsxSheetName);
                        // Page-break keys are the comma-separated column names, taken as written
                        // with no trimming, so "Dept, Sec" looks for a column named " Sec". An
                        // empty ChangingPageConditionString splits into one empty key. That key
                        // matches no column, so both arrays keep null in its slot.
                        string[] sK = ChangingPageConditionString.Split(new char[] { ',' });
                        // sB holds the key values of the page being filled, and sP holds those of
                        // the current row. Both are indexed slot for slot with sK.
                        String[] sP = new string[sK.Length];
                        String[] sB = new string[sK.Length];
                        //データを順次処理する
                        for (int row = 0; row < sourceDataTable.Rows.Count; row++)
                        {
                            // The first row opens the first page unconditionally, records its key
                            // values as the baseline and resets the per-page state. With no rows
                            // the loop body never runs: no page is added and PageCount stays 0.
                            if (row == 0)//1行目は改ページの必要なしでヘッダ部より順番に行進する
                            {
                                #region 最初の1件はkeyを格納する
                                // Every column is checked against every key. A key that names no
                                // column leaves its slot null in sB: with keys "Dept,Sec" and only
                                // a Dept column, slot 1 stays null in both arrays and so never
                                // differs.
                                for (int col = 0; col < sourceDataTable.Columns.Count; col++)
                                {
                                    for (int sIndex = 0; sIndex < sK.Length; sIndex++)
                                    {
                                        if (sourceDataTable.Columns[col].ColumnName == sK[sIndex])
                                        {
                                            // A key cell whose text is empty, DBNull included, is
                                            // not stored and the slot keeps its earlier value. A
                                            // blank key therefore never starts a page by itself.
                                            if (sourceDataTable.Rows[row][sourceDataTable.Columns[col].ColumnName].ToString() != "")
                                            {
                                                sB[sIndex] = sourceDataTable.Rows[row][sourceDataTable.Columns[col].ColumnName].ToString();
                                            }
                                        }
                                    }
                                }
                                #endregion
                                //AddPageを行う
                                edoc.setAddPage();
                                // PageCount rises once for each setAddPage call in this loop, so
                                // it equals the number of pages started.
                                PageCount++;
                                // With the counter back at 0, the first row of the page binds at 0
                                // and the next row binds at 1. That second row is the one that
                                // fills the per-page success list.
                                counterOfPages = 0;
                                // The per-page lists restart with each page, so the per-page
                                // filter of every page is built only from that page's own rows.
                                PageSuccessBindingColumns.Clear();//バインド情報をクリア
                                PageFailureBindingColumns.Clear();//バインド情報をクリア
                            }
                            else
                            {
                                //改ページ判定を行う(変更件数、値の変更)
                                bool AddPageFlag = false;
                                // Three paging modes follow. The first uses row count and keys
                                // together, the second row count alone, and the third keys alone.
                                // With ChangingPageRowCount 0 or negative and no keys, every row
                                // lands on the first page.
                                if (ChangingPageRowCount > 0)
                                {
                                    if (ChangingPageConditionString != "")
                                    {
                                        // Set when a key change has already started a new page on
                                        // this row. The row-count test below is then skipped for
                                        // the row.
                                        bool KeyAddPageFlag = false;//ForEachBreak orAnd
                                        #region どちらも設定されている場合
                                        // Reads this row's key values into sP, using the same rule
                                        // as the first row: a blank value keeps the slot's earlier
                                        // value.
                                        for (int col = 0; col < sourceDataTable.Columns.Count; col++)
                                        {
                                            for (int sIndex = 0; sIndex < sK.Length; sIndex++)
                                            {
                                                if (sourceDataTable.Columns[col].ColumnName == sK[sIndex])
                                                {
                                                    if (sourceDataTable.Rows[row][sourceDataTable.Columns[col].ColumnName].ToString() != "")
                                                    {
                                                        sP[sIndex] = sourceDataTable.Rows[row][sourceDataTable.Columns[col].ColumnName].ToString();
                                                    }
                                                }
                                            }
                                        }
                                        if (AddPageFlag == false)
                                        {
                                            // Keys are compared as strings by value, slot by slot,
                                            // and the first difference breaks the page. Example,
                                            // key Dept over rows A, A, B: row 1 reads A, which
                                            // equals the baseline, so there is no break. Row 2
                                            // reads B, which differs, so the columns are cleared,
                                            // a page is added and B becomes the new baseline.
                                            for (int keyIndex = 0; keyIndex < sP.Length; keyIndex++)
                                            {
                                                if (sP[keyIndex] != sB[keyIndex])
                                                {
                                                    // Before a new page starts, each column of the table
                                                    // is handed to the engine once. It goes to
                                                    // setRowHiddenAll when ClearRowHidden is on and the
                                                    // column is listed in RowHiddenString, and to
                                                    // setFieldDataClear otherwise. The same pass runs at
                                                    // every page break and once more after the last row.
                                                    for (int col = 0; col < sourceDataTable.Columns.Count; col++)
                                                    {
                                                        bool IsRowHideFlag = false;
                                                        // RowHiddenString is split on commas with no
                                                        // trimming and matched against exact column names.
                                                        // Left empty, it yields one empty entry, so every
                                                        // column goes to setFieldDataClear.
                                                        string[] hiddenColumns = RowHiddenString.Split(new char[] { ',' });//行表示列
                                                        for (int sIndex = 0; sIndex < hiddenColumns.Length; sIndex++)
                                                        {
                                                            if (hiddenColumns[sIndex] == sourceDataTable.Columns[col].ColumnName)
                                                            {
                                                                IsRowHideFlag = true;
                                                                break;
                                                            }
                                                        }
                                                        // ClearRowHidden has no effect on a column that
                                                        // RowHiddenString does not list. A listed column is
                                                        // treated like the rest when ClearRowHidden is off.
                                                        if (ClearRowHidden && IsRowHideFlag == true)
                                                        {
                                                            edoc.setRowHiddenAll(sourceDataTable.Columns[col].ColumnName);
                                                        }
                                                        else
                                                        {
                                                            edoc.setFieldDataClear(sourceDataTable.Columns[col].ColumnName);
                                                        }
                                                    }
                                                    // The page is added only after the pass over every
                                                    // column, so the clear or hide calls act on the page
                                                    // being left.
                                                    edoc.setAddPage();
                                                    PageCount++;
                                                    counterOfPages = 0;
                                                    PageSuccessBindingColumns.Clear();//バインド情報をクリア
                                                    PageFailureBindingColumns.Clear();//バインド情報をクリア
                                                    // After a break, the current keys become the
                                                    // baseline. The copy after the loop does the same
                                                    // when nothing changed, so sB ends each row equal to
                                                    // sP.
                                                    sP.CopyTo(sB, 0);
                                                    KeyAddPageFlag = true;
                                                    break;
                                                }
                                            }

                                            sP.CopyTo(sB, 0);
                                        }
                                        if (KeyAddPageFlag == false)
                                        {
                                            // Row-count break in the combined mode, tested only
                                            // when no key change has broken the page on this row.
                                            // With ChangingPageRowCount 2 and keys A, A, A, B, the
                                            // third A starts a page by count and B starts another
                                            // by key. The counter restarts at each break.
                                            if (counterOfPages == ChangingPageRowCount)
                                            {
                                                //行非表示モードの場合、ここで削除する
                                                for (int col = 0; col < sourceDataTable.Columns.Count; col++)
                                                {
                                                    bool IsRowHideFlag = false;
                                                    string[] hiddenColumns = RowHiddenString.Split(new char[] { ',' });//行表示列
                                                    for (int sIndex = 0; sIndex < hiddenColumns.Length; sIndex++)
                                                    {
                                                        if (hiddenColumns[sIndex] == sourceDataTable.Columns[col].ColumnName)
                                                        {
                                                            IsRowHideFlag = true;
                                                            break;
                                                        }
                                                    }
                                                    if (ClearRowHidden && IsRowHideFlag == true)
                                                    {
                                                        edoc.setRowHiddenAll(sourceDataTable.Columns[col].ColumnName);
                                                    }
                                                    else
                                                    {
                                                        edoc.setFieldDataClear(sourceDataTable.Columns[col].ColumnName);
                                                    }
                                                }
                                                edoc.setAddPage();
                                                AddPageFlag = true;
                                                PageCount++;
                                                counterOfPages = 0;
                                                PageSuccessBindingColumns.Clear();//バインド情報をクリア
                                                PageFailureBindingColumns.Clear();//バインド情報をクリア
                                            }
                                        }
                                        #endregion
                                    }
                                    else
                                    {//最大枚数の場合
                                        // Row-count mode alone: a page is added each time
                                        // ChangingPageRowCount rows have been bound since the last
                                        // break. For example, 5 rows with a count of 2 give pages
                                        // of 2, 2 and 1 rows, and PageCount ends at 3.
                                        if (counterOfPages == ChangingPageRowCount)
                                        {
                                            //行非表示モードの場合、ここで削除する
                                            for (int col = 0; col < sourceDataTable.Columns.Count; col++)
                                            {
                                                bool IsRowHideFlag = false;
                                                string[] hiddenColumns = RowHiddenString.Split(new char[] { ',' });//行表示列
                                                for (int sIndex = 0; sIndex < hiddenColumns.Length; sIndex++)
                                                {
                                                    if (hiddenColumns[sIndex] == sourceDataTable.Columns[col].ColumnName)
                                                    {
                                                        IsRowHideFlag = true;
                                                        break;
                                                    }
                                                }
                                                if (ClearRowHidden && IsRowHideFlag == true)
                                                {
                                                    edoc.setRowHiddenAll(sourceDataTable.Columns[col].ColumnName);
                                                }
                                                else
                                                {
                                                    edoc.setFieldDataClear(sourceDataTable.Columns[col].ColumnName);
                                                }
                                            }
                                            edoc.setAddPage();
                                            AddPageFlag = true;
                                            PageCount++;
                                            counterOfPages = 0;
                                            PageSuccessBindingColumns.Clear();//バインド情報をクリア
                                            PageFailureBindingColumns.Clear();//バインド情報をクリア
                                        }
                                    }
                                }
                                else if (ChangingPageConditionString != "")
                                {
                                    // Key-only mode, reached when ChangingPageRowCount is 0 or
                                    // negative. It runs the same read, compare and copy steps as
                                    // the combined mode but has no row limit, so a long run of one
                                    // key value stays on a single page.
                                    for (int col = 0; col < sourceDataTable.Columns.Count; col++)
                                    {
                                        for (int sIndex = 0; sIndex < sK.Length; sIndex++)
                                        {
                                            if (sourceDataTable.Columns[col].ColumnName == sK[sIndex])
                                            {
                                                if (sourceDataTable.Rows[row][sourceDataTable.Columns[col].ColumnName].ToString() != "")
                                                {
                                                    sP[sIndex] = sourceDataTable.Rows[row][sourceDataTable.Columns[col].ColumnName].ToString();
                                                }
                                            }
                                        }
                                    }
                                    if (AddPageFlag == false)
                                    {
                                        for (int keyIndex = 0; keyIndex < sP.Length; keyIndex++)
                                        {
                                            // The first differing slot starts the page and the
                                            // remaining slots are not compared for this row. With
                                            // keys "Dept,Sec", a change in Sec alone also starts a
                                            // page.
                                            if (sP[keyIndex] != sB[keyIndex])
                                            {
                                                for (int col = 0; col < sourceDataTable.Columns.Count; col++)
                                                {
                                                    bool IsRowHideFlag = false;
                                                    string[] hiddenColumns = RowHiddenString.Split(new char[] { ',' });//行表示列
                                                    for (int sIndex = 0; sIndex < hiddenColumns.Length; sIndex++)
                                                    {
                                                        if (hiddenColumns[sIndex] == sourceDataTable.Columns[col].ColumnName)
                                                        {
                                                            IsRowHideFlag = true;
                                                            break;
                                                        }
                                                    }
                                                    if (ClearRowHidden && IsRowHideFlag == true)
                                                    {
                                                        edoc.setRowHiddenAll(sourceDataTable.Columns[col].ColumnName);
                                                    }
                                                    else
                                                    {
                                                        edoc.setFieldDataClear(sourceDataTable.Columns[col].ColumnName);
                                                    }
                                                }
                                                edoc.setAddPage();
                                                PageCount++;
                                                counterOfPages = 0;
                                                PageSuccessBindingColumns.Clear();//バインド情報をクリア
                                                PageFailureBindingColumns.Clear();//バインド情報をクリア
                                                sP.CopyTo(sB, 0);
                                                break;
                                            }
                                        }
                                        sP.CopyTo(sB, 0);
                                    }
                                }
                            }


                            //印刷データの設定
                            for (int col = 0; col < sourceDataTable.Columns.Count; col++)
                            {
                                // blnWriteOK records that some mode has written this cell, and
                                // each later mode is tried only while it is false. The filter
                                // below lets every column through when OmissionBindingColumns is
                                // false. When it is true, rows after the first process only
                                // columns that succeeded on row 0.
                                bool blnWriteOK = false;
                                //エラー無視切替
                                if (SuccessBindingColumns.IndexOf(sourceDataTable.Columns[col].ColumnName) > -1 //エラーにならなかったものを走査
                                    || row == 0//1行目は必ずデータソースとテンプレートを走査
                                    || OmissionBindingColumns == false)//エラー無視オプションが適応外
                                {
                                    // 帳票雛型にあるテキストカラムが明細のデータレコードセットに無いと
                                    // そのカラム以下のセルにはデータバインドしない問題の対策
                                    if (PageSuccessBindingColumns.IndexOf(sourceDataTable.Columns[col].ColumnName) > -1 ||
                                        counterOfPages < 2)   // 2ページ以内は常に
                                    {
                                        // Field writes sit behind a second, per-page filter. The
                                        // first two rows after a break (counter 0 and 1) try every
                                        // column. Later rows on that page try only the columns
                                        // recorded as successful on the row bound at counter 1.
                                        // The text, shape, WordArt, SmartArt, image, link and
                                        // header/footer modes are outside this filter.
                                        if (FieldDataBinding)
                                        {//フィールドにデータバインドを行う場合
                                            if (blnWriteOK == false)
                                            {//テキスト設定で成功した場合は何もしない
                                                // The chain picks a write by the column's declared
                                                // DataType, not by the cell value. String, Char and
                                                // Boolean are written as text, DateTime as a
                                                // DateTime, and numeric types as a decimal. A typed
                                                // write that returns false leaves blnWriteOK false,
                                                // so the catch-all at the end retries the same cell
                                                // as text.
                                                if (sourceDataTable.Columns[col].DataType == typeof(System.String)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString()); }
                                            }
                                            //設定対象邸データ型は文字型の場合true
                                            if (blnWriteOK == false)
                                            {
                                                // Char cells are written as their single character,
                                                // and DBNull as an empty string.
                                                if (sourceDataTable.Columns[col].DataType == typeof(System.Char)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString()); }
                                            }
                                            //日付型はの場合true
                                            if (blnWriteOK == false)
                                            {
                                                // Dates reach setFieldData as DateTime values, not
                                                // as text. LineControl's footer is the path that
                                                // writes date text instead.
                                                if (sourceDataTable.Columns[col].DataType == typeof(System.DateTime))
                                                {
                                                    // A null or a DateTime equal to DateTime(0),
                                                    // which is 0001-01-01 00:00, is written as an
                                                    // empty string instead of a date.
                                                    if (sourceDataTable.Rows[row][col] == DBNull.Value || Convert.ToDateTime(sourceDataTable.Rows[row][col]) == new DateTime(0))
                                                    {
                                                        blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, "");
                                                    }
                                                    else
                                                    {
                                                        // Convert.ToDateTime unboxes the stored DateTime; it
                                                        // runs twice for each dated cell, once in the zero
                                                        // test and once for this write.
                                                        blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, Convert.ToDateTime(sourceDataTable.Rows[row][col]));
                                                    }
                                                }
                                            }
                                            //論理値はの場合true
                                            if (blnWriteOK == false)
                                            {
                                                // Boolean cells are written as "True" or "False",
                                                // and DBNull as an empty string.
                                                if (sourceDataTable.Columns[col].DataType == typeof(System.Boolean)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString()); }
                                            }
                                            //数値型(2ケタ以上）の場合
                                            if (blnWriteOK == false)
                                            {
                                                // Numeric cells go through dbNullChange mode 1 with
                                                // returnZero true and then through blankZero, so
                                                // DBNull prints as 0 and Int64 1234 is sent as
                                                // 1234m. If blankZero throws, the outer catch ends
                                                // the whole DataBind.
                                                if (sourceDataTable.Columns[col].DataType == typeof(System.Decimal)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                                //'数値型(2ケタ未満）の場合
                                            }
                                            if (blnWriteOK == false)
                                            {
                                                // Int16 through Double take the same path as
                                                // Decimal. The order of these tests does not matter,
                                                // because a column has exactly one DataType.
                                                if (sourceDataTable.Columns[col].DataType == typeof(System.Int16)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                            }
                                            if (blnWriteOK == false)
                                            {
                                                // UInt16, UInt32 and UInt64 all fit in a decimal, so
                                                // these columns cannot overflow in blankZero.
                                                if (sourceDataTable.Columns[col].DataType == typeof(System.UInt16)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                            }
                                            if (blnWriteOK == false)
                                            {
                                                if (sourceDataTable.Columns[col].DataType == typeof(System.Int32)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                            }
                                            if (blnWriteOK == false)
                                            {
                                                if (sourceDataTable.Columns[col].DataType == typeof(System.UInt32)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                            }
                                            if (blnWriteOK == false)
                                            {
                                                if (sourceDataTable.Columns[col].DataType == typeof(System.Int64)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                            }
                                            if (blnWriteOK == false)
                                            {
                                                if (sourceDataTable.Columns[col].DataType == typeof(System.UInt64)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                            }
                                            if (blnWriteOK == false)
                                            {
                                                // Single and Double can hold NaN, infinity or values
                                                // above about 7.9e28, none of which a decimal can
                                                // represent. Such a cell makes blankZero throw and
                                                // stops the run.
                                                if (sourceDataTable.Columns[col].DataType == typeof(System.Single)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                            }
                                            if (blnWriteOK == false)
                                            {
                                                if (sourceDataTable.Columns[col].DataType == typeof(System.Double)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                            }
                                            //その他
                                            try
                                            {
                                                // Catch-all: a DataType not listed above, such as
                                                // Guid, is written as ToString text, and so is any
                                                // typed write that returned false. An exception from
                                                // this write is swallowed and the cell counts as a
                                                // field failure. Exceptions from the typed writes
                                                // above are not caught here and end DataBind.
                                                if (blnWriteOK == false)
                                                {
                                                    blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString());
                                                }
                                            }
                                            catch
                                            {
                                                //その他の場合は書き込みしない
                                            }
                                            // Field counters are kept per cell, not per record.
                                            // Ten rows over four columns add up to 40 across the
                                            // two field counters, less any cells the filters above
                                            // skipped.
                                            if (blnWriteOK)
                                            {//成功
                                                FieldDataBindSuccessCount++;
                                            }
                                            else
                                            {
                                                FieldDataBindFailureCount++;
                                            }

                                        }
                                    }
                                    // Text binding is tried only when the field write did not
                                    // succeed. The text counters still follow blnWriteOK, so a
                                    // cell already written as a field also counts as a text
                                    // success.
                                    if (TextDataBinding)
                                    {//テキストにデータバインドを行う場合
                                        if (blnWriteOK == false)
                                        {//フィールド設定で成功した場合は何もしない
                                            blnWriteOK = edoc.setTextData(sourceDataTable.Columns[col].ColumnName, dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString());
                                        }
                                        if (blnWriteOK)
                                        {//成功
                                            TextDataBindSuccessCount++;
                                        }
                                        else
                                        {
                                            TextDataBindFailureCount++;
                                        }
                                    }
                                    // Shape text receives the cell as text and is tried only for
                                    // cells that the field and text modes left unwritten. Its
                                    // counters move for every cell that passes the omission filter
                                    // while this mode is on.
                                    if (ShapeTextDataBinding)
                                    {//図形テキストにデータバインドを行う場合
                                        if (blnWriteOK == false)
                                        {//フィールド設定で成功した場合は何もしない
                                            blnWriteOK = edoc.setShapeTextData(sourceDataTable.Columns[col].ColumnName, dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString());
                                        }
                                        if (blnWriteOK)
                                        {//成功
                                            ShapeTextDataBindSuccessCount++;
                                        }
                                        else
                                        {
                                            ShapeTextDataBindFailureCount++;
                                        }
                                    }
                                    // WordArt comes after shape text, so a cell already written as
                                    // shape text is not offered here, yet it still counts as a
                                    // WordArt success.
                                    if (WordArtTextDataBinding)
                                    {//ワードアートにデータバインドを行う場合
                                        if (blnWriteOK == false)
                                        {//フィールド設定で成功した場合は何もしない
                                            blnWriteOK = edoc.setWordArtTextData(sourceDataTable.Columns[col].ColumnName, dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString());
                                        }
                                        if (blnWriteOK)
                                        {//成功
                                            WordArtTextDataBindSuccessCount++;
                                        }
                                        else
                                        {
                                            WordArtTextDataBindFailureCount++;
                                        }
                                    }
                                    // SmartArt comes last among the text modes. With shape,
                                    // WordArt and SmartArt all on, a cell that no mode writes adds
                                    // one failure to each of their three counters.
                                    if (SmartArtTextDataBinding)
                                    {//SmartArtにデータバインドを行う場合
                                        if (blnWriteOK == false)
                                        {//フィールド設定で成功した場合は何もしない
                                            blnWriteOK = edoc.setSmartArtTextData(sourceDataTable.Columns[col].ColumnName, dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString());
                                        }
                                        if (blnWriteOK)
                                        {//成功
                                            SmartArtTextDataBindSuccessCount++;
                                        }
                                        else
                                        {
                                            SmartArtTextDataBindFailureCount++;
                                        }
                                    }

                                    // Image cells hold a file path. An empty or DBNull cell is
                                    // skipped, and a path goes to setPicData only when the file
                                    // exists. A path that FileInfo rejects, for example one with
                                    // illegal characters, throws inside the try; the exception is
                                    // swallowed and the cell counts as an image failure.
                                    if (ImageDataBinding)
                                    {//画像にデータバインドを行う場合

                                        if (blnWriteOK == false)
                                        {//フィールド設定で成功した場合は何もしない


                                            if (dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString() != "")
                                            {
                                                try
                                                {
                                                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString());
                                                    if (fileInfo.Exists)
                                                    {
                                                        // setPicData receives FullName, so a relative path
                                                        // in the cell is resolved against the process's
                                                        // current directory.
                                                        blnWriteOK = edoc.setPicData(sourceDataTable.Columns[col].ColumnName, fileInfo.FullName);
                                                    }
                                                }
                                                catch (Exception)
                                                {

                                                }
                                            }
                                        }
                                        // The image counters follow blnWriteOK like the others, so
                                        // a cell written by an earlier mode counts as an image
                                        // success even though no picture was placed.
                                        if (blnWriteOK)
                                        {//成功

                                            ImageDataBindSuccessCount++;
                                        }
                                        else
                                        {

                                            ImageDataBindFailureCount++;
                                        }
                                    }

                                    // The link URL and header/footer modes keep the same
                                    // precedence but have no counters of their own. Their result
                                    // feeds only SuccessCount and FailureCount below.
                                    if (LinkURLDataBinding)
                                    {//LinkURLにデータバインドを行う場合
                                        if (blnWriteOK == false)
                                        {//フィールド設定で成功した場合は何もしない
                                            blnWriteOK = edoc.setLinkURLData(sourceDataTable.Columns[col].ColumnName, dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString());
                                        }
                                    }
                                    //ヘッダ／フッタのバインディング
                                    if (headerFooterBinding)
                                    {//ヘッダ／フッタにデータバインドを行う場合
                                        if (blnWriteOK == false)
                                        {//フィールド設定で成功した場合は何もしない
                                            // Header/footer text comes last, so it is tried only
                                            // for cells that every earlier enabled mode failed to
                                            // write.
                                            blnWriteOK = edoc.setHeaderFooterTextData(sourceDataTable.Columns[col].ColumnName, dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString());
                                        }
                                    }
                                    // Each cell adds one to SuccessCount or to FailureCount. On
                                    // row 0 the column name also goes into SuccessBindingColumns
                                    // or FailureBindingColumns, the lists read by the omission
                                    // filter. On the row bound at counter 1 it goes into the
                                    // per-page lists read by the per-page filter.
                                    if (blnWriteOK)
                                    {
                                        SuccessCount++;
                                        // Only row 0 feeds these public lists. With
                                        // OmissionBindingColumns on, a column whose row-0 write
                                        // failed is skipped on every later row, whatever those
                                        // rows contain.
                                        if (row == 0)
                                        {
                                            //画像が入っているケースもあり、1の場合登録する
                                            SuccessBindingColumns.Add(sourceDataTable.Columns[col].ColumnName);//行ごとに変わることがあるため、１行目のバインド名を記録しておく
                                        }
                                        // counterOfPages is 1 while the second row of a page is
                                        // bound. That row decides which columns the later rows on
                                        // the page may write as fields.
                                        if (counterOfPages == 1)
                                        {
                                            PageSuccessBindingColumns.Add(sourceDataTable.Columns[col].ColumnName);//改ページ後の明細件数１件目で記録しておく
                                        }
                                    }
                                    else
                                    {
                                        FailureCount++;
                                        if (row == 0)
                                        {
                                            FailureBindingColumns.Add(sourceDataTable.Columns[col].ColumnName);//行ごとに変わることがあるため、１行目のバインド名を記録しておく
                                        }
                                        if (counterOfPages == 1)
                                        {
                                            PageFailureBindingColumns.Add(sourceDataTable.Columns[col].ColumnName);//改ページ後の明細件数１件目で記録しておく
                                        }
                                    }
                                }
                            }
                            // The counter rises after every row, including rows whose columns were
                            // all filtered out, so the row-count break counts rows, not written
                            // cells.
                            counterOfPages++;
                        }//行を繰り返す


                        //行の表示／非表示モードの場合、ここで削除する
                        for (int col = 0; col < sourceDataTable.Columns.Count; col++)
                        {
                            // Final pass after the last row: the same hide-or-clear call per
                            // column as at a page break, so the last page is handled like the
                            // earlier ones. It also runs when the table has no rows.
                            bool IsRowHideFlag = false;
                            string[] hiddenColumns = RowHiddenString.Split(new char[] { ',' });//行表示列
                            for (int sIndex = 0; sIndex < hiddenColumns.Length; sIndex++)
                            {
                                if (hiddenColumns[sIndex] == sourceDataTable.Columns[col].ColumnName)
                                {
                                    IsRowHideFlag = true;
                                    break;
                                }
                            }
                            if (ClearRowHidden && IsRowHideFlag == true)
                            {
                                edoc.setRowHiddenAll(sourceDataTable.Columns[col].ColumnName);
                            }
                            else
                            {
                                edoc.setFieldDataClear(sourceDataTable.Columns[col].ColumnName);
                            }
                        }
                        // The sheet is saved under the template sheet name and the workbook is
                        // written by endPage. outputXlsxFileName is then replaced by the engine's
                        // OutFilePath, so callers should read it after DataBind to get the path
                        // actually written.
                        edoc.saveSheet(sourceXlsxSheetName);
                        edoc.endPage(outputXlsxFileName);
                        outputXlsxFileName = edoc.OutFilePath;
                        // Copied only after a run that completes. A run that throws leaves the
                        // earlier value of row_break_max_over in place.
                        row_break_max_over = edoc.row_break_max_over;
                    }
                    catch (System.Exception ex)
                    {
                        // Every exception in the main block, including binder exceptions raised by
                        // blankZero, is rewrapped with only its message. The inner exception type
                        // and its stack trace are not passed on.
                        throw new eDocuToolDataBinderException(ex.Message);
                    }
                }

                /// <summary>
                /// DataTableのソートを行います。書式 Select文のWHERE句の書式(ADO.NET)。例 行Index 降順
                /// </summary>
                /// <param name="sourceDataTable"></param>
                /// <param name="SortConditionString"></param>
                /// <returns>ソート済みのDataTable</returns>
                public System.Data.DataTable dtSort(System.Data.DataTable sourceDataTable, string SortConditionString)
                {
                    // Public helper that returns a new, sorted table and leaves its argument
                    // unchanged. It uses only its parameter, not the SortConditionString field.
                    // For example, "Amount DESC" over amounts 3, 9, 5 returns rows in the order 9,
                    // 5, 3.
                    if (SortConditionString != "")
                    {
                        try
                        {
                            // Select with an empty filter keeps every row. A null table or a
                            // malformed expression throws inside the try and is reported with the
                            // sort message.
                            DataRow[] dataRows = sourceDataTable.Select("", SortConditionString);
                            System.Data.DataTable tmpDataTable = new System.Data.DataTable();
                            tmpDataTable = sourceDataTable.Clone();
                            for (int i = 0; i < dataRows.Length; i++)
                            {
                                tmpDataTable.ImportRow(dataRows[i]);//shallow copy
                            }
                            // The returned table belongs to no DataSet and holds its own DataRow
                            // objects, so changing it does not alter the argument.
                            return tmpDataTable;
                        }
                        catch
                        {
                            throw new eDocuToolDataBinderException("SortConditionStringの条件が不正です。");
                        }
                    }
                    else
                    {
                        // Here an empty sort string is an error, whereas DataBind simply skips
                        // sorting when the field is empty.
                        throw new eDocuToolDataBinderException("SortConditionStringの条件が不正です。");
                    }
                }

            }


            /// <summary>
            /// 明細制ページを生成します。
            /// </summary>
            public class LineControl
            {
                //ヘッダ空フッタ用のデータソースセット

                /// <summary>
                /// ヘッダ部にデータバインドを行いたい場合に設定します。
                /// </summary>
                public object HeaderDataSource;
                /// <summary>
                /// 明細部にバインドを行いたい場合に設定します。
                /// </summary>
                public object DetailDataSource;

                /// <summary>
                /// フッタ部にデータバインドを行いたい場合に設定します。
                /// </summary>
                public object FooterDataSource;

                //------------------------------
                private decimal blankZero(object value)
                {
                    // Same conversion as PageControl.blankZero: empty text becomes 0 and anything
                    // else goes through Convert.ToDecimal. Any conversion failure is reported
                    // under one fixed message.
                    if (value.ToString() == "")
                    {
                        return 0;
                    }
                    else
                    {
                        try
                        {
                            return Convert.ToDecimal(value);
                        }
                        catch
                        {
                            throw new eDocuToolDataBinderException("文字列を数値に変換できませんでした。");
                        }
                    }
                }
                //------------------------------
                private object dbNullChange(object value, int mode,bool returnZero)
                {
                    // Same DBNull mapping as PageControl. LineControl's callers pass mode 1 with
                    // returnZero true for numbers and mode 0 for everything else.
                    if (mode == 1)
                    {
                        //数値型
                        if (value.GetType() == typeof(System.DBNull))
                        {
                            if (returnZero)
                            {
                                return 0m;
                            }
                            else
                            {
                                return "";
                            }
                        }
                        else
                        {
                            return value;
                        }
                    }
                    else
                    {
                        //文字型
                        if (value.GetType() == typeof(System.DBNull))
                        {
                            return "";
                        }
                        else
                        {
                            return value;
                        }
                    }
                }
                //------------------------------


                eDocutool.Excel edoc = new eDocutool.Excel();


                /// <summary>
                /// 帳票雛型のxlsxファイルを設定します。
                /// </summary>
                public string sourceXlsxFileName = "";

                /// <summary>
                /// 帳票雛型シート名を設定します。
                /// </summary>
                public string sourceXlsxSheetName = "";

                /// <summary>
                /// 帳票出力ファイル名を設定します。
                /// </summary>
                public string outputXlsxFileName = "";

                //明細部制御

                /// <summary>
                /// DetailDataSourceを設定した場合の、明細開始位置を設定します。
                /// </summary>
                public int startDetailRow = 0;

                /// <summary>
                /// DetailDataSourceを設定した場合、明細行の終了位置を設定します。
                /// </summary>
                public int endDetailRow = 0;


                /// <summary>
                /// ソート条件を設定します。
                /// </summary>
                public string SortConditionString = "";

                /// <summary>
                /// ヘッダ部バインド対象のDataSetを設定したときのみ指定してください。シートと同じ名前のテーブル名にします。
                /// </summary>
                public string HeaderTableName = "";

                /// <summary>
                /// 明細部バインド対象のDataSetを設定したときのみ指定してください。シートと同じ名前のテーブル名にします。
                /// </summary>
                public string DetailTableName = "";

                /// <summary>
                /// フッタ部バインド対象のDataSetを設定したときのみ指定してください。シートと同じ名前のテーブル名にします。
                /// </summary>
                public string FooterTableName = "";

                /// <summary>
                /// フィールドのバインディングモードを設定します。
                /// </summary>
                public bool FieldDataBinding = true;

                /// <summary>
                /// テキストのバインディングモードを設定します。
                /// </summary>
                public bool TextDataBinding = false;


                /// <summary>
                /// 帳票雛型で指定されている列がデータベースには存在しない場合でもエラーにはしないモードを設定します。
                /// </summary>
                public bool OmissionBindingColumns = false;


                /// <summary>
                /// 成功した帳票印刷レコード件数を返します。
                /// </summary>
                public int SuccessCount = 0;

                /// <summary>
                /// 失敗した帳票印刷レコード件数を返します。
                /// </summary>
                public int FailureCount = 0;


                /// <summary>
                /// フィールドのレコード件数を返します。
                /// </summary>
                public int FieldDataBindSuccessCount = 0;

                /// <summary>
                /// フィールドのレコード件数を返します。
                /// </summary>
                public int FieldDataBindFailureCount = 0;

                /// <summary>
                /// テキストのレコード件数を返します。
                /// </summary>
                public int TextDataBindSuccessCount = 0;

                /// <summary>
                /// テキストのレコード件数を返します。
                /// </summary>
                public int TextDataBindFailureCount = 0;

                /// <summary>
                /// バインド成功したデータソースの列を記録しておく
                /// </summary>
                public System.Collections.ArrayList SuccessBindingColumns = new System.Collections.ArrayList();

                /// <summary>
                /// バインド失敗したデータソースの列を記録しておく
                /// </summary>
                public System.Collections.ArrayList FailureBindingColumns = new System.Collections.ArrayList();


                /// <summary>
                /// 印刷を行います。
                /// </summary>
                public void DataBind()
                {
                    //------------------------------
                    //事前チェック
                    //------------------------------
                    //帳票固有チェック

                    if (sourceXlsxFileName == "")
                    {
                        // The three names are compared only with the empty string, before the
                        // engine is opened. The first empty one throws.
                        throw new eDocuToolDataBinderException("帳票雛型のxlsxファイル名が指定されていません。");
                    }
                    if (sourceXlsxSheetName == "")
                    {
                        throw new eDocuToolDataBinderException("帳票雛型のシート名が指定されていません。");
                    }
                    if (outputXlsxFileName == "")
                    {
                        throw new eDocuToolDataBinderException("帳票出力ファイル名が指定されていません。");
                    }

                    //データソースの指定チェック
                    if (DetailDataSource == null)
                    {
                        // Only the detail source is required. Header and footer sources may stay
                        // null; they are resolved later, inside the main block, after the template
                        // has been opened.
                        throw new eDocuToolDataBinderException("データソースが指定されていません。");
                    }
                    // Both row settings use 0 to mean "not set", so both must be given. No order
                    // or sign check is made here, and the pair goes unchanged to
                    // selectSheetWithWriteLine.
                    if (startDetailRow == 0)
                    {
                        throw new eDocuToolDataBinderException("明細行の開始位置が指定されていません");
                    }
                    if (endDetailRow == 0)
                    {
                        throw new eDocuToolDataBinderException("明細行の終了位置が指定されていません");
                    }

                    //一時テーブルの生成
                    DataTable sourceDataTable = new DataTable();//原本の参照元
                    DataTable tmpDataTable = new DataTable();//原本に当套借りした土台のテーブル

                    // The detail source follows the PageControl rules: an exact DataTable or
                    // DataSet type, and DetailTableName required for a DataSet.
                    if (DetailDataSource.GetType() == typeof(DataTable))
                    {
                        sourceDataTable = (DataTable)DetailDataSource;
                        tmpDataTable = sourceDataTable.Clone();
                    }
                    else if (DetailDataSource.GetType() == typeof(DataSet))
                    {
                        if (DetailTableName == "")
                        {
                            throw new eDocuToolDataBinderException("DetailデータソースがDataSetの場合、TableNameを指定してください。");
                            //単一データテーブルをデータセットのもった場合。
                        }
                        else
                        {
                            try
                            {
                                // A name the DataSet lacks yields null from the indexer. Clone
                                // then throws, and the catch reports it as an invalid
                                // DetailTableName.
                                sourceDataTable = ((DataSet)DetailDataSource).Tables[DetailTableName];
                                tmpDataTable = sourceDataTable.Clone();
                            }
                            catch
                            {
                                throw new eDocuToolDataBinderException("DetailTableNameが不正です。");
                                //単一データテーブルをデータセットのもった場合。
                            }
                        }
                    }
                    else
                    {
                        throw new eDocuToolDataBinderException("Detailデータソースは、DataSetまたはDataTableを設定してください。");
                    }
                    //データソートの実行
                    if (SortConditionString != "")
                    {
                        try
                        {
                            // Only the detail rows are sorted. Header and footer tables are bound
                            // in their own row order.
                            DataRow[] dataRows = sourceDataTable.Select("", SortConditionString);
                            for (int i = 0; i < dataRows.Length; i++)
                            {
                                tmpDataTable.ImportRow(dataRows[i]);//shallow copy
                            }
                            // From here, sourceDataTable is the sorted copy and the caller's
                            // detail table keeps its order.
                            sourceDataTable = tmpDataTable;
                        }
                        catch
                        {
                            throw new eDocuToolDataBinderException("SortConditionStringの条件が不正です。");
                        }
                    }
                    //------------------------------
                    //帳票印刷のメイン処理
                    //------------------------------
                    try
                    {
                        //ダミーでシートを開かせる
                        edoc.startPage(sourceXlsxFileName);
                        //帳票雛型にファイルを開く
                        edoc.selectSheetWithWriteLine(sourceXlsxSheetName, startDetailRow, endDetailRow);
                        //明細繰り返し部分を確定させる
                        edoc.setHeader();
                        //ヘッダにバインドする場合
                        if (HeaderDataSource != null)
                        {
                            // Header binding runs after the engine has opened the template,
                            // selected the sheet with the detail range and called setHeader, and
                            // before the first setAddLine, so these writes come before any detail
                            // line. Errors in the header source are raised inside the try and
                            // reach the caller rewrapped.
                            System.Data.DataTable sourceHeaderDataTable;//HeaderDataTable
                            if (HeaderDataSource.GetType() == typeof(DataTable))
                            {
                                // A header DataTable is bound directly, without copying or
                                // sorting.
                                sourceHeaderDataTable = (DataTable)HeaderDataSource;
                            }
                            else if (HeaderDataSource.GetType() == typeof(DataSet))
                            {
                                if (HeaderTableName == "")
                                {
                                    throw new eDocuToolDataBinderException("HeaderのデータソースがDataSetの場合、HeaderTableNameを指定してください。");
                                    //単一データテーブルをデータセットのもった場合。
                                }
                                else
                                {
                                    try
                                    {
                                        sourceHeaderDataTable = ((DataSet)HeaderDataSource).Tables[HeaderTableName];
                                    }
                                    catch
                                    {
                                        throw new eDocuToolDataBinderException("HeaderTableNameが不正です。");
                                        //単一データテーブルをデータセットのもった場合。
                                    }
                                }
                            }
                            else
                            {
                                throw new eDocuToolDataBinderException("Headerデータソースは、DataSetまたはDataTableを設定してください。");
                            }
                            // Every header row is bound in turn against the same column names.
                            // There is no omission filter here and no column is recorded; a
                            // one-row header table is the plain case.
                            for (int row = 0; row < sourceHeaderDataTable.Rows.Count; row++)
                            {
                                for (int col = 0; col < sourceHeaderDataTable.Columns.Count; col++)
                                {
                                    //印刷データの設定
                                    bool blnWriteOK = false;
                                    if (FieldDataBinding)
                                    {//フィールドにデータバインドを行う場合
                                        if (blnWriteOK == false)
                                        {//テキスト設定で成功した場合は何もしない
                                            // Header type chain: the same order and conversions as
                                            // the detail rows, except for DateTime, which the note
                                            // below covers.
                                            if (sourceHeaderDataTable.Columns[col].DataType == typeof(System.String)) { blnWriteOK = edoc.setFieldData(sourceHeaderDataTable.Columns[col].ColumnName, dbNullChange(sourceHeaderDataTable.Rows[row][col], 0, false).ToString()); }
                                        }
                                        //設定対象邸データ型は文字型の場合true
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceHeaderDataTable.Columns[col].DataType == typeof(System.Char)) { blnWriteOK = edoc.setFieldData(sourceHeaderDataTable.Columns[col].ColumnName, dbNullChange(sourceHeaderDataTable.Rows[row][col], 0, false).ToString()); }
                                        }
                                        //日付型はの場合true
                                        if (blnWriteOK == false)
                                        {
                                            // Unlike the detail rows, header dates are written
                                            // without the DateTime(0) check; a null is blank.
                                            if (sourceHeaderDataTable.Columns[col].DataType == typeof(System.DateTime)) { blnWriteOK = sourceHeaderDataTable.Rows[row][col] == DBNull.Value ? edoc.setFieldData(sourceHeaderDataTable.Columns[col].ColumnName, "") : edoc.setFieldData(sourceHeaderDataTable.Columns[col].ColumnName, Convert.ToDateTime(sourceHeaderDataTable.Rows[row][col])); }
                                        }
                                        //論理値はの場合true
                                        if (blnWriteOK == false)
                                        {
                                            // Boolean header cells are written as "True" or
                                            // "False", and DBNull as an empty string.
                                            if (sourceHeaderDataTable.Columns[col].DataType == typeof(System.Boolean)) { blnWriteOK = edoc.setFieldData(sourceHeaderDataTable.Columns[col].ColumnName, dbNullChange(sourceHeaderDataTable.Rows[row][col], 0, false).ToString()); }
                                        }
                                        //数値型(2ケタ以上）の場合
                                        if (blnWriteOK == false)
                                        {
                                            // Header numbers are sent as decimals through
                                            // blankZero, so a DBNull amount prints as 0 rather
                                            // than blank.
                                            if (sourceHeaderDataTable.Columns[col].DataType == typeof(System.Decimal)) { blnWriteOK = edoc.setFieldData(sourceHeaderDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceHeaderDataTable.Rows[row][col], 1, true))); }
                                            //'数値型(2ケタ未満）の場合
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceHeaderDataTable.Columns[col].DataType == typeof(System.Int16)) { blnWriteOK = edoc.setFieldData(sourceHeaderDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceHeaderDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceHeaderDataTable.Columns[col].DataType == typeof(System.UInt16)) { blnWriteOK = edoc.setFieldData(sourceHeaderDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceHeaderDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceHeaderDataTable.Columns[col].DataType == typeof(System.Int32)) { blnWriteOK = edoc.setFieldData(sourceHeaderDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceHeaderDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceHeaderDataTable.Columns[col].DataType == typeof(System.UInt32)) { blnWriteOK = edoc.setFieldData(sourceHeaderDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceHeaderDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceHeaderDataTable.Columns[col].DataType == typeof(System.Int64)) { blnWriteOK = edoc.setFieldData(sourceHeaderDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceHeaderDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceHeaderDataTable.Columns[col].DataType == typeof(System.UInt64)) { blnWriteOK = edoc.setFieldData(sourceHeaderDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceHeaderDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceHeaderDataTable.Columns[col].DataType == typeof(System.Single)) { blnWriteOK = edoc.setFieldData(sourceHeaderDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceHeaderDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceHeaderDataTable.Columns[col].DataType == typeof(System.Double)) { blnWriteOK = edoc.setFieldData(sourceHeaderDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceHeaderDataTable.Rows[row][col], 1, true))); }
                                        }
                                        //その他
                                        try
                                        {
                                            // Catch-all retry as text, for other types and for
                                            // typed writes that returned false. A throw here is
                                            // swallowed and counted as a failure.
                                            if (blnWriteOK == false)
                                            {
                                                blnWriteOK = edoc.setFieldData(sourceHeaderDataTable.Columns[col].ColumnName, dbNullChange(sourceHeaderDataTable.Rows[row][col], 0, false).ToString());
                                            }
                                        }
                                        catch
                                        {
                                            //その他の場合は書き込みしない
                                        }

                                        // Header cells add to the same field counters as detail
                                        // cells, one count per column per header row.
                                        if (blnWriteOK)
                                        {//成功
                                            FieldDataBindSuccessCount++;
                                        }
                                        else
                                        {
                                            FieldDataBindFailureCount++;
                                        }

                                    }
                                    // Text is attempted when the field write did not succeed. The
                                    // text counters follow blnWriteOK, so a field success also
                                    // counts as a text success.
                                    if (TextDataBinding)
                                    {//テキストにデータバインドを行う場合
                                        if (blnWriteOK == false)
                                        {//フィールド設定で成功した場合は何もしない
                                            blnWriteOK = edoc.setTextData(sourceHeaderDataTable.Columns[col].ColumnName, dbNullChange(sourceHeaderDataTable.Rows[row][col], 0, false).ToString());
                                        }
                                        if (blnWriteOK)
                                        {//成功
                                            TextDataBindSuccessCount++;
                                        }
                                        else
                                        {
                                            TextDataBindFailureCount++;
                                        }
                                    }
                                    // Header cells add to SuccessCount and FailureCount but are
                                    // not recorded in the public column lists.
                                    if (blnWriteOK)
                                    {
                                        SuccessCount++;
                                    }
                                    else
                                    {
                                        FailureCount++;
                                    }
                                }
                            }
                        }
                        //明細部
                        for (int row = 0; row < sourceDataTable.Rows.Count; row++)
                        {
                            //一度明細行にしたがって、書き込みができたら繰り返し部分を確定させる。
                            edoc.setAddLine();

                            //行件数の処理はここまで。
                            for (int col = 0; col < sourceDataTable.Columns.Count; col++)
                            {
                                //印刷データの設定
                                bool blnWriteOK = false;
                                //エラー無視切替
                                if (SuccessBindingColumns.IndexOf(sourceDataTable.Columns[col].ColumnName) > -1 //エラーにならなかったものを走査
                                    || row == 0//1行目は必ずデータソースとテンプレートを走査
                                    || OmissionBindingColumns == false)//エラー無視オプションが適応外
                                {
                                    // Each detail row first calls setAddLine, so 3 detail rows ask
                                    // the engine for 3 lines; an empty detail table adds none and
                                    // the run goes straight from header to footer. The omission
                                    // filter above works as in PageControl. There is no per-page
                                    // filter in this class.
                                    if (FieldDataBinding)
                                    {//フィールドにデータバインドを行う場合
                                        if (blnWriteOK == false)
                                        {//テキスト設定で成功した場合は何もしない
                                            // String detail cells are written as-is, and DBNull as
                                            // an empty string.
                                            if (sourceDataTable.Columns[col].DataType == typeof(System.String)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString()); }
                                        }
                                        //設定対象邸データ型は文字型の場合true
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceDataTable.Columns[col].DataType == typeof(System.Char)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString()); }
                                        }
                                        //日付型はの場合true
                                        if (blnWriteOK == false)
                                        {
                                            // Detail dates: DBNull or DateTime(0) is written as an
                                            // empty string, and any other value as a DateTime. The
                                            // header applies only the DBNull test.
                                            if (sourceDataTable.Columns[col].DataType == typeof(System.DateTime))
                                            {
                                                if(sourceDataTable.Rows[row][col] == DBNull.Value || Convert.ToDateTime(sourceDataTable.Rows[row][col])==new DateTime(0))
                                                {
                                                    blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, "");
                                                }
                                                else
                                                {
                                                    blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, Convert.ToDateTime(sourceDataTable.Rows[row][col]));
                                                }
                                            }
                                        }
                                        //論理値はの場合true
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceDataTable.Columns[col].DataType == typeof(System.Boolean)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString()); }
                                        }
                                        //数値型(2ケタ以上）の場合
                                        if (blnWriteOK == false)
                                        {
                                            // Detail numbers are sent as decimals, so DBNull
                                            // becomes 0 and Int32 250 becomes 250m.
                                            if (sourceDataTable.Columns[col].DataType == typeof(System.Decimal)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                            //'数値型(2ケタ未満）の場合
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceDataTable.Columns[col].DataType == typeof(System.Int16)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceDataTable.Columns[col].DataType == typeof(System.UInt16)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceDataTable.Columns[col].DataType == typeof(System.Int32)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceDataTable.Columns[col].DataType == typeof(System.UInt32)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceDataTable.Columns[col].DataType == typeof(System.Int64)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceDataTable.Columns[col].DataType == typeof(System.UInt64)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceDataTable.Columns[col].DataType == typeof(System.Single)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            // Double detail values convert directly, so 2.5
                                            // becomes 2.5m. NaN or an out-of-range value stops
                                            // DataBind through blankZero's exception.
                                            if (sourceDataTable.Columns[col].DataType == typeof(System.Double)) { blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceDataTable.Rows[row][col], 1, true))); }
                                        }
                                        //その他
                                        try
                                        {
                                            // Catch-all text retry for other types and for typed
                                            // writes that returned false. An exception here only
                                            // marks the cell as failed.
                                            if (blnWriteOK == false)
                                            {
                                                blnWriteOK = edoc.setFieldData(sourceDataTable.Columns[col].ColumnName, dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString());
                                            }
                                        }
                                        catch
                                        {
                                            //その他の場合は書き込みしない
                                        }

                                        // Detail field counters move once per cell that passed the
                                        // omission filter. Skipped columns move no counter at all.
                                        if (blnWriteOK)
                                        {//成功
                                            FieldDataBindSuccessCount++;
                                        }
                                        else
                                        {
                                            FieldDataBindFailureCount++;
                                        }

                                    }
                                    // Text binding for detail cells works as in the header: it is
                                    // tried only when the field write failed, and it is counted by
                                    // blnWriteOK.
                                    if (TextDataBinding)
                                    {//テキストにデータバインドを行う場合
                                        if (blnWriteOK == false)
                                        {//フィールド設定で成功した場合は何もしない
                                            blnWriteOK = edoc.setTextData(sourceDataTable.Columns[col].ColumnName, dbNullChange(sourceDataTable.Rows[row][col], 0, false).ToString());
                                        }
                                        if (blnWriteOK)
                                        {//成功
                                            TextDataBindSuccessCount++;
                                        }
                                        else
                                        {
                                            TextDataBindFailureCount++;
                                        }
                                    }

                                    // Row 0 results fill the lists that the omission filter reads
                                    // for later rows. These are public fields that DataBind does
                                    // not clear, so a second call on the same instance appends to
                                    // them.
                                    if (blnWriteOK)
                                    {
                                        SuccessCount++;
                                        if (row == 0)
                                        {
                                            SuccessBindingColumns.Add(sourceDataTable.Columns[col].ColumnName);//行ごとに変わることがあるため、１行目のバインド名を記録しておく
                                        }
                                    }
                                    else
                                    {
                                        FailureCount++;
                                        if (row == 0)
                                        {
                                            FailureBindingColumns.Add(sourceDataTable.Columns[col].ColumnName);//行ごとに変わることがあるため、１行目のバインド名を記録しておく
                                        }
                                    }
                                }
                            }
                        }//行を繰り返す

                        //フッタバインドがあった場合

                        if (FooterDataSource != null)
                        {

                            // The footer source is resolved like the header's, but only after the
                            // last detail line has been added.
                            System.Data.DataTable sourceFooterDataTable;//FooterDataTable
                            if (FooterDataSource.GetType() == typeof(DataTable))
                            {
                                sourceFooterDataTable = (DataTable)FooterDataSource;
                            }
                            else if (FooterDataSource.GetType() == typeof(DataSet))
                            {
                                if (FooterTableName == "")
                                {
                                    throw new eDocuToolDataBinderException("FooterのデータソースがDataSetの場合、FooterTableNameを指定してください。");
                                    //単一データテーブルをデータセットのもった場合。
                                }
                                else
                                {
                                    try
                                    {
                                        sourceFooterDataTable = ((DataSet)FooterDataSource).Tables[FooterTableName];
                                    }
                                    catch
                                    {
                                        throw new eDocuToolDataBinderException("FooterTableNameが不正です。");
                                        //単一データテーブルをデータセットのもった場合。
                                    }
                                }
                            }
                            else
                            {
                                throw new eDocuToolDataBinderException("Footerデータソースは、DataSetまたはDataTableを設定してください。");
                            }

                            // setFooter comes after the footer table has been resolved and before
                            // any footer write. The else branch below calls it too, so it runs
                            // whether or not footer data is given.
                            edoc.setFooter();


                            for (int row = 0; row < sourceFooterDataTable.Rows.Count; row++)
                            {
                                for (int col = 0; col < sourceFooterDataTable.Columns.Count; col++)
                                {
                                    //印刷データの設定
                                    bool blnWriteOK = false;

                                    if (FieldDataBinding)
                                    {//フィールドにデータバインドを行う場合
                                        if (blnWriteOK == false)
                                        {//テキスト設定で成功した場合は何もしない
                                            if (sourceFooterDataTable.Columns[col].DataType == typeof(System.String)) { blnWriteOK = edoc.setFieldData(sourceFooterDataTable.Columns[col].ColumnName, dbNullChange(sourceFooterDataTable.Rows[row][col], 0, false).ToString()); }
                                        }
                                        //設定対象邸データ型は文字型の場合true
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceFooterDataTable.Columns[col].DataType == typeof(System.Char)) { blnWriteOK = edoc.setFieldData(sourceFooterDataTable.Columns[col].ColumnName, dbNullChange(sourceFooterDataTable.Rows[row][col], 0, false).ToString()); }
                                        }
                                        //日付型はの場合true
                                        if (blnWriteOK == false)
                                        {
                                            // Footer dates differ from header and detail dates.
                                            // They go through dbNullChange and ToString, so a date
                                            // is written as text in the current culture's general
                                            // format, time included, and DBNull as an empty
                                            // string.
                                            if (sourceFooterDataTable.Columns[col].DataType == typeof(System.DateTime)) { blnWriteOK = edoc.setFieldData(sourceFooterDataTable.Columns[col].ColumnName, dbNullChange(sourceFooterDataTable.Rows[row][col], 0, false).ToString()); }
                                        }
                                        //論理値はの場合true
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceFooterDataTable.Columns[col].DataType == typeof(System.Boolean)) { blnWriteOK = edoc.setFieldData(sourceFooterDataTable.Columns[col].ColumnName, dbNullChange(sourceFooterDataTable.Rows[row][col], 0, false).ToString()); }
                                        }
                                        //数値型(2ケタ以上）の場合
                                        if (blnWriteOK == false)
                                        {
                                            // Footer numbers take the same decimal path as the
                                            // detail rows, so a DBNull total prints as 0.
                                            if (sourceFooterDataTable.Columns[col].DataType == typeof(System.Decimal)) { blnWriteOK = edoc.setFieldData(sourceFooterDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceFooterDataTable.Rows[row][col], 1, true))); }
                                            //'数値型(2ケタ未満）の場合
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceFooterDataTable.Columns[col].DataType == typeof(System.Int16)) { blnWriteOK = edoc.setFieldData(sourceFooterDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceFooterDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceFooterDataTable.Columns[col].DataType == typeof(System.UInt16)) { blnWriteOK = edoc.setFieldData(sourceFooterDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceFooterDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceFooterDataTable.Columns[col].DataType == typeof(System.Int32)) { blnWriteOK = edoc.setFieldData(sourceFooterDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceFooterDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceFooterDataTable.Columns[col].DataType == typeof(System.UInt32)) { blnWriteOK = edoc.setFieldData(sourceFooterDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceFooterDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceFooterDataTable.Columns[col].DataType == typeof(System.Int64)) { blnWriteOK = edoc.setFieldData(sourceFooterDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceFooterDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceFooterDataTable.Columns[col].DataType == typeof(System.UInt64)) { blnWriteOK = edoc.setFieldData(sourceFooterDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceFooterDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceFooterDataTable.Columns[col].DataType == typeof(System.Single)) { blnWriteOK = edoc.setFieldData(sourceFooterDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceFooterDataTable.Rows[row][col], 1, true))); }
                                        }
                                        if (blnWriteOK == false)
                                        {
                                            if (sourceFooterDataTable.Columns[col].DataType == typeof(System.Double)) { blnWriteOK = edoc.setFieldData(sourceFooterDataTable.Columns[col].ColumnName, blankZero(dbNullChange(sourceFooterDataTable.Rows[row][col], 1, true))); }
                                        }
                                        //その他
                                        try
                                        {
                                            if (blnWriteOK == false)
                                            {
                                                // Catch-all text retry. A throw is swallowed and
                                                // counted as a field failure.
                                                blnWriteOK = edoc.setFieldData(sourceFooterDataTable.Columns[col].ColumnName, dbNullChange(sourceFooterDataTable.Rows[row][col], 0, false).ToString());
                                            }
                                        }
                                        catch
                                        {
                                            //その他の場合は書き込みしない
                                        }

                                        if (blnWriteOK)
                                        {//成功
                                            FieldDataBindSuccessCount++;
                                        }
                                        else
                                        {
                                            FieldDataBindFailureCount++;
                                        }

                                    }
                                    // Footer text binding follows the header's rules and counters.
                                    if (TextDataBinding)
                                    {//テキストにデータバインドを行う場合
                                        if (blnWriteOK == false)
                                        {//フィールド設定で成功した場合は何もしない
                                            blnWriteOK = edoc.setTextData(sourceFooterDataTable.Columns[col].ColumnName, dbNullChange(sourceFooterDataTable.Rows[row][col], 0, false).ToString());
                                        }
                                        if (blnWriteOK)
                                        {//成功
                                            TextDataBindSuccessCount++;
                                        }
                                        else
                                        {
                                            TextDataBindFailureCount++;
                                        }
                                    }

                                    // Footer cells add to the overall counters only; no column
                                    // lists are touched.
                                    if (blnWriteOK)
                                    {
                                        SuccessCount++;
                                    }
                                    else
                                    {
                                        FailureCount++;
                                    }
                                }
                            }


                        }
                        else//フッタが無い場合でもスキップ機能だけは使いたい場合を考慮
                        {
                            edoc.setFooter();//連続対応を行うため、addBodyがフッタの間に入らないようにする
                        }
                        // endPage writes the workbook, and outputXlsxFileName is then replaced by
                        // the engine's OutFilePath.
                        edoc.saveSheet(sourceXlsxSheetName);//テンプレートに書込み直す
                        edoc.endPage(outputXlsxFileName);
                        outputXlsxFileName = edoc.OutFilePath;
                    }
                    catch (System.Exception ex)
                    {
                        // Any exception in the main block, header and footer source errors
                        // included, is rewrapped with only its message.
                        throw new eDocuToolDataBinderException(ex.Message);
                    }
                }

                /// <summary>
                /// DataTableのソートを行います。書式 Select文のWHERE句の書式(ADO.NET)。例 行Index 降順
                /// </summary>
                /// <param name="sourceDataTable"></param>
                /// <param name="SortConditionString"></param>
                /// <returns></returns>
                public System.Data.DataTable dtSort(System.Data.DataTable sourceDataTable, string SortConditionString)
                {
                    // Same helper as PageControl.dtSort. It returns a sorted copy, rejects an
                    // empty sort string, and uses its parameter instead of the SortConditionString
                    // field.
                    if (SortConditionString != "")
                    {
                        try
                        {
                            DataRow[] dataRows = sourceDataTable.Select("", SortConditionString);
                            System.Data.DataTable tmpDataTable = new System.Data.DataTable();
                            tmpDataTable = sourceDataTable.Clone();
                            for (int i = 0; i < dataRows.Length; i++)
                            {
                                tmpDataTable.ImportRow(dataRows[i]);//shallow copy
                            }
                            return tmpDataTable;
                        }
                        catch
                        {
                            throw new eDocuToolDataBinderException("SortConditionStringの条件が不正です。");
                        }
                    }
                    else
                    {
                        throw new eDocuToolDataBinderException("SortConditionStringの条件が不正です。");
                    }
                }




            }

        }

        /// <summary>
        /// Wordで帳票印刷を行います。
        /// </summary>
        public class Word
        {
            /// <summary>
            /// 帳票ページを生成します。
            /// </summary>
            public class PageControl
            {
                /// <summary>
                /// データソースを設定します。
                /// </summary>
                public object DataSource;
                //------------------------------
                private decimal blankZero(object value)
                {
                    // Same decimal conversion as in the Excel classes. In this class the callers
                    // then format the result with "#,##0.####".
                    if (value.ToString() == "")
                    {
                        return 0;
                    }
                    else
                    {
                        try
                        {
                            return Convert.ToDecimal(value);
                        }
                        catch
                        {
                            throw new eDocuToolDataBinderException("文字列を数値に変換できませんでした。");
                        }
                    }
                }
                //------------------------------
                private object dbNullChange(object value, int mode,bool returnZero)
                {
                    // Same DBNull mapping as in the Excel classes. Text writes use mode 0; numbers
                    // use mode 1 with returnZero true.
                    if (mode == 1)
                    {
                        //数値型
                        if (value.GetType() == typeof(System.DBNull))
                        {
                            if (returnZero)
                            {
                                return 0m;
                            }
                            else
                            {
                                return "";
                            }
                        }
                        else
                        {
                            return value;
                        }
                    }
                    else
                    {
                        //文字型
                        if (value.GetType() == typeof(System.DBNull))
                        {
                            return "";
                        }
                        else
                        {
                            return value;
                        }
                    }
                }


                /// <summary>
                /// One Word engine per PageControl, reopened with startPage for each table.
                /// DataBind sets it to null at the end of a successful run, so each instance serves
                /// one DataBind; a second call fails at startPage and surfaces as a binder
                /// exception.
                /// </summary>
                eDocutool.Word edoc = new eDocutool.Word();

                /// <summary>
                /// 帳票雛型のdocxファイルを設定します。
                /// </summary>
                public string sourceDocxFileName = "";

                /// <summary>
                /// 帳票雛型シート名を設定します。(未使用）
                /// </summary>
                public string sourceDocxSheetName = "";

                /// <summary>
                /// 帳票出力ファイル名を設定します。
                /// </summary>
                public string outputDocxFileName = "";


                /// <summary>
                /// ページを変更する切り替え単位件数を設定します。
                /// </summary>
                public int ChangingPageRowCount = 0;

                /// <summary>
                /// ChangingPageConditionStringで指定した列の値が、一つ前のレコードと変わった場合に改ページします。
                /// </summary>
                public string ChangingPageConditionString = "";


                /// <summary>
                /// テキストのバインディングモードを設定します。
                /// </summary>
                public bool TextDataBinding = true;

                /// <summary>
                /// 図形テキストのバインディングモードを設定します。
                /// </summary>
                public bool ShapeTextDataBinding = false;

                /// <summary>
                /// ワードアートテキストのバインディングモードを設定します。
                /// </summary>
                public bool WordArtTextDataBinding = false;

                /// <summary>
                /// SmartArtテキストのバインディングモードを設定します。
                /// </summary>
                public bool SmartArtTextDataBinding = false;

                /// <summary>
                /// 画像のバインディングモードを設定します。
                /// </summary>
                public bool ImageDataBinding = false;

                /// <summary>
                /// 帳票雛型で指定されている列がデータベースには存在しない場合でもエラーにはしないモードを設定します。
                /// </summary>
                public bool OmissionBindingColumns = false;

                /// <summary>
                /// 成功した帳票印刷レコード件数を返します。
                /// </summary>
                public int SuccessCount = 0;

                /// <summary>
                /// 失敗した帳票印刷レコード件数を返します。
                /// </summary>
                public int FailureCount = 0;

                /// <summary>
                /// テキストのレコード件数を返します。
                /// </summary>
                public int TextDataBindSuccessCount = 0;

                /// <summary>
                /// テキストのレコード件数を返します。
                /// </summary>
                public int TextDataBindFailureCount = 0;

                /// <summary>
                /// 図形テキストのレコード件数を返します。
                /// </summary>
                public int ShapeTextDataBindSuccessCount = 0;

                /// <summary>
                /// 図形テキストのレコード件数を返します。
                /// </summary>
                public int ShapeTextDataBindFailureCount = 0;

                /// <summary>
                /// ワードアートテキストのレコード件数を返します。
                /// </summary>
                public int WordArtTextDataBindSuccessCount = 0;

                /// <summary>
                /// ワードアートテキストのレコード件数を返します。
                /// </summary>
                public int WordArtTextDataBindFailureCount = 0;

                /// <summary>
                /// SmartArtテキストのレコード件数を返します。
                /// </summary>
                public int SmartArtTextDataBindSuccessCount = 0;

                /// <summary>
                /// SmartArtテキストのレコード件数を返します。
                /// </summary>
                public int SmartArtTextDataBindFailureCount = 0;

                /// <summary>
                /// 画像のレコード件数を返します。
                /// </summary>
                public int ImageDataBindSuccessCount = 0;

                /// <summary>
                /// 画像のレコード件数を返します。
                /// </summary>
                public int ImageDataBindFailureCount = 0;

                /// <summary>
                /// 帳票印字したページ数を返します。
                /// </summary>
                public int PageCount = 0;

                /// <summary>
                /// バインド成功したデータソースの列を記録しておく
                /// </summary>
                public System.Collections.ArrayList SuccessBindingColumns = new System.Collections.ArrayList();

                /// <summary>
                /// バインド失敗したデータソースの列を記録しておく
                /// </summary>
                public System.Collections.ArrayList FailureBindingColumns = new System.Collections.ArrayList();

                /// <summary>
                /// バインド成功したデータソースの列を記録しておく(改ページ後にクリアされる)
                /// </summary>
                private System.Collections.ArrayList PageSuccessBindingColumns = new System.Collections.ArrayList();

                /// <summary>
                /// バインド失敗したデータソースの列を記録しておく(改ページ後にクリアされる)
                /// </summary>
                private System.Collections.ArrayList PageFailureBindingColumns = new System.Collections.ArrayList();

                /// <summary>
                /// Rows bound since the last page break while table 0 is bound, with the same reset
                /// and increment rules as in Excel.PageControl. Tables after the first do not
                /// change it.
                /// </summary>
                private int counterOfPages = 0;//改ページ後のカウンタ

                /// <summary>
                /// 帳票への印刷を開始します。
                /// </summary>
                private void DataBindOld()
                {
                    //------------------------------
                    //事前チェック
                    //------------------------------
                    //帳票固有チェック
                    if (sourceDocxFileName == "")
                    {
                        throw new eDocuToolDataBinderException("帳票雛型のxlsxファイル名が指定されていません。");
                    }
                    if (outputDocxFileName == "")
                    {
                        throw new eDocuToolDataBinderException("帳票出力ファイル名が指定されていません。");
                    }
                    //データソースの指定チェック
                    if (DataSource == null)
                    {
                        throw new eDocuToolDataBinderException("データソースが指定されていません。");
                    }

                    //一時テーブルの生成
                    DataSet sourceDataSet = new DataSet();

                    if (DataSource.GetType() == typeof(DataTable))
                    {
                        sourceDataSet.Tables.Add(((DataTable)DataSource).Copy());//テーブルをコピーして、データソースに登録する。
                    }
                    else if (DataSource.GetType() == typeof(DataSet))
                    {
                        sourceDataSet = (DataSet)DataSource;
                    }
                    else
                    {
                        throw new eDocuToolDataBinderException("データソースは、DataSetまたはDataTableを設定してください。");
                    }



                    //word対応
                    try
                    {
                        edoc.startPage(sourceDocxFileName);
                        //明細件数分だけ処理する
                        for (int Dset = 0; Dset < sourceDataSet.Tables.Count; Dset++)
                        {
                            for (int row = 0; row < sourceDataSet.Tables[Dset].Rows.Count; row++)
                            {
                                for (int col = 0; col < sourceDataSet.Tables[Dset].Columns.Count; col++)
                                {
                                    #region 印刷データの設定
                                    //印刷データの設定
                                    bool blnWriteOK = false;
                                    if (blnWriteOK == false)
                                    {//テキスト設定で成功した場合は何もしない
                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.String)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString()); }
                                    }
                                    //設定対象邸データ型は文字型の場合true
                                    if (blnWriteOK == false)
                                    {
                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Char)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString()); }
                                    }
                                    //日付型はの場合true
                                    if (blnWriteOK == false)
                                    {
                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.DateTime)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString()); }
                                    }
                                    //論理値はの場合true
                                    if (blnWriteOK == false)
                                    {
                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Boolean)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString()); }
                                    }
                                    //数値型(2ケタ以上）の場合
                                    if (blnWriteOK == false)
                                    {
                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Decimal)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                        //'数値型(2ケタ未満）の場合
                                    }
                                    if (blnWriteOK == false)
                                    {
                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Int16)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                    }
                                    if (blnWriteOK == false)
                                    {
                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.UInt16)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                    }
                                    if (blnWriteOK == false)
                                    {
                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Int32)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                    }
                                    if (blnWriteOK == false)
                                    {
                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.UInt32)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                    }
                                    if (blnWriteOK == false)
                                    {
                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Int64)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                    }
                                    if (blnWriteOK == false)
                                    {
                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.UInt64)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                    }
                                    if (blnWriteOK == false)
                                    {
                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Single)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                    }
                                    if (blnWriteOK == false)
                                    {
                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Double)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                    }
                                    //その他
                                    try
                                    {
                                        if (blnWriteOK == false)
                                        {
                                            blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString());
                                        }
                                    }
                                    catch
                                    {
                                        //その他の場合は書き込みしない
                                    }
                                    if (blnWriteOK)
                                    {//成功
                                        TextDataBindSuccessCount++;
                                    }
                                    else
                                    {
                                        TextDataBindFailureCount++;
                                    }
                                    #endregion
                                }
                            }
                            for (int col = 0; col < sourceDataSet.Tables[Dset].Columns.Count; col++)
                            {
                                edoc.textDataClear("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#");
                            }
                        }
                        edoc.endPage(outputDocxFileName);
                        outputDocxFileName = edoc.OutFilePath;
                    }
                    catch (System.Exception ex)
                    {
                        throw new eDocuToolDataBinderException(ex.Message);
                    }
                }
                /// <summary>
                /// 印刷を行います。
                /// </summary>
                public void DataBind()
                {
                    //------------------------------
                    //事前チェック
                    //------------------------------
                    //帳票固有チェック
                    if (sourceDocxFileName == "")
                    {
                        // The checks mirror the Excel classes. There is no table name and no sort
                        // here: a DataSet is processed table by table, in collection order.
                        throw new eDocuToolDataBinderException("帳票雛型のdocxファイル名が指定されていません。");
                    }
                    if (outputDocxFileName == "")
                    {
                        throw new eDocuToolDataBinderException("帳票出力ファイル名が指定されていません。");
                    }
                    //データソースの指定チェック
                    if (DataSource == null)
                    {
                        throw new eDocuToolDataBinderException("データソースが指定されていません。");
                    }

                    //一時テーブルの生成
                    DataSet sourceDataSet = new DataSet();

                    // A lone DataTable is copied into a new DataSet, because a DataTable can
                    // belong to only one DataSet and Tables.Add throws for a table that already
                    // sits in another. The copy also keeps later work away from the caller's
                    // table.
                    if (DataSource.GetType() == typeof(DataTable))
                    {
                        sourceDataSet.Tables.Add(((DataTable)DataSource).Copy());//テーブルをコピーして、データソースに登録する。
                    }
                    else if (DataSource.GetType() == typeof(DataSet))
                    {
                        // A DataSet is used as given, and its tables are read in place.
                        sourceDataSet = (DataSet)DataSource;
                    }
                    else
                    {
                        throw new eDocuToolDataBinderException("データソースは、DataSetまたはDataTableを設定してください。");
                    }


                    //------------------------------
                    //帳票印刷のメイン処理
                    //------------------------------
                    //word対応
                    try
                    {
                        // The template is opened here, for the first table only. Each later table
                        // reopens the file written for the table before it.
                        edoc.startPage(sourceDocxFileName);
                        //帳票雛型にファイルを開く


                        System.Collections.ArrayList outDocx = new System.Collections.ArrayList();//後で順序立てて一つのファイルに結合する為に配列化しておく


                        //明細件数分だけ処理する
                        for (int Dset = 0; Dset < sourceDataSet.Tables.Count; Dset++)
                        {


                            // Table 0 gets the full page logic: key and row-count breaks, plus the
                            // omission and per-page filters. Tables from index 1 onward are bound
                            // row by row onto one added page, with no breaks.
                            if (Dset == 0)
                            {
                                #region 1件目だけは表紙ひな形なので添付ファイルの改ページは不要
                                //改ページモードの場合は先に改ページ判定に必要な情報を入手しておく。
                                string[] sK = ChangingPageConditionString.Split(new char[] { ',' });
                                // The key arrays work as in Excel.PageControl. sK holds the comma
                                // list without trimming, sB the page baseline, and sP the current
                                // row.
                                String[] sP = new string[sK.Length];
                                String[] sB = new string[sK.Length];

                                //データを順次処理する
                                for (int row = 0; row < sourceDataSet.Tables[Dset].Rows.Count; row++)
                                {
                                    // First row: its keys become the baseline, a page is added and
                                    // the per-page state is reset. An empty first table adds no
                                    // page.
                                    if (row == 0)//1行目は改ページの必要なしでヘッダ部より順番に行進する
                                    {
                                        #region 最初の1件はkeyを格納する
                                        for (int col = 0; col < sourceDataSet.Tables[Dset].Columns.Count; col++)
                                        {
                                            for (int sIndex = 0; sIndex < sK.Length; sIndex++)
                                            {
                                                if (sourceDataSet.Tables[Dset].Columns[col].ColumnName == sK[sIndex])
                                                {
                                                    // A blank key value leaves its slot unchanged, so
                                                    // blank cells never cause a break.
                                                    if (sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName].ToString() != "")
                                                    {
                                                        sB[sIndex] = sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName].ToString();
                                                    }
                                                }
                                            }
                                        }
                                        #endregion
                                        //AddPageを行う
                                        edoc.setAddPage();
                                        // PageCount counts pages started while table 0 is bound.
                                        // The single page added for each later table is not
                                        // counted.
                                        PageCount++;
                                        counterOfPages = 0;
                                        PageSuccessBindingColumns.Clear();//バインド情報をクリア
                                        PageFailureBindingColumns.Clear();//バインド情報をクリア
                                    }
                                    else
                                    {
                                        //改ページ判定を行う(変更件数、値の変更)
                                        bool AddPageFlag = false;
                                        // The same three paging modes as in Excel.PageControl. The
                                        // difference is the clearing step, which calls
                                        // textDataClear on each '#column#' marker of the table
                                        // instead of choosing between hide and clear.
                                        if (ChangingPageRowCount > 0)
                                        {
                                            if (ChangingPageConditionString != "")
                                            {
                                                bool KeyAddPageFlag = false;//ForEachBreak orAnd
                                                #region どちらも設定されている場合
                                                for (int col = 0; col < sourceDataSet.Tables[Dset].Columns.Count; col++)
                                                {
                                                    for (int sIndex = 0; sIndex < sK.Length; sIndex++)
                                                    {
                                                        if (sourceDataSet.Tables[Dset].Columns[col].ColumnName == sK[sIndex])
                                                        {
                                                            if (sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName].ToString() != "")
                                                            {
                                                                sP[sIndex] = sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName].ToString();
                                                            }
                                                        }
                                                    }
                                                }
                                                if (AddPageFlag == false)
                                                {
                                                    for (int keyIndex = 0; keyIndex < sP.Length; keyIndex++)
                                                    {
                                                        // Example with key Dept over rows A, B: row 1 reads
                                                        // B, which differs from A. Every marker of the table
                                                        // is cleared, a page is added and B becomes the
                                                        // baseline.
                                                        if (sP[keyIndex] != sB[keyIndex])
                                                        {
                                                            for (int col = 0; col < sourceDataSet.Tables[Dset].Columns.Count; col++)
                                                            {
                                                                // Markers are built as "#" + column name + "#", so a
                                                                // column Name gives "#Name#". Clearing runs for
                                                                // every column of the table before setAddPage.
                                                                edoc.textDataClear("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#");
                                                            }
                                                            edoc.setAddPage();
                                                            PageCount++;
                                                            counterOfPages = 0;
                                                            PageSuccessBindingColumns.Clear();//バインド情報をクリア
                                                            PageFailureBindingColumns.Clear();//バインド情報をクリア
                                                            sP.CopyTo(sB, 0);
                                                            KeyAddPageFlag = true;
                                                            break;
                                                        }
                                                    }

                                                    sP.CopyTo(sB, 0);
                                                }
                                                if (KeyAddPageFlag == false)
                                                {
                                                    // Row-count break in the combined mode, skipped when
                                                    // a key change has already broken the page on this
                                                    // row. With ChangingPageRowCount 4, a page takes at
                                                    // most 4 rows.
                                                    if (ChangingPageRowCount == counterOfPages)
                                                    {
                                                        for (int col = 0; col < sourceDataSet.Tables[Dset].Columns.Count; col++)
                                                        {
                                                            edoc.textDataClear("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#");
                                                        }
                                                        edoc.setAddPage();
                                                        AddPageFlag = true;
                                                        PageCount++;
                                                        counterOfPages = 0;
                                                        PageSuccessBindingColumns.Clear();//バインド情報をクリア
                                                        PageFailureBindingColumns.Clear();//バインド情報をクリア
                                                    }
                                                }
                                                #endregion

                                            }
                                            else
                                            {//最大枚数の場合
                                                // Count-only mode: for example, 7 rows with
                                                // ChangingPageRowCount 3 give pages of 3, 3 and 1
                                                // rows.
                                                if (ChangingPageRowCount == counterOfPages)
                                                {
                                                    for (int col = 0; col < sourceDataSet.Tables[Dset].Columns.Count; col++)
                                                    {
                                                        edoc.textDataClear("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#");
                                                    }
                                                    edoc.setAddPage();
                                                    AddPageFlag = true;
                                                    PageCount++;
                                                    counterOfPages = 0;
                                                    PageSuccessBindingColumns.Clear();//バインド情報をクリア
                                                    PageFailureBindingColumns.Clear();//バインド情報をクリア
                                                }
                                            }
                                        }
                                        else if (ChangingPageConditionString != "")
                                        {
                                            // Key-only mode, used when ChangingPageRowCount is 0
                                            // or negative. A run of equal keys stays on one page
                                            // however long it is.
                                            for (int col = 0; col < sourceDataSet.Tables[Dset].Columns.Count; col++)
                                            {
                                                for (int sIndex = 0; sIndex < sK.Length; sIndex++)
                                                {
                                                    if (sourceDataSet.Tables[Dset].Columns[col].ColumnName == sK[sIndex])
                                                    {
                                                        if (sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName].ToString() != "")
                                                        {
                                                            sP[sIndex] = sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName].ToString();
                                                        }
                                                    }
                                                }
                                            }
                                            if (AddPageFlag == false)
                                            {
                                                for (int keyIndex = 0; keyIndex < sP.Length; keyIndex++)
                                                {
                                                    // The first differing slot starts a page, and later
                                                    // slots are not compared for this row.
                                                    if (sP[keyIndex] != sB[keyIndex])
                                                    {
                                                        for (int col = 0; col < sourceDataSet.Tables[Dset].Columns.Count; col++)
                                                        {
                                                            edoc.textDataClear("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#");
                                                        }
                                                        edoc.setAddPage();
                                                        PageCount++;
                                                        counterOfPages = 0;
                                                        PageSuccessBindingColumns.Clear();//バインド情報をクリア
                                                        PageFailureBindingColumns.Clear();//バインド情報をクリア
                                                        sP.CopyTo(sB, 0);
                                                        break;
                                                    }
                                                }
                                                sP.CopyTo(sB, 0);
                                            }
                                        }
                                    }


                                    //印刷データの設定            
                                    for (int col = 0; col < sourceDataSet.Tables[Dset].Columns.Count; col++)
                                    {
                                        // Two filters, as in Excel.PageControl. With
                                        // OmissionBindingColumns on, later rows skip columns that
                                        // failed on row 0. On each page only the first two rows
                                        // try every column for text; later rows try only the
                                        // columns that succeeded at counter 1. The shape, WordArt,
                                        // SmartArt and image modes sit outside the per-page
                                        // filter.
                                        bool blnWriteOK = false;
                                        //エラー無視切替
                                        if (SuccessBindingColumns.IndexOf(sourceDataSet.Tables[Dset].Columns[col].ColumnName) > -1 //エラーにならなかったものを走査
                                            || row == 0//1行目は必ずデータソースとテンプレートを走査
                                            || OmissionBindingColumns == false)//エラー無視オプションが適応外
                                        {
                                            // 帳票雛型にあるテキストカラムが明細のデータレコードセットに無いと
                                            // そのカラム以下のセルにはデータバインドしない問題の対策
                                            if (PageSuccessBindingColumns.IndexOf(sourceDataSet.Tables[Dset].Columns[col].ColumnName) > -1 ||
                                                counterOfPages < 2)   // 2ページ以内は常に
                                            {
                                                #region 印刷データの設定
                                                //印刷データの設定
                                                if (TextDataBinding)
                                                {//テキストにデータバインドを行う場合
                                                    if (blnWriteOK == false)
                                                    {//テキスト設定で成功した場合は何もしない
                                                        // String, Char and Boolean cells are written through
                                                        // ToString into their marker, so true becomes "True"
                                                        // and DBNull an empty string.
                                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.String)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString()); }
                                                    }
                                                    //設定対象邸データ型は文字型の場合true
                                                    if (blnWriteOK == false)
                                                    {
                                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Char)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString()); }
                                                    }
                                                    //日付型はの場合true
                                                    if (blnWriteOK == false)
                                                    {
                                                        // DateTime cells are written with
                                                        // DateTime.ToString(), the current culture's general
                                                        // format, which includes the time of day. DBNull
                                                        // becomes an empty string.
                                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.DateTime)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString()); }
                                                    }
                                                    //論理値はの場合true
                                                    if (blnWriteOK == false)
                                                    {
                                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Boolean)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString()); }
                                                    }
                                                    //数値型(2ケタ以上）の場合
                                                    if (blnWriteOK == false)
                                                    {
                                                        // Numbers are formatted with "#,##0.####". For
                                                        // example, 1234567.891 becomes "1,234,567.891",
                                                        // 12.34567 rounds to "12.3457", 0.5 gives "0.5" and
                                                        // DBNull gives "0". Group and decimal separators
                                                        // come from the current culture.
                                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Decimal)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                                        //'数値型(2ケタ未満）の場合
                                                    }
                                                    if (blnWriteOK == false)
                                                    {
                                                        // Int16 through Double take the same blankZero and
                                                        // format path as Decimal. A Double NaN stops
                                                        // DataBind through blankZero's exception.
                                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Int16)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                                    }
                                                    if (blnWriteOK == false)
                                                    {
                                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.UInt16)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                                    }
                                                    if (blnWriteOK == false)
                                                    {
                                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Int32)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                                    }
                                                    if (blnWriteOK == false)
                                                    {
                                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.UInt32)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                                    }
                                                    if (blnWriteOK == false)
                                                    {
                                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Int64)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                                    }
                                                    if (blnWriteOK == false)
                                                    {
                                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.UInt64)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                                    }
                                                    if (blnWriteOK == false)
                                                    {
                                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Single)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                                    }
                                                    if (blnWriteOK == false)
                                                    {
                                                        if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Double)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                                    }
                                                    //その他
                                                    try
                                                    {
                                                        // Catch-all text retry for other types and for typed
                                                        // writes that returned false. A throw is swallowed
                                                        // and counted as a text failure.
                                                        if (blnWriteOK == false)
                                                        {
                                                            blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString());
                                                        }
                                                    }
                                                    catch
                                                    {
                                                        //その他の場合は書き込みしない
                                                    }
                                                    // Text counters move for each cell that reaches the
                                                    // text block. Cells stopped by the per-page filter
                                                    // move no text counter.
                                                    if (blnWriteOK)
                                                    {//成功
                                                        TextDataBindSuccessCount++;
                                                    }
                                                    else
                                                    {
                                                        TextDataBindFailureCount++;
                                                    }
                                                }
                                            }
                                            // Shape text receives the same '#column#' marker with
                                            // the cell as text. It is tried only for cells not yet
                                            // written, and it counts every cell that passes the
                                            // omission filter while the mode is on.
                                            if (ShapeTextDataBinding)
                                            {//図形テキストにデータバインドを行う場合
                                                if (blnWriteOK == false)
                                                {//フィールド設定で成功した場合は何もしない
                                                    blnWriteOK = edoc.setShapeTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString());
                                                }
                                                if (blnWriteOK)
                                                {//成功
                                                    ShapeTextDataBindSuccessCount++;
                                                }
                                                else
                                                {
                                                    ShapeTextDataBindFailureCount++;
                                                }
                                            }
                                            // WordArt and SmartArt follow shape text in that
                                            // order. A cell already written by shape text still
                                            // adds to their success counters.
                                            if (WordArtTextDataBinding)
                                            {//ワードアートにデータバインドを行う場合
                                                if (blnWriteOK == false)
                                                {//フィールド設定で成功した場合は何もしない
                                                    blnWriteOK = edoc.setWordArtTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString());
                                                }
                                                if (blnWriteOK)
                                                {//成功
                                                    WordArtTextDataBindSuccessCount++;
                                                }
                                                else
                                                {
                                                    WordArtTextDataBindFailureCount++;
                                                }
                                            }
                                            if (SmartArtTextDataBinding)
                                            {//SmartArtにデータバインドを行う場合
                                                if (blnWriteOK == false)
                                                {//フィールド設定で成功した場合は何もしない
                                                    blnWriteOK = edoc.setSmartArtTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString());
                                                }
                                                if (blnWriteOK)
                                                {//成功
                                                    SmartArtTextDataBindSuccessCount++;
                                                }
                                                else
                                                {
                                                    SmartArtTextDataBindFailureCount++;
                                                }
                                            }

                                            // Image writes use the bare column name, not the
                                            // '#column#' marker, and need an existing file at the
                                            // path held in the cell. Unlike the Excel pager, a
                                            // path that FileInfo rejects is not caught here, so it
                                            // ends DataBind through the outer catch.
                                            if (ImageDataBinding)
                                            {//画像にデータバインドを行う場合

                                                if (blnWriteOK == false)
                                                {//フィールド設定で成功した場合は何もしない


                                                    if (dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString() != "")
                                                    {
                                                        System.IO.FileInfo fileInfo = new System.IO.FileInfo(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString());
                                                        // A relative path resolves against the process's
                                                        // current directory before the existence test, and
                                                        // setPicData receives the full path.
                                                        if (fileInfo.Exists)
                                                        {
                                                            blnWriteOK = edoc.setPicData(sourceDataSet.Tables[Dset].Columns[col].ColumnName, fileInfo.FullName);
                                                        }
                                                    }
                                                }
                                                if (blnWriteOK)
                                                {//成功

                                                    ImageDataBindSuccessCount++;
                                                }
                                                else
                                                {

                                                    ImageDataBindFailureCount++;
                                                }
                                            }
                                            #endregion
                                            // Each cell adds one to SuccessCount or to
                                            // FailureCount. Row 0 also feeds the public column
                                            // lists read by the omission filter.
                                            if (blnWriteOK)
                                            {
                                                SuccessCount++;
                                                if (row == 0)
                                                {
                                                    //画像が入っているケースもあり、1の場合登録する
                                                    SuccessBindingColumns.Add(sourceDataSet.Tables[Dset].Columns[col].ColumnName);//行ごとに変わることがあるため、１行目のバインド名を記録しておく
                                                }
                                                // counterOfPages is 1 on the second row of a table-0
                                                // page. That row fills the per-page list read by the
                                                // filter above.
                                                if (counterOfPages == 1)
                                                {
                                                    PageSuccessBindingColumns.Add(sourceDataSet.Tables[Dset].Columns[col].ColumnName);//改ページ後の明細件数１件目で記録しておく
                                                }
                                            }
                                            else
                                            {
                                                FailureCount++;
                                                if (row == 0)
                                                {
                                                    FailureBindingColumns.Add(sourceDataSet.Tables[Dset].Columns[col].ColumnName);//行ごとに変わることがあるため、１行目のバインド名を記録しておく
                                                }
                                                if (counterOfPages == 1)
                                                {
                                                    PageFailureBindingColumns.Add(sourceDataSet.Tables[Dset].Columns[col].ColumnName);//改ページ後の明細件数１件目で記録しておく
                                                }
                                            }
                                        }
                                    }
                                    // Raised after every row of table 0, including rows whose
                                    // columns were all filtered out.
                                    counterOfPages++;
                                }//行を繰り返す

                                //テキストの削除
                                for (int col = 0; col < sourceDataSet.Tables[Dset].Columns.Count; col++)
                                {
                                    // After the last row of table 0, every marker is cleared once
                                    // more before the file is written.
                                    edoc.textDataClear("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#");
                                }

                                //表紙は印刷専用シート名をつけて、開始シート名をつけて保存する。
                                edoc.endPage(outputDocxFileName + Dset.ToString());
                                // Output names are the output name plus the table index, so
                                // "report" gives "report0", "report1" and so on. The next table
                                // and the final steps look for these names with ".docx" appended.
                                outDocx.Add(outputDocxFileName + Dset.ToString());
                                #endregion
                            }
                            else
                            {
                                // Each later table opens the file written for the table before it,
                                // so every file starts from its predecessor's output. The file of
                                // the last table becomes the final document.
                                edoc.startPage(outputDocxFileName + (Dset - 1).ToString() + ".docx");
                                // One page is added before the table's rows. These rows are bound
                                // without key or row-count breaks, each row writing to the same
                                // markers in turn.
                                edoc.setAddPage();
                                #region 2件目から添付ファイルをつける
                                for (int row = 0; row < sourceDataSet.Tables[Dset].Rows.Count; row++)
                                {
                                    for (int col = 0; col < sourceDataSet.Tables[Dset].Columns.Count; col++)
                                    {
                                        #region 印刷データの設定
                                        //印刷データの設定
                                        bool blnWriteOK = false;
                                        // No omission or per-page filter applies here. Every
                                        // column of every row is tried, with the same type chain
                                        // and number format as table 0.
                                        if (TextDataBinding)
                                        {//テキストにデータバインドを行う場合
                                            if (blnWriteOK == false)
                                            {//テキスト設定で成功した場合は何もしない
                                                if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.String)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString()); }
                                            }
                                            //設定対象邸データ型は文字型の場合true
                                            if (blnWriteOK == false)
                                            {
                                                if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Char)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString()); }
                                            }
                                            //日付型はの場合true
                                            if (blnWriteOK == false)
                                            {
                                                if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.DateTime)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString()); }
                                            }
                                            //論理値はの場合true
                                            if (blnWriteOK == false)
                                            {
                                                if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Boolean)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString()); }
                                            }
                                            //数値型(2ケタ以上）の場合
                                            if (blnWriteOK == false)
                                            {
                                                // Numbers use the same "#,##0.####" format as table
                                                // 0, so 1000 is written as "1,000".
                                                if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Decimal)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                                //'数値型(2ケタ未満）の場合
                                            }
                                            if (blnWriteOK == false)
                                            {
                                                if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Int16)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                            }
                                            if (blnWriteOK == false)
                                            {
                                                if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.UInt16)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                            }
                                            if (blnWriteOK == false)
                                            {
                                                if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Int32)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                            }
                                            if (blnWriteOK == false)
                                            {
                                                if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.UInt32)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                            }
                                            if (blnWriteOK == false)
                                            {
                                                if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Int64)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                            }
                                            if (blnWriteOK == false)
                                            {
                                                if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.UInt64)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                            }
                                            if (blnWriteOK == false)
                                            {
                                                if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Single)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                            }
                                            if (blnWriteOK == false)
                                            {
                                                if (sourceDataSet.Tables[Dset].Columns[col].DataType == typeof(System.Double)) { blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", blankZero(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 1, true)).ToString("#,##0.####")); }
                                            }
                                            //その他
                                            try
                                            {
                                                if (blnWriteOK == false)
                                                {
                                                    // Catch-all text retry. An exception only marks the
                                                    // cell as failed.
                                                    blnWriteOK = edoc.setTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString());
                                                }
                                            }
                                            catch
                                            {
                                                //その他の場合は書き込みしない
                                            }
                                            // The text counters for later tables count every cell
                                            // while TextDataBinding is on, since no filter applies
                                            // in this branch.
                                            if (blnWriteOK)
                                            {//成功
                                                TextDataBindSuccessCount++;
                                            }
                                            else
                                            {
                                                TextDataBindFailureCount++;
                                            }
                                        }
                                        // Shape, WordArt and SmartArt follow the same precedence
                                        // and counting as in table 0.
                                        if (ShapeTextDataBinding)
                                        {//図形にデータバインドを行う場合
                                            if (blnWriteOK == false)
                                            {//フィールド設定で成功した場合は何もしない
                                                blnWriteOK = edoc.setShapeTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString());
                                            }
                                            if (blnWriteOK)
                                            {//成功
                                                ShapeTextDataBindSuccessCount++;
                                            }
                                            else
                                            {
                                                ShapeTextDataBindFailureCount++;
                                            }
                                        }
                                        if (WordArtTextDataBinding)
                                        {//ワードアートにデータバインドを行う場合
                                            if (blnWriteOK == false)
                                            {//フィールド設定で成功した場合は何もしない
                                                blnWriteOK = edoc.setWordArtTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString());
                                            }
                                            if (blnWriteOK)
                                            {//成功
                                                WordArtTextDataBindSuccessCount++;
                                            }
                                            else
                                            {
                                                WordArtTextDataBindFailureCount++;
                                            }
                                        }
                                        if (SmartArtTextDataBinding)
                                        {//SmartArtにデータバインドを行う場合
                                            if (blnWriteOK == false)
                                            {//フィールド設定で成功した場合は何もしない
                                                blnWriteOK = edoc.setSmartArtTextData("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#", dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString());
                                            }
                                            if (blnWriteOK)
                                            {//成功
                                                SmartArtTextDataBindSuccessCount++;
                                            }
                                            else
                                            {
                                                SmartArtTextDataBindFailureCount++;
                                            }
                                        }

                                        // Image cells work as in table 0: bare column name,
                                        // existing file required, and no try around the path
                                        // handling.
                                        if (ImageDataBinding)
                                        {//画像にデータバインドを行う場合

                                            if (blnWriteOK == false)
                                            {//フィールド設定で成功した場合は何もしない


                                                if (dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString() != "")
                                                {
                                                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(dbNullChange(sourceDataSet.Tables[Dset].Rows[row][sourceDataSet.Tables[Dset].Columns[col].ColumnName], 0, false).ToString());
                                                    if (fileInfo.Exists)
                                                    {
                                                        blnWriteOK = edoc.setPicData(sourceDataSet.Tables[Dset].Columns[col].ColumnName, fileInfo.FullName);
                                                    }
                                                }
                                            }
                                            if (blnWriteOK)
                                            {//成功

                                                ImageDataBindSuccessCount++;
                                            }
                                            else
                                            {

                                                ImageDataBindFailureCount++;
                                            }
                                        }
                                        #endregion
                                        // Row 0 of each later table also appends to the public
                                        // column lists. counterOfPages keeps the value table 0
                                        // left and is not raised here, so if it ended at 1 the
                                        // per-page list grows on every row.
                                        if (blnWriteOK)
                                        {
                                            SuccessCount++;
                                            if (row == 0)
                                            {
                                                //画像が入っているケースもあり、1の場合登録する
                                                SuccessBindingColumns.Add(sourceDataSet.Tables[Dset].Columns[col].ColumnName);//行ごとに変わることがあるため、１行目のバインド名を記録しておく
                                            }
                                            if (counterOfPages == 1)
                                            {
                                                PageSuccessBindingColumns.Add(sourceDataSet.Tables[Dset].Columns[col].ColumnName);//改ページ後の明細件数１件目で記録しておく
                                            }
                                        }
                                        else
                                        {
                                            FailureCount++;
                                            if (row == 0)
                                            {
                                                FailureBindingColumns.Add(sourceDataSet.Tables[Dset].Columns[col].ColumnName);//行ごとに変わることがあるため、１行目のバインド名を記録しておく
                                            }
                                            if (counterOfPages == 1)
                                            {
                                                PageFailureBindingColumns.Add(sourceDataSet.Tables[Dset].Columns[col].ColumnName);//改ページ後の明細件数１件目で記録しておく
                                            }
                                        }
                                    }
                                }
                                //テキストの削除
                                for (int col = 0; col < sourceDataSet.Tables[Dset].Columns.Count; col++)
                                {
                                    // The markers are cleared after the last row of each later
                                    // table, before its file is written.
                                    edoc.textDataClear("#" + sourceDataSet.Tables[Dset].Columns[col].ColumnName + "#");
                                }

                                // Writes this table's file under the indexed name, which the next
                                // table or the final copy then reads back with ".docx" added.
                                edoc.endPage(outputDocxFileName + Dset.ToString());
                                outDocx.Add(outputDocxFileName + Dset.ToString());

                                #endregion
                            }
                        }

                        //------------------------------
                        //ファイルの結合を行う
                        //------------------------------
                        //Wordは表紙パターンが無いため、未配置の場合は表示差替えを行うための余分なファイルが配置される。
                        System.IO.FileInfo after = new System.IO.FileInfo(outputDocxFileName);
                        // The final output is built from scratch: a file already at
                        // outputDocxFileName is deleted, then the last per-table file is copied
                        // there with overwrite on. A DataSet with no tables leaves outDocx empty,
                        // so the lookup of its last entry throws and the outer catch reports it.
                        if (after.Exists)
                        {
                            after.Delete();
                        }
                        //Wordファイルを消去しておく

                        //最後のファイルを出力ファイルにコピーする
                        System.IO.FileInfo lastfileInfo = new System.IO.FileInfo(outDocx[outDocx.Count - 1].ToString() + ".docx");
                        if (lastfileInfo.Exists)
                        {
                            try
                            {
                                // A failed copy ends the binding with the binder's exception, and
                                // the page files are kept.
                                lastfileInfo.CopyTo(after.FullName, true);
                            }
                            catch
                            {
                                throw;
                            }
                        }

                        //テンポラリファイルを削除する。
                        for (int i = 0; i < outDocx.Count; i++)
                        {
                            // Cleanup deletes every per-table file, including the one just copied
                            // to the output. A delete that fails is ignored, so a locked file
                            // stays behind without stopping the run.
                            System.IO.FileInfo outDocxfileInfo = new System.IO.FileInfo(outDocx[i].ToString() + ".docx");
                            if (outDocxfileInfo.Exists)
                            {
                                try
                                {
                                    outDocxfileInfo.Delete();
                                }
                                catch
                                {

                                }
                            }
                        }

                        // Callers read the full path of the written document from
                        // outputDocxFileName after DataBind returns.
                        outputDocxFileName = after.FullName;

                        edoc = null;

                    }
                    catch (System.Exception ex)
                    {
                        // Any exception in the main block, a failed copy included, reaches the
                        // caller rewrapped with only its message.
                        throw new eDocuToolDataBinderException(ex.Message);
                    }
                }

                /// <summary>
                /// DataTableのソートを行います。書式 Select文のWHERE句の書式(ADO.NET)。例 行Index 降順
                /// </summary>
                /// <param name="sourceDataTable"></param>
                /// <param name="SortConditionString"></param>
                /// <returns></returns>
                public System.Data.DataTable dtSort(System.Data.DataTable sourceDataTable, string SortConditionString)
                {
                    // Same helper as the Excel dtSort. It returns a sorted copy, leaves its
                    // argument unchanged and rejects an empty sort string; Word.DataBind itself
                    // does no sorting.
                    if (SortConditionString != "")
                    {
                        try
                        {
                            DataRow[] dataRows = sourceDataTable.Select("", SortConditionString);
                            System.Data.DataTable tmpDataTable = new System.Data.DataTable();
                            tmpDataTable = sourceDataTable.Clone();
                            for (int i = 0; i < dataRows.Length; i++)
                            {
                                tmpDataTable.ImportRow(dataRows[i]);//shallow copy
                            }
                            return tmpDataTable;
                        }
                        catch
                        {
                            throw new eDocuToolDataBinderException("SortConditionStringの条件が不正です。");
                        }
                    }
                    else
                    {
                        throw new eDocuToolDataBinderException("SortConditionStringの条件が不正です。");
                    }
                }

            }
        }
    }
}
