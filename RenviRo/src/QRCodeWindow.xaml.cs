/*
 * Provides a WPF dialog for barcode settings: symbol type, error-correction level, content text,
 * size, position and rotation. The parameterless constructor starts a blank entry with the
 * position tab hidden. The model-taking constructor fills every control from an existing
 * QRCodeModel, converting its pixel lengths to millimetres. On submit the values are read back,
 * converted from millimetres to pixels, and the filled model is raised through TransfEvent before
 * the window closes. The ZXing helpers turn text into a barcode PNG under the application's QRCode
 * folder, and the type combo box swaps in a matching preview image.
 */
using TorveRex;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ZXing;
using ZXing.Common;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows.Media.Imaging;
using Xceed.Wpf.Toolkit;

namespace RenviRo
{
    /// <summary>
    /// QRCodeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class QRCodeWindow : Window
    {
        /// <summary>
        /// Copied from the incoming model's IsAgain flag in the edit constructor; stays false when
        /// the window is opened through the parameterless constructor.
        /// </summary>
        private bool isAgain = false;

        public delegate void TransfDelegate(TorveRex.QRCodeModel qRCodeModel);
        /// <summary>
        /// Subscribers receive the completed model from btn_submit_Click, just before the window
        /// closes.
        /// </summary>
        public event TransfDelegate TransfEvent;
        /// <summary>
        /// Null after the parameterless constructor until btn_submit_Click creates one; otherwise
        /// it is the caller's model, which submit updates in place.
        /// </summary>
        private QRCodeModel qRCodeModel;

        public QRCodeWindow()
        {
            InitializeComponent();
            tab_point.Visibility = Visibility.Hidden;

            // Both combo boxes must be filled before any saved selection is restored, because
            // SetBackFill sets SelectedIndex against these item lists.
            setBarCodeType();
            setQrCheck();
        }

        public QRCodeWindow(QRCodeModel _qRCodeModel)
        {
            InitializeComponent();
            tab_point.Visibility = Visibility.Visible;

            setBarCodeType();
            setQrCheck();

            // Must be assigned before SetBackFill, which reads this field rather than its own
            // parameters.
            qRCodeModel = _qRCodeModel;
            isAgain = qRCodeModel.IsAgain;
            SetBackFill(qRCodeModel.PreImageName, qRCodeModel.FilePath);

            DPI dpi = new DPI();
            wz_height.Value = dpi.GetPxToMm(qRCodeModel.Elength);
            wz_width.Value = dpi.GetPxToMm(qRCodeModel.Wlength);

            if (!string.IsNullOrWhiteSpace(qRCodeModel.colName))
            {
                txt_content.IsEnabled = false;
            }
            // Horizontal layouts add dBlank to the horizontal offset and paperMargin to the
            // vertical one; otherwise the two are swapped. btn_submit_Click subtracts the same
            // amounts, so Hlength 100 with dBlank 20 shows as the millimetre value of 120 px and
            // returns as 100, up to DPI rounding.
            if (qRCodeModel.isHorizontal)
            {
                wz_horizontal.Value = dpi.GetPxToMm(qRCodeModel.Hlength + qRCodeModel.dBlank);
                wz_Vertical.Value = dpi.GetPxToMm(qRCodeModel.Vlength + qRCodeModel.paperMargin);
            }
            else
            {
                wz_horizontal.Value = dpi.GetPxToMm(qRCodeModel.Hlength + qRCodeModel.paperMargin);
                wz_Vertical.Value = dpi.GetPxToMm(qRCodeModel.Vlength + qRCodeModel.dBlank);
            }
            // Only exact right angles select a radio button; any other Rotate value leaves the
            // XAML default checked.
            int i = (int)qRCodeModel.Rotate;
            switch (i)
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
            }
        }

        private void SetBackFill(string _imageName, string _filePath)
        {
            // BarType and CheckType hold combo keys as strings, and those keys equal the item
            // indices, so "1" selects the second entry; a non-numeric string makes Convert.ToInt32
            // throw FormatException.
            if (!string.IsNullOrWhiteSpace(qRCodeModel.BarType))
            {
                cb_version.SelectedIndex = Convert.ToInt32(qRCodeModel.BarType);
            }

            if (!string.IsNullOrWhiteSpace(qRCodeModel.CheckType))
            {
                cb_check.SelectedIndex = Convert.ToInt32(qRCodeModel.CheckType);
            }

            if (qRCodeModel != null && qRCodeModel.Content != null)
            {
                txt_content.Text = qRCodeModel.Content;
            }

        }

        /// <summary>
        /// 判断字符串是否为数字结束整数
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public bool IsNumber(string s)
        {
            // Null, empty or whitespace input returns false before the regex runs. The pattern
            // accepts only ASCII digits, so "007" passes while " 12", "-3" and "1.5" fail.
            if (string.IsNullOrWhiteSpace(s))
            {
                return false;
            }
            else
            {
                Regex reg = new Regex("^[0-9]*$");

                return reg.IsMatch(s);
            }
        }


        protected override void OnSourceInitialized(EventArgs e)
        {
            //去掉弹出窗口的图标
            IconHelper.RemoveIcon(this);
        }

        Dictionary<int, String> codeTypeDic = null;
        void setBarCodeType()
        {
            // Each key equals its position in the list, so SelectedValue, SelectedIndex and the
            // stored BarType all agree, and the key string selects the ZXing format in
            // GeneratorQR.
            codeTypeDic = new Dictionary<int, string>() { { 0, "QR CODE" }, { 1, "Data Matrix" }, { 2 , "AztecCode" } };
            cb_version.ItemsSource = codeTypeDic;
            cb_version.SelectedValuePath = "Key";
            cb_version.DisplayMemberPath = "Value";
            cb_version.SelectedIndex = 0;
        }

        Dictionary<String, String> checkDic = null;
        void setQrCheck()
        {
            // The keys "0" to "3" select QR error-correction levels L, M, Q and H in GeneratorQR;
            // the percentages are the shown labels.
            checkDic = new Dictionary<string, String>() { { "0", "7%" }, { "1", "15%" }, { "2", "25%" }, { "3", "30%" } };
            cb_check.ItemsSource = checkDic;
            cb_check.SelectedValuePath = "Key";
            cb_check.DisplayMemberPath = "Value";
            cb_check.SelectedIndex = 0;
        }

        String strBarCodeFilePath = "";
        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            // Only a truly empty box is rejected; whitespace-only content is accepted.
            if (String.IsNullOrEmpty(txt_content.Text))
            {
                System.Windows.MessageBox.Show("请输入内容");
                return;
            }
            // Sets the output folder that GeneratorQR and GetFixedSizeBarCode build their PNG
            // paths from.
            strBarCodeFilePath = AppDomain.CurrentDomain.BaseDirectory + @"QRCode";
            if (!Directory.Exists(strBarCodeFilePath))
            {
                Directory.CreateDirectory(strBarCodeFilePath);
            }
            String fileName = cb_version.SelectedValue.ToString() + "_" + cb_check.SelectedValue.ToString() + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");

            if (qRCodeModel == null)
            {
                qRCodeModel = new QRCodeModel();
            }
            qRCodeModel.Content = txt_content.Text;
            qRCodeModel.BarType = cb_version.SelectedValue.ToString();
            qRCodeModel.CheckType = cb_check.SelectedValue.ToString();

            // If no radio button is checked, Rotate keeps the model's previous value.
            if (rb_0.IsChecked == true)
                qRCodeModel.Rotate = 0;
            else if (rb_90.IsChecked == true)
                qRCodeModel.Rotate = 90;
            else if (rb_180.IsChecked == true)
                qRCodeModel.Rotate = 180;
            else if (rb_270.IsChecked == true)
                qRCodeModel.Rotate = 270;

            DPI dpi = new DPI();
            // The DPI helper turns the millimetre inputs back into pixels. `.Value.Value` would
            // throw on a cleared box; DoubleUpDown_ValueChanged restores the old value to keep it
            // set.
            qRCodeModel.Elength = dpi.GetMmToPx(wz_height.Value.Value);
            qRCodeModel.Wlength = dpi.GetMmToPx(wz_width.Value.Value);
            if (qRCodeModel.isHorizontal)
            {
                // Reverses the constructor: the margin added for display is removed again, chosen
                // by the same isHorizontal rule.
                qRCodeModel.Hlength = dpi.GetMmToPx(wz_horizontal.Value.Value) - qRCodeModel.dBlank;
                qRCodeModel.Vlength = dpi.GetMmToPx(wz_Vertical.Value.Value) - qRCodeModel.paperMargin;
            }
            else
            {
                qRCodeModel.Hlength = dpi.GetMmToPx(wz_horizontal.Value.Value) - qRCodeModel.paperMargin;
                qRCodeModel.Vlength = dpi.GetMmToPx(wz_Vertical.Value.Value) - qRCodeModel.dBlank;
            }


            // The event runs before Close, so the handler receives the model while the dialog
            // still exists.
            TransfEvent(qRCodeModel);
            this.Close();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 字体编码处理
        /// </summary>
        /// <param name="srcString"></param>
        /// <param name="sEncode"></param>
        /// <returns></returns>
        private string GetEncodingString(string srcString, string sEncode)
        {
            // Encodes the text into sEncode bytes, then reads each byte back as one ISO-8859-1
            // character. With UTF-8, "é" becomes bytes C3 A9 and then the two characters "Ã©", so
            // an encoder working in ISO-8859-1 writes exactly the UTF-8 bytes.
            Encoding encodeUTF8 = Encoding.GetEncoding("iso-8859-1");
            Encoding srcUTF8 = Encoding.Unicode;
            Encoding sort = Encoding.GetEncoding(sEncode);
            byte[] bytes = srcUTF8.GetBytes(srcString);
            byte[] bytes2 = Encoding.Convert(srcUTF8, sort, bytes);
            char[] UTFTos = new char[encodeUTF8.GetCharCount(bytes2, 0, bytes2.Length)];
            encodeUTF8.GetChars(bytes2, 0, bytes2.Length, UTFTos, 0);
            return new string(UTFTos);
        }


        #region 生成不同质量的条形码
        //生成不同质量的QR条形码
        private string GeneratorQR(string msg)
        {
            try
            {
                string _encodeType = "utf-8";
                string codeMsg;
                codeMsg = GetEncodingString(msg, _encodeType);

                ZXing.BarcodeWriter barcode = new ZXing.BarcodeWriter();

                // Error-correction hints are added only for QR codes; the other formats use the
                // writer's own defaults.
                if (cb_version.SelectedValue.ToString().Equals("0"))
                {
                    barcode.Format = ZXing.BarcodeFormat.QR_CODE;
                    if (cb_check.SelectedValue.ToString().Equals("0"))
                    {
                        barcode.Options.Hints.Add(ZXing.EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.L);
                    }
                    if (cb_check.SelectedValue.ToString().Equals("1"))
                    {
                        barcode.Options.Hints.Add(ZXing.EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.M);
                    }
                    if (cb_check.SelectedValue.ToString().Equals("2"))
                    {
                        barcode.Options.Hints.Add(ZXing.EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.Q);
                    }
                    if (cb_check.SelectedValue.ToString().Equals("3"))
                    {
                        barcode.Options.Hints.Add(ZXing.EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);
                    }
                }
                else if (cb_version.SelectedValue.ToString().Equals("1"))
                {
                    barcode.Format = ZXing.BarcodeFormat.DATA_MATRIX;
                }
                else if (cb_version.SelectedValue.ToString().Equals("2"))
                {
                    barcode.Format = ZXing.BarcodeFormat.AZTEC;
                }
                else if (cb_version.SelectedValue.ToString().Equals("3"))
                {
                    barcode.Format = ZXing.BarcodeFormat.MAXICODE;
                }
                else if (cb_version.SelectedValue.ToString().Equals("4"))
                {
                    barcode.Format = ZXing.BarcodeFormat.PDF_417;
                }

                // Produces a fixed 200×200 image with no quiet-zone margin and no human-readable
                // text.
                barcode.Options.Height = 200;
                barcode.Options.Width = 200;
                barcode.Options.Margin = 0;
                barcode.Options.PureBarcode = true;

                var bitmap = barcode.Write(codeMsg);

                // Builds the name from type key, check key and a timestamp down to the second, so
                // two images made within the same second with equal settings share a path and the
                // later save overwrites the earlier.
                String bar_image_path = strBarCodeFilePath + "\\" + cb_version.SelectedValue.ToString() + "_" + cb_check.SelectedValue.ToString() + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".png";
                bitmap.Save(bar_image_path, System.Drawing.Imaging.ImageFormat.Png);
                return bar_image_path;
            }
            catch (Exception)
            {

                // Any encoding or file failure collapses to an empty string, which callers must
                // treat as "no image".
                return "";
            }
        }
        /// <summary>
        /// 生成固定尺寸的条码
        /// </summary>
        /// <param name="text"></param>
        /// <param name="_height"></param>
        /// <param name="_width"></param>
        /// <returns></returns>
        private string GetFixedSizeBarCode(string text, int _height, int _width)
        {
            try
            {
                EncodingOptions options = new EncodingOptions();
                options.Height = _height;
                options.Width = _width;
                ZXing.BarcodeWriter barcode = new ZXing.BarcodeWriter();
                // The requested height and width replace the writer's options wholesale, so no
                // margin or error-correction hint is set here.
                barcode.Options = options;

                // Format is assigned only for these two keys; any other selection leaves the
                // writer's default format in place.
                if (cb_version.SelectedValue.ToString().Equals("2"))
                {
                    barcode.Format = ZXing.BarcodeFormat.MAXICODE;
                }
                else if (cb_version.SelectedValue.ToString().Equals("4"))
                {
                    barcode.Format = ZXing.BarcodeFormat.PDF_417;
                }

                string _encodeType = "utf-8";
                string encoded;
                encoded = GetEncodingString(text, _encodeType);
                var bitmap = barcode.Write(encoded);

                String bar_image_path = strBarCodeFilePath + "\\" + cb_version.SelectedValue.ToString() + "_" + cb_check.SelectedValue.ToString() + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".png";
                bitmap.Save(bar_image_path, System.Drawing.Imaging.ImageFormat.Png);

                return bar_image_path;
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion

        #region Bitmap 转换成 BitmapImage
        /// <summary>
        /// 将Bitmap转换为BitmapImage   
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                // Save leaves the stream at its end, so it must be rewound before BitmapImage
                // reads it.
                ms.Position = 0;
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad reads the whole stream during EndInit, which lets the using block dispose
                // the MemoryStream. Freeze then makes the image read-only and usable from other
                // threads.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = ms;
                bitmapImage.EndInit();

                bitmapImage.Freeze();
                return bitmapImage;
            }
        }
        #endregion

        private void DoubleUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            DoubleUpDown upDown = sender as DoubleUpDown;
            if (upDown != null)
            {
                // A cleared spinner is put back to its previous number, which keeps the
                // `.Value.Value` reads in btn_submit_Click from hitting a null.
                if (!upDown.Value.HasValue)
                {
                    upDown.Value = (double)(e.OldValue);
                }
            }
        }

        private void cb_version_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetQRCodePreviewImage(cb_version.SelectedIndex);
        }

        private void SetQRCodePreviewImage(int selectIndex)
        {
            // Picks a bundled image by index, so Data Matrix at index 1 loads qr_1.png from the
            // Image/QRcodeImage resource folder.
            string imageUri = "pack://application:,,,/Image/QRcodeImage/qr_" + selectIndex + ".png";//需要在资源管理器中提前添加

            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(imageUri);
            bitmapImage.EndInit();

            img_Preview.Source = bitmapImage;
        }
    }
}
