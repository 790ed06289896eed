using System;
using System.IO;
using CommonLibrary.Comm;
using NPOI.XSSF.UserModel;
using Xunit;

namespace LabelDesigner.Tests
{
    public class ExcelHelperTests
    {
        [Fact]
        public void A_sheet_is_read_by_name_or_else_the_first_and_as_shown_text()
        {
            string file = Path.Combine(Path.GetTempPath(), "items-" + Guid.NewGuid().ToString("N") + ".xlsx");
            var workbook = new XSSFWorkbook();
            var items = workbook.CreateSheet("Items");
            string[,] cells = { { "Name", "Qty" }, { "bolt", null }, { "nut", null }, { "washer", null } };
            for (int r = 0; r < 4; r++)
            {
                var row = items.CreateRow(r);
                row.CreateCell(0).SetCellValue(cells[r, 0]);
                if (r == 0) row.CreateCell(1).SetCellValue("Qty");
                else row.CreateCell(1).SetCellValue(r * 2.5);
            }
            workbook.CreateSheet("Other").CreateRow(0).CreateCell(0).SetCellValue("Code");
            using (var fs = File.Create(file)) workbook.Write(fs);
            try
            {
                var xlhelper = new ExcelHelper();
                xlhelper.tableName = "";
                var dt = xlhelper.ImportExcel(file, 0, 1, 1, true);
                Assert.Equal("Items", xlhelper.tableName);
                Assert.Equal(new[] { "Items", "Other" }, xlhelper.SheetTableList);
                Assert.Equal(3, xlhelper.totalRows);
                Assert.Equal("Qty", dt.Columns[1].ColumnName);
                Assert.Single(dt.Rows);
                Assert.Equal("nut", dt.Rows[0]["Name"]);
                Assert.Equal("5", dt.Rows[0]["Qty"]);

                xlhelper.tableName = "other";
                dt = xlhelper.ImportExcel(file, 0, 0, 100, true);
                Assert.Equal("Other", xlhelper.tableName);
                Assert.Equal("Code", dt.Columns[0].ColumnName);
                Assert.Equal(0, xlhelper.totalRows);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
