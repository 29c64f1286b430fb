/*
 * Runs the report end to end: each test makes its own working folder, writes a data file and a
 * definition (through Report.Definition or a definition workbook), calls Report.Run with an
 * edition and log mode, and reads the result back through eCapture, package parts, the log folder
 * or the print queue. The tests cover paging, sorting, totals and hidden rows, filters and
 * argument overrides, CSV and TSV parsing, Word output, edition limits, arithmetic in expressions,
 * logging and the error messages. They share the report collection, so xUnit runs them one at a
 * time, as Report.Run changes static fields, Console.Out and the current directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace CsvDocumenter.Tests
{
    /// <summary>CsvDocumenter's jobs, run through its own report code (Report.Run).</summary>
    [Collection("report")]
    public class ReportTests
    {
        /// <summary>
        /// Template workbook shared by the xlsx tests; as the assertions show, its sheet places
        /// Title at A1, Name at A3, Qty at B3, Day at C3, Amount at D3 and Total at B6.
        /// </summary>
        static readonly string Template = Report.Data("report.xlsx");

        [Fact]
        public void Xml_definition_and_csv_make_a_paged_sorted_computed_xlsx()
        {
            string dir = Report.Folder();
            // Four K1 rows and one K2 row: key, name, quantity, unit price and a yyyyMMdd day.
            File.WriteAllText(Path.Combine(dir, "data.csv"), "K1,apple,2,150,20260105\r\nK1,pear,3,100,20260106\r\nK1,kiwi,1,80,20260107\r\nK1,fig,4,50,20260108\r\nK2,plum,1,300,20260109\r\n");
            // Fields follow Report.Definition's order: three detail rows a page; Title sets the
            // page break and sorts first ascending; Name sorts second descending; Amount is
            // formatted 0.0; Total sums [3] with [1] in the ColumnFilter slot.
            Report.Definition(dir,
                new[] { new[] { "InputCSVFile", "data.csv", "", "", "utf-8" }, new[] { "InputExcelFile", Template, "帳票", "3" }, new[] { "OutputExcelFile", "out.xlsx" } },
                new[] {
                    new[] { "[1]", "Title", "string", "", "", "", "1", "1" },
                    new[] { "[2]", "Name", "string,hidden", "", "", "", "", "", "2" },
                    new[] { "[3]", "Qty", "decimal" },
                    new[] { "[3]*[4]", "Amount", "decimal", "", "", "0.0" },
                    new[] { "", "Total", "decimal", "SUM([3])", "[1]" },
                    new[] { "[5]", "Day", "datetime" } });

            // Express edition with Error logging; the only argument is the definition file in the
            // working folder.
            string output = Report.Run(dir, "Express", "Error", "def.xml");

            string xlsx = Path.Combine(dir, "out.xlsx");
            Assert.Contains("Created the xlsx file: " + xlsx, output);
            AlmeTo.eCapture sheet = Report.Sheet(xlsx, "帳票");
            // Title ascending, then Name descending; three rows a page, and a new page for K2.
            Assert.Equal(new[] { "K1", "pear", "kiwi", "fig", "apple", "K2", "plum" },
                new[] { "A1", "A3", "A4", "A5", "A11", "A17", "A19" }.Select(sheet.captureCell));
            Assert.Equal("3", sheet.captureCell("B3"));
            // Amount for pear: 3 × 100 = 300, written with the 0.0 format.
            Assert.Equal("300.0", sheet.captureCell("D3"));
            // Day values land as OLE Automation date numbers in text form.
            Assert.Equal(new DateTime(2026, 1, 6).ToOADate().ToString(), sheet.captureCell("C3"));
            // B6 is the total row of the first page: the K1 quantities 2+3+1+4 = 10.
            Assert.Equal("10", sheet.captureCell("B6"));
            // K2 starts page three at row 17, so its total sits at row 22 with plum's quantity 1.
            Assert.Equal("1", sheet.captureCell("B22"));
            // Pages are eight rows (title at 1, details at 3 to 5, total at 6); page two holds
            // only apple at row 11 and page three only plum at row 19, so their unused detail rows
            // 12-13 and 20-21 are hidden.
            Assert.Equal(new[] { 12, 13, 20, 21 }, Report.HiddenRows(xlsx));
            // Manual breaks after rows 8 and 16 split the three pages.
            Assert.Equal(new[] { "8", "16" }, Report.Part(xlsx, "xl/worksheets/sheet1.xml").Descendants().Where(e => e.Name.LocalName == "brk").Select(e => (string)e.Attribute("id")));
        }

        [Fact]
        public void Workbook_definition_and_tsv_with_filter_and_overrides()
        {
            string dir = Report.Folder();
            // A header line, then three rows; the first name has a <br> in it.
            File.WriteAllText(Path.Combine(dir, "data.tsv"), "name\ttitle\tqty\r\na<br>b\tx\t1\r\nc\ty\t2\r\nd\tx\t3\r\n");

            // Four arguments: the definition workbook, a row filter on column 2, the data file and
            // the template file.
            string output = Report.Run(dir, "Express", "Error", Report.Data("definition.xlsx"), "[2]='x'", "data.tsv", Template);

            // The output name comes from the definition workbook: under out, the data file's name
            // and the current date.
            string xlsx = Path.Combine(dir, "out", "data_" + DateTime.Now.ToString("yyyyMMdd") + ".xlsx");
            Assert.Contains("Created the xlsx file: " + xlsx, output);
            AlmeTo.eCapture sheet = Report.Sheet(xlsx, "帳票");
            Assert.Equal("x", sheet.captureCell("A1"));
            // The <br> in a value becomes a line break in the cell.
            Assert.Matches("^a\r?\nb$", sheet.captureCell("A3"));
            Assert.Equal("d", sheet.captureCell("A4"));
            Assert.Equal("3", sheet.captureCell("B4"));
            // Only a<br>b and d have title x, so the third detail row stays empty.
            Assert.Equal("", sheet.captureCell("A5"));
        }

        [Fact]
        public void Header_lines_and_quoted_last_fields_are_read_at_lf_and_crlf_line_ends()
        {
            string dir = Report.Folder();
            // Three cases: a CSV with LF ends whose first line is a header, and a CSV and a TSV
            // with CRLF ends and quoted last fields.
            foreach (string[] input in new[] {
                new[] { "InputCSVFile", "data.csv", "title,name\nK1,apple\nK1,pear\n", "1" },
                new[] { "InputCSVFile", "data.csv", "K1,\"apple\"\r\nK1,\"pear\"\r\n" },
                new[] { "InputTSVFile", "data.tsv", "K1\t\"apple\"\r\nK1\t\"pear\"\r\n" } })
            {
                File.WriteAllText(Path.Combine(dir, input[1]), input[2]);
                // input[3], when present, lands in the sixth field, CSVColumnNameFlag, so only the
                // first case skips a header line.
                Report.Definition(dir,
                    new[] { new[] { input[0], input[1], "", "", "utf-8", input.Length > 3 ? input[3] : "" }, new[] { "InputExcelFile", Template, "帳票" }, new[] { "OutputExcelFile", "out.xlsx" } },
                    new[] { new[] { "[1]", "Title", "string" }, new[] { "[2]", "Name", "string" } });

                Report.Run(dir, "Express", "Error", "def.xml");

                AlmeTo.eCapture sheet = Report.Sheet(Path.Combine(dir, "out.xlsx"), "帳票");
                // Each case must yield the same two rows with the quotes removed; out.xlsx is
                // overwritten in every pass.
                Assert.Equal(new[] { "K1", "apple", "pear" }, new[] { "A1", "A3", "A4" }.Select(sheet.captureCell));
            }
        }

        [Fact]
        public void Word_template_gives_a_docx_with_each_rows_values()
        {
            string dir = Report.Folder();
            // Four rows: title, code, quantity 10 to 40, memo and the path of a picture.
            File.WriteAllText(Path.Combine(dir, "data.csv"), string.Concat(Enumerable.Range(1, 4).Select(i => "T" + i + ",C" + i + "," + i * 10 + ",memo" + i + "," + Report.Data("blue.png") + "\r\n")));
            // The Word template gets PageRowCount 2 in its fourth field.
            Report.Definition(dir,
                new[] { new[] { "InputCSVFile", "data.csv", "", "", "utf-8" }, new[] { "InputWordFile", Report.Data("report.docx"), "", "2" }, new[] { "OutputWordFile", "out.docx" } },
                new[] { new[] { "[1]", "Title", "string" }, new[] { "[2]", "Code", "string" }, new[] { "[3]", "Qty", "decimal" }, new[] { "[4]", "Memo", "string" }, new[] { "[5]", "Photo", "string" } });

            string output = Report.Run(dir, "Express", "Error", "def.xml");

            string docx = Path.Combine(dir, "out.docx");
            Assert.Contains("Created the docx file: " + docx, output);
            string text = string.Concat(Report.Part(docx, "word/document.xml").Descendants().Where(e => e.Name.LocalName == "t").Select(e => e.Value));
            // With two rows a page, the titles of rows 1 and 3 head the pages, and the codes of
            // both rows of a page appear.
            foreach (string value in new[] { "Title: T1", "C1", "C2", "20", "memo1", "Title: T3", "C3", "C4", "40", "memo3" })
                Assert.Contains(value, text);
            // No #Code# placeholder may be left in the text.
            Assert.DoesNotContain("#Code#", text);
            Assert.Equal(2, Report.Parts(docx, "word/media/").Length - 1);
            // The ? pattern matches one character, so no file named out.docx plus one character
            // and .docx may remain.
            Assert.Empty(Directory.GetFiles(dir, "out.docx?.docx"));
        }

        [Fact]
        public void Enterprise_converts_and_prints_and_other_editions_do_not()
        {
            string dir = Report.Folder();
            File.WriteAllText(Path.Combine(dir, "data.csv"), "K1,apple,2\r\n");
            // One data row sent to every output: xlsx, xls, pdf, xps and the print queue PDF with
            // a <copies:2> prefix.
            Report.Definition(dir,
                new[] {
                    new[] { "InputCSVFile", "data.csv", "", "", "utf-8" }, new[] { "InputExcelFile", Template, "帳票" },
                    new[] { "OutputExcelFile", "out.xlsx" }, new[] { "OutputExcel2003File", "out.xls" }, new[] { "OutputPdfFile", "out.pdf" },
                    new[] { "OutputXPSFile", "out.xps" }, new[] { "OutputPrinter", "<copies:2>PDF" } },
                new[] { new[] { "[1]", "Title", "string" }, new[] { "[2]", "Name", "string" }, new[] { "[3]", "Qty", "decimal" } });

            // Express refuses the xls, pdf, xps and print outputs with one message each and
            // creates no pdf.
            string express = Report.Run(dir, "Express", "Error", "def.xml");
            Assert.Contains("Output of xls files needs the Enterprise edition.", express);
            Assert.Contains("Output of pdf files needs the Enterprise edition.", express);
            Assert.Contains("Output of xps files needs the Enterprise edition.", express);
            Assert.Contains("Printing needs the Enterprise edition.", express);
            Assert.False(File.Exists(Path.Combine(dir, "out.pdf")));

            // Completed jobs are noted before the Enterprise run, so NewJob can tell the one job
            // it adds.
            string[] printed = Report.CompletedJobs();
            string enterprise = Report.Run(dir, "Enterprise", "Error", "def.xml");
            Assert.Contains("Created the xls file: " + Path.Combine(dir, "out.xls"), enterprise);
            Assert.Contains("Created the pdf file: " + Path.Combine(dir, "out.pdf"), enterprise);
            // The file starts with the PDF signature %PDF.
            Assert.Equal("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(dir, "out.pdf")), 0, 4));
            Assert.True(new FileInfo(Path.Combine(dir, "out.xls")).Length > 0);
            // XPS creation fails here and is only reported; the report goes on, since the print
            // message also appears.
            Assert.Contains("Failed to create the XPS file.", enterprise);
            Assert.Contains("Printed to <copies:2>PDF.", enterprise);
            // The copies prefix reaches the queue as the job's copies attribute.
            Assert.Contains("copies (integer) = 2", Report.NewJob(printed));
        }

        [Fact]
        public void Calculator_keeps_precedence_brackets_and_signs()
        {
            string dir = Report.Folder();
            // Values 1, 2, 3, -3, 12 and 34 as [1] to [6].
            File.WriteAllText(Path.Combine(dir, "data.csv"), "1,2,3,-3,12,34\r\n");
            Report.Definition(dir,
                new[] { new[] { "InputCSVFile", "data.csv", "", "", "utf-8" }, new[] { "InputExcelFile", Template, "帳票" }, new[] { "OutputExcelFile", "out.xlsx" } },
                new[] {
                    new[] { "[1]+[2]*[3]", "Qty", "decimal" }, new[] { "([1]+[2])*[3]", "Amount", "decimal" }, new[] { "[1]-[4]", "Total", "decimal" },
                    new[] { "[2]*[3]+[5]*[6]", "Name", "decimal" }, new[] { "[1]-[3]-[6]", "Title", "decimal" }, new[] { "[1]-[2]*[4]", "Day", "decimal" } });

            Report.Run(dir, "Express", "Error", "def.xml");

            AlmeTo.eCapture sheet = Report.Sheet(Path.Combine(dir, "out.xlsx"), "帳票");
            // Worked: 1+2*3 = 7; (1+2)*3 = 9; 1-(-3) = 4; 2*3+12*34 = 414; 1-3-34 = -36, read left
            // to right; 1-2*(-3) = 7.
            Assert.Equal(new[] { "7", "9", "4", "414", "-36", "7" }, new[] { "B3", "D3", "B6", "A3", "A1", "C3" }.Select(sheet.captureCell));
        }

        [Fact]
        public void All_mode_writes_the_log_under_log_and_the_date()
        {
            string dir = Report.Folder();
            File.WriteAllText(Path.Combine(dir, "data.csv"), "K1,apple,2\r\n");
            Report.Definition(dir,
                new[] { new[] { "InputCSVFile", "data.csv", "", "", "utf-8" }, new[] { "InputExcelFile", Template, "帳票" }, new[] { "OutputExcelFile", "out.xlsx" } },
                new[] { new[] { "[1]", "Title", "string" } });

            // All log mode; Report.Run has set the log name pattern printlog<date><time>.log.
            Report.Run(dir, "Express", "All", "def.xml");

            // The one log file lands under log/yyyyMMdd in the working folder and holds the same
            // message as the console.
            string log = Directory.GetFiles(Path.Combine(dir, "log", DateTime.Now.ToString("yyyyMMdd")), "*.log").Single();
            Assert.Contains("Created the xlsx file: " + Path.Combine(dir, "out.xlsx"), File.ReadAllText(log));
        }

        [Fact]
        public void Errors_stop_the_report_with_their_message()
        {
            string dir = Report.Folder();
            string[][] io = { new[] { "InputCSVFile", "data.csv", "", "", "utf-8" }, new[] { "InputExcelFile", Template, "帳票" }, new[] { "OutputExcelFile", "out.xlsx" } };
            string[][] columns = { new[] { "[1]", "Title", "string" }, new[] { "[2]", "Qty", "decimal" } };
            // Writes the data and definition, runs with the given arguments, and expects exactly
            // System.Exception with the given message.
            Action<string, string, string[][], string[][], string[]> fails = (message, csv, definitionIo, definitionColumns, args) =>
            {
                File.WriteAllText(Path.Combine(dir, "data.csv"), csv);
                Report.Definition(dir, definitionIo, definitionColumns);
                Assert.Equal(message, Assert.Throws<Exception>(() => Report.Run(dir, "Express", "Error", args)).Message);
            };

            // Five arguments are one more than the four the message allows.
            fails("Wrong number of arguments. Give: definition [row filter] [data file] [template file].", "a,1", io, columns, new[] { "def.xml", "", "", "", "" });
            fails("The definition file was not found.", "a,1", io, columns, new[] { "none.xml" });
            File.WriteAllText(Path.Combine(dir, "broken.xml"), "not a definition");
            // A file that is not XML in the definition form.
            fails("The definition file is not in the expected form.", "a,1", io, columns, new[] { "broken.xml" });
            // An empty data file.
            fails("The data file holds no data.", "", io, columns, new[] { "def.xml" });
            // Two columns, then one.
            fails("The rows of the data file have different numbers of columns.", "a,1\r\nb", io, columns, new[] { "def.xml" });
            fails("No data matches the condition [1]='z'.", "a,1", io, columns, new[] { "def.xml", "[1]='z'" });
            // The definition keeps both inputs but drops the output row.
            fails("No output is given.", "a,1", io.Take(2).ToArray(), columns, new[] { "def.xml" });
            // The * in the output name is not allowed in a file name.
            fails("The xlsx output file name holds characters that a file name cannot hold.", "a,1",
                new[] { io[0], io[1], new[] { "OutputExcelFile", "out*.xlsx" } }, columns, new[] { "def.xml" });
            // The expression mixes a column with the bare x and is rejected.
            fails("The expression [1]*x is not valid.", "5,1", io, new[] { new[] { "[1]*x", "Qty", "decimal" } }, new[] { "def.xml" });
        }
    }
}
