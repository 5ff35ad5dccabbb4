/*
 * Drives a dialog that binds the controls of a saved label layout to columns of a data table and
 * previews the result. Given a BindingDataModel, SetFillBack lists one binding row per control,
 * offers "(无)" plus every column name as choices, shows the table, and rebuilds the layout from
 * its JSON on a canvas inside grid_view through ShowDemo and the SetWord, SetNewBarCode and
 * SetAllImage builders. Changing a row's column choice, or the selected table row, rewrites the
 * matching text, barcode or QR preview through tempDic, which maps control names to chosen
 * columns. Submit turns the choices into bindingDic and hands the model back through TransfEvent.
 */
using NPOI.XSSF.UserModel;
using RenviRo.Tools;
using TorveRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RenviRo
{
    /// <summary>
    /// BindingDataOpenWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BindingDataOpenWindow : Window
    {
        /// <summary>
        /// Signature of the callback that receives the completed model when the user submits.
        /// </summary>
        public delegate void TransfDelegate(BindingDataModel bindingDataModel);
        /// <summary>
        /// Raised by btn_submit_Click after bindingDic is set. It is invoked without a null check,
        /// so a handler must be attached before Submit is pressed.
        /// </summary>
        public event TransfDelegate TransfEvent;

        /// <summary>
        /// Input and output of the dialog. Fill-back reads controlDic, dtSource and json from it,
        /// and submit gives it bindingDic. Submit creates a fresh one if the window was opened
        /// without one.
        /// </summary>
        BindingDataModel bindingDataModel = null;


        /// <summary>
        /// Maps each control name to that control's original content, taken from the model. It
        /// restores a control when its row goes back to "(无)", and it supplies the preview text
        /// when no source row is selected.
        /// </summary>
        Dictionary<string, string> controlDic = null;
        /// <summary>
        /// Control names in controlDic key order, the same order the SelectedList rows were added
        /// in, so row index i in the binding grid names control controlNameList[i].
        /// </summary>
        List<string> controlNameList = null;

        /// <summary>
        /// Opens with no model: nothing is filled back, so the binding and selection lists stay
        /// empty.
        /// </summary>
        public BindingDataOpenWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Maps a control name to the column currently chosen for it in the binding grid.
        /// Style_SelectionChanged writes it. dataGrid1_SelectionChanged reads it backwards, from
        /// column to control, to refresh the preview when the source row changes.
        /// </summary>
        Dictionary<string, string> tempDic = new Dictionary<string, string>();

        /// <summary>
        /// GDI call that frees the HBITMAP handles created by Bitmap.GetHbitmap, which the garbage
        /// collector does not release.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// 直接绑定（不再进入子窗体）
        /// </summary>
        /// <param name="_bindingDataModel"></param>
        public BindingDataOpenWindow(BindingDataModel _bindingDataModel)
        {
            InitializeComponent();
            bindingDataModel = _bindingDataModel;
            // Fill-back needs both the XAML-defined controls from InitializeComponent and the
            // stored model, hence this order.
            SetFillBack();
        }


        /// <summary>
        /// 回填
        /// </summary>
        private void SetFillBack()
        {
            if (bindingDataModel != null)
            {
                if (bindingDataModel.controlDic != null && bindingDataModel.controlDic.Count > 0)
                {
                    controlDic = bindingDataModel.controlDic;
                    // Adds one binding row per control, in controlDic key order; each DataItem is
                    // built from the "(無)" marker and the control's original content.
                    // GetBindingDic later pairs rows with controls purely by this index.
                    foreach (string key in bindingDataModel.controlDic.Keys)
                    {
                        SelectedList.Add(new DataItem("(无)", bindingDataModel.controlDic[key]));
                    }
                    // Captured from the same dictionary right after the rows, so its order matches
                    // SelectedList.
                    controlNameList = new List<string>(controlDic.Keys);
                }

                // The table supplies the rows that can be previewed, and its column names become
                // the choices offered for each binding.
                if (bindingDataModel.dtSource != null)
                {
                    // 数据显示
                    dg_Source.Columns.Clear();
                    dg_Source.ItemsSource = null;
                    // DefaultView gives a DataView, so AutoGenerateColumns can build one grid
                    // column per DataTable column.
                    dg_Source.ItemsSource = bindingDataModel.dtSource.DefaultView;
                    dg_Source.AutoGenerateColumns = true;
                    dg_Source.CanUserSortColumns = false;
                    dg_Source.ColumnHeaderHeight = 30;

                    dg_Source.CanUserReorderColumns = false;//禁用列重排
                    dg_Source.CanUserAddRows = false;
                    dg_Source.CanUserDeleteRows = false;
                    dg_Source.SelectionUnit = DataGridSelectionUnit.FullRow;



                    // Columns are kept between 30 and 60 pixels wide and rows 25 pixels high.
                    dg_Source.RowHeaderWidth = 10;
                    dg_Source.MinColumnWidth = 30;
                    dg_Source.RowHeight = 25;
                    dg_Source.MaxColumnWidth = 60;
                    // Selects the first row so a preview row exists. This runs before ShowDemo
                    // builds the canvas, so any SelectionChanged raised now finds grid_view empty
                    // and returns.
                    dg_Source.SelectedIndex = 0;

                    var dt = bindingDataModel.dtSource;

                    // The "(无)" choice comes first and means unbound; GetBindingCheck and
                    // GetBindingDic skip rows holding it. Example: columns Name and Code give the
                    // choices (无), Name, Code.
                    SelectionList.Add("(无)");
                    for (int columnIndex = 0; columnIndex < dt.Columns.Count; columnIndex++)
                    {
                        SelectionList.Add(dt.Columns[columnIndex].ColumnName.ToString());
                    }
                }

                // The layout JSON is parsed back into page and element models and drawn as a
                // preview. A null parse result leaves the preview empty.
                if (bindingDataModel.json != "")
                {
                    ControlToJsonModel _controlToJsonModel = ControlToJsonHelper.SetJsonToControl(bindingDataModel.json);
                    if (_controlToJsonModel != null)
                    {
                        ShowDemo(_controlToJsonModel.jsonPageModel, _controlToJsonModel.jdmList, _controlToJsonModel.jtList);
                    }
                }
            }
        }

        /// <summary>
        /// 关闭CloseButton,Min...
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs once the native window handle exists; icon handling is left to IconHelper.
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            // Duplicates are only a warning. OK submits anyway, and GetBindingDic keeps the first
            // control bound to each column. Cancel leaves the window open for further changes.
            bool isHaveSameElements = GetBindingCheck();
            if (isHaveSameElements)
            {
                //有重复数据
                MessageBoxResult dr = MessageBox.Show("数据源绑定存在重复数据，是否继续？\r\n 确定 系统将只绑定前面一个；取消 重新进行绑定。", "提示", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (dr == MessageBoxResult.OK)
                {
                    // Same submit path as the non-duplicate branch: build bindingDic, make sure a
                    // model exists, hand it to the subscriber, then close.
                    var result = GetBindingDic();
                    if (bindingDataModel == null)
                    {
                        bindingDataModel = new BindingDataModel();
                    }
                    bindingDataModel.bindingDic = result;
                    TransfEvent(bindingDataModel);
                    this.Close();
                }
                else
                {
                    //继续修改
                    return;
                }
            }
            else
            {
                var result = GetBindingDic();
                if (bindingDataModel == null)
                {
                    bindingDataModel = new BindingDataModel();
                }
                bindingDataModel.bindingDic = result;
                TransfEvent(bindingDataModel);
                this.Close();
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Rows of the binding grid, one per control and index-aligned with controlNameList. Each
        /// row's Value holds the chosen column name or "(无)".
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<DataItem> _selectedList = new System.Collections.ObjectModel.ObservableCollection<DataItem>();

        public System.Collections.ObjectModel.ObservableCollection<DataItem> SelectedList
        {
            get { return _selectedList; }
            set { _selectedList = value; }
        }

        /// <summary>
        /// Choices offered for every binding row: "(无)" followed by the source column names.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<string> _selectionList = new System.Collections.ObjectModel.ObservableCollection<string>();

        public System.Collections.ObjectModel.ObservableCollection<string> SelectionList
        {
            get { return _selectionList; }
            set { _selectionList = value; }
        }

        /// <summary>
        /// 绑定是否有重复的
        /// </summary>
        /// <returns></returns>
        private bool GetBindingCheck()
        {
            // Counts each non-"(无)" value; the flag turns true on the second sighting of any
            // column. Example: values Name, (无), Name yield true; Name, Code, (无) yield false.
            bool isCheckHaveSame = false;
            Dictionary<string, int> dic = new Dictionary<string, int>();
            foreach (var item in SelectedList)
            {
                if (item.Value == "(无)")
                {
                    continue;
                }
                else
                {
                    if (dic.ContainsKey(item.Value))
                    {
                        dic[item.Value] += 1;
                        isCheckHaveSame = true;
                    }
                    else
                    {
                        dic.Add(item.Value, 1);
                    }
                }
            }
            return isCheckHaveSame;
        }


        /// <summary>
        /// 组合成新的绑定字典
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetBindingDic()
        {
            // Rebuilt locally from controlDic, so index i matches the SelectedList row added for
            // the same key. SelectedList must have at least as many rows as controlDic has keys.
            List<string> controlNameList = new List<string>(controlDic.Keys);
            Dictionary<string, string> newISBindingDic = new Dictionary<string, string>();//存在的绑定Key
            for (int i = 0; i < controlNameList.Count; i++)
            {
                // Skips a column already bound to an earlier control, so with duplicates the first
                // control wins. Example: controls rtb_1, rtb_2, qr_3 with values Name, Name, (无)
                // give only rtb_1 → Name.
                if (!newISBindingDic.ContainsValue(SelectedList[i].Value))
                {
                    if (SelectedList[i].Value != "(无)")
                    {
                        newISBindingDic.Add(controlNameList[i], SelectedList[i].Value);
                    }
                }
            }
            return newISBindingDic;
        }


        /// <summary>
        /// 表格行改变 更改控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selected row of the source table; -1 means no selection, and then nothing is
            // refreshed.
            int rowIndex = dg_Source.SelectedIndex;//拿到当前行号
            if (rowIndex < 0)
            {
                return;
            }
            var dt = bindingDataModel.dtSource;
            if (dt != null)
            {
                // The preview canvas is created by ShowDemo; until then there is nothing to
                // update.
                if (!(grid_view.Children.Count > 0))
                {
                    return;
                }
                // Every builder adds its elements to the first child of grid_view, which is the
                // canvas made by SetNew.
                Grid gridRoot = grid_view.Children[0] as Grid;
                if (gridRoot != null)
                {

                    // Every column of the new row is pushed to whichever control is bound to it.
                    for (int columnIndex = 0; columnIndex < dt.Columns.Count; columnIndex++)
                    {
                        string str = dt.Rows[rowIndex][columnIndex].ToString();
                        string colName = dt.Columns[columnIndex].ColumnName;
                        //找到列名对应的控件Key
                        string str_oldImgName = "";
                        if (tempDic != null && tempDic.Count > 0)
                        {
                            // Reverse lookup of tempDic: returns the first control whose chosen
                            // column is this one, or empty when none is bound to it.
                            str_oldImgName = tempDic.FirstOrDefault(q => q.Value == colName).Key;
                        }

                        RichTextBox rtb = null;
                        Image imgBarQr = null;
                        // The name decides the control kind. "rtb" means text, and "bar" or "qr"
                        // means an image, checked in that order, so a name containing both rtb and
                        // bar is treated as text.
                        if (!string.IsNullOrEmpty(str_oldImgName))
                        {
                            if ((str_oldImgName).Contains("rtb"))
                            {
                                rtb = gridRoot.FindName(str_oldImgName) as RichTextBox;
                            }
                            else if (str_oldImgName.Contains("bar") || str_oldImgName.Contains("qr"))
                            {
                                imgBarQr = gridRoot.FindName(str_oldImgName) as Image;
                            }
                        }
                        else
                        {
                            // With no binding chosen, a text box whose name equals the column name
                            // is updated directly.
                            rtb = gridRoot.FindName(colName) as RichTextBox;
                        }

                        if (rtb != null)
                        {
                            // The whole text's bold, italic and underline state is read before the
                            // document is replaced, because a new FlowDocument drops all inline
                            // formatting. GetPropertyValue returns UnsetValue for a mixed
                            // selection, and then nothing is carried over.
                            rtb.SelectAll();
                            object fw = rtb.Selection.GetPropertyValue(RichTextBox.FontWeightProperty);
                            if (fw != DependencyProperty.UnsetValue && FontWeights.Bold == (FontWeight)fw)
                            {
                                // Bold and italic are carried over as control-level properties,
                                // which the new Run inherits.
                                rtb.FontWeight = FontWeights.Bold;
                            }
                            object fs = rtb.Selection.GetPropertyValue(RichTextBox.FontStyleProperty);
                            if (fs != DependencyProperty.UnsetValue && (FontStyle)fs == FontStyles.Italic)
                            {
                                rtb.FontStyle = FontStyles.Italic;
                            }
                            bool isUnderLine = false;
                            if (rtb.Selection.GetPropertyValue(Inline.TextDecorationsProperty) == TextDecorations.Underline)
                            {
                                isUnderLine = true;
                            }
                            // Stored text uses <br/> for line breaks; they become CRLF so the box
                            // shows separate lines.
                            rtb.Document = new FlowDocument(new Paragraph(new Run(str.Replace("<br/>", "\r\n"))));

                            if (isUnderLine)
                            {
                                // Underline is reapplied to the new text because, unlike bold and
                                // italic, it was not copied to the control.
                                rtb.SelectAll();
                                rtb.Selection.ApplyPropertyValue(TextBlock.TextDecorationsProperty, TextDecorations.Underline);//带下划线
                            }
                        }
                        if (imgBarQr != null)
                        {
                            double angle = 0;
                            // A barcode image sits in a Grid inside its ContentControl (see
                            // SetNewBarCode), so the container is two parents up. A QR image is
                            // the ContentControl's direct content.
                            if (str_oldImgName.Contains("bar"))
                            {
                                Grid grid = imgBarQr.Parent as Grid;
                                if (grid != null)
                                {
                                    ContentControl cc_parent = grid.Parent as ContentControl;
                                    if (cc_parent != null)
                                    {
                                        // Rotation is taken from the container's LayoutTransform;
                                        // any other transform type leaves the angle at 0.
                                        RotateTransform myRotateTransform = cc_parent.LayoutTransform as RotateTransform;
                                        if (myRotateTransform != null)
                                        {
                                            angle = myRotateTransform.Angle;
                                        }
                                    }
                                    // SetNewBarCode wrote the container's Tag as
                                    // type_size_showText_align_startEnd. Example: "1_2_True_1_X"
                                    // gives BarType 1, BarWidth 2, DisplayText true, textAlign "1"
                                    // and StarCode "X".
                                    var Tags = cc_parent.Tag.ToString().Split('_');
                                    BarCodeModel _barCodeModel = new BarCodeModel()
                                    {
                                        BarType = Convert.ToInt32(Tags[0]),
                                        BarWidth = Convert.ToInt32(Tags[1]),
                                        Content = dt.Rows[rowIndex][colName].ToString(),
                                        isColName = false,
                                        colName = colName,
                                        IsAgain = true,
                                        PreImageName = str_oldImgName,
                                        left = 0,
                                        top = 0,
                                        Wlength = cc_parent.ActualWidth,
                                        Elength = cc_parent.ActualHeight,
                                        DisplayText=Tags[2]=="True"?true:false,
                                        textAlign = Tags[3],
                                        StarCode=Tags[4],
                                        Rotate= angle
                                    };
                                    // Regenerates the image named str_oldImgName from the cell
                                    // value, at the container's current size.
                                    SetImportBarCode(_barCodeModel);
                                }
                            }
                            else if (str_oldImgName.Contains("qr"))
                            {
                                ContentControl cc_parent = imgBarQr.Parent as ContentControl;
                                if (cc_parent != null)
                                {
                                    RotateTransform myRotateTransform = cc_parent.LayoutTransform as RotateTransform;
                                    if (myRotateTransform != null)
                                    {
                                        angle = myRotateTransform.Angle;
                                    }
                                }
                                // The QR preview uses "0" for both version and check level, at the
                                // container's current size.
                                SetQRCode(dt.Rows[rowIndex][colName].ToString(), "0", "0", angle, false, colName, true, str_oldImgName, 0, 0, cc_parent.ActualWidth, cc_parent.ActualHeight);
                            }
                        }

                    }

                }

            }
        }

        /// <summary>
        /// 回填方法
        /// </summary>
        private void ShowDemo(JsonPageModel jsonPageModel, List<JsonDemoModel> jdmList, List<JsonTableModel> jtList)
        {
            // SetNew must come first, because every element builder adds to grid_view.Children[0],
            // the canvas it creates.
            if (jsonPageModel != null)
            {
                SetNew(jsonPageModel.Width, jsonPageModel.Height);
            }
            if (jdmList != null && jdmList.Count > 0)
            {
                // The element type picks the builder: text, barCode, or one of the three image
                // kinds; any other type is skipped.
                foreach (var item in jdmList)
                {
                    if (item.Type.Equals("text"))
                    {
                        SetWord(item);
                    }
                    if (item.Type.Equals("barCode"))
                    {
                        SetNewBarCode(item);
                    }
                    if (item.Type.Equals("QRCode") || item.Type.Equals("photo") || item.Type.Equals("facial"))
                    {
                        SetAllImage(item);
                    }
                }
            }
        }

        /// <summary>
        /// 创建新画布
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private void SetNew(double width, double height)
        {
            // The name is made unique to the second and registered so the canvas can be found by
            // name.
            string gridName = "grid_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            // Width is automatic with the page width as a floor, so wide content can grow the
            // canvas; height is fixed.
            Grid gv = new Grid()
            {
                Name = gridName,
                Height = height,
                Width = Double.NaN,
                MinWidth = width,
                Background = System.Windows.Media.Brushes.White,//背景色为白色
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            grid_view.Children.Add(gv);
            grid_view.RegisterName(gridName, gv);
        }

        private void SetWord(JsonDemoModel model)
        {
            Grid gv = grid_view.Children[0] as Grid;
            string strKey = "";//注册唯一的key
            // Reuses the saved name's second segment so the rebuilt controls get the same names.
            // Example: rtb_A1 gives key A1, hence dp_A1 and rtb_A1, the name the binding handlers
            // look up through FindName. Without a saved name, a timestamp key is used.
            if (model.controlName != null)
            {
                var arr = model.controlName.Split('_');
                strKey = arr[1];
            }
            else
            {
                strKey = DateTime.Now.ToString("yyyyMMddHHmmssffff");

            }

            string strDpKey = "dp_" + strKey;
            // The panel sits 5 pixels up and left of the saved position, which offsets the box's
            // 5-pixel margin so the text lands at Left, Top.
            DockPanel dp = new DockPanel()
            {
                Margin = new Thickness(model.Left - 5, model.Top - 5, 0, 0),
                AllowDrop = true,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Name = strDpKey
            };
            dp.Background = System.Windows.Media.Brushes.Transparent;
            gv.Children.Add(dp);

            // Read-only preview box; the saved font size is multiplied by Global.FontSizeScale.
            RichTextBox rtb = new RichTextBox()
            {
                Margin = new Thickness(5),
                AllowDrop = true,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                BorderThickness = new Thickness(1),
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                BorderBrush = System.Windows.Media.Brushes.Transparent,
                FontSize = model.FontSize * Global.FontSizeScale,
                FontFamily = new FontFamily(model.FontName),
                IsReadOnly = true
            };
            string strRtbKey = "rtb_" + strKey;
            rtb.Name = strRtbKey;


            rtb.Document = new FlowDocument { LineHeight = 1 };
            // Width tracks the formatted text width plus 16 pixels, so the box fits its longest
            // line instead of stretching.
            rtb.TextChanged += (o, q) => rtb.Width = rtb.Document.GetFormattedText().WidthIncludingTrailingWhitespace + 16;//解决多行文本宽度不正确的问题
            rtb.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;

            dp.Children.Add(rtb);
            // Registered names let FindName on the canvas reach the panel and text box later.
            gv.RegisterName(strDpKey, dp);
            dp.RegisterName(strRtbKey, rtb);


            // Rotation is a layout transform, so the panel sizes itself around the rotated box.
            RotateTransform rtf = new RotateTransform(model.Rotate);
            rtb.LayoutTransform = rtf;

            //临时保存文件夹--没有则创建文件夹
            string tempPath = AppDomain.CurrentDomain.BaseDirectory + "temp";
            // Uses a temp folder under the application base directory, created on first use.
            if (!System.IO.Directory.Exists(tempPath))
            {
                System.IO.Directory.CreateDirectory(tempPath);
            }
            // The saved text is base64 content written to a uniquely named temporary .rtf file.
            // The file is loaded into the box through RichTextBoxHelper and then deleted, so
            // formatting comes back with the text.
            byte[] btArry = Convert.FromBase64String(model.TextControl);
            string strFilePath = tempPath + "//rtb" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".rtf";
            RichTextBoxHelper.ByteToFile(btArry, strFilePath);
            if (System.IO.File.Exists(strFilePath))
            {
                RichTextBoxHelper.LoadFile(strFilePath, rtb);
                System.IO.File.Delete(strFilePath);
            }



        }

        private void SetAllImage(JsonDemoModel model)
        {
            Grid gv = grid_view.Children[0] as Grid;
            string strKey = DateTime.Now.ToString("yyyyMMddHHmmssffff");
            string imageName = "";//控件名称

            if (model.controlName != null)
            {
                var arr = model.controlName.Split('_');
                // The key defaults to a timestamp and is replaced by the last segment of a saved
                // name. The image keeps the full saved name, so bindings can find it by that name.
                strKey = arr[arr.Length - 1];
                imageName = model.controlName;
            }
            else
            {
                imageName = "image_" + DateTime.Now.ToString("yyyyMMddHHmmssffff");
            }

            // QR containers get the code type and check level in front of the key. Example: type
            // 1, check 2 and key A1 give cc_1_2_A1.
            if (model.Type.Equals("QRCode"))
            {
                strKey = model.QCodeType + "_" + model.CheckType + "_" + strKey;
            }
            else if (model.Type.Equals("barCode"))
            {
                strKey = model.QCodeType + "_" + model.BarSize + "_" + strKey;
            }

            string strCCKey = "cc_" + strKey;
            ContentControl cc = new ContentControl()
            {
                Width = model.Width,
                Height = model.Height,
                Name = strCCKey,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Margin = new Thickness(model.Left, model.Top, 0, 0)
            };
            // DesignerItemStyle must exist in the window's resources, or FindResource throws.
            Style style = (Style)this.FindResource("DesignerItemStyle");
            cc.Style = style;
            // Tag holds the QR text, or empty when none was saved.
            cc.Tag = (model.QrcodeInfo == null ? "" : model.QrcodeInfo);//临时字符串
            Image img = new Image();
            img.Name = imageName;

            img.Stretch = System.Windows.Media.Stretch.Fill;
            // Both encoded images are optional. When both are present, the original image is
            // applied last and wins.
            if (!string.IsNullOrEmpty(model.ImgCoding))
            {
                // Converts Bitmap to HBITMAP to BitmapSource: the copy becomes a GDI handle and is
                // wrapped as a WPF image. The handle is then freed with DeleteObject and both
                // bitmaps are disposed.
                System.Drawing.Bitmap bitmap = this.base64ToImage(model.ImgCoding);
                System.Drawing.Bitmap bit = new System.Drawing.Bitmap(bitmap);
                IntPtr mybitmap = bit.GetHbitmap();
                img.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(mybitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                DeleteObject(mybitmap);
                bit.Dispose();
                bitmap.Dispose();
            }

            if (!string.IsNullOrEmpty(model.OriginImg))
            {
                System.Drawing.Bitmap bitmap1 = this.base64ToImage(model.OriginImg);
                System.Drawing.Bitmap bit = new System.Drawing.Bitmap(bitmap1);
                IntPtr mybitmap = bit.GetHbitmap();
                img.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(mybitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                DeleteObject(mybitmap);
                bit.Dispose();
                bitmap1.Dispose();
            }

            img.Tag = "";

            // The image is the ContentControl's direct content, which is the parent the QR refresh
            // code looks for.
            cc.Content = img;

            gv.Children.Add(cc);
            gv.RegisterName(strCCKey, cc);
            cc.RegisterName(imageName, img);

        }

        private void SetNewBarCode(JsonDemoModel model)
        {
            Grid gv = grid_view.Children[0] as Grid;
            string strKey = "";
            string imageName = "";//控件名称
            if (model.controlName != null)
            {
                var arr = model.controlName.Split('_');
                // As in SetAllImage, the container key comes from the last segment of the saved
                // name, while the image keeps the full saved name.
                strKey = arr[arr.Length - 1];
                imageName = model.controlName;
            }
            else
            {
                imageName = "image_" + DateTime.Now.ToString("yyyyMMddHHmmssffff");
            }
            if (model.Type.Equals("QRCode"))
            {
                strKey = model.QCodeType + "_" + model.CheckType + "_" + strKey;
            }
            else if (model.Type.Equals("barCode"))
            {
                strKey = model.QCodeType + "_" + model.BarSize + "_" + strKey;
            }
            //条形码
            string strCCKey = "cc_" + strKey;
            ContentControl cc = new ContentControl()
            {
                Width = model.Width,
                Height = model.Height,
                Name = strCCKey,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Margin = new Thickness(model.Left, model.Top, 0, 0)
            };
            Style style = (Style)this.FindResource("DesignerItemStyle");
            cc.Style = style;

            // Packs the barcode settings in the order the binding handlers split them back out:
            // type, size, show-text flag, alignment and start/end code, joined by underscores.
            cc.Tag = model.QCodeType + "_" + model.BarSize + "_" + model.IsShowCharacter + "_" + model.QCodeTextAlign + "_" + model.BarCodeStarOrEndCode;//临时字符串

            // An inner grid stacks the barcode image and its caption. GetBarCode finds the caption
            // as a TextBlock sibling of the image.
            Grid grid_parent = new Grid()
            {
                Name = "gridBar_" + strKey,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top
            };

            cc.Content = grid_parent;

            gv.RegisterName("gridBar_" + strKey, grid_parent);

            Image img = new Image();
            img.Name = imageName;
            img.Stretch = System.Windows.Media.Stretch.Fill;
            if (!string.IsNullOrEmpty(model.ImgCoding))
            {
                System.Drawing.Bitmap bitmap = this.base64ToImage(model.ImgCoding);
                System.Drawing.Bitmap bit = new System.Drawing.Bitmap(bitmap);
                IntPtr mybitmap = bit.GetHbitmap();
                img.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(mybitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                DeleteObject(mybitmap);
                bit.Dispose();
                bitmap.Dispose();
            }
            if (!string.IsNullOrEmpty(model.OriginImg))
            {
                System.Drawing.Bitmap bitmap1 = this.base64ToImage(model.OriginImg);
                System.Drawing.Bitmap bit = new System.Drawing.Bitmap(bitmap1);
                IntPtr mybitmap = bit.GetHbitmap();
                img.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(mybitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                DeleteObject(mybitmap);
                bit.Dispose();
                bitmap1.Dispose();
            }
            img.Tag = "";
            grid_parent.Children.Add(img);
            gv.RegisterName(imageName, img);

            //TextBlock新增
            TextBlock tb = new TextBlock()
            {
                Name = "txBar_" + strKey,
                FontSize = 10,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
                Padding = new Thickness(5, 0, 5, 0),
                Height = 15,
                Text = model.QrcodeInfo,
                Foreground = System.Windows.Media.Brushes.Black
            };

            // Alignment codes 0 to 3 mean left, center, right and justify; any other value leaves
            // the default.
            if (model.QCodeTextAlign.Equals("0"))
            {
                tb.TextAlignment = TextAlignment.Left;
            }
            else if (model.QCodeTextAlign.Equals("1"))
            {
                tb.TextAlignment = TextAlignment.Center;
            }
            else if (model.QCodeTextAlign.Equals("2"))
            {
                tb.TextAlignment = TextAlignment.Right;
            }
            else if (model.QCodeTextAlign.Equals("3"))
            {
                tb.TextAlignment = TextAlignment.Justify;
            }

            // Only the exact string "True" shows the caption. The image then keeps a 15-pixel
            // bottom margin, matching the caption height.
            if (model.IsShowCharacter == "True")
            {
                img.Margin = new Thickness(0, 0, 0, 15);
                tb.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                img.Margin = new Thickness(0, 0, 0, 0);
                tb.Visibility = System.Windows.Visibility.Hidden;
            }


            grid_parent.Children.Add(tb);
            gv.RegisterName("txBar_" + strKey, tb);

            // The container is added to the canvas after its inner grid is filled.
            gv.Children.Add(cc);
            gv.RegisterName(strCCKey, cc);
        }

        /// <summary>
        /// base64到bit
        /// </summary>
        /// <param name="dataURL"></param>
        /// <returns></returns>
        private System.Drawing.Bitmap base64ToImage(string dataURL)
        {
            // Drops everything up to the first comma, as in a data URL header. With no comma,
            // IndexOf gives -1, so the whole string is decoded.
            string imgDataURL = dataURL.Substring(dataURL.IndexOf(",") + 1);
            System.Drawing.Bitmap image = null;
            try
            {
                string base64Code = imgDataURL;
                byte[] arr = Convert.FromBase64String(base64Code);
                System.IO.MemoryStream ms = new System.IO.MemoryStream(arr);
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(ms);
                // The decoded bitmap is copied so the stream can be closed, since a GDI+ bitmap
                // made from a stream needs that stream for its whole life.
                image = new System.Drawing.Bitmap(bmp);
                bmp.Dispose();
                ms.Close();
                return image;
            }
            catch (Exception)
            {
                // Any decode or image error yields null rather than an exception.
                return null;
            }
        }

        /// <summary>
        /// 绑定列切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Style_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Row of the binding grid whose column choice changed; it indexes controlNameList.
            int rowIndex = dg_Binding.SelectedIndex;//拿到当前行号
            if (rowIndex < 0)
            {
                return;
            }
            // Only a change from one choice to another is handled. An event with no removed item,
            // such as the first assignment, is ignored.
            if (e.AddedItems != null && e.AddedItems.Count > 0 && e.RemovedItems != null && e.RemovedItems.Count > 0)
            {
                var colName = e.AddedItems[0].ToString();
                var oldColName = e.RemovedItems[0].ToString();

                string oldKey = controlNameList[rowIndex];
                RichTextBox rtb = null;
                Image imgBarQr = null;
                var GridChildren = grid_view.Children[0] as Grid;
                if (GridChildren != null)
                {
                    string str = "";
                    if (colName != "(无)")
                    {
                        // The preview takes the selected source row; with no row (an empty
                        // table) the control keeps its own content.
                        str = dg_Source.SelectedIndex >= 0 ? bindingDataModel.dtSource.Rows[dg_Source.SelectedIndex][colName].ToString() : controlDic[oldKey];

                        // The choice is recorded so later source-row changes refresh this control;
                        // choosing again overwrites the previous column.
                        if (tempDic.ContainsKey(oldKey))
                        {
                            tempDic[oldKey] = colName;
                        }
                        else
                        {
                            tempDic.Add(oldKey, colName);
                        }

                    }
                    else
                    {
                        //还原
                        str = controlDic[oldKey];
                        //找到键并删除
                        string newKey = "";
                        // Back to "(无)": the control shows its original content again, and the
                        // first mapping to the previously chosen column is dropped.
                        if (tempDic.ContainsValue(oldColName))
                        {
                            newKey = tempDic.FirstOrDefault(q => q.Value == oldColName).Key;
                            tempDic.Remove(newKey);
                        }
                    }


                    // Same name rules and refresh as dataGrid1_SelectionChanged, but using the
                    // text resolved above, which may be the original content.
                    if ((oldKey).Contains("rtb"))
                    {
                        rtb = GridChildren.FindName(oldKey) as RichTextBox;
                    }
                    else if (oldKey.Contains("bar") || oldKey.Contains("qr"))
                    {
                        imgBarQr = GridChildren.FindName(oldKey) as Image;
                    }

                    if (rtb != null)
                    {
                        rtb.SelectAll();
                        object fw = rtb.Selection.GetPropertyValue(RichTextBox.FontWeightProperty);
                        if (fw != DependencyProperty.UnsetValue && FontWeights.Bold == (FontWeight)fw)
                        {
                            rtb.FontWeight = FontWeights.Bold;
                        }
                        object fs = rtb.Selection.GetPropertyValue(RichTextBox.FontStyleProperty);
                        if (fs != DependencyProperty.UnsetValue && (FontStyle)fs == FontStyles.Italic)
                        {
                            rtb.FontStyle = FontStyles.Italic;
                        }
                        bool isUnderLine = false;
                        if (rtb.Selection.GetPropertyValue(Inline.TextDecorationsProperty) == TextDecorations.Underline)
                        {
                            isUnderLine = true;
                        }
                        rtb.Document = new FlowDocument(new Paragraph(new Run(str.Replace("<br/>", "\r\n"))));

                        if (isUnderLine)
                        {
                            rtb.SelectAll();
                            rtb.Selection.ApplyPropertyValue(TextBlock.TextDecorationsProperty, TextDecorations.Underline);//带下划线
                        }
                    }
                    if (imgBarQr != null)
                    {
                        double angle = 0;
                        if (oldKey.Contains("bar"))
                        {
                            Grid grid = imgBarQr.Parent as Grid;
                            if (grid != null)
                            {
                                ContentControl cc_parent = grid.Parent as ContentControl;
                                if (cc_parent != null)
                                {
                                    RotateTransform myRotateTransform = cc_parent.LayoutTransform as RotateTransform;
                                    if (myRotateTransform != null)
                                    {
                                        angle = myRotateTransform.Angle;
                                    }
                                }
                                var Tags = cc_parent.Tag.ToString().Split('_');
                                BarCodeModel _barCodeModel = new BarCodeModel()
                                {
                                    BarType = Convert.ToInt32(Tags[0]),
                                    BarWidth = Convert.ToInt32(Tags[1]),
                                    Content = str,//直接替换
                                    isColName = false,
                                    colName = colName,
                                    IsAgain = true,
                                    PreImageName = oldKey,
                                    left = 0,
                                    top = 0,
                                    Wlength = cc_parent.ActualWidth,
                                    Elength = cc_parent.ActualHeight,
                                    DisplayText = Tags[2] == "True" ? true : false,
                                    textAlign = Tags[3],
                                    StarCode = Tags[4],
                                    Rotate= angle
                                };
                                SetImportBarCode(_barCodeModel);
                            }
                        }
                        else if (oldKey.Contains("qr"))
                        {
                            ContentControl cc_parent = imgBarQr.Parent as ContentControl;
                            if (cc_parent != null)
                            {
                                RotateTransform myRotateTransform = cc_parent.LayoutTransform as RotateTransform;
                                if (myRotateTransform != null)
                                {
                                    angle = myRotateTransform.Angle;
                                }
                            }
                            // The QR is regenerated with the resolved text, "0" version and check
                            // level, and the container's current size.
                            SetQRCode(str, "0", "0", angle, false, colName, true, oldKey, 0, 0, cc_parent.ActualWidth, cc_parent.ActualHeight);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 创建条形码
        /// </summary>
        /// <param name="_barCodeModel"></param>
        private void SetImportBarCode(BarCodeModel _barCodeModel)
        {
            // Forwards to GetBarCode, which regenerates the image in place.
            GetBarCode(_barCodeModel);
        }

        private void GetBarCode(BarCodeModel barCodeModel)
        {
            if (barCodeModel != null)
            {
                CreateBarCodeHelper createBarCodeHelper = new CreateBarCodeHelper();
                BitmapImage bi3 = createBarCodeHelper.CreaterBarCode2(barCodeModel);
                // A null result from CreaterBarCode2 is replaced by the invalid.png resource, and
                // the model is flagged through isColName.
                if (bi3 == null)
                {
                    BitmapImage bi3_defalt = new BitmapImage();
                    bi3_defalt.BeginInit(); //开始初始化：
                    bi3_defalt.UriSource = new Uri("pack://application:,,,/Image/invalid.png");
                    bi3_defalt.EndInit(); //结束初始化：
                    bi3 = bi3_defalt;
                    barCodeModel.isColName = true;
                }

                Grid gridRoot = grid_view.Children[0] as Grid;
                // Finds the image by the saved control name; the caption beside it gets the new
                // content as both its text and its tag.
                Image img = gridRoot.FindName(barCodeModel.PreImageName) as Image;
                img.Source = bi3;
                Grid grid_parent = img.Parent as Grid;
                foreach (UIElement item in grid_parent.Children)
                {
                    if (item is TextBlock)
                    {
                        TextBlock tb = item as TextBlock;
                        if (tb != null)
                        {
                            tb.Text = barCodeModel.Content;
                            tb.Tag = barCodeModel.Content;
                        }
                    }
                }
            }
        }

        #region 生成二维码
        private void SetQRCode(string text, string version, string check, double rotate, bool isColHeader, string colName, bool isAgin, string oldName, double left, double top, double ccWidth, double ccHeight)
        {
            // Packs the arguments into a QRCodeModel; GetQRCode does the drawing.
            QRCodeModel qrCodeModel = new QRCodeModel();
            qrCodeModel.Content = text;
            qrCodeModel.BarType = version; //版本
            qrCodeModel.CheckType = check;//校验码级别
            qrCodeModel.Rotate = rotate; //旋转角度
            qrCodeModel.isColName = isColHeader;//文本选项
            qrCodeModel.colName = colName;//列名/未选
            qrCodeModel.left = left;
            qrCodeModel.top = top;
            qrCodeModel.IsAgain = isAgin;//是否在重新生成
            qrCodeModel.PreImageName = oldName;
            qrCodeModel.Wlength = ccWidth;
            qrCodeModel.Elength = ccHeight;

            GetQRCode(qrCodeModel);
        }
        private void GetQRCode(QRCodeModel qRCodeModel)
        {
            if (qRCodeModel != null)
            {
                // Marks the design as edited in the shared Global state.
                Global.isEdit = true;//编辑成功
                CreateQRCodeHelper createQRCodeHelper = new CreateQRCodeHelper();

                // Generated at 200 by 200 pixels; the Fill stretch on the image scales it to the
                // container.
                BitmapImage bi3 = createQRCodeHelper.Create2DCode(qRCodeModel.Content, qRCodeModel.BarType, qRCodeModel.CheckType, 200, 200);
                // A null result is replaced by the invalid.png resource, and the model is flagged
                // through isColName.
                if (bi3 == null)
                {
                    BitmapImage bi3_defalt = new BitmapImage();
                    bi3_defalt.BeginInit(); //开始初始化：
                    bi3_defalt.UriSource = new Uri("pack://application:,,,/Image/invalid.png");
                    bi3_defalt.EndInit(); //结束初始化：
                    bi3 = bi3_defalt;
                    qRCodeModel.isColName = true;
                }
                if (bi3 != null)
                {
                    Grid gridRoot = grid_view.Children[0] as Grid;
                    // The image is found by its saved control name and its Source replaced.
                    Image img = gridRoot.FindName(qRCodeModel.PreImageName) as Image;
                    img.Source = bi3;
                }

            }

        }
        #endregion


    }
}
