/*
 * Renders a WPF element into a bitmap for printing, whether or not the element has been laid out
 * on screen. The private Render paints the element through a VisualBrush onto a DrawingVisual at a
 * given scale, optionally over white. GetImageOfControl takes that result at 1x and returns it as
 * a PNG-encoded WPF BitmapSource. CreateNotRanderElementScreenshot encodes it as BMP and loads it
 * into a System.Drawing bitmap for GDI+ printing.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RenviRo.Tools
{
    /// <summary>
    /// 截图图片格式
    /// </summary>
    public enum ImageType
    {
        /// <summary>
        /// The only value; GetImageOfControl uses a PNG encoder whatever is passed.
        /// </summary>
        Png
    }

    /// <summary>
    /// 控件转图片(打印用)
    /// </summary>
    public static class ControlToImageConverter
    {
        /// <summary>
        /// 控件按当前大小截图，按 imageType 编码后返回
        /// </summary>
        public static BitmapSource GetImageOfControl(FrameworkElement element, ImageType imageType)
        {
            // Scale 1 with no background, so transparent areas stay transparent in the PNG.
            RenderTargetBitmap bitmap = Render(element, 1.0, false);
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            MemoryStream stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;
            // OnLoad reads the whole stream at once, so the returned frame no longer needs the
            // stream.
            return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        }

        /// <summary>
        /// 控件(可未显示)按 scale 倍截图
        /// </summary>
        /// <param name="element">控件</param>
        /// <param name="isWhiteBackground">先铺白底，透明处打印为空白</param>
        /// <param name="scale">缩放比例</param>
        public static System.Drawing.Bitmap CreateNotRanderElementScreenshot(FrameworkElement element, bool isWhiteBackground, double scale)
        {
            RenderTargetBitmap bitmap = Render(element, scale, isWhiteBackground);
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            MemoryStream stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;
            // A GDI+ Bitmap built from a stream keeps reading from it, so the stream must stay
            // open while the bitmap is in use.
            return new System.Drawing.Bitmap(stream);
        }

        private static RenderTargetBitmap Render(FrameworkElement element, double scale, bool isWhiteBackground)
        {
            Size size = new Size(element.ActualWidth, element.ActualHeight);
            if (size.Width == 0 || size.Height == 0)
            {
                // 未显示的控件先测量排版
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                size = element.DesiredSize;
                element.Arrange(new Rect(size));
                element.UpdateLayout();
            }
            // Rounded up so that partial pixels are kept: 100.2 × 2 = 200.4 gives 201.
            int width = (int)System.Math.Ceiling(size.Width * scale);
            int height = (int)System.Math.Ceiling(size.Height * scale);
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                Rect rect = new Rect(0, 0, size.Width * scale, size.Height * scale);
                if (isWhiteBackground)
                {
                    context.DrawRectangle(Brushes.White, null, rect);
                }
                // 画刷按控件已生效的变换(排版后的 RenderTransform，如打印时的 SetMatrix)取景，取到的总是整个控件
                Transform applied = VisualTreeHelper.GetTransform(element);
                Rect viewbox = applied == null ? new Rect(size) : applied.TransformBounds(new Rect(size));
                context.DrawRectangle(new VisualBrush(element) { Stretch = Stretch.Fill, ViewboxUnits = BrushMappingMode.Absolute, Viewbox = viewbox }, null, rect);
            }
            // At least 1×1, because RenderTargetBitmap does not accept zero sizes. At 96 DPI, one
            // device-independent unit is one pixel.
            RenderTargetBitmap bitmap = new RenderTargetBitmap(System.Math.Max(1, width), System.Math.Max(1, height), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }
    }
}
