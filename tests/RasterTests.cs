/*
 * Checks that ImageHelper.transferToNvH turns a picture into a size header followed by rows of
 * packed bits, with black dots set.
 */
using System.Drawing;
using RenviRo.Tools;
using Xunit;

namespace Tests
{
    public class RasterTests
    {
        /// <summary>
        /// Pixels come as x, y pairs and are turned black on a white picture.
        /// </summary>
        private static Bitmap Picture(int width, int height, params int[] blackXY)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(Color.White);
            for (int i = 0; i < blackXY.Length; i += 2)
                bitmap.SetPixel(blackXY[i], blackXY[i + 1], Color.Black);
            return bitmap;
        }

        [Fact]
        public void RowRasterPacksEightDotsAcrossPerByte()
        {
            // 16 x 2: the first row's left half is black; the second row has dots at x = 8 and 10.
            using (Bitmap bitmap = Picture(16, 2, 0, 0, 1, 0, 2, 0, 3, 0, 4, 0, 5, 0, 6, 0, 7, 0, 8, 1, 10, 1))
            {
                // The header gives 2 bytes per row and 2 rows, each as a low byte then a high
                // byte. In row 1, x = 8 is bit 7 and x = 10 is bit 5 of the second byte, so 0x80 +
                // 0x20 = 0xA0.
                Assert.Equal(new byte[] { 2, 0, 2, 0, 0xFF, 0x00, 0x00, 0xA0 }, ImageHelper.transferToNvH(bitmap));
            }
        }
    }
}
