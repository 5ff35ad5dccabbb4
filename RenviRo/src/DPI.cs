/*
 * Converts between millimetres and screen pixels using the DPI read once, at construction, from a
 * screen Graphics; both conversions use only the horizontal DPI.
 */
using System;
using System.Drawing;

namespace RenviRo
{
    /// <summary>
    /// 屏幕DPI，毫米与像素换算(标签按实际尺寸显示)
    /// </summary>
    public class DPI
    {
        public DPI()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                Dpi_x = graphics.DpiX;
                Dpi_y = graphics.DpiY;
            }
        }

        public float Dpi_x { get; private set; }

        public float Dpi_y { get; private set; }

        /// <summary>
        /// 毫米转像素
        /// </summary>
        public double GetMmToPx(double mm)
        {
            // At 96 DPI, 25.4 mm gives 96 px, and GetPxToMm reverses it exactly.
            return mm * Dpi_x / 25.4;
        }

        /// <summary>
        /// 像素转毫米
        /// </summary>
        public double GetPxToMm(double px)
        {
            return px * 25.4 / Dpi_x;
        }
    }
}
