/*
 * A WPF dialog for preparing an image to insert, edited in place through an InsertImageModel. It
 * fills its controls from the model, taking the picture from ImageBase or ImagePath and converting
 * pixel sizes and offsets to millimetres. Brightness and saturation sliders re-render from
 * originalMagickImage, a snapshot that Init takes after each load, crop or reset. A crop from
 * UC_cutImg replaces the picture and sets isCut. Submit converts the values back to pixels, raises
 * TransfEvent with the model and closes the window.
 */
using ImageMagick;
using RenviRo.UserControlDemo;
using TorveRex;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RenviRo
{
    /// <summary>
    /// InsertImageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InsertImageWindow : Window
    {
        /// <summary>
        /// Leaves insertImageModel null, so submit builds a new model instead of editing one.
        /// </summary>
        public InsertImageWindow()
        {
            InitializeComponent();
        }

        public InsertImageWindow(InsertImageModel _insertImageModel)
        {
            InitializeComponent();
            this.insertImageModel = _insertImageModel;
            SetBackFill();
        }
        private void SetBackFill()
        {
            if (this.insertImageModel != null)
            {
                if (this.insertImageModel.ImageBase != null)
                {
                    this.img_source.Source = this.insertImageModel.ImageBase;
                }
                else
                {
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    // new Uri throws on a relative path, so ImagePath must be absolute whenever
                    // ImageBase is null.
                    bitmapImage.UriSource = new Uri(this.insertImageModel.ImagePath);
                    bitmapImage.EndInit();
                    this.img_source.Source = bitmapImage;
                }
                

                RotateTransform rotateTransform = new RotateTransform(this.insertImageModel.Rotate);
                // A LayoutTransform makes the layout reserve the rotated bounds, so a 90 degree
                // turn swaps the width and height the image takes up.
                this.img_source.LayoutTransform = rotateTransform;

                this.tb_light.Text = this.insertImageModel.Light.ToString();
                this.tb_contrast.Text = this.insertImageModel.Contrast.ToString();
                // Setting the sliders can raise their ValueChanged handlers, but on first load
                // originalMagickImage is still null, so they do nothing until Init runs below.
                this.slider_1.Value = this.insertImageModel.Light;
                this.slider_2.Value = this.insertImageModel.Contrast;
                // Takes the displayed picture as the unadjusted baseline for later slider changes.
                Init();
                DPI dPI = new DPI();
                this.wz_height.Value = dPI.GetPxToMm(this.insertImageModel.Elength);
                this.wz_width.Value = dPI.GetPxToMm(this.insertImageModel.Wlength);
                // The offset shown adds dBlank on one axis and paperMargin on the other, and
                // submit subtracts the same amounts. For example, with isHorizontal set, Hlength
                // 100 and dBlank 20, the box shows the millimetres for 120 px, and submit takes 20
                // back off the converted value.
                if (this.insertImageModel.isHorizontal)
                {
                    this.wz_horizontal.Value = dPI.GetPxToMm(this.insertImageModel.Hlength + this.insertImageModel.dBlank);
                    this.wz_Vertical.Value = dPI.GetPxToMm(this.insertImageModel.Vlength + this.insertImageModel.paperMargin);
                }
                else
                {
                    this.wz_horizontal.Value = dPI.GetPxToMm(this.insertImageModel.Hlength + this.insertImageModel.paperMargin);
                    this.wz_Vertical.Value = dPI.GetPxToMm(this.insertImageModel.Vlength + this.insertImageModel.dBlank);
                }
                    
                

                // Only exact multiples matching 0, 90, 180 or 270 check a button. A Rotate of 45
                // checks none, and submit then leaves Rotate unchanged.
                switch ((int)this.insertImageModel.Rotate)
                {
                    case 0:
                        this.rb_0.IsChecked = true;
                        break;
                    case 90:
                        this.rb_90.IsChecked = true;
                        break;
                    case 180:
                        this.rb_180.IsChecked = true;
                        break;
                    case 270:
                        this.rb_270.IsChecked = true;
                        break;

                }

            }
        }
        /// <summary>
        /// 去掉Icon
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        public event TransfDelegate TransfEvent;
        public delegate void TransfDelegate(InsertImageModel insertImageModel);
        private InsertImageModel insertImageModel;
        /// <summary>
        /// Set by a crop and cleared by reset. It decides whether submit takes the size from the
        /// image pixels or from the millimetre boxes.
        /// </summary>
        bool isCut = false;
        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            if (this.insertImageModel == null)
            {
                this.insertImageModel = new InsertImageModel();
            }
            // Stores the picture as displayed, including any crop and slider adjustment, so the
            // consumer gets the edited bitmap rather than the file.
            this.insertImageModel.ImageBase =(System.Windows.Media.Imaging.BitmapSource)this.img_source.Source;
            // Double.Parse throws on text that isn't a number. These boxes are normally written
            // from slider values.
            this.insertImageModel.Light = Double.Parse(this.tb_light.Text);
            this.insertImageModel.Contrast = Double.Parse(this.tb_contrast.Text);
            

            if (this.rb_0.IsChecked == true)
                this.insertImageModel.Rotate = 0;
            else if (this.rb_90.IsChecked == true)
                this.insertImageModel.Rotate = 90;
            else if (this.rb_180.IsChecked == true)
                this.insertImageModel.Rotate = 180;
            else if (this.rb_270.IsChecked == true)
                this.insertImageModel.Rotate = 270;

            DPI dPI = new DPI();
            if (this.insertImageModel.isHorizontal)
            {
                this.insertImageModel.Hlength = dPI.GetMmToPx((double)this.wz_horizontal.Value)-this.insertImageModel.dBlank;
                this.insertImageModel.Vlength = dPI.GetMmToPx((double)this.wz_Vertical.Value)- this.insertImageModel.paperMargin;
            }
            else
            {
                this.insertImageModel.Hlength = dPI.GetMmToPx((double)this.wz_horizontal.Value) - this.insertImageModel.paperMargin;
                this.insertImageModel.Vlength = dPI.GetMmToPx((double)this.wz_Vertical.Value) - this.insertImageModel.dBlank;
            }
                
            // A cropped image keeps its own pixel size, and the width and height boxes are
            // ignored.
            if (isCut)
            {
                this.insertImageModel.Elength = img_source.Source.Height;
                this.insertImageModel.Wlength = img_source.Source.Width;
            }
            else
            {
                this.insertImageModel.Elength = dPI.GetMmToPx((double)this.wz_height.Value);
                this.insertImageModel.Wlength = dPI.GetMmToPx((double)this.wz_width.Value);
            }
                

            // When the window was opened with a model, subscribers receive that same instance,
            // changed in place.
            this.TransfEvent(this.insertImageModel);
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
        UC_cutImg uC_CutImg = null;
        /// <summary>
        /// Each click starts a new cutter, and its result arrives through CutImg.
        /// </summary>
        private void btn_Cut_Click(object sender, RoutedEventArgs e)
        {
            uC_CutImg = new UserControlDemo.UC_cutImg();
            uC_CutImg.CutImg += CutImg;
            uC_CutImg.StartCut();
        }

        private void CutImg(Bitmap bmp)
        {
            IntPtr intPtr = bmp.GetHbitmap();
            // Turns the GDI bitmap into a WPF BitmapSource covering the whole image.
            this.img_source.Source = Imaging.CreateBitmapSourceFromHBitmap(intPtr, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // Re-bases the slider adjustments on the cropped image. The sliders keep their
            // positions, but the crop is shown without their effect until one moves.
            Init();
            isCut = true;
        }



        private MagickImage originalMagickImage;
        /// <summary>
        /// Re-encodes the current source as PNG so that MagickImage reads a lossless copy that
        /// keeps alpha.
        /// </summary>
        private void Init()
        {
            Bitmap bitmap = ImageSourceToBitmap(this.img_source.Source);
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                this.originalMagickImage = new MagickImage(stream);
            }
        }
        public Bitmap ImageSourceToBitmap(ImageSource imageSource)
        {
            // The cast throws if the source isn't a BitmapSource.
            System.Windows.Media.Imaging.BitmapSource bitmapSource = (System.Windows.Media.Imaging.BitmapSource)imageSource;
            bitmapSource = new FormatConvertedBitmap(bitmapSource, PixelFormats.Pbgra32, null, 0);

            // The source is first converted to 4 bytes per pixel in the same layout. The buffer
            // size is the row count times the stride.
            Bitmap bitmap = new Bitmap(bitmapSource.PixelWidth, bitmapSource.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bitmap.Size), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

            // Int32Rect.Empty copies the whole image. At 4 bytes per pixel, a 100 by 50 image has
            // a stride of 400, so the buffer is 20000 bytes.
            bitmapSource.CopyPixels(System.Windows.Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);

            bitmap.UnlockBits(data);

            return bitmap;
        }
        

        /// <summary>
        /// Each change works on a fresh copy of the snapshot, so adjustments don't pile up.
        /// Percentage(100) leaves a channel unchanged: slider 120 with saturation 100 asks Modulate
        /// for 120 percent brightness at the original saturation and hue.
        /// </summary>
        private void slider_1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.originalMagickImage != null)
            {

                tb_light.Text = e.NewValue.ToString();
                // Reads the other slider's value back from its text box, so both stay in effect
                // together.
                double _contrast = Double.Parse(this.tb_contrast.Text);
                Percentage brightness = new Percentage(e.NewValue);
                Percentage saturation = new Percentage(_contrast);
                Percentage hue = new Percentage(100);
                using (MagickImage image = new MagickImage(originalMagickImage))
                {
                    image.Modulate(brightness, saturation, hue);
                    var bitmapSource = image.ToBitmapSource();
                    // 将修改后的图像数据显示在ImageBox中
                    img_source.Source = bitmapSource;
                }
            }

        }

        /// <summary>
        /// The value labelled contrast is passed to Modulate as saturation, with brightness read
        /// from tb_light.
        /// </summary>
        private void slider_2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.originalMagickImage != null)
            {

                tb_contrast.Text = e.NewValue.ToString();
                double _light = Double.Parse(this.tb_light.Text);
                Percentage brightness = new Percentage(_light);
                Percentage saturation = new Percentage(e.NewValue);
                Percentage hue = new Percentage(100);
                using (MagickImage image = new MagickImage(originalMagickImage))
                {
                    image.Modulate(brightness, saturation, hue);
                    var bitmapSource = image.ToBitmapSource();
                    // 将修改后的图像数据显示在ImageBox中
                    img_source.Source = bitmapSource;
                }
            }

        }

        /// <summary>
        /// When the up-down box is cleared, the previous value is put back, so submit's casts of
        /// Value find a number.
        /// </summary>
        private void DoubleUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Xceed.Wpf.Toolkit.DoubleUpDown doubleUpDown = sender as Xceed.Wpf.Toolkit.DoubleUpDown;
            if (doubleUpDown != null)
            {
                if (!doubleUpDown.Value.HasValue)
                {
                    doubleUpDown.Value = (double)e.OldValue;
                }
            }
        }

        /// <summary>
        /// Here ImagePath takes precedence over ImageBase, the reverse of the order used when the
        /// window opens.
        /// </summary>
        private void btn_Reset_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(this.insertImageModel.ImagePath))
            {
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(this.insertImageModel.ImagePath);
                bitmapImage.EndInit();
                this.img_source.Source = bitmapImage;
            }
            else
            {
                this.img_source.Source = this.insertImageModel.ImageBase;
            }
            // Init comes before the sliders are reset, so their handlers re-render from the
            // reloaded picture at 100 percent, which shows it unmodified.
            Init();
            // After a reset, submit takes the size from the millimetre boxes again.
            isCut = false;
            slider_1.Value = 100;
            this.tb_light.Text = "100";
            slider_2.Value = 100;
            this.tb_contrast.Text = "100";
        }
    }
}
