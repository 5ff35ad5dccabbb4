using System.Drawing;
using RenviRo.Tools;
using Xunit;
using ZXing;

namespace Tests
{
    public class QRCodeTests
    {
        [Theory]
        [InlineData("0", BarcodeFormat.QR_CODE)]
        [InlineData("1", BarcodeFormat.DATA_MATRIX)]
        public void QRCodeFileReadsBackAsTheText(string version, BarcodeFormat format)
        {
            string text = "标签打印 Label-01";
            TorveRex.QRCodeModel model = new CreateQRCodeHelper().GetQRCode(text, version, "1", 90);

            Assert.Equal(text, model.Content);
            Assert.Equal(90, model.Rotate);
            Result result;
            using (Bitmap bitmap = new Bitmap(model.FilePath))
            {
                result = BarcodeTestReader.Read(bitmap, format);
            }
            Assert.Equal(format, result.BarcodeFormat);
            // The helper writes the text's UTF-8 bytes. ZXing's QR reader recognises them as UTF-8;
            // its DataMatrix reader gives them as Latin-1 characters, which a UTF-8 scanner shows as the text.
            string shown = format == BarcodeFormat.QR_CODE ? result.Text
                : System.Text.Encoding.UTF8.GetString(System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes(result.Text));
            Assert.Equal(text, shown);
        }
    }
}
