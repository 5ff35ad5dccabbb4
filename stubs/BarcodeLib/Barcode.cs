// Stand-in for BarcodeLib, which no package registry serves: the members the designer calls.
// ZXing.Net encodes the bars; this class draws them at the asked size with the text under them.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using ZXing;
using ZXing.Common;

namespace BarcodeLib
{
    public enum TYPE { EAN8, EAN13, UPCA, UPCE, Codabar, CODE39, CODE128 }

    public enum AlignmentPositions { CENTER }

    public enum LabelPositions { BOTTOMCENTER }

    public class Barcode
    {
        private static readonly Dictionary<TYPE, BarcodeFormat> formats = new Dictionary<TYPE, BarcodeFormat>
        {
            { TYPE.EAN8, BarcodeFormat.EAN_8 }, { TYPE.EAN13, BarcodeFormat.EAN_13 }, { TYPE.UPCA, BarcodeFormat.UPC_A },
            { TYPE.UPCE, BarcodeFormat.UPC_E }, { TYPE.Codabar, BarcodeFormat.CODABAR }, { TYPE.CODE39, BarcodeFormat.CODE_39 },
            { TYPE.CODE128, BarcodeFormat.CODE_128 }
        };

        public Color BackColor { get; set; } = Color.White;
        public Color ForeColor { get; set; } = Color.Black;
        public AlignmentPositions Alignment { get; set; }
        public LabelPositions LabelPosition { get; set; }
        public ImageFormat ImageFormat { get; set; } = ImageFormat.Png;
        public Font LabelFont { get; set; } = new Font(FontFamily.GenericMonospace, 10);
        public int Height { get; set; } = 150;
        public int Width { get; set; } = 300;

        /// <summary>
        /// Draws the bars of data in Width x Height, the bars centred across the width in whole-pixel
        /// modules, and the data written in LabelFont centred under them. Data the type can't encode
        /// throws, as ZXing's writer does.
        /// </summary>
        public Image Encode(TYPE type, string data)
        {
            BitMatrix bars = new MultiFormatWriter().encode(data, formats[type], 0, 0);
            Bitmap image = new Bitmap(Width, Height);
            using (Graphics g = Graphics.FromImage(image))
            using (Brush fore = new SolidBrush(ForeColor))
            {
                g.Clear(BackColor);
                int labelHeight = (int)g.MeasureString(data, LabelFont).Height;
                int module = System.Math.Max(1, Width / bars.Width);
                int left = (Width - bars.Width * module) / 2;
                for (int x = 0; x < bars.Width; x++)
                {
                    if (bars[x, 0])
                        g.FillRectangle(fore, left + x * module, 0, module, Height - labelHeight);
                }
                StringFormat centre = new StringFormat { Alignment = StringAlignment.Center };
                g.DrawString(data, LabelFont, fore, new RectangleF(0, Height - labelHeight, Width, labelHeight), centre);
            }
            return image;
        }
    }
}
