using System.Data;
using System.Linq;
using Xunit;

namespace CsvDocumenter.Tests
{
    /// <summary>eCapture on a workbook made with LibreOffice (plain shared strings, a skipped row, a defined name).</summary>
    public class CaptureTests
    {
        static string Rows(DataTable table)
        {
            return string.Join("/", table.Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray)));
        }

        [Fact]
        public void Cells_areas_names_and_columns_are_read()
        {
            AlmeTo.eCapture sheet = Report.Sheet(Report.Data("ecap.xlsx"), "S");

            Assert.Equal(new[] { "apple", "3", "", "pear", "" }, new[] { "B2", "C2", "B3", "B4", "D1" }.Select(sheet.captureCell));
            Assert.True(sheet.existsColumn("C") && sheet.existsRow("4") && sheet.existsCell("C4"));
            Assert.False(sheet.existsColumn("D") || sheet.existsRow("5") || sheet.existsCell("D4"));

            DataTable area = sheet.captureArea("A1", "C4", true);
            Assert.Equal("id,name,qty", string.Join(",", area.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            Assert.Equal("a1,apple,3/,,/b2,pear,5", Rows(area));
            Assert.Equal("a1,apple,3", Rows(sheet.captureArea("Area1", true)));
            Assert.Equal("a1,apple", Rows(sheet.captureColumn("A", "B", true)));
        }

        [Fact]
        public void A_missing_sheet_or_name_or_a_file_that_is_no_workbook_is_an_error()
        {
            Assert.Throws<System.Exception>(() => Report.Sheet(Report.Data("ecap.xlsx"), "none"));
            Assert.Throws<System.Exception>(() => Report.Sheet(Report.Data("ecap.xlsx"), "S").captureArea("none", true));
            Assert.Throws<Ionic.Utils.Zip.BadReadException>(() => Report.Sheet(Report.Data("blue.png"), "S"));
        }
    }
}
