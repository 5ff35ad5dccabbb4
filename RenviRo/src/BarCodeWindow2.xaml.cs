/*
 * A WPF dialog where the user picks a barcode type, content, bar width, text alignment, rotation
 * and position, and the result is handed as a BarCodeModel to the TransfEvent subscriber. The
 * parameterless constructor starts a new barcode with the position tab hidden. The other
 * constructor loads an existing model into the controls, converting its pixel lengths to
 * millimetres through DPI. Choosing a type in cb_type sets inputMaxLength and the
 * allowed-character hint, and the paste, key and text-input handlers enforce them through
 * isNumberic. On submit the controls are written back into the model, a per-type CreaterWidth is
 * computed, millimetres go back to pixels, the event is raised and the window closes.
 */
using MessageBox = System.Windows.MessageBox;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using TorveRex;

namespace RenviRo {
    public partial class BarCodeWindow2 : Window {

        /// <summary>
        /// Signature of the callback that receives the finished model when the user confirms.
        /// </summary>
        public delegate void TransfDelegate(TorveRex.BarCodeModel barModel);
        /// <summary>
        /// Raised from btn_submit_Click just before the window closes; the call is made directly,
        /// so a handler must be attached before the user can confirm.
        /// </summary>
        public event TransfDelegate TransfEvent;
        /// <summary>
        /// The model being edited. It is null after the parameterless constructor until submit
        /// creates one, so cb_type_SelectionChanged checks for null before reading colName.
        /// </summary>
        private TorveRex.BarCodeModel barModel;
        private bool isAgain = false;
        /// <summary>
        /// Taken from the loaded model and written back unchanged on submit, so it round-trips
        /// through the dialog.
        /// </summary>
        string preImageName = "";
        /// <summary>
        /// Output folder for rendered images; btn_submit_Click sets it before GetFixedSizeBarCode
        /// builds file paths from it.
        /// </summary>
        private string strBarCodeFilePath = "";
        /// <summary>
        /// Maps type keys to display names for cb_type. The key is also stored as
        /// BarCodeModel.BarType, and the list position picks the bar_N.png preview image.
        /// </summary>
        Dictionary<int, string> codeTypeDic = null;
        /// <summary>
        /// Small, medium and large labels keyed "0" to "2", matching the BarWidth values used
        /// elsewhere.
        /// </summary>
        Dictionary<string, string> codeSizeDic = null;
        /// <summary>
        /// Maximum content length for txt_content, reset on every type change; the starting 12
        /// matches EAN-13, the type that setBarCodeType preselects.
        /// </summary>
        private int inputMaxLength = 12;

        /// <summary>
        /// 当前选择模板
        /// </summary>
        public BarCodeWindow2() {
            InitializeComponent();
            // A new barcode has no position yet, so the coordinate tab stays hidden; only the
            // editing constructor shows it.
            tab_point.Visibility = Visibility.Collapsed;
            // The CODABAR start/stop selector is shown only when type 6 is chosen.
            grid_Code.Visibility = Visibility.Collapsed;
            // Binds the type list and preselects EAN-13.
            setBarCodeType();
        }

        /// <summary>
        /// 当前选择模板
        /// </summary>
        /// <param name="_barModel"></param>
        public BarCodeWindow2(BarCodeModel _barModel) {
            InitializeComponent();

            // An existing model already has a position, so the coordinate tab is shown for
            // editing.
            tab_point.Visibility = Visibility.Visible;
            setBarCodeType();
            barModel = _barModel;
            // BarType is used directly as the list index, which works because keys 0 to 7 are in
            // list order. txt_content is filled only further down, so clearing done on a type
            // change cannot wipe the loaded content.
            cb_type.SelectedIndex = barModel.BarType;
            // Type 6 is CODABAR. The saved start/stop letter is mapped back to an index: "C" gives
            // 2, null falls back to "A" and gives 0, and a letter outside A-D gives -1, which
            // Math.Max clamps to 0.
            if (barModel.BarType.Equals(6)) {
                grid_Code.Visibility = Visibility.Visible;
                // 起止码(A-D)取保存的
                cb_StarOrEndCode.SelectedIndex = Math.Max(0, "ABCD".IndexOf(barModel.StarCode ?? "A"));
            } else {
                grid_Code.Visibility = Visibility.Collapsed;
            }
            if (barModel.DisplayText) {
                cb_ShowWord.IsChecked = true;
                // Alignment codes are "0" left, "1" centre, "2" right and "3" for rb_align; any
                // other value leaves the radio buttons unchanged.
                if (barModel.textAlign.Equals("0")) {
                    rb_left.IsChecked = true;
                } else if (barModel.textAlign.Equals("1")) {
                    rb_center.IsChecked = true;
                } else if (barModel.textAlign.Equals("2")) {
                    rb_right.IsChecked = true;
                } else if (barModel.textAlign.Equals("3")) {
                    rb_align.IsChecked = true;
                }
                // Alignment options are visible only while the text is printed.
                grid_Align.Visibility = Visibility.Visible;
            } else {
                cb_ShowWord.IsChecked = false;
                grid_Align.Visibility = Visibility.Collapsed;
            }

            string barContent = barModel.Content;
            // BarWidth drives both the size combo and the size radio buttons; a value outside 0-2
            // selects no radio button.
            cb_width.SelectedIndex = barModel.BarWidth;
            if (barModel.BarWidth == 0) {
                rb_size0.IsChecked = true;
            } else if (barModel.BarWidth == 1) {
                rb_size1.IsChecked = true;
            } else if (barModel.BarWidth == 2) {
                rb_size2.IsChecked = true;
            }
            txt_content.Text = barContent;
            // Content bound to a data column is not typed by hand, so the box is disabled.
            if (!string.IsNullOrEmpty(barModel.colName)) {
                txt_content.IsEnabled = false;
            }
            preImageName = barModel.PreImageName;
            isAgain = barModel.IsAgain;

            // The model stores pixels while the editors show millimetres, so each length is
            // converted on the way in and back in btn_submit_Click.
            DPI dpi = new DPI();
            wz_height.Value = dpi.GetPxToMm((barModel.Elength));
            wz_width.Value = dpi.GetPxToMm(barModel.Wlength);
            // In horizontal layout the horizontal editor includes dBlank and the vertical one
            // includes paperMargin; otherwise the two are swapped. Submit subtracts the same
            // amounts, so Hlength 100 px with dBlank 20 shows as the millimetres of 120 px and
            // returns as 120 − 20 = 100 px, apart from conversion rounding.
            if (barModel.isHorizontal) {
                wz_horizontal.Value = dpi.GetPxToMm(barModel.Hlength + barModel.dBlank);
                wz_Vertical.Value = dpi.GetPxToMm(barModel.Vlength + barModel.paperMargin);
            } else {
                wz_horizontal.Value = dpi.GetPxToMm(barModel.Hlength + barModel.paperMargin);
                wz_Vertical.Value = dpi.GetPxToMm(barModel.Vlength + barModel.dBlank);
            }
            // Only exact multiples 0, 90, 180 and 270 select a rotation button; any other angle
            // leaves all four unchecked.
            int rotate = (int)barModel.Rotate;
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
        /// Runs IconHelper.RemoveIcon once the native window handle exists, which is from this
        /// point on.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// 绑定条码类型
        /// </summary>
        private void setBarCodeType() {
            // Keys 0 to 7 are the BarType values. Elsewhere they are compared as strings through
            // SelectedValue.ToString().
            codeTypeDic = new Dictionary<int, string>() { { 0, "EAN-8" }, { 1, "EAN-13" }, { 2, "CODE39" }, { 3, "CODE128" }, { 4, "UPC-A" }, { 5, "UPC-E" }, { 6, "CODABAR" }, { 7, "ITF" } };
            cb_type.ItemsSource = codeTypeDic;
            cb_type.SelectedValuePath = "Key";
            cb_type.DisplayMemberPath = "Value";
            // EAN-13 is the default selection.
            cb_type.SelectedIndex = 1;
        }

        private void setBarCodeSize() {
            codeSizeDic = new Dictionary<string, string>() { { "0", "小" }, { "1", "中" }, { "2", "大" } };
            cb_width.ItemsSource = codeSizeDic;
            cb_width.SelectedValuePath = "Key";
            cb_width.DisplayMemberPath = "Value";
            cb_width.SelectedIndex = 0;
        }

        /// <summary>
        /// 绑定条码类型，输入限制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cb_type_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Hides the CODABAR selector first; only the type 6 branch below shows it again.
            grid_Code.Visibility = Visibility.Collapsed;
            // The preview is chosen by list position, so a bar_N.png resource is needed for each
            // entry.
            SetBarCodePreviewImage(cb_type.SelectedIndex);
            // Typed content may not fit the new type's rules, so it is cleared, except when it is
            // bound to a column. With no model yet, nothing is cleared.
            if ((barModel != null) && (string.IsNullOrEmpty(barModel.colName))) {
                txt_content.Text = "";
            }
            // Fixed-length types show the count plus "1 (check digit)", so the user enters the
            // data digits only; btn_submit_Click later requires at least the same count (7, 12,
            // 11, 6).
            if (cb_type.SelectedValue.ToString().Equals("0")) {
                inputMaxLength = 7;
                tb_number.Text = inputMaxLength.ToString() + " + 1(检查位数)";
                tb_str.Text = "0-9";
            } else if (cb_type.SelectedValue.ToString().Equals("1")) {
                inputMaxLength = 12;
                tb_number.Text = inputMaxLength.ToString() + " + 1(检查位数)";
                tb_str.Text = "0-9";
            } else if (cb_type.SelectedValue.ToString().Equals("2")) {
                inputMaxLength = 128;
                tb_number.Text = inputMaxLength.ToString();
                tb_str.Text = "0-9 A-Z $ / % + - . 空格";
            } else if (cb_type.SelectedValue.ToString().Equals("3")) {
                inputMaxLength = 128;
                tb_number.Text = inputMaxLength.ToString();
                tb_str.Text = "所有ASCII字符";
            } else if (cb_type.SelectedValue.ToString().Equals("4")) {
                inputMaxLength = 11;
                tb_number.Text = inputMaxLength.ToString() + " + 1(检查位数)";
                tb_str.Text = "0-9";
            } else if (cb_type.SelectedValue.ToString().Equals("5")) {
                inputMaxLength = 6;
                tb_number.Text = inputMaxLength.ToString() + " + 1(检查位数)";
                tb_str.Text = "0-9";
            } else if (cb_type.SelectedValue.ToString().Equals("6")) {
                // With the start and stop characters added on submit, CODABAR content reaches at
                // most 126 + 2 = 128 characters.
                inputMaxLength = 126;
                grid_Code.Visibility = Visibility.Visible;
                tb_number.Text = inputMaxLength.ToString();
                tb_str.Text = "0-9 $ / : + - .";
            } else if (cb_type.SelectedValue.ToString().Equals("7")) {
                inputMaxLength = 126;
                tb_number.Text = inputMaxLength.ToString();
                tb_str.Text = "0-9";
            } else if (cb_type.SelectedValue.ToString().Equals("9")) {
                inputMaxLength = 13;
                tb_number.Text = inputMaxLength.ToString();
            }
        }

        /// <summary>
        /// 设置条码预览图
        /// </summary>
        /// <param name="selectIndex"></param>
        private void SetBarCodePreviewImage(int selectIndex) {
            string barPath = "pack://application:,,,/Image/BarcodeImage/bar_" + selectIndex + ".png";
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(barPath);
            image.EndInit();
            img_Preview.Source = image;
        }

        /// <summary>
        /// 粘贴事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_content_Pasting(object sender, DataObjectPastingEventArgs e) {
            // A paste is accepted only if every character suits the type and the resulting length
            // fits. For example, with "12345" and "34" selected, pasting "987" gives 5 − 2 + 3 =
            // 6, which is within EAN-13's 12.
            if (e.DataObject.GetDataPresent(typeof(String))) {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!isNumberic(text, true) || txt_content.Text.Length - txt_content.SelectedText.Length + text.Length > inputMaxLength) {
                    e.CancelCommand();
                }
            } else {
                // Non-text payloads are always rejected.
                e.CancelCommand();
            }
        }

        /// <summary>
        /// 按键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_content_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            // A space typed in a WPF TextBox does not reach PreviewTextInput, so it is blocked
            // here. CODE39 (key 2) is the only type whose character set includes a space.
            if (!cb_type.SelectedValue.ToString().Equals("2")) {
                if (e.Key == Key.Space)
                    e.Handled = true;
            }
        }

        /// <summary>
        /// 输入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_content_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            TextBox textBox = (TextBox)sender;
            // Rejects characters invalid for the type, and stops typing at the limit unless some
            // non-whitespace text is selected to be replaced. A selection of only spaces counts as
            // no selection.
            if (!isNumberic(e.Text, false) || (textBox.Text.Length >= inputMaxLength && string.IsNullOrWhiteSpace(textBox.SelectedText))) {
                e.Handled = true;
            } else
                e.Handled = false;
        }

        /// <summary>
        /// 条码正则
        /// </summary>
        /// <param name="_string"></param>
        /// <returns></returns>
        public bool isNumberic(string _string, bool isPast) {
            // Null or empty text is invalid, so an empty paste is cancelled.
            if (string.IsNullOrEmpty(_string))
                return false;
            else {
                // Only pastes check length here; typed input is checked against the limit by the
                // caller.
                if (isPast) {
                    if (_string.Length > inputMaxLength) {
                        return false;
                    }
                }
                foreach (char c in _string) {
                    // EAN-8, EAN-13, UPC-A, UPC-E and ITF accept digits only.
                    if (cb_type.SelectedValue.ToString().Equals("0") || cb_type.SelectedValue.ToString().Equals("1") || cb_type.SelectedValue.ToString().Equals("4")
                        || cb_type.SelectedValue.ToString().Equals("5") || cb_type.SelectedValue.ToString().Equals("7")) {
                        if (!Char.IsDigit(c))
                            return false;
                    } else {
                        if (cb_type.SelectedValue.ToString().Equals("2")) {
                            // CODE39 accepts digits, upper-case letters, whitespace and $ + - % /
                            // . characters.
                            if (Char.IsDigit(c) || Char.IsUpper(c) || Char.IsWhiteSpace(c) || c.Equals('$') || c.Equals('+') || c.Equals('-') || c.Equals('%') || c.Equals('/') || c.Equals('.')) {
                                continue;
                            } else {
                                return false;
                            }

                        }
                        // Letters are refused for CODABAR because the A-D start/stop character
                        // comes from cb_StarOrEndCode. Types 3 and 9 have no per-character rule,
                        // so any character passes.
                        if (cb_type.SelectedValue.ToString().Equals("6")) {
                            if (Char.IsDigit(c) || c.Equals('$') || c.Equals(':') || c.Equals('+') || c.Equals('-') || c.Equals('%') || c.Equals('/') || c.Equals('.')) {
                                continue;
                            } else {
                                return false;
                            }

                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// 确认生成条码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_submit_Click(object sender, RoutedEventArgs e) {
            // For a new barcode the model is created on the first confirm.
            if (barModel == null) {
                barModel = new BarCodeModel();
            }
            // Empty content is allowed when the barcode is bound to a column, since the text box
            // is not the source then.
            if (string.IsNullOrWhiteSpace(txt_content.Text) && string.IsNullOrEmpty(barModel.colName)) {
                MessageBox.Show("请按字符要求输入内容！");
                return;
            }

            /*-------------根据宽度得到宽度值*/
            if (rb_size0.IsChecked == true) {
                barModel.BarWidth = 0;
            } else if (rb_size1.IsChecked == true) {
                barModel.BarWidth = 1;
            } else if (rb_size2.IsChecked == true) {
                barModel.BarWidth = 2;
            }

            string strBarCode = "";

            // Images go to a BarCode folder under the application base directory, which is created
            // on demand.
            strBarCodeFilePath = AppDomain.CurrentDomain.BaseDirectory + "BarCode";

            if (!System.IO.Directory.Exists(strBarCodeFilePath)) {
                System.IO.Directory.CreateDirectory(strBarCodeFilePath);
            }
            double wordHeight = 0;
            DPI dPI = new DPI();
            float fhdWord = dPI.Dpi_y;
            //根据dpi计算条码显示的尺寸
            wordHeight = 30 * fhdWord / 72;
            int wordHeight_int = (int)wordHeight;
            if (rb_left.IsChecked == true) {
                barModel.textAlign = "0";
            } else if (rb_center.IsChecked == true) {
                barModel.textAlign = "1";
            } else if (rb_right.IsChecked == true) {
                barModel.textAlign = "2";
            } else if (rb_align.IsChecked == true) {
                barModel.textAlign = "3";
            }
            barModel.DisplayText = cb_ShowWord.IsChecked == true ? true : false;
            barModel.Content = txt_content.Text;
            string sumChar = "";
            // Each fixed-length type checks the minimum digit count. On OK the method returns, the
            // window stays open and the user can correct the input. CreaterWidth is a fixed pixel
            // value per type.
            if (cb_type.SelectedValue.ToString().Equals("0")) {
                if (txt_content.Text.Length < 7 && string.IsNullOrEmpty(barModel.colName)) {
                    if (MessageBox.Show("请输入7位数字 EAN-8(JAN-8)", "RenviRo", MessageBoxButton.OK, MessageBoxImage.Exclamation) == MessageBoxResult.OK) {
                        return;
                    }
                }
                barModel.BarType = 0;
                barModel.CreaterWidth = 150;
            }
            if (cb_type.SelectedValue.ToString().Equals("1")) {
                if (txt_content.Text.Length < 12 && string.IsNullOrEmpty(barModel.colName)) {
                    if (MessageBox.Show("请输入12位数字 EAN-13(JAN-13)", "RenviRo", MessageBoxButton.OK, MessageBoxImage.Exclamation) == MessageBoxResult.OK) {
                        return;
                    }
                }
                barModel.BarType = 1;
                barModel.CreaterWidth = 200;
            }
            if (cb_type.SelectedValue.ToString().Equals("2")) {
                string Code39 = txt_content.Text;
                int length = txt_content.Text.Length;
                barModel.BarType = 2;
                // CODE39 width is 12 px per character, so 10 characters give 120.
                barModel.CreaterWidth = length * 12;
            }
            if (cb_type.SelectedValue.ToString().Equals("3")) {
                int length = txt_content.Text.Length;
                int wNum = 100;
                // CODE128 width is (11n + 35) × 0.1639 × 25.4 mm converted to pixels. For n = 10
                // that is 145 × 0.1639 × 25.4 ≈ 603.6 mm before conversion. The 100 assigned above
                // is always overwritten.
                wNum = Convert.ToInt32(dPI.GetMmToPx((11 * length + 35) * 0.1639 * 25.4));
                barModel.BarType = 3;
                barModel.CreaterWidth = wNum;
            }
            if (cb_type.SelectedValue.ToString().Equals("4")) {
                if (txt_content.Text.Length < 11 && string.IsNullOrEmpty(barModel.colName)) {
                    if (MessageBox.Show("请输入11位半角数字 UPC-A 码", "RenviRo", MessageBoxButton.OK, MessageBoxImage.Exclamation) == MessageBoxResult.OK) {
                        return;
                    }
                }
                barModel.BarType = 4;
                barModel.CreaterWidth = 200;
            }
            if (cb_type.SelectedValue.ToString().Equals("5")) {
                if (txt_content.Text.Length < 6 && string.IsNullOrEmpty(barModel.colName)) {
                    if (MessageBox.Show("请输入6位半角数字 UPC-E 码", "RenviRo", MessageBoxButton.OK, MessageBoxImage.Exclamation) == MessageBoxResult.OK) {
                        return;
                    }
                }
                barModel.BarType = 5;
                barModel.CreaterWidth = 110;
            }
            if (cb_type.SelectedValue.ToString().Equals("6")) {

                int length = txt_content.Text.Length;
                int wNum = 0;
                wNum = length * 12;
                // CODABAR starts at 12 px per character, then is clamped. 3 characters give 36,
                // raised to 60; 6 give 72, set to 80; 9 give 108, which is kept. Empty content
                // gives 0, raised to 60.
                if (wNum > 50 && wNum < 100) {
                    wNum = 80;
                } else if (wNum < 50) {
                    wNum = 60;
                }
                // The chosen start/stop letter wraps the content, e.g. "A" + "123" + "A" =
                // "A123A". The letter alone is kept in StarCode so the editing constructor can
                // restore it.
                string textCode = cb_StarOrEndCode.Text + txt_content.Text + cb_StarOrEndCode.Text;
                barModel.StarCode = cb_StarOrEndCode.Text.ToString();
                barModel.BarType = 6;
                barModel.CreaterWidth = wNum;
                barModel.Content = textCode;
            }
            if (cb_type.SelectedValue.ToString().Equals("7")) {

                int length = txt_content.Text.Length;
                int wNum = 0;
                // ITF width is 10 px per character.
                wNum = length * 10;

                barModel.BarType = 7;
                barModel.CreaterWidth = wNum;
            }
            if (cb_type.SelectedValue.ToString().Equals("9")) {
                // Renders a file only for key 9, at 180 px wide; for other keys strBarCode stays
                // empty and so does FilePath.
                strBarCode = GetFixedSizeBarCode(txt_content.Text, wordHeight_int, 180);
            }
            barModel.FilePath = strBarCode;
            barModel.PreImageName = preImageName;
            // The content is stored as typed; any type-specific value set above is replaced here.
            barModel.Content = txt_content.Text;

            if (rb_0.IsChecked == true) {
                barModel.Rotate = 0;
            } else if (rb_90.IsChecked == true) {
                barModel.Rotate = 90;
            } else if (rb_180.IsChecked == true) {
                barModel.Rotate = 180;
            } else if (rb_270.IsChecked == true) {
                barModel.Rotate = 270;
            }
            // The millimetre values are converted back to pixels. `.Value.Value` needs every
            // editor to hold a number, which DoubleUpDown_ValueChanged keeps by restoring the old
            // value when one is cleared.
            barModel.Elength = dPI.GetMmToPx(wz_height.Value.Value);
            barModel.Wlength = dPI.GetMmToPx(wz_width.Value.Value);
            // Reverses the offset adjustment made in the editing constructor, subtracting dBlank
            // or paperMargin according to the layout.
            if (barModel.isHorizontal) {
                barModel.Hlength = dPI.GetMmToPx(wz_horizontal.Value.Value) - barModel.dBlank;
                barModel.Vlength = dPI.GetMmToPx(wz_Vertical.Value.Value) - barModel.paperMargin;
            } else {
                barModel.Hlength = dPI.GetMmToPx(wz_horizontal.Value.Value) - barModel.paperMargin;
                barModel.Vlength = dPI.GetMmToPx(wz_Vertical.Value.Value) - barModel.dBlank;
            }
            // Subscribers get the model before the window closes.
            TransfEvent(barModel);
            this.Close();
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_cancel_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// 窗口关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e) {
            this.Close();
        }

        /// <summary>
        /// 设置条码长短
        /// </summary>
        /// <returns></returns>
        private int SetBarCodeWidth() {
            // Returns a pixel size from the cb_width label as points × Dpi_x / 72, with 50, 75 or
            // 150 points. At 96 dpi these give 66, 100 and 200; an unmatched label gives 0.
            double wordHeight = 0;
            DPI dPI = new DPI();
            float fhdWord = dPI.Dpi_x;
            if (cb_width.Text == "小") {
                //薄
                wordHeight = 50 * fhdWord / 72;
            } else if (cb_width.Text == "中") {
                //中
                wordHeight = 75 * fhdWord / 72;
            } else if (cb_width.Text == "大") {
                //厚
                wordHeight = 150 * fhdWord / 72;
            }
            int wordHeight_int = (int)wordHeight;
            return wordHeight_int;
        }
        /// <summary>
        /// 设置条码长短重构
        /// </summary>
        /// <returns></returns>
        private int SetBarCodeWidthNew(int barWidth) {
            // Same sizes as SetBarCodeWidth, but chosen by the numeric BarWidth 0 to 2; any other
            // value gives 0.
            double wordHeight = 0;
            DPI dPI = new DPI();
            float fhdWord = dPI.Dpi_x;
            if (barWidth == 0) {
                //薄
                wordHeight = 50 * fhdWord / 72;
            } else if (barWidth == 1) {
                //中
                wordHeight = 75 * fhdWord / 72;
            } else if (barWidth == 2) {
                //厚
                wordHeight = 150 * fhdWord / 72;
            }
            int wordHeight_int = (int)wordHeight;
            return wordHeight_int;
        }


        /// <summary>
        /// 利用ZXing类库生成条码
        /// </summary>
        /// <param name="text">内容</param>
        /// <param name="_height">高</param>
        /// <param name="_width">宽</param>
        /// <returns></returns>
        private string GetFixedSizeBarCode(string text, int _height, int _width) {
            try {

                // PureBarcode makes ZXing draw the bars without human-readable text.
                ZXing.Common.EncodingOptions encodingOptions = new ZXing.Common.EncodingOptions();
                encodingOptions.Height = _height;
                encodingOptions.Width = _width;
                encodingOptions.PureBarcode = true;

                ZXing.BarcodeWriter wr = new ZXing.BarcodeWriter();
                wr.Options = encodingOptions;
                // The ZXing format is picked by comparing the selected key as a string.
                if (cb_type.SelectedValue.ToString().Equals("0")) {
                    wr.Format = ZXing.BarcodeFormat.EAN_8;
                }
                if (cb_type.SelectedValue.ToString().Equals("1")) {
                    wr.Format = ZXing.BarcodeFormat.EAN_13;
                }
                if (cb_type.SelectedValue.ToString().Equals("4")) {
                    wr.Format = ZXing.BarcodeFormat.UPC_A;
                }
                if (cb_type.SelectedValue.ToString().Equals("5")) {
                    wr.Format = ZXing.BarcodeFormat.UPC_E;
                }
                if (cb_type.SelectedValue.ToString().Equals("9")) {
                    wr.Format = ZXing.BarcodeFormat.RSS_14;
                }
                if (cb_type.SelectedValue.ToString().Equals("2")) {
                    wr.Format = ZXing.BarcodeFormat.CODE_39;
                }
                if (cb_type.SelectedValue.ToString().Equals("7")) {
                    wr.Format = ZXing.BarcodeFormat.ITF;
                }
                if (cb_type.SelectedValue.ToString().Equals("6")) {
                    wr.Format = ZXing.BarcodeFormat.CODABAR;
                }
                if (cb_type.SelectedValue.ToString().Equals("3")) {
                    wr.Format = ZXing.BarcodeFormat.CODE_128;
                }
                string inputCharacterSet = "utf-8";
                // The text goes through UTF-8 bytes, each shown as one Latin-1 character, before
                // encoding.
                string str = GetEncodingString(text, inputCharacterSet);

                Bitmap img = wr.Write(str);
                // The file name is key_BarWidth_timestamp.png with one-second precision, so two
                // renders of the same type and width in one second get the same name.
                string inPath = strBarCodeFilePath + @"\" + cb_type.SelectedValue.ToString() + "_" + barModel.BarWidth + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".png";
                img.Save(inPath, ImageFormat.Png);
                return inPath;

            } catch (Exception) {
                // Any encoding or saving exception becomes an empty path, which the caller stores
                // as FilePath.
                return "";
            }
        }

        /// <summary>
        /// 字符串转码，处理中文乱码
        /// </summary>
        /// <param name="srcString">字符串</param>
        /// <param name="sEncode">编码格式</param>
        /// <returns></returns>
        private string GetEncodingString(string srcString, string sEncode) {
            Encoding iso88591 = Encoding.GetEncoding("iso-8859-1");
            Encoding unicode = Encoding.Unicode;
            Encoding encoding = Encoding.GetEncoding(sEncode);
            byte[] unicodeBytes = unicode.GetBytes(srcString);

            byte[] uf8Bytes = Encoding.Convert(unicode, encoding, unicodeBytes);
            char[] iso88591Chars = new char[iso88591.GetCharCount(uf8Bytes, 0, uf8Bytes.Length)];
            iso88591.GetChars(uf8Bytes, 0, uf8Bytes.Length, iso88591Chars, 0);
            string dstString = new string(iso88591Chars);
            return dstString;
        }

        #region 坐标

        /// <summary>
        /// Clearing a DoubleUpDown sets its Value to null; putting back the previous value keeps
        /// every editor numeric for the `.Value.Value` reads in btn_submit_Click.
        /// </summary>
        private void DoubleUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            Xceed.Wpf.Toolkit.DoubleUpDown doubleUpDown = sender as Xceed.Wpf.Toolkit.DoubleUpDown;
            if (doubleUpDown != null) {
                if (doubleUpDown.Value == null) {
                    doubleUpDown.Value = (double)e.OldValue;
                }
            }
        }

        #endregion

        #region 旧方法
        /// <summary>
        /// 根据内容生成条码
        /// </summary>
        /// <param name="code">要生成条码的内容</param>
        /// <param name="height">生成条码高度</param>
        /// <param name="width">生成条码宽度</param>
        /// <returns></returns>
        public string GetBarcodeByBarcodeLib(string code, int height, int width) {
            // Renders with BarcodeLib using black bars on white, centred, with the text label at
            // the bottom in a 10-point font. Errors return null, whereas GetFixedSizeBarCode
            // returns an empty string.
            try {
                System.Drawing.Image img = null;
                BarcodeLib.Barcode b = new BarcodeLib.Barcode();
                b.BackColor = System.Drawing.Color.White;
                b.ForeColor = System.Drawing.Color.Black;

                b.Alignment = BarcodeLib.AlignmentPositions.CENTER;//设置图片居中

                b.LabelPosition = BarcodeLib.LabelPositions.BOTTOMCENTER;
                // 输出编码图片
                b.ImageFormat = System.Drawing.Imaging.ImageFormat.Png;
                System.Drawing.Font font = new System.Drawing.Font("宋体", 10f);

                b.LabelFont = font;

                b.Height = height;
                b.Width = width;
                if (cb_type.SelectedValue.ToString().Equals("0")) {
                    img = b.Encode(BarcodeLib.TYPE.EAN8, code);
                }
                if (cb_type.SelectedValue.ToString().Equals("1")) {

                    img = b.Encode(BarcodeLib.TYPE.EAN13, code);
                }
                if (cb_type.SelectedValue.ToString().Equals("4")) {

                    img = b.Encode(BarcodeLib.TYPE.UPCA, code);
                }
                if (cb_type.SelectedValue.ToString().Equals("5")) {

                    img = b.Encode(BarcodeLib.TYPE.UPCE, code);
                }
                if (cb_type.SelectedValue.ToString().Equals("9")) {

                    img = b.Encode(BarcodeLib.TYPE.Codabar, code);
                }
                if (cb_type.SelectedValue.ToString().Equals("2")) {

                    img = b.Encode(BarcodeLib.TYPE.CODE39, code);
                }
                if (cb_type.SelectedValue.ToString().Equals("7")) {
                }
                if (cb_type.SelectedValue.ToString().Equals("6")) {

                    img = b.Encode(BarcodeLib.TYPE.Codabar, code);
                }
                if (cb_type.SelectedValue.ToString().Equals("3")) {

                    img = b.Encode(BarcodeLib.TYPE.CODE128, code);
                }

                // Uses the same key_BarWidth_timestamp.png naming scheme as GetFixedSizeBarCode.
                string inPath = strBarCodeFilePath + @"\" + cb_type.SelectedValue.ToString() + "_" + barModel.BarWidth + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".png";
                img.Save(inPath, System.Drawing.Imaging.ImageFormat.Png);
                return inPath;

            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// 是否打印内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cb_ShowWord_Click(object sender, RoutedEventArgs e) {
            // Shows the alignment options only while the text is printed, matching what the
            // editing constructor sets on load.
            if (grid_Align != null) {
                if (cb_ShowWord.IsChecked.Value) {
                    grid_Align.Visibility = Visibility.Visible;
                } else {
                    grid_Align.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion
    }
}
