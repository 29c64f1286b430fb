/*
 * Drives the Excel and Word data binders and the converter through their public members, as a
 * calling program would, then opens the files they write and checks their XML parts, sheet cells
 * or printer jobs. Each test builds its data in code, binds it into a template from the test data,
 * and asserts on what comes out. The conversion and printing test feeds the converter the document
 * made by its own binding step. The class belongs to the "report" xUnit collection, so xUnit does
 * not run its tests in parallel with other tests in that collection.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using AlmeTo;
using Xunit;

namespace CsvDocumenter.Tests
{
    /// <summary>The public binder classes of Excel.cs and moconv, called as a program calls them.</summary>
    [Collection("report")]
    public class BinderTests
    {
        /// <summary>
        /// Matches on local name only, so "t" elements from any namespace are joined in document
        /// order: the drawing, diagram and word parts all count. The "|" separator lets a test
        /// assert both the order and the boundaries of the texts.
        /// </summary>
        static string Texts(XDocument part)
        {
            return string.Join("|", part.Descendants().Where(e => e.Name.LocalName == "t").Select(e => e.Value));
        }

        [Fact]
        public void PageControl_binds_shapes_wordart_smartart_pictures_links_and_header()
        {
            DataTable table = new DataTable();
            foreach (string column in new[] { "Title", "Name", "Code", "Memo", "Art", "Smart", "Photo", "Head" })
                table.Columns.Add(column);
            // Five rows at three rows a page: the test expects rows 1 to 3 to fill the first page
            // and rows 4 and 5 the second.
            for (int i = 1; i <= 5; i++)
                table.Rows.Add("Report", "Item" + i, "C" + i, "memo" + i, "art" + i, "smart" + i, Report.Data("blue.png"), "head" + i);
            string output = Path.Combine(Report.Folder(), "out.xlsx");
            var pc = new eDocuToolDataBinder.Excel.PageControl
            {
                DataSource = table, ChangingPageRowCount = 3, sourceXlsxFileName = Report.Data("report.xlsx"), sourceXlsxSheetName = "帳票",
                outputXlsxFileName = output, ShapeTextDataBinding = true, WordArtTextDataBinding = true, SmartArtTextDataBinding = true,
                ImageDataBinding = true, LinkURLDataBinding = true, headerFooterBinding = true
            };

            pc.DataBind();

            Assert.Equal(2, pc.PageCount);
            string drawing = Texts(Report.Part(output, "xl/drawings/drawing1.xml"));
            // Only the first row of each page reaches the shapes and WordArt, so the expected text
            // holds rows 1 and 4 and nothing from rows 2, 3 or 5.
            Assert.Equal("memo1|art1|memo4|art4", drawing);
            string smartArt = string.Join(";", Report.Parts(output, "xl/diagrams/data").Select(p => Texts(Report.Part(output, p))));
            Assert.Contains("smart1", smartArt);
            Assert.Contains("smart4", smartArt);
            XNamespace r = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            XDocument rels = Report.Part(output, "xl/drawings/_rels/drawing1.xml.rels");
            // Each blip's r:embed is resolved through the drawing's relationship part to get the
            // media file it points to.
            string[] images = Report.Part(output, "xl/drawings/drawing1.xml").Descendants().Where(e => e.Name.LocalName == "blip")
                .Select(b => (string)rels.Root.Elements().Single(e => (string)e.Attribute("Id") == (string)b.Attribute(r + "embed")).Attribute("Target")).ToArray();
            // The two bound pictures must be separate media parts, one for each page, not one
            // shared target.
            Assert.Equal(new[] { "../media/image2.png", "../media/image3.png" }, images);
            string links = string.Join("|", Report.Part(output, "xl/worksheets/_rels/sheet1.xml.rels").Root.Elements().Select(e => (string)e.Attribute("Target")));
            // The link targets are built from the Code column, so rows 1 and 4 give the C1 and C4
            // URLs in the sheet's relationships.
            Assert.Contains("http://example.com/item/C1|http://example.com/item/C4", links);
            // In an Excel header or footer, "&C" starts the centre section, so the first page's
            // Head value is expected there.
            Assert.Contains("&Chead1", Report.Part(output, "xl/worksheets/sheet1.xml").Root.Value);
        }

        [Fact]
        public void A_missing_template_sheet_or_output_folder_is_the_binders_error()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Name");
            table.Rows.Add("N1");
            string output = Path.Combine(Report.Folder(), "x.xlsx");
            // Three failures, each on one input: a source file that does not exist, a sheet name
            // the workbook lacks, and an output path placed under x.xlsx as though it were a
            // folder.
            foreach (string[] source in new[] { new[] { "none.xlsx", "P", output }, new[] { Report.Data("plain.xlsx"), "none", output }, new[] { Report.Data("plain.xlsx"), "P", Path.Combine(output, "x.xlsx") } })
            {
                var pc = new eDocuToolDataBinder.Excel.PageControl
                {
                    DataSource = table, sourceXlsxFileName = source[0], sourceXlsxSheetName = source[1], outputXlsxFileName = source[2]
                };
                // ThrowsAny also accepts exceptions derived from ApplicationException; the message
                // prefix is what marks the failure as the binder's own.
                Assert.StartsWith("eDocuToolDataBinderException : ", Assert.ThrowsAny<ApplicationException>(() => pc.DataBind()).Message);
            }
        }

        [Fact]
        public void PageControl_leaves_a_null_date_blank()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Name", typeof(DateTime));
            // The first row's date is DBNull, so A1 must come out empty, while A2 holds the OLE
            // Automation date number as a string.
            table.Rows.Add(DBNull.Value);
            table.Rows.Add(new DateTime(2026, 1, 6));
            string output = Path.Combine(Report.Folder(), "dates.xlsx");
            new eDocuToolDataBinder.Excel.PageControl
            {
                DataSource = table, ChangingPageRowCount = 1, sourceXlsxFileName = Report.Data("plain.xlsx"), sourceXlsxSheetName = "P", outputXlsxFileName = output
            }.DataBind();

            Assert.Equal(new[] { "", new DateTime(2026, 1, 6).ToOADate().ToString() }, new[] { "A1", "A2" }.Select(Report.Sheet(output, "P").captureCell));
        }

        [Fact]
        public void Page_breaks_stop_at_the_sheet_limit_of_1026()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Name");
            // 1028 rows at one row a page would need 1027 breaks between the pages, one more than
            // the 1026 the binder is expected to write.
            for (int i = 1; i <= 1028; i++) table.Rows.Add("N" + i);
            string output = Path.Combine(Report.Folder(), "many.xlsx");
            var pc = new eDocuToolDataBinder.Excel.PageControl
            {
                DataSource = table, ChangingPageRowCount = 1, sourceXlsxFileName = Report.Data("plain.xlsx"), sourceXlsxSheetName = "P", outputXlsxFileName = output
            };

            pc.DataBind();

            Assert.True(pc.row_break_max_over);
            // Only 1026 breaks are written, and row_break_max_over reports that the limit was
            // reached.
            Assert.Equal(1026, Report.Part(output, "xl/worksheets/sheet1.xml").Descendants().Count(e => e.Name.LocalName == "brk"));
            // The data itself is not cut off: the last row still reaches A1028 even though no
            // break is written before it.
            Assert.Equal("N1028", Report.Sheet(output, "P").captureCell("A1028"));
        }

        [Fact]
        public void LineControl_writes_header_one_line_a_row_and_footer()
        {
            DataTable header = new DataTable(), detail = new DataTable(), footer = new DataTable();
            header.Columns.Add("Title");
            header.Columns.Add("Day", typeof(DateTime));
            header.Rows.Add("Lines");
            detail.Columns.Add("Name");
            detail.Columns.Add("Qty", typeof(decimal));
            detail.Columns.Add("Day", typeof(DateTime));
            // Each detail row gets only Name and Qty, so Day stays DBNull; that is why C4 is
            // expected to be empty.
            for (int i = 1; i <= 3; i++) detail.Rows.Add("Item" + i, i);
            footer.Columns.Add("Total", typeof(decimal));
            footer.Rows.Add(6m);
            string output = Path.Combine(Report.Folder(), "lines.xlsx");
            var lc = new eDocuToolDataBinder.Excel.LineControl
            {
                HeaderDataSource = header, DetailDataSource = detail, FooterDataSource = footer, sourceXlsxFileName = Report.Data("report.xlsx"),
                sourceXlsxSheetName = "帳票", outputXlsxFileName = output, startDetailRow = 3, endDetailRow = 3
            };

            lc.DataBind();

            eCapture sheet = Report.Sheet(output, "帳票");
            // Start and end detail row are both 3, so the three detail rows are expected at A3 to
            // A5, with Item2's Qty (2) in B4; the footer total is checked at B8.
            Assert.Equal(new[] { "Lines", "Item1", "Item2", "Item3", "2", "", "6" }, new[] { "A1", "A3", "A4", "A5", "B4", "C4", "B8" }.Select(sheet.captureCell));
        }

        [Fact]
        public void Word_PageControl_binds_a_dataset_of_two_tables()
        {
            DataSet set = new DataSet();
            DataTable lines = set.Tables.Add("Lines"), cover = set.Tables.Add("Cover");
            lines.Columns.Add("Code");
            lines.Columns.Add("Qty");
            lines.Rows.Add("C1", "10");
            lines.Rows.Add("C2", "20");
            cover.Columns.Add("Title");
            cover.Rows.Add("Two tables");
            string output = Path.Combine(Report.Folder(), "two.docx");
            // The DataSet holds two tables, and the test expects values from both of them (Cover's
            // title and each Lines row) in one document.
            var pc = new eDocuToolDataBinder.Word.PageControl { DataSource = set, sourceDocxFileName = Report.Data("report.docx"), outputDocxFileName = output };

            pc.DataBind();

            string text = Texts(Report.Part(output, "word/document.xml"));
            foreach (string value in new[] { "Two tables", "C1", "10", "C2", "20" })
                Assert.Contains(value, text);
            // The folder must contain only the output file, so no work or temporary file may be
            // left beside it.
            Assert.Equal(new[] { output }, Directory.GetFiles(Path.GetDirectoryName(output)));
        }

        [Fact]
        public void Moconv_turns_docx_into_pdf_and_doc_and_prints_it_whole_or_by_pages()
        {
            string folder = Report.Folder();
            string result, message;
            DataTable table = new DataTable();
            table.Columns.Add("Code");
            table.Rows.Add("C1");
            table.Rows.Add("C2");
            string docx = Path.Combine(folder, "two.docx");
            // Two rows at one row a page give a two-page document, which the page counts below
            // depend on.
            new eDocuToolDataBinder.Word.PageControl { DataSource = table, ChangingPageRowCount = 1, sourceDocxFileName = Report.Data("report.docx"), outputDocxFileName = docx }.DataBind();
            // Counts "/Type /Page" entries and skips "/Type /Pages" (the page tree nodes), giving
            // the number of pages in the PDF.
            Func<string, int> pages = pdf => Regex.Matches(File.ReadAllText(pdf), @"/Type\s*/Page[^s]").Count;

            new moconv().docxToPdf(docx, Path.Combine(folder, "r.pdf"), 0, 0, out result, out message);
            Assert.Equal("1", result);
            Assert.Equal(2, pages(Path.Combine(folder, "r.pdf")));
            // A page range of 2 to 2 is expected to give a one-page PDF; 0 and 0 above give the
            // whole document.
            new moconv().docxToPdf(docx, Path.Combine(folder, "p2.pdf"), 2, 2, out result, out message);
            Assert.Equal("1", result);
            Assert.Equal(1, pages(Path.Combine(folder, "p2.pdf")));
            new moconv().docxToDoc(docx, Path.Combine(folder, "r.doc"), out result, out message);
            Assert.Equal("1", result);
            Assert.True(new FileInfo(Path.Combine(folder, "r.doc")).Length > 0);
            // The completed jobs are read before printing and passed to Report.NewJob, so that it
            // can compare against them to find the job this print adds.
            string[] printed = Report.CompletedJobs();
            new moconv().docxToPrinter(docx, "PDF", 2, 2, 1, out result, out message);
            Assert.Equal("1", result);
            // Pages 2 to 2 must reach the print queue as the IPP page-ranges attribute "2-2".
            Assert.Contains("page-ranges (rangeOfInteger) = 2-2", Report.NewJob(printed));
            // A source file that does not exist gives result "9"; the successful calls above give
            // "1".
            new moconv().docxToPdf(Path.Combine(folder, "none.docx"), Path.Combine(folder, "n.pdf"), 0, 0, out result, out message);
            Assert.Equal("9", result);
        }

        [Fact]
        public void Word_conversion_fails_on_a_row_it_cannot_read()
        {
            // The table has only RESULT and INPUT_FILENAME columns; the test expects docxConverter
            // to return false and write "9" into RESULT instead of throwing.
            DataTable bare = new DataTable();
            bare.Columns.Add("RESULT");
            bare.Columns.Add("INPUT_FILENAME");
            DataRow row = bare.Rows.Add("", Report.Data("report.docx"));

            Assert.False(new eDcouConv().docxConverter(row));
            Assert.Equal("9", row["RESULT"]);
        }
    }
}
