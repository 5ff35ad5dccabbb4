// Stand-in for Lyquidity's UtilityLibrary ruler control, which no package registry serves:
// a Windows Forms ruler with the members the designer's main window sets.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Lyquidity.UtilityLibrary.Controls
{
    public enum enumOrientation { orHorizontal, orVertical }

    public enum enumRulerAlignment { raBottomOrRight }

    public enum enumScaleMode { smPixels }

    /// <summary>
    /// Paints a ruler along its bottom or right edge: a numbered major mark every MajorInterval
    /// pixels, Divisions sub-marks between them (the middle one MiddleMarkFactor, the others
    /// DivisionMarkFactor tenths of the ruler's depth shorter), counted from StartValue and scaled by
    /// ZoomFactor; with MouseTrackingOn a line follows the mouse.
    /// </summary>
    public class RulerControl : Control
    {
        private int mouseAt = -1;

        public RulerControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public enumOrientation Orientation { get; set; }
        public enumRulerAlignment RulerAlignment { get; set; }
        /// <summary>
        /// ScaleMode and RulerAlignment are stored but never read in this stub, which always counts
        /// pixels and hangs its marks from the bottom or right edge; the library's ruler uses them
        /// to pick the unit and the edge.
        /// </summary>
        public enumScaleMode ScaleMode { get; set; }
        public int MajorInterval { get; set; } = 100;
        public int Divisions { get; set; } = 10;
        public int DivisionMarkFactor { get; set; } = 5;
        public int MiddleMarkFactor { get; set; } = 3;
        public double StartValue { get; set; }
        public double ZoomFactor { get; set; } = 1;
        public bool VerticalNumbers { get; set; }
        public bool MouseTrackingOn { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            bool horizontal = Orientation == enumOrientation.orHorizontal;
            int length = horizontal ? Width : Height;
            int depth = horizontal ? Height : Width;
            int divisions = Math.Max(1, Divisions);
            double step = MajorInterval * ZoomFactor / divisions;
            using (Pen pen = new Pen(ForeColor))
            using (Brush brush = new SolidBrush(ForeColor))
            {
                StringFormat format = new StringFormat();
                if (!horizontal && VerticalNumbers)
                    format.FormatFlags = StringFormatFlags.DirectionVertical;
                for (int i = 0; i * step <= length && step > 0; i++)
                {
                    int at = (int)(i * step);
                    int division = i % divisions;
                    int mark = division == 0 ? depth : depth - depth * (division * 2 == divisions ? MiddleMarkFactor : DivisionMarkFactor) / 10;
                    Line(g, pen, horizontal, at, depth - mark, depth);
                    if (division == 0)
                    {
                        string number = (StartValue + i / divisions * MajorInterval).ToString();
                        g.DrawString(number, Font, brush, horizontal ? at + 1 : 0, horizontal ? 0 : at + 1, format);
                    }
                }
                if (MouseTrackingOn && mouseAt >= 0)
                    Line(g, Pens.Red, horizontal, mouseAt, 0, depth);
            }
        }

        private static void Line(Graphics g, Pen pen, bool horizontal, int at, int from, int to)
        {
            if (horizontal)
                g.DrawLine(pen, at, from, at, to);
            else
                g.DrawLine(pen, from, at, to, at);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (MouseTrackingOn)
            {
                mouseAt = Orientation == enumOrientation.orHorizontal ? e.X : e.Y;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            mouseAt = -1;
            Invalidate();
        }
    }
}
