/*
 * Edits a text element's rotation and position and returns the model through TransfEvent. The
 * model constructor loads the height and width as whole millimetres, the two offsets with their
 * margins added, and the rotation as a checked radio button. Submit writes back only the rotation
 * and the two offsets, so Elength and Wlength stay as they were. With the parameterless
 * constructor the controls keep their declared values, and submit fills a new TextModel.
 */
using TorveRex;
using System;
using System.Windows;

namespace RenviRo
{
    /// <summary>
    /// Interaction logic for TextWindow.xaml
    /// </summary>
    public partial class TextWindow : Window
    {

        /// <summary>
        /// Null until the second constructor sets it or submit creates one.
        /// </summary>
        private TextModel textModel = null;
        public TextWindow()
        {
            InitializeComponent();


        }
        public TextWindow(TextModel _textModel)
        {
            InitializeComponent();
            textModel = _textModel;
            var dpi = new DPI();
            // Convert.ToInt32 rounds to the nearest whole millimetre, with halves going to the
            // even number.
            wz_height.Value = Convert.ToInt32(dpi.GetPxToMm(textModel.Elength));
            wz_width.Value = Convert.ToInt32(dpi.GetPxToMm(textModel.Wlength));
            // The margin that is added depends on isHorizontal: dBlank joins the horizontal offset
            // and paperMargin the vertical one when it is true, and they swap when it is false.
            // Submit subtracts the same margins.
            if (textModel.isHorizontal)
            {
                wz_horizontal.Value = dpi.GetPxToMm(textModel.Hlength + textModel.dBlank);
                wz_Vertical.Value = dpi.GetPxToMm(textModel.Vlength + textModel.paperMargin);
            }
            else
            {
                wz_horizontal.Value = dpi.GetPxToMm(textModel.Hlength + textModel.paperMargin);
                wz_Vertical.Value = dpi.GetPxToMm(textModel.Vlength + textModel.dBlank);
            }


            // Values other than 0, 90, 180 and 270 check no button, so submit keeps the existing
            // Rotate.
            switch ((int)textModel.Rotate)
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
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            if (textModel == null)
            {
                textModel = new TextModel();
            }
            if (rb_0.IsChecked == true)
                textModel.Rotate = 0;
            else if (rb_90.IsChecked == true)
                textModel.Rotate = 90;
            else if (rb_180.IsChecked == true)
                textModel.Rotate = 180;
            else if (rb_270.IsChecked == true)
                textModel.Rotate = 270;

            DPI dpi = new DPI();
            if (textModel.isHorizontal)
            {
                textModel.Hlength = dpi.GetMmToPx((double)wz_horizontal.Value.Value) - textModel.dBlank;
                textModel.Vlength = dpi.GetMmToPx((double)wz_Vertical.Value.Value) - textModel.paperMargin;
            }
            else
            {
                textModel.Hlength = dpi.GetMmToPx((double)wz_horizontal.Value.Value) - textModel.paperMargin;
                textModel.Vlength = dpi.GetMmToPx((double)wz_Vertical.Value.Value) - textModel.dBlank;
            }
            // Raises the event before closing, so the subscriber sees the final values.
            TransfEvent(textModel);
            Close();
        }

        public delegate void TransfDelegate(TextModel textModel);
        public event TransfDelegate TransfEvent;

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
                // Restores the previous number when the box is emptied, so the .Value.Value reads
                // in submit still find a value.
                if (!d.Value.HasValue)
                {
                    d.Value = (double)e.OldValue;
                }
            }
        }
    }
}
