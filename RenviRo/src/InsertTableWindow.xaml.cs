/*
 * Collects table settings (rows, columns, rotation, size, position and line style) and returns
 * them through TransfEvent on submit. The parameterless constructor keeps tab_point and
 * grid_Border collapsed and starts from the declared control values. The model constructor shows
 * both of them and fills the controls from an existing InsertTableModel. Lengths are held in
 * pixels on the model and shown in millimetres, converted with DPI in both directions. When a
 * model was given, submit writes into that same instance, so the caller receives the object it
 * passed in.
 */
using TorveRex;
using System.Windows;
using System.Windows.Controls;

namespace RenviRo
{
    /// <summary>
    /// Interaction logic for InsertTableWindow.xaml
    /// </summary>
    public partial class InsertTableWindow : Window
    {
        /// <summary>
        /// Null when the window opens for a new table; the second constructor sets it and submit
        /// edits it in place.
        /// </summary>
        private InsertTableModel insertTableModel = null;
        public InsertTableWindow()
        {
            InitializeComponent();
            tab_point.Visibility = Visibility.Collapsed;
            grid_Border.Visibility = Visibility.Collapsed;
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        public delegate void TransfDelegate(InsertTableModel insertTableModel);
        public event TransfDelegate TransfEvent;


        public InsertTableWindow(InsertTableModel _insertTableModel)
        {
            InitializeComponent();
            tab_point.Visibility = Visibility.Visible;
            insertTableModel = _insertTableModel;
            grid_Border.Visibility = Visibility.Visible;
            SetBackFill();
        }


        /// <summary>
        /// Does nothing when the model is null. Each position box shows the stored offset plus a
        /// margin: dBlank goes on the horizontal value and paperMargin on the vertical one when
        /// isHorizontal is true, and the other way round when it is false.
        /// </summary>
        private void SetBackFill()
        {
            if (insertTableModel != null)
            {
                num_row.Value = insertTableModel.Rows;
                num_col.Value = insertTableModel.Col;
                DPI dpi = new DPI();

                wz_height.Value =dpi.GetPxToMm(insertTableModel.Elength);
                wz_width.Value =dpi.GetPxToMm( insertTableModel.Wlength);

                if (insertTableModel.isHorizontal)
                {
                    wz_horizontal.Value = dpi.GetPxToMm(insertTableModel.Hlength + insertTableModel.dBlank);
                    wz_vertical.Value = dpi.GetPxToMm(insertTableModel.Vlength + insertTableModel.paperMargin);
                }
                else
                {
                    wz_horizontal.Value = dpi.GetPxToMm(insertTableModel.Hlength + insertTableModel.paperMargin);
                    wz_vertical.Value = dpi.GetPxToMm(insertTableModel.Vlength + insertTableModel.dBlank);
                }


                // Rotate is truncated to int. Any value other than 0, 90, 180 or 270 leaves every
                // radio button unchecked, and submit then keeps the model's existing rotation.
                switch ((int)insertTableModel.Rotate)
                {
                    case 0:
                        rb_0.IsChecked = true;
                        break;
                    case 90:
                        rb_90.IsChecked = true;
                        break;
                    case 180:
                        rb_180.IsChecked = true;
                        break;
                    case 270:
                        rb_270.IsChecked = true;
                        break;
                    default:
                        break;
                }

                // Setting the index raises SelectionChanged when it differs from the current one,
                // and that handler also updates lineStyle.
                cb_LineStyle.SelectedIndex = insertTableModel.LineStyle;
            }

        }

        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            if (insertTableModel == null)
            {
                insertTableModel = new InsertTableModel();
            }
            insertTableModel.Rows = num_row.Value;
            insertTableModel.Col = num_col.Value;

            if (rb_0.IsChecked == true)
                insertTableModel.Rotate = 0;
            else if (rb_90.IsChecked == true)
                insertTableModel.Rotate = 90;
            else if (rb_180.IsChecked == true)
                insertTableModel.Rotate = 180;
            else if (rb_270.IsChecked == true)
                insertTableModel.Rotate = 270;

            DPI dpi = new DPI();
            insertTableModel.Elength = dpi.GetMmToPx((double)wz_height.Value.Value);
            insertTableModel.Wlength = dpi.GetMmToPx((double)wz_width.Value.Value);
            // Reverses the sums made in SetBackFill. With isHorizontal true, Hlength 100 px and
            // dBlank 20 px, the box shows 120 px as millimetres, and submitting it unchanged gives
            // 120 - 20 = 100 px again.
            if (insertTableModel.isHorizontal)
            {
                insertTableModel.Hlength = dpi.GetMmToPx((double)wz_horizontal.Value.Value) - insertTableModel.dBlank;
                insertTableModel.Vlength = dpi.GetMmToPx((double)wz_vertical.Value.Value) - insertTableModel.paperMargin;
            }
            else
            {
                insertTableModel.Hlength = dpi.GetMmToPx((double)wz_horizontal.Value.Value) - insertTableModel.paperMargin;
                insertTableModel.Vlength = dpi.GetMmToPx((double)wz_vertical.Value.Value) - insertTableModel.dBlank;
            }

            // Comes from the lineStyle field rather than being read from the combo box here.
            insertTableModel.LineStyle = lineStyle;

            // The subscriber receives the model before the window closes.
            TransfEvent(insertTableModel);
            Close();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            Close();
        }

        private void DoubleUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Xceed.Wpf.Toolkit.DoubleUpDown d = sender as Xceed.Wpf.Toolkit.DoubleUpDown;
            if (d != null)
            {
                // Puts back the previous number when the box is cleared, so the .Value.Value reads
                // in submit still find a value.
                if (!d.Value.HasValue)
                {
                    d.Value = (double)e.OldValue;
                }
            }
        }

        /// <summary>
        /// Mirrors the combo box selection. It stays 1 until SelectionChanged fires and becomes -1
        /// if the selection is cleared.
        /// </summary>
        private int lineStyle = 1;
        private void cb_LineStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = cb_LineStyle.SelectedIndex;
            lineStyle = index;
        }

    }
}
