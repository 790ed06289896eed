using System.Collections;
using System.IO;
using System.Linq;
using Beldator.Utilities;
using LabelEditor;
using Xunit;

namespace LabelDesigner.Tests
{
    public class DataSourceTests
    {
        [Fact]
        public void Table_list_sorts_tables_before_views_by_name_and_an_unchanged_desc_compares_equal()
        {
            // As FetchDataDriver collects and sorts the tables of a source.
            var list = new ArrayList
            {
                new TableName(TableType.View, "alpha"),
                new TableName(TableType.Table, "orders"),
                new TableName(TableType.Table, "Customers"),
                new TableName(TableType.View, "Beta"),
            };
            list.Sort();
            Assert.Equal(new[] { "Customers", "orders", "alpha", "Beta" }, list.Cast<TableName>().Select(t => t.Name));

            // CacheData rebuilds the desc after every fetch; the DataTableDesc setter skips an equal one.
            var fields = new ArrayList { new FieldName("id", "", 0), new FieldName("name", "", 1) };
            var desc = new TableDesc(new TableName(TableType.Table, "orders"), fields);
            Assert.Equal(0, desc.CompareTo(new TableDesc(new TableName(TableType.Table, "orders"), new ArrayList(fields))));
            Assert.NotEqual(0, desc.CompareTo(new TableDesc(new TableName(TableType.Table, "orders"), new ArrayList { fields[0] })));
            Assert.NotEqual(0, desc.CompareTo(new TableDesc(new TableName(TableType.View, "orders"), new ArrayList(fields))));
        }

        [Fact]
        public void Schema_ini_keeps_other_lines_and_reads_back_the_columns_written()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(file, new[] { "[other.csv]", "ColNameHeader=True", "", "[DATA.CSV]", "Format=CSVDelimited", "col1=\"Id Char Width 10\"" });
                var ini = new IniFile(file);
                // As FetchDataDriver fixes the text columns of data.csv.
                Assert.Equal("Id Char Width 10", ini.GetValueS("data.csv", "Col1"));
                ini.SetValue("data.csv", "Col1", "Id Char Width 255");
                ini.SetValue("data.csv", "Col2", "Name Char Width 255");
                ini.SetValue("new.txt", "Col1", "A Char Width 255");

                Assert.Equal(new[] { "[other.csv]", "ColNameHeader=True", "", "[DATA.CSV]", "Format=CSVDelimited", "Col1=Id Char Width 255", "Col2=Name Char Width 255", "[new.txt]", "Col1=A Char Width 255" },
                    File.ReadAllLines(file));
                Assert.Equal("Name Char Width 255", new IniFile(file).GetValueS("DATA.csv", "col2"));
                Assert.Equal("", ini.GetValueS("other.csv", "Col1"));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
