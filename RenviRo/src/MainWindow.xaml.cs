/*
    模板打印1
*/
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using System.IO.Ports;
using System.Data;
using System.Threading.Tasks;
using Lyquidity.UtilityLibrary.Controls;
using TorveRex;
using RenviRo.Tools;

namespace RenviRo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 参数
        bool isClose = false;
        /// <summary>
        /// Maps each label-width option text to a millimetre value. cb_lableWidth_SelectionChanged
        /// looks entries up by the combo's selected key. cb_Auto_Checked turns the value into the
        /// print grid's minimum length; for example, "12mm" gives a minimum of GetMmToPx(36).
        /// </summary>
        Dictionary<string, int> lableDic = null;
        Dictionary<int, double> sliderDic = null;
        public OwnerValue ownerValue = null;
        TorveRex.PrinterModel myPrinterModel = null;

        /// <summary>
        /// Keyed by cb_lableWidth.SelectedIndex rather than by option text, so it must keep one
        /// entry per lableDic option, in the same order the options appear in the combo box.
        /// </summary>
        Dictionary<int, int> lableDefaultFontSizeDic = null;
        /// <summary>
        /// Picks the axis that the blank spacing and fixed length act on: width when horizontal,
        /// height when vertical.
        /// </summary>
        bool isHorizontal = true;//默认水平方向,true水平，false垂直
        bool isShift = false;
        /// <summary>
        /// Recomputed in num_Blank_ValueChanged as mm * dpi_x / 25.4 and subtracted twice, once per
        /// end, from the fixed print length. For example, 2 mm at 96 dpi gives about 7.56 px.
        /// </summary>
        double dBlankPX = 0;//利用dpi 转换未空白间距
        /// <summary>
        /// Set from PaperMarginsHelper.GetPaperMargin for the chosen width. num_Blank_ValueChanged
        /// uses it as the margin on the axis across the print direction.
        /// </summary>
        double PaperMargin = 0;//纸的边距
        RulerControl rulerControl1;
        RulerControl rulerControl2;
        List<String> checkAllList = null;
        bool isUndo = false;
        bool isDataGrid = false;
        /// <summary>
        /// Holds the last selected cb_lableWidth index as plain text. It is created holding "0"
        /// when missing, and overwritten on every width change.
        /// </summary>
        string Url = AppDomain.CurrentDomain.BaseDirectory + "OtherTools\\LableWidth.txt";
        bool isKeyboard = false;
        /// <summary>
        /// Passed unchanged to GetPaperMargin together with the selected width text.
        /// </summary>
        double HEP = 0.141;//HEP 耗时 mm
        double maxContrSize = 4000;//最大值4000
        int PasteNum = 0;//粘贴数量

        double FontSizeScale = 1;//字号按比例缩放 1 2 3
        int FocusIndex = 0;
        string checkControlName = null;
        string checkRichTextBoxName = null;

        SelectByRCModel selectByRCModel = null;

        Dictionary<string, string> importDic = null;

        public SerialPort serialPort;

        string rtbLastText = "";
        bool isDragDropInEffect = false;
        Point pos = new Point();
        double undoLeft = 0;
        double undoTop = 0;
        bool isNewWord = false;
        int oldRows = 0;
        int newRow = 0;
        int oldCol = 0;
        int newCol = 0;
        int x1 = 0;
        int y1 = 0;
        int x2 = 0;
        int y2 = 0;
        string isFirstPoint = "";
        int px1 = 0;
        int py1 = 0;
        int px2 = 0;
        int py2 = 0;
        DataTable dtSource = null;
        DataSet dsSource = null;
        /// <summary>
        /// Captured while the window is being constructed, so it binds to the context of the thread
        /// that creates the window; tasks queued on it run back on that context.
        /// </summary>
        private readonly TaskScheduler _syncContextTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        int dgSelectIndex = 0;
        double offsetValue = 0;
        #endregion

        public MainWindow()
        {
            // Must run first, because the setup calls below assign ItemsSource and selections on
            // named XAML controls that only exist after this call.
            InitializeComponent();
            // The font-size table is built before SetLableWidth selects an index, because
            // cb_lableWidth_SelectionChanged reads this table by the selected index.
            SetLableDefaultFontSize();
            SetFontFamily();
            SetFontSize();
            // Fills the width combo and restores the last saved selection from the file at Url.
            SetLableWidth();
            setSliderDic();
        }

        #region 欢迎界面
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Adds a suffix to the title whenever the upload button is visible.
            if (btn_Upload.Visibility == Visibility.Visible)
            {
                this.Title += " - 内部使用版";
            }

            if ("https://api.labels.example".Contains("api-test"))
            {
                this.Title += "(测试)";
            }

            if ("https://api.labels.example".Contains("api-pre"))
            {
                this.Title += "(预生产)";
            }

            // A preset template path opens that template and applies the printer settings.
            // Otherwise the first-load flag is set and the New button handler builds a blank
            // layout.
            if (!string.IsNullOrWhiteSpace(Global.lblFilePath))
            {
                OpenLbl();
                SetPrinter();
            }
            else
            {
                Global.isFirstLoad = true;
                btn_New_Click(sender, e);
            }


            // Shows the executing assembly's four-part version, prefixed with "v".
            lbl_Version.Content = "v" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            //中间滑块的监听
            slider.AddHandler(Slider.KeyDownEvent, new KeyEventHandler(slider_KeyDown), true);
            // Registered with handledEventsToo set to true, so these handlers still run after the
            // Slider has marked the key or mouse event handled.
            slider.AddHandler(Slider.MouseLeftButtonDownEvent, new MouseButtonEventHandler(slider_MouseLeftButtonUp), true);

            // Also registered with handledEventsToo, so selection changes reach the handlers even
            // if the combo boxes mark them handled first.
            cb_FontSize.AddHandler(ComboBox.SelectionChangedEvent, new SelectionChangedEventHandler(cb_FontSize_SelectionChanged), true);
            cb_FontFamily.AddHandler(ComboBox.SelectionChangedEvent, new SelectionChangedEventHandler(cb_FontFamily_SelectionChanged), true);
        }

        /// <summary>
        /// Clears the layout, reads the template file at Global.lblFilePath as bytes,
        /// Base64-encodes them and passes the string to sabHelper.Decode. A non-empty result is
        /// handed, with the path, to SetJsonToControl to rebuild the controls.
        /// </summary>
        private void OpenLbl()
        {
            try
            {
                //清空grid
                SetImportLayout();

                //打开lbl文件
                string filePath = Global.lblFilePath;

                RenviRo.Tools.StringAndBinaryHelper sabHelper = new RenviRo.Tools.StringAndBinaryHelper();

                byte[] FileContext = sabHelper.File2Bytes(filePath);//file->bytes

                string sBase64 = Convert.ToBase64String(FileContext);
                string result = sabHelper.Decode(sBase64); //通过调用Encoding的GetString方法获取

                // A null or empty decode result leaves the layout cleared, with no message.
                if (!string.IsNullOrEmpty(result))
                {
                    SetJsonToControl(result, filePath);
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading or applying the template is shown to the user, then
                // written to the exception log with a template-read prefix.
                MessageBox.Show(ex.Message);
                string errorMsg = ExceptionClass.GetExceptionMsg(ex, "模板读取异常" + "\r\n");
                ExceptionClass.WriteException(errorMsg);
            }
        }
        #endregion

        #region 首先界面
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        #endregion


        #region 初始加载基本数据
        /// <summary>
        /// 初始的默认选中值
        /// 标签宽度选择
        /// </summary>
        private void SetLableWidth()
        {
            //初始设置
            lableDic = new Dictionary<string, int>();
            // Several keys share one millimetre value; for example, "24mm" and both of its
            // bracketed variants map to 48. The key text, not the value, identifies the option.
            lableDic.Add("3.5mm", 30);
            lableDic.Add("6mm", 30);
            lableDic.Add("9mm", 33);
            lableDic.Add("12mm", 36);
            lableDic.Add("18mm", 40);
            lableDic.Add("24mm", 48);
            lableDic.Add("24mm(线缆用)", 48);
            lableDic.Add("18mm(索引用)", 40);
            lableDic.Add("24mm(索引用)", 48);

            List<string> keys = new List<string>();
            List<int> values = new List<int>();
            foreach (var s in lableDic)
            {
                keys.Add(s.Key); 
                values.Add(s.Value);
            }
            // Only the key strings are bound, so SelectedValue is the option text itself, and
            // lableDic lookups use that text directly.
            cb_lableWidth.ItemsSource = keys;


            //读取记录的上次选择的宽度（默认select值）
            if (File.Exists(Url))
            {
                // The file must hold a whole number within the combo's index range, because
                // Convert.ToInt32 throws on non-numeric text.
                string selectStr = GetLableWidth();
                cb_lableWidth.SelectedIndex = Convert.ToInt32(selectStr);

            }
            else
            {
                // On first run, the empty file is created and closed before the StreamWriter
                // reopens it to write the default.
                FileStream fs = File.Create(Url);
                fs.Close();
                //写入默认选定值
                StreamWriter writer = new StreamWriter(Url, false, Encoding.Default);
                writer.Write("0");
                writer.Close();
                // Index 5 is "24mm".
                cb_lableWidth.SelectedIndex = 5;
            }

        }
        /// <summary>
        /// 设置不同宽度的默认字号
        /// </summary>
        private void SetLableDefaultFontSize()
        {
            // Keys 0–8 follow the order of the options in cb_lableWidth. For example, index 0
            // ("3.5mm") gives 8, index 5 ("24mm") gives 64, and the three bracketed variants at
            // 6–8 give 10.
            lableDefaultFontSizeDic = new Dictionary<int, int>();
            lableDefaultFontSizeDic.Add(0, (int)8);
            lableDefaultFontSizeDic.Add(1, (int)12);
            lableDefaultFontSizeDic.Add(2, (int)20);
            lableDefaultFontSizeDic.Add(3, (int)28);
            lableDefaultFontSizeDic.Add(4, (int)48);
            lableDefaultFontSizeDic.Add(5, (int)64);
            lableDefaultFontSizeDic.Add(6, (int)10);
            lableDefaultFontSizeDic.Add(7, (int)10);
            lableDefaultFontSizeDic.Add(8, (int)10);
        }
        #endregion

        #region 选择宽度下拉框


        /// <summary>
        /// Handles a width change. It refreshes PaperMargin for the chosen option, puts the default
        /// font size for that index into cb_FontSize, rebuilds the preview layout, and then saves
        /// the index. This handler needs a selected item, because it calls ToString on
        /// SelectedValue.
        /// </summary>
        void cb_lableWidth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string msg = cb_lableWidth.SelectedValue.ToString();
            PaperMarginsHelper paperHelper = new PaperMarginsHelper();
            this.PaperMargin = paperHelper.GetPaperMargin(msg, this.HEP);
            // For example, choosing "18mm" (index 4) sets the font size text to "48".
            cb_FontSize.Text = lableDefaultFontSizeDic[cb_lableWidth.SelectedIndex].ToString();

            SetPrintGridSize(msg);//设置布局大小


            // Saves the index as text, so the next start restores it in SetLableWidth().
            SetLableWidth(cb_lableWidth.SelectedIndex.ToString());//记录最后一次选择的标签值
        }


        /// <summary>
        /// 获取最后一次选择的宽度值
        /// </summary>
        /// <returns></returns>
        public string GetLableWidth()
        {
            // Returns the whole file content; the caller converts it to an index.
            StreamReader reader = new StreamReader(Url, System.Text.Encoding.UTF8);
            string lableWidth = reader.ReadToEnd();
            reader.Close();
            return lableWidth;
        }

        /// <summary>
        /// 记录最后一次选择的宽度值
        /// </summary>
        /// <param name="selectIndex"></param>
        private void SetLableWidth(string selectIndex)
        {
            StreamReader reader = new StreamReader(Url, System.Text.Encoding.UTF8);//程序源代码配置文档路径
            string text = reader.ReadToEnd();
            reader.Close();

            text = selectIndex;

            // With append set to false the file is truncated, so it ends up holding only the new
            // index, e.g. "3".
            StreamWriter writer = new StreamWriter(Url, false, Encoding.Default);
            writer.Write(text);
            writer.Close();

        }
        #endregion

        #region 标签布局尺寸
        /// <summary>
        /// 设置标签布局的 width 和 height
        /// </summary>
        /// <param name="txt"></param>
        void SetPrintGridSize(string txt)
        {
            SetLableOrient();//设置标签纸 竖 和 水平打印
        }

        /// <summary>
        /// 打印空白间距变化后
        /// 修改布局尺寸
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void num_Blank_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Converts the blank spacing from mm to pixels. It then finds the preview's border
            // Rectangle and inner print Grid and sets their margins along the print axis. In
            // fixed-length mode it also shrinks the length grid by the blank at both ends.
            DPI dpi = new DPI();
            //获取水平方向 dpi
            float dpi_x = dpi.Dpi_x;
            double dbefore = dBlankPX;
            // A cleared input is reset to the previous value, so the conversion below has a
            // number. The old value is unboxed as an int.
            if (num_Blank.Value == null)
            {
                num_Blank.Value = (int)e.OldValue;
            }
            // For example, 3 mm at 96 dpi gives 3 * 96 / 25.4 ≈ 11.34 px.
            dBlankPX = (num_Blank.Value.Value * dpi_x) / 25.4;

            Grid grid = GetPrintPreviewGrid();
            if (grid != null)
            {
                //获取 预览布局的样式（边框、布局的SIZE）
                Rectangle rect = null;
                Grid grid_print = null;
                // The preview grid must contain both a Rectangle and a Grid child. If there are
                // several of either, the last one found is used.
                foreach (var g in grid.Children)
                {
                    if (g is Rectangle)
                    {
                        rect = g as Rectangle;
                    }
                    if (g is Grid)
                    {
                        grid_print = g as Grid;
                    }
                }


                if (isHorizontal)
                {

                    // Horizontal: the blank sits on the left and right, and the paper margin on
                    // the top and bottom. The border is drawn 1 px outside the print area on every
                    // side.
                    rect.Margin = new Thickness(dBlankPX - 1, this.PaperMargin - 1, dBlankPX - 1, this.PaperMargin - 1);
                    grid_print.Margin = new Thickness(dBlankPX, this.PaperMargin, dBlankPX, this.PaperMargin);
                    //设置广告布局的width
                    if (LableLenth.IsEnabled == true)
                    {
                        // The first child of the print grid is the length grid. For example, if
                        // GetMmToPx gives 189 and dBlankPX is 7.56, its width becomes about 173.9.
                        Grid grid_Lenth = grid_print.Children[0] as Grid;
                        grid_Lenth.Width = dpi.GetMmToPx(LableLenth.Value.Value) - (dBlankPX * 2);
                        grid_Lenth.MinWidth = 10;//排除GetMmToPx(10)计算出来值为9的

                    }
                    else
                    {
                        // In auto mode the displayed length tracks the blank change at both ends.
                        // For example, a blank going from 2 to 3 mm with length 50 gives 50 - ((2
                        // - 3) * 2) = 52.
                        LableLenth.Value = LableLenth.Value - (((int)e.OldValue - num_Blank.Value) * 2);
                    }
                }
                else
                {
                    // Vertical: the roles are swapped, with the blank on the top and bottom and
                    // the paper margin on the left and right.
                    rect.Margin = new Thickness(this.PaperMargin - 1, dBlankPX - 1, this.PaperMargin - 1, dBlankPX - 1);
                    grid_print.Margin = new Thickness(this.PaperMargin, dBlankPX, this.PaperMargin, dBlankPX);
                    //设置广告布局的 height
                    if (LableLenth.IsEnabled == true)
                    {
                        Grid grid_Lenth = grid_print.Children[0] as Grid;
                        grid_Lenth.Height = dpi.GetMmToPx(LableLenth.Value.Value) - (dBlankPX * 2);
                        grid_Lenth.MinHeight = 10;//排除GetMmToPx(10)计算出来值为9的
                    }
                    else
                    {
                        LableLenth.Value = LableLenth.Value - (((int)e.OldValue - num_Blank.Value) * 2);
                    }
                }
            }
        }

        /// <summary>
        /// 所见即所得布局尺寸的变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LableLenth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // In fixed-length mode, the print grid's length along the print axis is set to the
            // entered millimetres minus both blanks. In auto mode only minimum sizes are reset.
            if (LableLenth.IsEnabled)
            {
                DPI dpi = new DPI();
                //获取水平方向 dpi
                float dpi_x = dpi.Dpi_x;

                if (LableLenth.Value == null)
                {
                    // A cleared value is restored from the previous one, which is unboxed as a
                    // double.
                    LableLenth.Value = (double)e.OldValue;
                }
                double val = (double)LableLenth.Value.Value;
                // For example, 60 mm at 96 dpi gives about 226.8 px; subtracting 2 * 7.56 leaves
                // about 211.7 for the grid.
                double value = (val * dpi_x) / 25.4;//转换为 dip值

                Grid grid = GetPrintGrid();
                if (grid != null)
                {
                    Grid gridBar = grid.Parent as Grid;
                    int mm = lableDic[cb_lableWidth.SelectedValue.ToString()];
                    if (isHorizontal)
                    {
                        // Setting the minimum equal to the size stops the grid shrinking below the
                        // fixed length as its content changes.
                        grid.Width = value - (dBlankPX * 2);
                        grid.MinWidth = value - (dBlankPX * 2);
                    }
                    else
                    {
                        grid.Height = value - (dBlankPX * 2);
                        grid.MinHeight = value - (dBlankPX * 2);
                    }
                }
            }
            else
            {
                // In auto mode the print grid keeps a minimum of GetMmToPx(24), and its parent
                // Grid a minimum of GetMmToPx(1), along the print axis.
                DPI dpi = new DPI();
                Grid grid = GetPrintGrid();
                if (grid != null)
                {
                    Grid gridBar = grid.Parent as Grid;
                    int mm = lableDic[cb_lableWidth.SelectedValue.ToString()];
                    if (isHorizontal)
                    {

                        grid.MinWidth = dpi.GetMmToPx(24);
                        gridBar.MinWidth = dpi.GetMmToPx(1);
                    }
                    else
                    {

                        grid.MinHeight = dpi.GetMmToPx(24);
                        gridBar.MinHeight = dpi.GetMmToPx(1);
                    }
                }
            }

        }
        #endregion

        #region 打印布局总宽度调整


        /// <summary>
        /// Switches to auto length. It disables manual length entry, unchecks the fixed-length box,
        /// and lets the print grid size to its content. The null check covers the case where this
        /// fires before the other box exists.
        /// </summary>
        private void cb_Auto_Checked(object sender, RoutedEventArgs e)
        {
            cb_Auto.IsChecked = true;
            LableLenth.IsEnabled = false;
            if (cb_FixedLength != null)
            {
                cb_FixedLength.IsChecked = false;
            }
            Grid grid = GetPrintGrid();

            if (grid != null)
            {
                DPI dpi = new DPI();
                int mm = lableDic[cb_lableWidth.SelectedValue.ToString()];
                if (isHorizontal)
                {
                    // NaN makes WPF size the grid to its content, while MinWidth keeps it at least
                    // as long as the selected option's lableDic value in pixels.
                    grid.Width = double.NaN;
                    grid.MinWidth = dpi.GetMmToPx(mm);
                }
                else
                {
                    grid.Height = double.NaN;
                    grid.MinHeight = dpi.GetMmToPx(mm);
                }
            }
        }

        /// <summary>
        /// Switches to fixed length, with manual entry enabled and auto unchecked. It freezes the
        /// grid at its currently rendered size, so the switch does not visibly resize the label.
        /// </summary>
        private void cb_FixedLength_Checked(object sender, RoutedEventArgs e)
        {
            cb_FixedLength.IsChecked = true;
            LableLenth.IsEnabled = true;
            if (cb_Auto != null)
            {
                cb_Auto.IsChecked = false;
            }
            Grid grid = GetPrintGrid();
            if (grid != null)
            {
                DPI dpi = new DPI();
                //获取水平方向 dpi
                float dpi_x = dpi.Dpi_x;

                double val = (double)LableLenth.Value.Value;
                double value = (val * dpi_x) / 25.4;//转换为 dip值
                int mm = lableDic[cb_lableWidth.SelectedValue.ToString()];
                if (isHorizontal)
                {
                    // ActualWidth becomes the explicit Width, and later edits in
                    // LableLenth_ValueChanged change it from there.
                    grid.Width = grid.ActualWidth;
                    grid.MinWidth = dpi.GetMmToPx(10);
                }
                else
                {
                    grid.Height = grid.ActualHeight;
                    grid.MinHeight = 10;
                }
            }
        }
        #endregion

        #region 设置字体和字号

        /// <summary>
        /// Lists installed fonts by their zh-cn name when they have one, and otherwise by their
        /// en-us name. Fonts with neither name are left out, and the zh-cn names come first in the
        /// combo.
        /// </summary>
        private void SetFontFamily()
        {
            //读取机器安装的所有字体 -- 若只有英文字体 则只提供英文字体列表
            List<string> lstAll = new List<string>();
            List<string> lstCn = new List<string>();
            List<string> lstEn = new List<string>();
            foreach (FontFamily family in System.Windows.Media.Fonts.SystemFontFamilies)
            {
                var names = family.FamilyNames;
                // ContainsKey decides which list a font goes into, and TryGetValue then reads the
                // name for that language.
                if (names.ContainsKey(System.Windows.Markup.XmlLanguage.GetLanguage("zh-cn")))
                {
                    string newName = null;
                    if (names.TryGetValue(System.Windows.Markup.XmlLanguage.GetLanguage("zh-cn"), out newName))
                    {
                        lstCn.Add(newName);
                    }
                }
                else
                {
                    string newName = null;
                    if (names.TryGetValue(System.Windows.Markup.XmlLanguage.GetLanguage("en-us"), out newName))
                    {
                        lstEn.Add(newName);
                    }
                }

            }
            lstAll.AddRange(lstCn);
            lstAll.AddRange(lstEn);
            cb_FontFamily.ItemsSource = lstAll;

            // The default font is selected only when that exact name appears in the list;
            // otherwise the combo starts with no selection.
            if (lstAll.Contains("黑体"))
                cb_FontFamily.SelectedItem = "黑体";
        }

        /// <summary>
        /// 初始加载指定字号选择
        /// </summary>
        private void SetFontSize()
        {
            // Sizes are stored as strings, so selections and lookups compare text; "22" below
            // matches the list element directly.
            List<string> lst = new List<string>() { "14", "16", "18", "20", "22", "24", "26", "28", "32", "36", "40", "48", "56", "64", "72", "80", "88", "96", "104", "112", "120", "128", "136", "144" };
            cb_FontSize.ItemsSource = lst;

            cb_FontSize.SelectedItem = "22";

        }


        #endregion

        /// <summary>
        /// Builds two WinForms ruler controls in pixel scale, each with a major interval of 100 and
        /// 10 divisions. The first is a horizontal strip 862 by 23, and the second a vertical strip
        /// 23 by 417.
        /// </summary>
        private void setRulerControl()
        {
            // rulerControl1
            rulerControl1 = new RulerControl();
            // Anchored top, left and right, so this ruler stretches with the width of its host.
            this.rulerControl1.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.rulerControl1.DivisionMarkFactor = 5;
            this.rulerControl1.Divisions = 10;
            this.rulerControl1.Font = new System.Drawing.Font("宋体", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.rulerControl1.ForeColor = System.Drawing.Color.Black;
            this.rulerControl1.Location = new System.Drawing.Point(0, 0);
            this.rulerControl1.MajorInterval = 100;
            this.rulerControl1.MiddleMarkFactor = 3;
            this.rulerControl1.MouseTrackingOn = true;
            this.rulerControl1.Name = "rulerControl1";
            this.rulerControl1.Orientation = Lyquidity.UtilityLibrary.Controls.enumOrientation.orHorizontal;
            this.rulerControl1.RulerAlignment = Lyquidity.UtilityLibrary.Controls.enumRulerAlignment.raBottomOrRight;
            this.rulerControl1.ScaleMode = Lyquidity.UtilityLibrary.Controls.enumScaleMode.smPixels;
            this.rulerControl1.Size = new System.Drawing.Size(862, 23);
            this.rulerControl1.StartValue = 0D;
            this.rulerControl1.TabIndex = 0;
            this.rulerControl1.Text = "rulerControl1";
            this.rulerControl1.VerticalNumbers = true;
            this.rulerControl1.ZoomFactor = 1D;

            // rulerControl2
            this.rulerControl2 = new RulerControl();
            // Anchored top, bottom and left, so this ruler stretches with the height of its host.
            this.rulerControl2.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.rulerControl2.DivisionMarkFactor = 5;
            this.rulerControl2.Divisions = 10;
            this.rulerControl2.Font = new System.Drawing.Font("宋体", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.rulerControl2.ForeColor = System.Drawing.Color.Black;
            this.rulerControl2.Location = new System.Drawing.Point(0, 0);
            this.rulerControl2.MajorInterval = 100;
            this.rulerControl2.Margin = new System.Windows.Forms.Padding(0);
            this.rulerControl2.MiddleMarkFactor = 3;
            this.rulerControl2.MouseTrackingOn = true;
            this.rulerControl2.Name = "rulerControl2";
            this.rulerControl2.Orientation = Lyquidity.UtilityLibrary.Controls.enumOrientation.orVertical;
            this.rulerControl2.RulerAlignment = Lyquidity.UtilityLibrary.Controls.enumRulerAlignment.raBottomOrRight;
            this.rulerControl2.ScaleMode = Lyquidity.UtilityLibrary.Controls.enumScaleMode.smPixels;
            this.rulerControl2.Size = new System.Drawing.Size(23, 417);
            this.rulerControl2.StartValue = 0D;
            this.rulerControl2.TabIndex = 0;
            this.rulerControl2.Text = "rulerControl2";
            this.rulerControl2.VerticalNumbers = true;
            this.rulerControl2.ZoomFactor = 1D;

        }

    }
}
