/*
 * Checks the printer helpers. The list of known printers must survive a write and a read through
 * the local file. DriverPrinterHelper.GetPages must give one page, or one page per copy, turned as
 * the print direction asks.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using RenviRo;
using RenviRo.Tools;
using TorveRex;
using Xunit;

namespace Tests
{
    public class PrinterTests
    {
        [Fact]
        public void KnownPrintersAreKeptInTheLocalFile()
        {
            // A path in a folder that does not exist yet, so the first read must give an empty
            // list and the write must create the file.
            Global.PrinterTypePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "PrinterType.txt");
            PrinterTypeSetHelper helper = new PrinterTypeSetHelper();
            Assert.Empty(helper.StreamReaderFile(Global.PrinterTypePath));

            helper.StreamWriterFile(new List<ProductModel> { new ProductModel { productName = "QY-M3", productNum = "YCN-M3", supportHeatSensitive = true } });

            ProductModel printer = Assert.Single(helper.StreamReaderFile(Global.PrinterTypePath));
            Assert.Equal("YCN-M3", printer.productNum);
            Assert.True(printer.supportHeatSensitive);
        }

        /// <summary>
        /// A 4 by 1 label with a dot at its right end. With AutoPage and direction 0 there is one
        /// page with the dot kept at (3, 0). Without AutoPage and with direction 2 there is one
        /// page for each of the 3 copies, each turned to 1 by 4 with the dot at (0, 3).
        /// </summary>
        [Theory]
        [InlineData(true, 0, 1, 4, 1, 3, 0)]
        [InlineData(false, 2, 3, 1, 4, 0, 3)]
        public void DriverPrintHasOnePageWhenAutoPageElsePerCopyTurnedByPrintDirection(bool autoPage, int direction, int count, int width, int height, int blackX, int blackY)
        {
            Bitmap label = new Bitmap(4, 1);
            label.SetPixel(3, 0, Color.Black);

            List<Bitmap> pages = DriverPrinterHelper.GetPages(label, new PrinterModel { CopyNumber = 3, AutoPage = autoPage }, direction);

            Assert.Equal(count, pages.Count);
            foreach (Bitmap page in pages)
            {
                Assert.Equal(new Size(width, height), page.Size);
                Assert.Equal(Color.Black.ToArgb(), page.GetPixel(blackX, blackY).ToArgb());
            }
        }
    }
}
