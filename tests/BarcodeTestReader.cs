using System.Collections.Generic;
using System.Drawing;
using ZXing;

namespace Tests
{
    /// <summary>
    /// Reads a barcode picture as a scanner sees it printed: on white paper with a quiet zone.
    /// </summary>
    internal static class BarcodeTestReader
    {
        public static Result Read(Bitmap picture, BarcodeFormat format)
        {
            using (Bitmap paper = new Bitmap(picture.Width + 40, picture.Height + 40))
            {
                using (Graphics g = Graphics.FromImage(paper))
                {
                    g.Clear(Color.White);
                    g.DrawImage(picture, 20, 20, picture.Width, picture.Height);
                }
                BarcodeReader reader = new BarcodeReader();
                reader.Options.PossibleFormats = new List<BarcodeFormat> { format };
                reader.Options.TryHarder = true;
                return reader.Decode(paper);
            }
        }
    }
}
