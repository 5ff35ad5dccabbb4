// Stand-in for Magick.NET.SystemWindowsMedia, which no package registry serves: the one extension
// InsertImageWindow calls, turning a Magick.NET image into a WPF picture.
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ImageMagick
{
    public static class MagickImageExtensions
    {
        /// <summary>
        /// The image's pixels as a 32-bit BGRA WPF bitmap of the same size.
        /// </summary>
        public static BitmapSource ToBitmapSource(this IMagickImage<byte> image)
        {
            int width = (int)image.Width;
            int height = (int)image.Height;
            using (IPixelCollection<byte> pixels = image.GetPixels())
            {
                byte[] bgra = pixels.ToByteArray(PixelMapping.BGRA);
                BitmapSource source = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, bgra, width * 4);
                source.Freeze();
                return source;
            }
        }
    }
}
