using System;
using System.Collections;
using System.IO;
using Beldator.Utilities;
using LabelEditor;
using NPOI.HSSF.UserModel;
using Xunit;

namespace LabelDesigner.Tests
{
    public class DataManagerTests
    {
        /// <summary>
        /// A data manager connected as the data-source dialog leaves it: type, file and table.
        /// </summary>
        private static DataManager Connect(ExternalDataType type, string file, string table)
        {
            var dataManager = new DataManager();
            dataManager.ExternalDataType = type;
            dataManager.ConnectionString = new SuperFileName(DataManager.theLabelFile, file);
            dataManager.DataTableDesc = new TableDesc(new TableName(TableType.Table, table), new ArrayList());
            return dataManager;
        }

        /// <summary>
        /// The current record's value in the column at ordinal. (Mono's DependencyObject raises no
        /// change callbacks, so the field-name map those build stays empty here.)
        /// </summary>
        private static string Value(DataManager dataManager, int ordinal)
        {
            return dataManager.CurrentValues[ordinal] as string;
        }

        [Fact]
        public void Workbook_records_are_stepped_through_past_the_cached_rows()
        {
            // The first load caches 10000 records, so the last hundred lie past it.
            const int records = 10100;
            string file = Path.Combine(Path.GetTempPath(), "records-" + Guid.NewGuid().ToString("N") + ".xls");
            var workbook = new HSSFWorkbook();
            // The sheet is found by the table's name, not by its place.
            workbook.CreateSheet("Other").CreateRow(0).CreateCell(0).SetCellValue("Name");
            var sheet = workbook.CreateSheet("Items");
            var header = sheet.CreateRow(0);
            header.CreateCell(0).SetCellValue("Code");
            header.CreateCell(1).SetCellValue("Qty");
            for (int r = 0; r < records; r++)
            {
                var row = sheet.CreateRow(r + 1);
                row.CreateCell(0).SetCellValue("C" + r);
                row.CreateCell(1).SetCellValue(r * 2.5);
            }
            using (var fs = File.Create(file)) workbook.Write(fs);
            try
            {
                DataManager dataManager = Connect(ExternalDataType.Excel, file, "Items");
                Assert.True(dataManager.MoveFirst());
                Assert.Equal(records, dataManager.DataTotalRows);
                Assert.Equal("C0", Value(dataManager, 0));

                Assert.True(dataManager.MoveLast());
                Assert.Equal(records - 1, dataManager.CurrentRow);
                Assert.Equal("C10099", Value(dataManager, 0));
                Assert.False(dataManager.MoveNext());

                Assert.True(dataManager.MoveTo(50));
                // A number reads as the sheet shows it.
                Assert.Equal("125", Value(dataManager, 1));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Saving_a_package_again_copies_the_data_file_named_from_the_opened_package()
        {
            string opened = Path.Combine(Path.GetTempPath(), "bag-" + Guid.NewGuid().ToString("N"));
            string saved = opened + "-saved";
            Directory.CreateDirectory(opened);
            File.WriteAllText(Path.Combine(opened, "items.csv"), "Code\n1\n");
            try
            {
                // As a package names its data file, relative to the folder it was opened from.
                var dataManager = new DataManager();
                dataManager.ConnectionString = new SuperFileName { AbsoluteName = "\\items.csv", RelativeName = "\\items.csv" };
                dataManager.saveAsBag(saved, opened);
                Assert.True(File.Exists(Path.Combine(saved, "items.csv")));
            }
            finally
            {
                Directory.Delete(opened, true);
                if (Directory.Exists(saved)) Directory.Delete(saved, true);
            }
        }

        [Fact]
        public void A_text_source_reads_as_text_through_the_schema_ini_written_for_it()
        {
            string dir = Path.Combine(Path.GetTempPath(), "text-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The stand-in text driver (stubs/odbctext) is registered with unixODBC under the name
            // of Windows' own.
            File.WriteAllText(Path.Combine(dir, "odbcinst.ini"),
                "[Microsoft Text Driver (*.txt, *.csv)]\nDriver=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "odbctext.so") + "\n");
            Environment.SetEnvironmentVariable("ODBCSYSINI", dir);
            string file = Path.Combine(dir, "items.csv");
            File.WriteAllText(file, "Code,Name\n007,bolt\n012,nut\n");
            File.WriteAllText(Path.Combine(dir, "schema.ini"), "[other.csv]\nColNameHeader=True\n");
            try
            {
                DataManager dataManager = Connect(ExternalDataType.Text, file, "items.csv");
                Assert.True(dataManager.MoveFirst());
                // The driver takes Code for a number; the schema.ini written makes every column text
                // and keeps the other files' sections.
                Assert.Equal("007", Value(dataManager, 0));
                Assert.Equal(new[] { "[other.csv]", "ColNameHeader=True", "[items.csv]", "Col1=Code Char Width 255", "Col2=Name Char Width 255" },
                    File.ReadAllLines(Path.Combine(dir, "schema.ini")));
                Assert.True(dataManager.MoveNext());
                Assert.Equal("012", Value(dataManager, 0));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
