/*
 * A line element that stays solid unless a dashed line is requested with a positive interval. In
 * that case, its rectangle is filled with a tiled pattern of black and clear segments.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenviRo.UserControlDemo
{
    /// <summary>
    /// UC_Line.xaml 的交互逻辑：实线或虚线
    /// </summary>
    public partial class UC_Line : UserControl
    {
        /// <param name="interval">虚线间隔(像素)：线段与空白各占 interval</param>
        /// <param name="height">线条元素的高度(像素)</param>
        /// <param name="isDotLine">true 虚线，false 实线</param>
        public UC_Line(double interval, double height, bool isDotLine)
        {
            InitializeComponent();
            if (isDotLine && interval > 0)
            {
                // A 1×1 black square inside a 2×1 viewbox, so half of each tile is drawn. Example:
                // interval 3 gives 6-pixel tiles, 3 black then 3 clear.
                GeometryDrawing dash = new GeometryDrawing(Brushes.Black, null, new RectangleGeometry(new Rect(0, 0, 1, 1)));
                rect_Line.Fill = new DrawingBrush(dash)
                {
                    TileMode = TileMode.Tile,
                    Viewbox = new Rect(0, 0, 2, 1),
                    ViewboxUnits = BrushMappingMode.Absolute,
                    Viewport = new Rect(0, 0, interval * 2, height > 0 ? height : 1),
                    ViewportUnits = BrushMappingMode.Absolute,
                    Stretch = Stretch.Fill
                };
            }
        }
    }
}
