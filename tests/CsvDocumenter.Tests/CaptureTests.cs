/*
 * Checks eCapture, the sheet reader, against a test workbook and against small workbooks built
 * here as zip packages. Every read goes through Report.Sheet, which creates the reader and calls
 * readSheet before any capture or exists call. Cells, areas given by corners or by a defined name,
 * and column blocks are compared as strings. Unknown sheets or names, a file that is no zip and a
 * package that cannot be extracted must throw.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace CsvDocumenter.Tests
{
    /// <summary>eCapture on a workbook made with LibreOffice (plain shared strings, a skipped row, a defined name).</summary>
    public class CaptureTests
    {
        /// <summary>
        /// Flattens a table to text for one assertion: values joined by commas, rows by slashes, so
        /// an all-empty row of three columns shows as ",,".
        /// </summary>
        static string Rows(DataTable table)
        {
            return string.Join("/", table.Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray)));
        }

        [Fact]
        public void Cells_areas_names_and_columns_are_read()
        {
            AlmeTo.eCapture sheet = Report.Sheet(Report.Data("ecap.xlsx"), "S");

            // B3 lies in the row the workbook skips and D1 right of the last used column; both
            // read as an empty string, not as an error.
            Assert.Equal(new[] { "apple", "3", "", "pear", "" }, new[] { "B2", "C2", "B3", "B4", "D1" }.Select(sheet.captureCell));
            Assert.True(sheet.existsColumn("C") && sheet.existsRow("4") && sheet.existsCell("C4"));
            // The exists checks stop at the used range: C and row 4 are the last column and row,
            // so D and 5 fall outside.
            Assert.False(sheet.existsColumn("D") || sheet.existsRow("5") || sheet.existsCell("D4"));

            // With true the first row of A1:C4 becomes the column names, leaving three rows, the
            // middle one the skipped, empty row.
            DataTable area = sheet.captureArea("A1", "C4", true);
            Assert.Equal("id,name,qty", string.Join(",", area.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            Assert.Equal("a1,apple,3/,,/b2,pear,5", Rows(area));
            // The same kind of read by the defined name Area1 yields its header and one data row.
            Assert.Equal("a1,apple,3", Rows(sheet.captureArea("Area1", true)));
            // Columns A to B give only the first data row, not b2 after the empty row as
            // captureArea does.
            Assert.Equal("a1,apple", Rows(sheet.captureColumn("A", "B", true)));
        }

        /// <summary>A workbook of one sheet "S", as Excel writes it: a sharedStrings part only when given.</summary>
        static string Workbook(string dimension, string cells, string sharedStrings)
        {
            string main = "xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"";
            // The workbook lists sheet S under rId1, its relationships map rId1 to the worksheet
            // part, and the worksheet carries the given dimension and row XML.
            var parts = new Dictionary<string, string> {
                ["xl/workbook.xml"] = "<workbook " + main + " xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"S\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
                ["xl/_rels/workbook.xml.rels"] = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
                ["xl/worksheets/sheet1.xml"] = "<worksheet " + main + "><dimension ref=\"" + dimension + "\"/><sheetData>" + cells + "</sheetData></worksheet>" };
            // The shared string table then holds a single item with the given text.
            if (sharedStrings != null)
                parts["xl/sharedStrings.xml"] = "<sst " + main + "><si><t>" + sharedStrings + "</t></si></sst>";
            // A fresh folder per call keeps the fixed name w.xlsx from clashing between workbooks.
            string path = Path.Combine(Report.Folder(), "w.xlsx");
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach (var part in parts)
                    using (StreamWriter w = new StreamWriter(zip.CreateEntry(part.Key).Open()))
                        w.Write(part.Value);
            return path;
        }

        [Fact]
        public void Workbooks_without_text_or_with_one_or_no_cell_are_read()
        {
            // Numbers only and no sharedStrings part: B2's value is read as it stands.
            Assert.Equal("2", Report.Sheet(Workbook("A1:B2", "<row r=\"1\"><c r=\"A1\"><v>1</v></c></row><row r=\"2\"><c r=\"B2\"><v>2</v></c></row>", null), "S").captureCell("B2"));
            // A one-cell dimension, with a string table present that no cell refers to.
            Assert.Equal("5", Report.Sheet(Workbook("A1", "<row r=\"1\"><c r=\"A1\"><v>5</v></c></row>", "x"), "S").captureCell("A1"));
            // An empty sheetData still reads A1 as an empty string.
            Assert.Equal("", Report.Sheet(Workbook("A1", "", null), "S").captureCell("A1"));
        }

        [Fact]
        public void A_missing_sheet_or_name_or_a_file_that_is_no_workbook_is_an_error()
        {
            // Assert.Throws wants exactly System.Exception, so these failures are not of a derived
            // type.
            Assert.Throws<System.Exception>(() => Report.Sheet(Report.Data("ecap.xlsx"), "none"));
            Assert.Throws<System.Exception>(() => Report.Sheet(Report.Data("ecap.xlsx"), "S").captureArea("none", true));
            // A PNG is no zip, and the error comes through unchanged from the Ionic zip library
            // that readSheet uses.
            Assert.Throws<Ionic.Utils.Zip.BadReadException>(() => Report.Sheet(Report.Data("blue.png"), "S"));
            // An entry that can't be extracted, here one whose folder is a file, fails the read.
            string broken = Path.Combine(Report.Folder(), "broken.xlsx");
            using (ZipArchive zip = ZipFile.Open(broken, ZipArchiveMode.Create))
            {
                // The entry xl is a file, so xl/workbook.xml cannot be written below it when the
                // package is extracted.
                zip.CreateEntry("xl");
                zip.CreateEntry("xl/workbook.xml");
            }
            // Run on a task and bounded at sixty seconds so that a hang fails the test instead of
            // blocking the run.
            Assert.True(Task.Run(() => Assert.ThrowsAny<System.Exception>(() => Report.Sheet(broken, "S"))).Wait(60000));
        }
    }
}
