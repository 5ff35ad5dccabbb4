/*
 * Edits a label's page settings (size, print direction, density, speed, paper spacing) and an
 * optional background image shown in a scaled preview. The full constructor fills the density and
 * speed lists for the printer named in Global.printerInfoModel, then back-fills the controls from
 * the passed model. Width and height changes resize the preview grid to fit a 300x140 box. Submit
 * writes the values into the model (creating one if none was passed) and into the global printer
 * settings, raises TransfEvent with the model, then closes. The preview image comes from a file
 * path (the global one or one picked in a dialog), or else from the model's base64 ImageBase.
 */
using TorveRex;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using RenviRo.Tools;
using System.Windows.Media;

namespace RenviRo
{
    /// <summary>
    /// LablePropertyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LablePropertyWindow : Window
    {
        /// <summary>
        /// Edited in place and handed back through TransfEvent; stays null with the parameterless
        /// constructor until submit creates one.
        /// </summary>
        private NewLableModel newLableModel = null;
        private const double canvasW = 300;//初始预览图宽度
        private const double canvasH = 140;//初始预览图高度

        /// <summary>
        /// 参数传递
        /// </summary>
        /// <param name="newLableModel"></param>
        public delegate void TransfDelegate(NewLableModel newLableModel);//委托
        /// <summary>
        /// Raised once per submit, after the model and global settings are updated and before the
        /// window closes.
        /// </summary>
        public event TransfDelegate TransfEvent;

        /// <summary>
        /// Fills neither the density nor the speed list and does no back-fill, so newLableModel
        /// starts as null.
        /// </summary>
        public LablePropertyWindow()
        {
            InitializeComponent();
        }

        public LablePropertyWindow(NewLableModel _newLableModel)
        {
            InitializeComponent();

            // The density and speed lists are filled before FillBack, because FillBack sets
            // SelectedIndex on these combo boxes and the indexes refer to these lists.
            SetPrintDensity();

            SetPrintSpeed();

            this.newLableModel = _newLableModel;
            // The same printer name chose the density and speed lists above.
            tb_PrinterName.Text = Global.printerInfoModel.checkPrinterName;

            FillBack();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);//隐藏logo图标
        }

        //数据回填
        private void FillBack()
        {
            if (newLableModel != null)
            {
                // A stored value of zero or less falls back to a 60 height or a 40 width.
                db_Height.Value = newLableModel.LableHeigth > 0 ? newLableModel.LableHeigth : 60;
                db_Width.Value = newLableModel.LableWidth > 0 ? newLableModel.LableWidth : 40;


                // Each stored string goes through Convert.ToInt32 and is used as a selection
                // index; null gives index 0, or 1 for paper spacing.
                com_PrintDirection.SelectedIndex = newLableModel.PrintDirection != null ? Convert.ToInt32(newLableModel.PrintDirection) : 0;
                com_PrintDensity.SelectedIndex = newLableModel.PrintDensity != null ? Convert.ToInt32(newLableModel.PrintDensity) : 0;
                com_PrintSpeed.SelectedIndex = newLableModel.PrintSpeed != null ? Convert.ToInt32(newLableModel.PrintSpeed) : 0;
                com_PaperSpacing.SelectedIndex = newLableModel.PaperSpacing != null ? Convert.ToInt32(newLableModel.PaperSpacing) : 1;

                // A global background path takes priority over the image embedded in the model.
                if (!string.IsNullOrWhiteSpace(Global.backGridImagePath))
                {
                    this.SetBackgroundImage(Global.backGridImagePath);

                    txt_path.Text = Global.backGridImagePath;
                }
                else if (string.IsNullOrWhiteSpace(Global.backGridImagePath) && !string.IsNullOrEmpty(newLableModel.ImageBase))
                {
                    //字符串带有，的前面都是无用数据
                    string data_base= newLableModel.ImageBase.Substring(newLableModel.ImageBase.IndexOf(",") + 1);

                    // With no comma, IndexOf returns -1, so the whole string is decoded.
                    try
                    {
                        string Base64String = data_base;
                        byte[] bytes = Convert.FromBase64String(Base64String);
                        Image image = new Image
                        {
                            Stretch = Stretch.Fill,
                            HorizontalAlignment = HorizontalAlignment.Stretch,
                            VerticalAlignment = VerticalAlignment.Stretch,
                            Margin = new Thickness(1),
                            SnapsToDevicePixels = false
                        };
                        // Unlike SetBackgroundImage, this does not clear grid_preview first, and
                        // txt_path stays empty, so submit stores an empty ImagePath.
                        image.Source = ImageHelper.BytesToBitmapImage(bytes);
                        // Any decode failure is swallowed and leaves the preview empty.
                        grid_preview.Children.Add(image);
                    }
                    catch (Exception)
                    {
                    }


                   
                }
            }
            
        }

        //值设置
        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            // The message names each empty field; with both empty it reads "标签宽度高度设置错误！".
            if (db_Width.Value is null || db_Height.Value is null)
            {
                string text = "";
                if (db_Width.Value is null)
                {
                    text += "宽度";
                }
                if (db_Height.Value is null)
                {
                    text += "高度";
                }
                MessageBox.Show("标签" + text + "设置错误！");
                return;
            }

            if(newLableModel == null)
            {
                newLableModel= new NewLableModel();
            }
            // Set to true on every submit, whatever it held before.
            newLableModel.SupportHeatSensitive =true;
            newLableModel.LableWidth = (double)db_Width.Value;
            newLableModel.LableHeigth = (double)db_Height.Value;
            // The model gets the selected values as strings, while the global printer info below
            // gets the selected indexes.
            newLableModel.PrintDirection = this.com_PrintDirection.SelectedValue.ToString();
            newLableModel.PrintDensity = this.com_PrintDensity.SelectedValue.ToString();
            newLableModel.PrintSpeed = this.com_PrintSpeed.SelectedValue.ToString();
            newLableModel.PaperSpacing = this.com_PaperSpacing.SelectedValue.ToString();
            // May be empty after a clear or a failed image load.
            newLableModel.ImagePath = txt_path.Text;

            Global.printerInfoModel.PrintDirection = this.com_PrintDirection.SelectedIndex;
            Global.printerInfoModel.PrintDensity = this.com_PrintDensity.SelectedIndex;
            Global.printerInfoModel.PrintSpeed = this.com_PrintSpeed.SelectedIndex;
            Global.printerInfoModel.PaperSpacing = this.com_PaperSpacing.SelectedIndex;
            Global.printerInfoModel.PaperWidth = (double)db_Width.Value;
            Global.printerInfoModel.PaperHeight = (double)db_Height.Value;

            // Once submitted, the next FillBack loads this path and ignores the model's ImageBase.
            Global.backGridImagePath = txt_path.Text;

            TransfEvent(newLableModel);
            this.Close();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        //关闭窗口
        private void Window_Closed(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 打印浓度设置
        /// </summary>
        private void SetPrintDensity()
        {
            List<String> printDensityDatas = null;

            // Exact, case-sensitive match on one printer name; it gets a three-item density list,
            // and every other printer gets sixteen items (follow printer plus levels 1 to 15).
            if ("QY-M210".Equals(Global.printerInfoModel.checkPrinterName))
            {
                printDensityDatas = new List<string>() { "随打印机", "正常", "淡" };
            }
            else
            {
                printDensityDatas = new List<string>() { "随打印机", "1（最淡）", "2", "3", "4（较淡）", "5", "6（正常）", "7", "8", "9", "10（较浓）", "11", "12", "13", "14", "15（最浓）" };
            }
            this.com_PrintDensity.ItemsSource = printDensityDatas;
            // Index 0 is the follow-printer entry; FillBack may change it afterwards.
            this.com_PrintDensity.SelectedIndex = 0;
        }

        /// <summary>
        /// 打印速度设置
        /// </summary>
        private void SetPrintSpeed()
        {
            List<String> datas = null;

            if ("QY-M210".Equals(Global.printerInfoModel.checkPrinterName))
            {
                // The named printer offers speeds 0 to 8, and others offer 1 to 5, each after the
                // follow-printer entry.
                datas = new List<string>() { "随打印机", "0", "1", "2", "3", "4", "5", "6", "7", "8" };
            }
            else
            {
                datas = new List<string>() { "随打印机", "1", "2", "3", "4", "5" };
            }
            this.com_PrintSpeed.ItemsSource = datas;
            this.com_PrintSpeed.SelectedIndex = 0;
        }



        //设置预览图大小
        private void db_Width_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // ValueChanged can fire while InitializeComponent is still building the controls,
            // before the field is set, hence the null check.
            if (db_Width != null)
            {
                SetPreviewSize();
            }
        }
        private void db_Height_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (db_Height != null)
            {
                SetPreviewSize();
            }
        }
        /// <summary>
        /// Scales the label by the smaller of the two ratios, so the preview keeps its aspect ratio
        /// inside 300x140. Example: width 40, height 60 gives 7.5 and about 2.333; 2.333 is used,
        /// so the grid becomes about 93.3 x 140.
        /// </summary>
        private void SetPreviewSize()
        {
            if (db_Width != null && db_Height != null)
            {
                if (db_Width.Value is null || db_Height.Value is null)
                {
                    return;
                }
                double width = (double)db_Width.Value;//标签宽度
                double height = (double)db_Height.Value;//标签高度
                double scalingW = canvasW / width;
                double scalingH = canvasH / height;

                double val = 1.0;
                if (scalingW > scalingH)
                {
                    val = scalingH;
                }
                else
                {
                    val = scalingW;
                }

                // The grid may also not exist yet during InitializeComponent.
                if (this.grid_preview != null)
                {
                    this.grid_preview.Width = width * val;
                    this.grid_preview.Height = height * val;
                }
            }
        }

        //选择背景图片
        private void btn_Select_Click(object sender, RoutedEventArgs e)
        {
            // Each filter entry is a description|pattern pair; FilterIndex 1 selects the combined
            // image-type entry.
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Title = "读取图像文件";
            dlg.Filter = "";
            dlg.Filter += "图像文件（*.BMP;*.WMF;*.EMF;*.JPG;*.TIF;*.PNG）";
            dlg.Filter += "|";
            dlg.Filter += "*.BMP;*.WMF;*.EMF;*.JPG;*.TIF;*.PNG";
            dlg.Filter += "|";
            dlg.Filter += "位图(*.BMP)|*.BMP";
            dlg.Filter += "|";
            dlg.Filter += "图元文件(*.WMF;*.EMF)|*.WMF;*.EMF";
            dlg.Filter += "|";
            dlg.Filter += "JPEG(*.JPG)|*.JPG";
            dlg.Filter += "|";
            dlg.Filter += "TIFF(*.TIF)|*.TIF";
            dlg.Filter += "|";
            dlg.Filter += "PNG(*.PNG)|*.PNG";
            dlg.FileName = string.Empty;
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
            dlg.DefaultExt = "BMP";

            System.Windows.Forms.DialogResult result = dlg.ShowDialog();
            // Only Cancel returns early; any other result takes FileName as the chosen file.
            if (result == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            else
            {
                string fileName = dlg.FileName;
                txt_path.Text = fileName;

                SetBackgroundImage(fileName);
            }
        }
        private void SetBackgroundImage(string fileName)
        {
            try
            {
                // Cleared first, so the grid holds at most the one new image.
                grid_preview.Children.Clear();

                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // new Uri needs an absolute path; a relative one throws and ends up in the catch
                // below.
                bitmapImage.UriSource = new Uri(fileName);
                bitmapImage.EndInit();

                Image image = new Image
                {
                    Stretch = Stretch.Fill,
                    Source = bitmapImage,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Margin = new Thickness(1),
                    SnapsToDevicePixels = false
                };
                grid_preview.Children.Add(image);
            }
            catch (Exception ex)
            {
                // The preview was already cleared, and the path text is emptied so submit does not
                // store the failed path.
                MessageBox.Show("非支持格式或格式不正确！");
                txt_path.Text = "";
                //记录异常
                string msg = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                ExceptionClass.WriteException(msg);
            }
        }

        //清除图片预览
        private void btn_clear_Click(object sender, RoutedEventArgs e)
        {
            // Clearing ImageBase stops the next FillBack from redrawing the embedded image; the
            // global path is only emptied when submit stores this empty text.
            txt_path.Text = "";
            grid_preview.Children.Clear();
            if (newLableModel != null)
            {
                newLableModel.ImageBase = null;
            }
        }
    }
}
