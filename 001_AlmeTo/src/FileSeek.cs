/*
 * Builds a DataTable of the files and folders below a base directory, with sizes, timestamps and
 * paths relative both to that base and to a page location. The entry method scans the base folder,
 * then walks the table itself as a work list: each folder row it reaches is scanned in turn,
 * appending its files and subfolders, until no unvisited folder rows remain. The rows are then
 * copied into path order, and each folder row is given the total size of the files beneath it.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Web.UI;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace AlmeTo
{
	internal class FileSeek
	{
		/// <summary>
		/// Builds the page location from the web request by joining the physical path that MapPath
		/// gives for ".." to the raw request URL with slashes turned into backslashes. That string
		/// is the base for each file's URL link.
		/// </summary>
		public System.Data.DataTable fileinfo(string basead, Page pg)
        {
			string myad = "";
			myad += pg.Server.MapPath("..");
			myad += pg.Request.RawUrl.Replace("/", @"\");
            return this.fileinfo(basead ,myad);
        }
        public System.Data.DataTable fileinfo(string basead, string myad)
        {
            DataTable finfo_dt = new DataTable();

            // GetFullPath normalises the base, so the Uri built from it matches the form of the
            // FullName values returned by the scan.
            basead = Path.GetFullPath(basead);
            string urlpath = basead;

            finfo_dt.Columns.Add("ファイル名", typeof(string));
            finfo_dt.Columns.Add("絶対パス", typeof(string));
            finfo_dt.Columns.Add("相対パス", typeof(string));
            finfo_dt.Columns.Add("サイズ", typeof(long));
            finfo_dt.Columns.Add("フォルダ名", typeof(string));
            finfo_dt.Columns.Add("フォルダフルパス", typeof(string));
            finfo_dt.Columns.Add("拡張子", typeof(string));
            // The flag is 1 for a file row and 0 for a folder row; the traversal and the size
            // totals both key on it.
            finfo_dt.Columns.Add("フラグ", typeof(int));
            finfo_dt.Columns.Add("作成日", typeof(DateTime));
            finfo_dt.Columns.Add("最終更新日", typeof(DateTime));
            finfo_dt.Columns.Add("最終アクセス日", typeof(DateTime));
            finfo_dt.Columns.Add("URLリンク", typeof(string));

            this.fileget(basead, urlpath, myad, finfo_dt);
            this.folget(basead, urlpath, myad, finfo_dt);

            // Rows.Count is re-read on every pass, so folder rows appended during the loop are
            // also visited. This breadth-first sweep reaches every nested folder without
            // recursion.
            for(int i=0;i<finfo_dt.Rows.Count;i++){
                if (Convert.ToInt32(finfo_dt.Rows[i]["フラグ"]) == 0)
                {
                    this.fileget(basead, finfo_dt.Rows[i]["絶対パス"].ToString(), myad, finfo_dt);
                    this.folget(basead, finfo_dt.Rows[i]["絶対パス"].ToString(), myad, finfo_dt);
                }
            }

            // Sorting by absolute path puts each folder before everything beneath it, and folsize
            // depends on that order.
            finfo_dt = this.dt_sort(finfo_dt, "絶対パス asc,フラグ asc,ファイル名 asc", "");
            finfo_dt = this.folsize(finfo_dt);


            return finfo_dt;
        }
        private System.Data.DataTable fileget(string basead, string ad, string myad, System.Data.DataTable finfo_dt)
        {
            DirectoryInfo di = new DirectoryInfo(ad);
            DataRow dr;
            foreach (FileInfo fi in di.GetFiles())
            {
                // These Uris are built outside the try, so a base or page path that is not an
                // absolute URI throws out of the whole call instead of skipping one entry.
                Uri filead = new Uri(basead);
                Uri afilead = new Uri(filead, fi.FullName);

                Uri urlad = new Uri(myad);

                // A failure while filling a row drops only that file, and the scan continues.
                try
                {
                    dr = finfo_dt.NewRow();

                    dr["ファイル名"] = fi.Name;
                    dr["絶対パス"] = fi.FullName;
                    dr["相対パス"] = filead.MakeRelative(afilead);
                    dr["サイズ"] = fi.Length;
                    dr["フォルダ名"] = fi.Directory.Name;
                    dr["フォルダフルパス"] = fi.DirectoryName;
                    dr["拡張子"] = fi.Extension;
                    dr["フラグ"] = 1;
                    dr["作成日"] = fi.CreationTime;
                    dr["最終更新日"] = fi.LastWriteTime;
                    dr["最終アクセス日"] = fi.LastAccessTime;
                    // The URL link is relative to the page location, not to the base.
                    dr["URLリンク"] = urlad.MakeRelative(afilead);

                    finfo_dt.Rows.Add(dr);
                }
                catch (Exception e) { }
            }
            return finfo_dt;
        }
        private System.Data.DataTable folget(string basead, string ad, string myad, System.Data.DataTable finfo_dt)
        {
            DirectoryInfo di = new DirectoryInfo(ad);
            DataRow dr;
            foreach (DirectoryInfo di2 in di.GetDirectories())
            {
                Uri filead = new Uri(basead);
                Uri afilead = new Uri(filead, di2.FullName);
                try
                {
                    // Listing the folder's files first acts as an access test. A folder that
                    // cannot be listed throws here, is left out of the table and is therefore
                    // never scanned.
                    DirectoryInfo di3 = new DirectoryInfo(di2.FullName);
                    di3.GetFiles();

                    dr = finfo_dt.NewRow();
                    dr["ファイル名"] = di2.Name;
                    dr["絶対パス"] = di2.FullName;
                    dr["相対パス"] = filead.MakeRelative(afilead);
                    // Folder size starts at zero and is filled in by folsize after sorting.
                    dr["サイズ"] = 0;
                    dr["フォルダ名"] = di2.Parent.Name;
                    dr["フォルダフルパス"] = di2.Parent.FullName;
                    dr["拡張子"] = "";
                    dr["フラグ"] = 0;
                    dr["作成日"] = di2.CreationTime;
                    dr["最終更新日"] = di2.LastWriteTime;
                    dr["最終アクセス日"] = di2.LastAccessTime;
                    dr["URLリンク"] = "";

                    finfo_dt.Rows.Add(dr);
                }
                catch (Exception e) { }
            }
            return finfo_dt;
        }
        private System.Data.DataTable folsize(System.Data.DataTable a_dt)
        {

            for (int i = 0; i < a_dt.Rows.Count; i++)
            {
                // For a folder, sums the sizes of rows whose parent path equals it or starts with
                // it plus a backslash. Parents sort before their descendants, so nested folder
                // rows still hold 0 when the parent is summed and only file sizes count. For
                // example, files of 10 and 20 in C:\a and 5 in C:\a\b give C:\a a size of 35.
                if (a_dt.Rows[i]["フラグ"].ToString() == "0")
                {
                    string sumExpression = "Sum(サイズ)";
                    string folpath = a_dt.Rows[i]["絶対パス"].ToString();
                    string filter = "";
                    filter += "フォルダフルパス = '";
                    filter += folpath.Replace("'", "''");
                    filter += "' Or フォルダフルパス Like '";
                    filter += likeEscape(folpath);
                    filter += "\\*'";
                    a_dt.Rows[i]["サイズ"] = a_dt.Compute(sumExpression, filter);
                    // Compute returns DBNull when no row matches, and that prints as an empty
                    // string, so an empty folder is set to 0.
                    if (a_dt.Rows[i]["サイズ"].ToString() == "")
                    {
                        a_dt.Rows[i]["サイズ"] = 0;
                    }
                }
            }
            return a_dt;
        }
        private string likeEscape(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in value)
            {
                // Bracketing makes LIKE wildcards and brackets literal, and quotes are doubled
                // because the pattern sits inside a quoted string.
                if (ch == '[' || ch == ']' || ch == '*' || ch == '%')
                    sb.Append('[').Append(ch).Append(']');
                else if (ch == '\'')
                    sb.Append("''");
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }
        private System.Data.DataTable dt_sort(System.Data.DataTable a_dt, string sort, string filter)
        {
            // Clone copies only the schema, so importing rows in view order gives a table whose
            // physical order follows the sort. An empty filter keeps every row.
            DataTable c_dt = a_dt.Clone();
            DataView view = new DataView(a_dt);
            view.Sort = sort;
            view.RowFilter = filter;

            foreach (DataRowView rv in view)
            {
                c_dt.ImportRow(rv.Row);
            }

            return c_dt;
        }
	}
}
