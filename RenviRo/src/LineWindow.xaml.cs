/*
 * Dialog for a line's style, size, position and rotation. The parameterless constructor serves a
 * new line and hides the position tab and dash settings; the model constructor fills every box
 * from the model, converting pixels to millimetres. The position boxes include the model's dBlank
 * and paperMargin offsets on the axes chosen by isHorizontal, and btn_submit_Click subtracts them
 * again when converting back. Submit writes style, interval, rotation and sizes into the model,
 * raises TransfEvent with it and closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TorveRex;
using Xceed.Wpf.Toolkit;

namespace RenviRo
{
    /// <summary>
    /// LineWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LineWindow : Window
    {
        public delegate void TransfDelegate(LineModel lineModel);
        public event TransfDelegate TransfEvent;

        /// <summary>
        /// Null for a new line; btn_submit_Click creates it then.
        /// </summary>
        private LineModel lineModel;
        private bool isAgain = false;
        //第一次拉线
        public LineWindow()
        {
            InitializeComponent();
            // Hidden for a first draw; the model constructor shows the tab instead.
            tab_point.Visibility = Visibility.Hidden;
            grid_DotLine.Visibility = Visibility.Hidden;
        }

        //可以进行修改
        public LineWindow(LineModel _lineModel)
        {
            InitializeComponent();
            tab_point.Visibility = Visibility.Visible;
            this.lineModel = _lineModel;
            this.isAgain = _lineModel.IsAgain;

            DPI dpi = new DPI();
            wz_height.Value = dpi.GetPxToMm(lineModel.Elength);
            wz_width.Value = dpi.GetPxToMm(lineModel.Wlength);

            // LineType '0' means the solid-line box, and any other value the dot-line box; submit
            // writes the same two codes back.
            if (lineModel.LineType.Equals("0"))
            {
                cb_line.IsChecked = true;
                grid_DotLine.Visibility = Visibility.Hidden;
            }
            else
            {
                cb_dotLine.IsChecked = true;
                grid_DotLine.Visibility = Visibility.Visible;
            }
            txt_dotLineInterval.Value = lineModel.DotLineInterval;
            // The offsets go on different axes by orientation: horizontal lines add dBlank to the
            // horizontal position and paperMargin to the vertical one, and other lines do the
            // reverse.
            if (lineModel.isHorizontal)
            {
                wz_horizontal.Value = dpi.GetPxToMm(lineModel.Hlength + lineModel.dBlank);
                wz_Vertical.Value = dpi.GetPxToMm(lineModel.Vlength + lineModel.paperMargin);
            }
            else
            {
                wz_horizontal.Value = dpi.GetPxToMm(lineModel.Hlength + lineModel.paperMargin);
                wz_Vertical.Value = dpi.GetPxToMm(lineModel.Vlength + lineModel.dBlank);
            }
            
            // Only 0, 90, 180 and 270 select a button; any other angle leaves all four as the XAML
            // sets them.
            int rotate = (int)lineModel.Rotate;
            if (rotate == 0)
                rb_0.IsChecked = true;
            else if (rotate == 90)
                rb_90.IsChecked = true;
            else if (rotate == 180)
                rb_180.IsChecked = true;
            else if (rotate == 270)
                rb_270.IsChecked = true;
        }

        /// <summary>
        /// 去除菜单栏
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            //去掉窗口菜单图标
            IconHelper.RemoveIcon(this);
        }
        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            if (lineModel == null)
            {
                lineModel = new LineModel();
            }
            // Only cb_line is read, since the checkbox handlers keep cb_dotLine its opposite.
            lineModel.LineType = cb_line.IsChecked == true ? "0" : "1";
            // The boxes start with values from the XAML, so a new line reads them too.
            lineModel.DotLineInterval = txt_dotLineInterval.Value.Value;
            // If no rotation button is checked, Rotate keeps its current value.
            if (rb_0.IsChecked == true)
                lineModel.Rotate = 0;
            else if (rb_90.IsChecked == true)
                lineModel.Rotate = 90;
            else if (rb_180.IsChecked == true)
                lineModel.Rotate = 180;
            else if (rb_270.IsChecked == true)
                lineModel.Rotate = 270;
            DPI dpi = new DPI();
            lineModel.Elength = dpi.GetMmToPx(wz_height.Value.Value);
            lineModel.Wlength = dpi.GetMmToPx(wz_width.Value.Value);
            // Subtracting the offsets mirrors the constructor, which added them for display.
            if (lineModel.isHorizontal)
            {
                lineModel.Hlength = dpi.GetMmToPx(wz_horizontal.Value.Value) - lineModel.dBlank;
                lineModel.Vlength = dpi.GetMmToPx(wz_Vertical.Value.Value) - lineModel.paperMargin;
            }
            else
            {
                lineModel.Hlength = dpi.GetMmToPx(wz_horizontal.Value.Value) - lineModel.paperMargin;
                lineModel.Vlength = dpi.GetMmToPx(wz_Vertical.Value.Value) - lineModel.dBlank;
            }

            TransfEvent(lineModel);
            this.Close();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        // 关闭窗口
        private void Window_Closed(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Puts the previous value back when a box is cleared, so the .Value.Value reads on submit
        /// find a number.
        /// </summary>
        private void DoubleUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            DoubleUpDown du = sender as DoubleUpDown;
            if (du != null)
            {
                if (!du.Value.HasValue)
                {
                    du.Value = (double)e.OldValue;
                }
            }
        }
        /// <summary>
        /// The null check covers the event firing while the XAML is still loading, before
        /// cb_dotLine is assigned.
        /// </summary>
        private void cb_line_Checked(object sender, RoutedEventArgs e)
        {
            if (cb_dotLine != null)
            {
                cb_dotLine.IsChecked = false;
                grid_DotLine.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Unchecking either box checks the other, so one style always stays selected. The chained
        /// handler then sets this box to the value it already holds, which raises no further event.
        /// </summary>
        private void cb_line_Unchecked(object sender, RoutedEventArgs e)
        {
            cb_dotLine.IsChecked = true;
            grid_DotLine.Visibility = Visibility.Visible;
        }

        private void cb_dotLine_Checked(object sender, RoutedEventArgs e)
        {
            cb_line.IsChecked = false;
            grid_DotLine.Visibility = Visibility.Visible;
        }

        private void cb_dotLine_Unchecked(object sender, RoutedEventArgs e)
        {
            cb_line.IsChecked = true;
            grid_DotLine.Visibility = Visibility.Hidden;
        }
    }
}
