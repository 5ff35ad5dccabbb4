/*
 * Checks the barcode helpers: EAN check digits, that a drawn barcode decodes back to its content
 * in the given format, and that content the chosen type cannot hold gives null instead of a
 * picture.
 */
using System.Drawing;
using RenviRo.Tools;
using Xunit;
using ZXing;

namespace Tests
{
    public class BarCodeTests
    {
        /// <summary>
        /// For 690123456789 the digits in odd places sum to 26 and those in even places to 34,
        /// which times 3 is 102; the total of 128 needs 2 to reach 130.
        /// </summary>
        [Theory]
        [InlineData("690123456789", "2")]
        [InlineData("9638507", "4")]
        public void EanCheckDigit(string code, string check)
        {
            Assert.Equal(check, GetBarCodeCheckBitHelper.GetCheckBit(code));
        }

        [Theory]
        [InlineData("6901234567892", 1, BarcodeFormat.EAN_13)]
        [InlineData("LABEL-2026/12", 3, BarcodeFormat.CODE_128)]
        public void BarcodePictureReadsBack(string content, int type, BarcodeFormat format)
        {
            using (Bitmap bars = new CreateBarCodeHelper().CreateBarcode(content, 200, 60, type, 3))
            {
                Result result = BarcodeTestReader.Read(bars, format);
                Assert.Equal(content, result.Text);
            }
        }

        [Fact]
        public void ContentTheTypeCannotEncodeGivesNoPicture()
        {
            Assert.Null(new CreateBarCodeHelper().CreateBarcode("ABC", 200, 60, 1, 3));
        }
    }
}
