/*
 * Gives fast per-pixel access to a GDI+ bitmap. LockBits copies the pixels, as 32-bit ARGB, into a
 * managed array. GetPixel and SetPixel work on that copy, and UnlockBits writes it back and
 * releases the lock. Changes reach the bitmap only at UnlockBits.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RenviRo.Tools
{
    /// <summary>
    /// 锁定位图后按像素快速读写(32位ARGB)
    /// </summary>
    public class LockBitmap
    {
        private readonly Bitmap source;
        private BitmapData data;
        private byte[] pixels;

        public LockBitmap(Bitmap source)
        {
            this.source = source;
        }

        public void LockBits()
        {
            data = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            pixels = new byte[data.Stride * data.Height];
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
        }

        public void UnlockBits()
        {
            Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
            source.UnlockBits(data);
        }

        public Color GetPixel(int x, int y)
        {
            // Each row spans Stride bytes and each pixel four, stored as B, G, R, A. Example: with
            // a stride of 400, pixel (2,1) starts at byte 408.
            int i = y * data.Stride + x * 4;
            return Color.FromArgb(pixels[i + 3], pixels[i + 2], pixels[i + 1], pixels[i]);
        }

        public void SetPixel(int x, int y, Color color)
        {
            int i = y * data.Stride + x * 4;
            pixels[i] = color.B;
            pixels[i + 1] = color.G;
            pixels[i + 2] = color.R;
            pixels[i + 3] = color.A;
        }
    }
}
