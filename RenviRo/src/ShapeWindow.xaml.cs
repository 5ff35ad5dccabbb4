/*
 * Edits the type, style, size, position and rotation of one shape in a dialog. The parameterless
 * constructor opens an empty form with the position tab hidden; the ShapeModel constructor fills
 * the controls from an existing model and converts its pixel lengths to millimetres. On submit,
 * the controls are read back and converted from millimetres to pixels, and the model (new or
 * existing) is updated in place. It is then handed to TransfEvent subscribers before the window
 * closes. The position fields include an offset (dBlank or paperMargin) chosen by isHorizontal,
 * and submit subtracts the same offset again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


using TorveRex;
using RenviRo;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;

namespace RenviRo
{
    public partial class ShapeWindow : Window
    {

        private bool isAgain = false;
        /// <summary>
        /// Maps list index to display label; SetShapeType binds it with SelectedValuePath "Key", so
        /// SelectedValue is the integer key, which submit stores as a string in ShapeType.
        /// </summary>
        Dictionary<int, string> shapeTypeDic = null;//图形类型
        private ShapeModel shapeModel;

        public ShapeWindow()
        {
            InitializeComponent();
            tab_point.Visibility = Visibility.Collapsed;
            SetShapeType();
        }

        public ShapeWindow(ShapeModel _shapeModel)
        {
            InitializeComponent();
            tab_point.Visibility = Visibility.Visible;
            SetShapeType();
            shapeModel = _shapeModel;
            isAgain = _shapeModel.IsAgain;

            // ShapeType holds the key as a string (see submit), so converting it back gives the
            // index; this relies on the keys 0..3 matching their positions in the list.
            cb_Type.SelectedIndex = Convert.ToInt32(shapeModel.ShapeType);
            cb_IsFill.IsChecked = shapeModel.IsFill;
            txt_LineWidth.Value = shapeModel.LineWidth;

            DPI _dpi = new DPI();
            wz_height.Value = _dpi.GetPxToMm(shapeModel.Elength);
            wz_width.Value = _dpi.GetPxToMm(shapeModel.Wlength);
            // The offset's axis depends on orientation: horizontal adds dBlank to the horizontal
            // position and paperMargin to the vertical one, otherwise they swap. E.g. Hlength 100
            // px with dBlank 20 px shows the millimetre value of 120 px, and submit subtracts the
            // 20 px again.
            if (shapeModel.isHorizontal == true)
            {
                wz_horizontal.Value = _dpi.GetPxToMm(shapeModel.Hlength + shapeModel.dBlank);
                wz_Vertical.Value = _dpi.GetPxToMm(shapeModel.Vlength + shapeModel.paperMargin);
            }
            else
            {
                wz_horizontal.Value = _dpi.GetPxToMm(shapeModel.Hlength + shapeModel.paperMargin);
                wz_Vertical.Value = _dpi.GetPxToMm(shapeModel.Vlength + shapeModel.dBlank);
            }

            // Rotation is truncated to int, and only 0, 90, 180 or 270 checks a button; any other
            // angle leaves all four unchecked, and submit then leaves the model's Rotate
            // unchanged.
            int _rotate = (int)shapeModel.Rotate;
            if (_rotate == 0)
                rb_0.IsChecked = true;
            else if (_rotate == 90)
                rb_90.IsChecked = true;
            else if (_rotate == 180)
                rb_180.IsChecked = true;
            else if (_rotate == 270)
                rb_270.IsChecked = true;
        }


        public delegate void TransfDelegate(ShapeModel shapeModel);
        public event TransfDelegate TransfEvent;

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void SetShapeType()
        {
            shapeTypeDic = new Dictionary<int, string>()
            {
                {0, "矩形"},
                {1, "圆角矩形"},
                {2, "圆"},

                {3, "椭圆"},
            };
            cb_Type.ItemsSource = shapeTypeDic;
            cb_Type.SelectedValuePath = "Key";
            cb_Type.DisplayMemberPath = "Value";
            // Defaults to the first entry; the editing constructor overwrites this right after
            // calling SetShapeType.
            cb_Type.SelectedIndex = 0;
        }

        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            if (shapeModel == null)
            {
                // Reached only after the parameterless constructor, so isHorizontal, dBlank and
                // paperMargin keep whatever a new ShapeModel starts with.
                shapeModel = new ShapeModel();

            }

            // SelectedValue is the dictionary key, so ShapeType becomes "0" to "3", which the
            // editing constructor converts back into an index.
            shapeModel.ShapeType = cb_Type.SelectedValue.ToString();
            shapeModel.IsFill = cb_IsFill.IsChecked.Value ? true : false;
            shapeModel.LineWidth = (double)txt_LineWidth.Value.Value;
            if (rb_0.IsChecked == true)
                shapeModel.Rotate = 0;
            else if (rb_90.IsChecked == true)
                shapeModel.Rotate = 90;
            else if (rb_180.IsChecked == true)
                shapeModel.Rotate = 180;
            else if (rb_270.IsChecked == true)
                shapeModel.Rotate = 270;

            DPI _dpi = new DPI();
            shapeModel.Elength = _dpi.GetMmToPx((double)wz_height.Value.Value);
            shapeModel.Wlength = _dpi.GetMmToPx((double)wz_width.Value.Value);
            // Inverse of the constructor: convert mm to px, then subtract the same
            // orientation-dependent offset, so an untouched field gives back the length it was
            // opened with.
            if (shapeModel.isHorizontal == true)
            {
                shapeModel.Hlength = _dpi.GetMmToPx((double)wz_horizontal.Value.Value) - shapeModel.dBlank;
                shapeModel.Vlength = _dpi.GetMmToPx((double)wz_Vertical.Value.Value) - shapeModel.paperMargin;
            }
            else
            {
                shapeModel.Hlength = _dpi.GetMmToPx((double)wz_horizontal.Value.Value) - shapeModel.paperMargin;
                shapeModel.Vlength = _dpi.GetMmToPx((double)wz_Vertical.Value.Value) - shapeModel.dBlank;
            }
            // Subscribers get the very instance that was edited, so a caller that passed its own
            // model sees the changes through its reference too.
            TransfEvent(shapeModel);
            Close();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Close();
        }


        /// <summary>
        /// Puts the old value back when a field is cleared, so a field using this handler still
        /// holds a value when submit reads .Value.Value.
        /// </summary>
        private void DoubleUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Xceed.Wpf.Toolkit.DoubleUpDown _wzMm = (sender as Xceed.Wpf.Toolkit.DoubleUpDown);
            if (_wzMm != null)
            {
                if (!_wzMm.Value.HasValue)
                {
                    _wzMm.Value = (double)e.OldValue;
                }
            }
        }

        private void cb_Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

    }
}
