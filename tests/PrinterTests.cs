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
            Global.PrinterTypePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "PrinterType.txt");
            PrinterTypeSetHelper helper = new PrinterTypeSetHelper();
            Assert.Empty(helper.StreamReaderFile(Global.PrinterTypePath));

            helper.StreamWriterFile(new List<ProductModel> { new ProductModel { productName = "QY-M3", productNum = "YCN-M3", supportHeatSensitive = true } });

            ProductModel printer = Assert.Single(helper.StreamReaderFile(Global.PrinterTypePath));
            Assert.Equal("YCN-M3", printer.productNum);
            Assert.True(printer.supportHeatSensitive);
        }

        [Theory]
        [InlineData(false, 0)]
        [InlineData(true, 3)]
        public void DriverPrintHasAPagePerCopyMirroredWhenAsked(bool mirror, int blackX)
        {
            Bitmap label = new Bitmap(4, 1);
            label.SetPixel(0, 0, Color.Black);

            List<Bitmap> pages = DriverPrinterHelper.GetPages(label, new PrinterModel { CopyNumber = 2, isMirrir = mirror });

            Assert.Equal(2, pages.Count);
            foreach (Bitmap page in pages)
            {
                for (int x = 0; x < 4; x++)
                    Assert.Equal(x == blackX ? Color.Black.ToArgb() : 0, page.GetPixel(x, 0).ToArgb());
            }
        }
    }
}
