/*
 * Checks ReadFileHelper.OpenCSV: a header row names the columns and the lines after it become
 * rows, and an empty file gives a table with no columns or rows. A further test reads the
 * assembly's PE flags and requires a 32-bit or 32-bit-preferred build.
 */
using System.Data;
using System.Reflection;
using System.IO;
using System.Text;
using RenviRo.Tools;
using Xunit;

namespace Tests
{
    public class ImportDataTests
    {
        [Fact]
        public void CsvWithHeaderRowGivesNamedColumnsAndDataRows()
        {
            string path = Path.GetTempFileName();
            // The barcode cell of the first data row starts with a space, and the assertion below
            // expects the value without it.
            File.WriteAllText(path, "名称,条码\n苹果, 6901234567892\n梨,9638507\n", Encoding.Default);

            DataTable table = ReadFileHelper.OpenCSV(path, true);

            Assert.Equal(new[] { "名称", "条码" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName });
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("6901234567892", table.Rows[0]["条码"]);
            Assert.Equal("梨", table.Rows[1]["名称"]);
        }

        [Fact]
        public void DesignerRunsAs32BitProcessForTheXlsProvider()
        {
            // Microsoft.Jet.OLEDB.4.0 (.xls) exists only for 32-bit processes
            PortableExecutableKinds kinds;
            ImageFileMachine machine;
            typeof(ReadFileHelper).Assembly.ManifestModule.GetPEKind(out kinds, out machine);

            Assert.True(kinds.HasFlag(PortableExecutableKinds.Required32Bit) || kinds.HasFlag(PortableExecutableKinds.Preferred32Bit), kinds.ToString());
        }

        [Fact]
        public void EmptyCsvGivesAnEmptyTable()
        {
            // GetTempFileName creates the file with no bytes in it.
            string path = Path.GetTempFileName();

            DataTable table = ReadFileHelper.OpenCSV(path, true);

            Assert.Empty(table.Columns);
            Assert.Empty(table.Rows);
        }
    }
}
