/*
 * Lets the user crop a region of the screen. StartCut captures the whole virtual screen into a
 * bitmap and shows it in a maximized, topmost, borderless window that hosts this control, then
 * blocks until that window closes. Pressing the mouse starts a drag and moving resizes the
 * selection rectangle. Releasing maps the rectangle to screenshot pixels, closes the window and
 * raises CutImg with the cropped copy. Escape, or a drag with no size, closes the window without
 * raising the event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace RenviRo.UserControlDemo
{
    /// <summary>
    /// UC_cutImg.xaml 的交互逻辑：截图裁剪，在全屏截图上拖出矩形，得到该区域的图片
    /// </summary>
    public partial class UC_cutImg : UserControl
    {
        public delegate void CutImgDelegate(System.Drawing.Bitmap bmp);
        /// <summary>
        /// 裁剪得到的图片
        /// </summary>
        public event CutImgDelegate CutImg;

        private System.Drawing.Bitmap screen;
        private Window window;
        private Point start;

        public UC_cutImg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 截取整个屏幕并全屏显示，等待用户拖出裁剪区域(Esc 取消)
        /// </summary>
        public void StartCut()
        {
            // The virtual screen spans all monitors and its origin can be negative, which is why
            // the copy starts at bounds.Location.
            System.Drawing.Rectangle bounds = System.Windows.Forms.SystemInformation.VirtualScreen;
            screen = new System.Drawing.Bitmap(bounds.Width, bounds.Height);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(screen))
            {
                g.CopyFromScreen(bounds.Location, System.Drawing.Point.Empty, bounds.Size);
            }
            img_Screen.Source = Imaging.CreateBitmapSourceFromHBitmap(screen.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // The window hosts this control itself, so the control must not already be placed in
            // another parent.
            window = new Window
            {
                Content = this,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                WindowState = WindowState.Maximized,
                Topmost = true,
                ShowInTaskbar = false
            };
            window.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                    window.Close();
            };
            window.ShowDialog();
        }

        private void grid_Cut_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            start = e.GetPosition(grid_Cut);
            rect_Cut.Visibility = Visibility.Visible;
            grid_Cut.CaptureMouse();
            // Calling the move handler at once sizes the rectangle to zero at the press point,
            // which clears any earlier selection.
            grid_Cut_MouseMove(sender, e);
        }

        private void grid_Cut_MouseMove(object sender, MouseEventArgs e)
        {
            if (grid_Cut.IsMouseCaptured)
            {
                // A Rect built from two points is normalized, so dragging up or left still gives a
                // positive width and height.
                Rect area = new Rect(start, e.GetPosition(grid_Cut));
                Canvas.SetLeft(rect_Cut, area.Left);
                Canvas.SetTop(rect_Cut, area.Top);
                rect_Cut.Width = area.Width;
                rect_Cut.Height = area.Height;
            }
        }

        private void grid_Cut_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            grid_Cut.ReleaseMouseCapture();
            Rect area = new Rect(start, e.GetPosition(grid_Cut));
            // 显示坐标换算为截图像素
            double scaleX = screen.Width / grid_Cut.ActualWidth;
            double scaleY = screen.Height / grid_Cut.ActualHeight;
            // Example: a 3840-pixel-wide screenshot shown across 1920 grid units gives scaleX 2,
            // so a selection at x 100 crops from pixel 200. The intersection keeps the crop inside
            // the bitmap.
            System.Drawing.Rectangle cut = System.Drawing.Rectangle.Intersect(
                new System.Drawing.Rectangle((int)(area.X * scaleX), (int)(area.Y * scaleY), (int)(area.Width * scaleX), (int)(area.Height * scaleY)),
                new System.Drawing.Rectangle(0, 0, screen.Width, screen.Height));
            window.Close();
            if (cut.Width > 0 && cut.Height > 0)
            {
                CutImg?.Invoke(screen.Clone(cut, screen.PixelFormat));
            }
        }
    }
}
