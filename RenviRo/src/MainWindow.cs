/*
 * Creates, opens and saves label layouts, and handles mouse input on the design surface.
 * UC_NewLable_TransfEvent is the entry point from the new-label dialog: by CreateType it either
 * hides the dialog, builds a new tab with a nested grid tree (GridP, preview, a dashed outline and
 * rectangleGrid, printGrid) sized in millimetres through DPI, or loads a layout from a downloaded
 * JSON file or an encoded local file through SetJsonToControl. Panels get timestamped names
 * registered in WPF name scopes, and Grid_SizeChanged walks the same parent chain back up. Saving
 * runs SetControlSaveJson, StringAndBinaryHelper.Encoded and SaveFile, and the tab's Tag keeps the
 * file path for later in-place saves. Shared fields such as isHorizontal, PaperMargin, dBlankPX,
 * FontSizeScale and the selection names link these handlers.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using System.Net;
using TorveRex;
using System.Windows.Resources;
using System.Windows.Documents.Serialization;
using System.Windows.Markup;
using RenviRo.Tools;
using System.Windows.Xps;
using System.Data;
using RenviRo.UserControlDemo;
using System.Xml.Serialization;
using Microsoft.Win32;
using TabControlWithClose;
using System.Drawing.Printing;
using System.Windows.Interop;
using Newtonsoft.Json;
using ImageMagick;
using Newtonsoft.Json.Linq;
using ICSharpCode.SharpZipLib.Zip;
using System.Printing;

namespace RenviRo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Handles the result of the new-label dialog. "0" only closes the dialog, "1" builds a
        /// fresh layout tab, and "2" or "4" load an existing layout. Unless the image step in the
        /// "1" branch returns early, printer settings are then refreshed for every type.
        /// </summary>
        private void UC_NewLable_TransfEvent(NewLableModel newLableModel)
        {
            if (newLableModel != null)
            {
                if (newLableModel.CreateType == "0")  //新建布局
                {
                    grid_newLabel.Visibility = Visibility.Collapsed;                                       
                }
                else if (newLableModel.CreateType == "1")  //另存为新建布局
                {
                    // Drops any imported data table, data set and import dictionary before the new
                    // layout is built, so the new tab does not reuse bindings from the previous
                    // layout.
                    SetImportLayout();

                    LableLenth.Value = lableDic[cb_lableWidth.SelectedValue.ToString()];
                    UCTabItemWithClose tabItem = new UCTabItemWithClose();
                    // The header number follows the current tab count: with two tabs already open,
                    // the new one is titled 布局3.
                    tabItem.Header = string.Format("布局{0}", tabControl_1.Items.Count + 1);
                    tabItem.Margin = new Thickness(0, 0, 1, 0);
                    tabItem.Height = 28;
                    tabItem.TransfEvent += Item_TransfEvent;

                    // A timestamp down to ten-thousandths of a second gives each control created
                    // here a distinct name suffix. RegisterName throws if a name is already
                    // registered in the same scope.
                    var date = DateTime.Now.ToString("yyyyMMddHHmmssffff"); ;
                    var u = new UC_AddLable { Name = "addLable" + date, Margin = new Thickness(-3), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
                    u.TransfEventClearCheck += AddLable_TransfEventClearCheck;
                    tabItem.Content = u;
                    tabControl_1.Items.Add(tabItem);
                    tabControl_1.SelectedItem = tabItem;

                    tabControl_1.RegisterName(u.Name, u);
                    // These lines reach the inner grid of UC_AddLable by child position. They rely
                    // on its content being a Grid whose first child is a Grid, whose first child
                    // is a ScrollViewer that hosts a Grid.
                    Grid userControlGrid = u.Content as Grid;
                    Grid gridPanel = userControlGrid.Children[0] as Grid;
                    ScrollViewer sv = gridPanel.Children[0] as ScrollViewer;
                    Grid svGrid = sv.Content as Grid;

                    Grid GridP = new Grid { Name = "printP" + date, Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#aaaab1")), HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
                    // Clicks on the grey area around the label clear the selection, and Ctrl plus
                    // the wheel zooms the view.
                    GridP.PreviewMouseLeftButtonDown += GridContent_PreviewMouseLeftButtonDown;
                    GridP.MouseWheel += GridP_MouseWheel;
                    svGrid.Children.Add(GridP);
                    svGrid.RegisterName(GridP.Name, GridP);

                    string lableName = cb_lableWidth.SelectedValue.ToString();
                    // The label width is the text before the first 'm' of the selected entry, so
                    // an entry such as "50mm" gives 50.
                    double lableWidth = double.Parse(lableName.Split('m')[0]);
                    double lableHeigth = double.Parse(LableLenth.Value.ToString());
                    DPI dpi = new DPI();
                    double printGridWidth = dpi.GetMmToPx(lableWidth);
                    double printGridHeigth = dpi.GetMmToPx(lableHeigth);

                    // Thermal mode uses the dialog's own dimensions with width and height swapped:
                    // the grid's height comes from LableWidth plus one pixel, and its width from
                    // LableHeigth. Margins and blank space are zero.
                    if (newLableModel.SupportHeatSensitive)
                    {
                        btn_Attribute.Visibility = Visibility.Visible;
                        PaperMargin = 0;
                        num_Blank.Value = 0;
                        dBlankPX = 0;

                        printGridHeigth = dpi.GetMmToPx(newLableModel.LableWidth) + 1;
                        printGridWidth = dpi.GetMmToPx(newLableModel.LableHeigth);
                        LableLenth.IsEnabled = true;
                        cb_FixedLength.IsChecked = true;
                        cb_FontSize.SelectedItem = "22";

                        // Only the right-hand panel stays visible, and it is stretched over all
                        // three columns. The else branch restores the three-column layout.
                        g_Left.Visibility = Visibility.Collapsed;
                        g_Center.Visibility = Visibility.Collapsed;
                        Grid.SetColumnSpan(g_Right, 3);
                        Grid.SetColumn(g_Right, 0);
                    }
                    else
                    {
                        btn_Attribute.Visibility = Visibility.Collapsed;
                        btn_SetBackground.Visibility = Visibility.Collapsed;

                        float dpi_x = dpi.Dpi_x;
                        num_Blank.Value = 2;
                        // Converts the blank space from millimetres to pixels as mm × dpi / 25.4.
                        // At 96 dpi the 2 mm default gives about 7.56 px.
                        dBlankPX = (double)((num_Blank.Value) * dpi_x / 25.4);

                        string lableName2 = cb_lableWidth.SelectedValue.ToString();
                        Tools.PaperMarginsHelper paperMarginsHelper = new Tools.PaperMarginsHelper();
                        PaperMargin = paperMarginsHelper.GetPaperMargin(lableName2, HEP);

                        g_Left.Visibility = Visibility.Visible;
                        g_Center.Visibility = Visibility.Visible;
                        Grid.SetColumnSpan(g_Right, 1);
                        Grid.SetColumn(g_Right, 2);
                    }

                    // The printable grid may grow to at most 1000 mm along its free direction.
                    double maxHeigth = dpi.GetMmToPx(1000);
                    //准备打印的Grid
                    Grid preview = new Grid { Name = "printPreview" + date, Background = Brushes.White, Margin = new Thickness(70, 70, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
                    GridP.Children.Add(preview);
                    GridP.RegisterName(preview.Name, preview);


                    // A dashed grey frame drawn 1 px outside rectangleGrid on each side. Its
                    // margins are the blank and paper margins minus one.
                    Rectangle back = new Rectangle
                    {
                        Name = "rec_" + date,
                        Margin = new Thickness(dBlankPX - 1, PaperMargin - 1, dBlankPX - 1, PaperMargin - 1),
                        Stroke = Brushes.Gray,
                        StrokeThickness = 1,
                        StrokeDashArray = new DoubleCollection() { 2 },
                        Width = double.NaN,
                        Height = double.NaN
                    };
                    preview.Children.Add(back);
                    preview.RegisterName(back.Name, back);

                    // This test reads the global printer model rather than newLableModel.
                    // isHorizontal is only ever set to true here, so in the other case it keeps
                    // whatever value it already had.
                    if (Global.printerInfoModel.supportHeatSensitive)
                    {
                        back.Visibility = Visibility.Collapsed;
                        isHorizontal = true;
                    }
                    else
                    {
                        back.Visibility = Visibility.Visible;
                    }

                    Grid rectangleGrid = new Grid { Name = "gridRec_" + date, Margin = new Thickness(dBlankPX, PaperMargin, dBlankPX, PaperMargin), Background = Brushes.White, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
                    preview.Children.Add(rectangleGrid);
                    preview.RegisterName(rectangleGrid.Name, rectangleGrid);

                    // This name uses a timestamp with only seconds, unlike the other names built
                    // from date.
                    string gridName = "grid_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                    Grid printGrid = new Grid { Name = gridName, Background = Brushes.White, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
                    printGrid.SnapsToDevicePixels = true;
                    printGrid.PreviewMouseLeftButtonDown += Grid_PreviewMouseLeftButtonDown;
                    printGrid.SizeChanged += Grid_SizeChanged;
                    printGrid.ContextMenu = (ContextMenu)FindResource("ContextMenuGrid");
                    rectangleGrid.Children.Add(printGrid);
                    rectangleGrid.RegisterName(printGrid.Name, printGrid);

                    // Portrait orientation: the width is fixed to the paper width minus the two
                    // paper margins, and the height grows with content from the label length up to
                    // the 1000 mm cap. Paper margins go left and right, blank space goes top and
                    // bottom.
                    if (!isHorizontal)
                    {
                        printGrid.Width = printGridWidth - PaperMargin * 2;
                        printGrid.Height = Double.NaN;
                        printGrid.MinHeight = printGridHeigth;
                        printGrid.MaxHeight = maxHeigth;

                        back.Margin = new Thickness(PaperMargin - 1, dBlankPX - 1, PaperMargin - 1, dBlankPX - 1);
                        // The frame is 2 px wider than the printable grid, one pixel on each side,
                        // so it encloses the grid.
                        back.Width = printGridWidth - PaperMargin * 2 + 2;
                        back.Height = Double.NaN;
                        back.MaxHeight = maxHeigth;

                        rectangleGrid.Margin = new Thickness(PaperMargin, dBlankPX, PaperMargin, dBlankPX);
                        rectangleGrid.Width = printGridWidth - PaperMargin * 2;
                        rectangleGrid.Height = Double.NaN;
                        rectangleGrid.MaxHeight = maxHeigth;

                        preview.Width = printGridWidth;
                        preview.Height = Double.NaN;
                        // The font scale divides the label-length pixels by eight times the
                        // printer's paper width.
                        FontSizeScale = printGridHeigth / (Global.printerInfoModel.PaperWidth * 8);
                    }
                    else
                    {
                        // Landscape orientation swaps the roles: the height is fixed to the paper
                        // width minus the margins, and the width grows from the label length up to
                        // the cap.
                        printGrid.Height = printGridWidth - PaperMargin * 2;
                        printGrid.Width = Double.NaN;
                        printGrid.MinWidth = printGridHeigth;
                        printGrid.MaxWidth = maxHeigth;

                        back.Height = printGridWidth - PaperMargin * 2 + 2;
                        back.Width = Double.NaN;
                        back.MaxWidth = maxHeigth;

                        rectangleGrid.Height = printGridWidth - PaperMargin * 2;
                        rectangleGrid.Width = Double.NaN;
                        rectangleGrid.MaxWidth = maxHeigth;

                        preview.Height = printGridWidth;
                        preview.Width = Double.NaN;
                        FontSizeScale = printGridHeigth / (Global.printerInfoModel.PaperWidth * 8);
                    }
                    Global.FontSizeScale = FontSizeScale;

                    // An optional background image fills the print grid. In portrait
                    // printGrid.Height is NaN, so the image height becomes NaN too and is left to
                    // layout.
                    if (!String.IsNullOrWhiteSpace(newLableModel.ImagePath))
                    {
                        try
                        {
                            BitmapImage bitmap = new BitmapImage();
                            bitmap.BeginInit();
                            bitmap.UriSource = new Uri(newLableModel.ImagePath);
                            bitmap.EndInit();

                            Image image = null;
                            image = new Image { Stretch = Stretch.Fill, Source = bitmap, HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch, Margin = new Thickness(1), SnapsToDevicePixels = false, Width = printGridHeigth - 2, Height = printGrid.Height - 2 };
                            // Disabled and placed at ZIndex -100, the image sits behind every
                            // label element and takes no input.
                            image.IsEnabled = false;
                            printGrid.Children.Add(image);
                            Panel.SetZIndex(image, -100);
                        }
                        catch (Exception ex)
                        {
                            string exMsg = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                            ExceptionClass.WriteException(exMsg);
                            // Returning here skips hiding the dialog and the printer setup below,
                            // so a bad image path leaves the dialog open.
                            return;
                        }                        
                    }

                    // Apart from thermal printers, the scale is recomputed from the label length
                    // control instead of the paper width.
                    if (!Global.printerInfoModel.supportHeatSensitive)
                    {
                        FontSizeScale = printGridHeigth / (double.Parse(LableLenth.Value.ToString()) * 8);
                        Global.FontSizeScale = FontSizeScale;
                    }
                    grid_newLabel.Visibility = Visibility.Collapsed;
                }
                else if (newLableModel.CreateType == "2" || newLableModel.CreateType == "4")   //打开布局
                {
                    try
                    {
                        string filepath = newLableModel.FilePath;
                        string fileType = filepath.Substring(filepath.Length - 5, 5);

                        // Only the last five characters are compared, so a path shorter than five
                        // characters throws here. The catch below handles that.
                        if (filepath.Substring(filepath.Length - 5, 5).Equals(".json"))
                        {
                            // The download goes to a temporary file in the Template folder under
                            // the application directory. It is named after lableName when one is
                            // given, and the file is deleted once it has been read.
                            string tempPath = "123.json";
                            if (!String.IsNullOrWhiteSpace(newLableModel.lableName))
                            {
                                tempPath = newLableModel.lableName;
                            }
                            string cfgPath = AppDomain.CurrentDomain.BaseDirectory + "Template\\" + tempPath;
                            // GetWebJsonFile logs web errors instead of rethrowing them. If
                            // nothing was written, ReadAllText throws and the catch below reports
                            // the error.
                            GetWebJsonFile(filepath, cfgPath);

                            string fileString = File.ReadAllText(cfgPath, Encoding.UTF8);
                            if (!string.IsNullOrEmpty(fileString))
                            {
                                SetJsonToControl(fileString, "");
                            }
                            File.Delete(cfgPath);
                        }
                        else
                        {
                            // Any other file is read as bytes, converted to Base64 and passed to
                            // the helper's Decode, which turns it back into the layout JSON text.
                            StringAndBinaryHelper sb = new StringAndBinaryHelper();
                            byte[] binaryBuffer = sb.File2Bytes(filepath);
                            
                            string str = Convert.ToBase64String(binaryBuffer);
                            string e = sb.Decode(str);
                            GC.Collect();
                            
                            if (!string.IsNullOrEmpty(e))
                            {
                                // Only type "2" passes the file path along with the JSON. Type "4"
                                // loads the same content with an empty path.
                                if (newLableModel.CreateType == "4")
                                {
                                    SetJsonToControl(e, "");
                                }
                                else
                                {
                                    SetJsonToControl(e, filepath);
                                }
                                GC.Collect();
                            }
                        }
                        grid_newLabel.Visibility = Visibility.Collapsed;

                        // Runs after loading, so the imported data of the loaded layout is cleared
                        // again and the data table panel is hidden.
                        SetImportLayout();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                        string exMsg = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                        ExceptionClass.WriteException(exMsg);
                    }
                }

                // Reached by every create type, including "0", unless the image step returned
                // early.
                SetPrinter();

                // Print settings are hidden for thermal printers. The printer combo box is then
                // synced with the printer index stored in the global model.
                if (Global.printerInfoModel.supportHeatSensitive)
                {
                    MI_PrintSet.Visibility = Visibility.Collapsed;
                }
                else
                {
                    MI_PrintSet.Visibility = Visibility.Visible;
                }
                cb_LocalPrint.SelectedIndex = Global.printerInfoModel.checkPrinterIndex;

                GC.Collect();
            }
        }

        /// <summary>
        /// Releases imported data (DataTable, DataSet, import dictionary and its context menu
        /// entries). LayoutRoot is then stretched over three rows, taking the space of the hidden
        /// table grid and splitter gs_2.
        /// </summary>
        private void SetImportLayout()
        {
            if (dtSource != null)
            {
                dtSource.Clear();
                dtSource = null;
            }
            if (dsSource != null)
            {
                dsSource.Tables.Clear();
                dsSource = null;
            }
            if (importDic != null)
            {
                importDic.Clear();
                ClearContextMenu();
            }
            Grid.SetRowSpan(LayoutRoot, 3);
            grid_Table.Visibility = Visibility.Collapsed;
            gs_2.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Deselects every element on the current print grid. Rich text boxes get a 1 px border
        /// back, and text dock panels lose their highlight background.
        /// </summary>
        private void AddLable_TransfEventClearCheck()
        {
            Grid printGrid = GetPrintGrid();  //获取要打印的面板
            if (printGrid != null)
            {
                bool isClearDockPanel = false;   //区分富文本框或者表格，false应把富文本名置为空
                foreach (var item in printGrid.Children)
                {
                    if (item != null)
                    {
                        // IsSelected is an attached property, so it can be reset on any child,
                        // whatever its type.
                        Selector.SetIsSelected((DependencyObject)item, false);
                        if (item is RichTextBox)
                        {
                            RichTextBox rtr = item as RichTextBox;
                            rtr.BorderThickness = new Thickness(1);
                        }
                        else if (item is DockPanel)
                        {
                            DockPanel dp = item as DockPanel;
                            if (dp != null)
                            {
                                // The text box is expected as the first child of each DockPanel. A
                                // DockPanel with no children throws on this index.
                                RichTextBox rtr = dp.Children[0] as RichTextBox;
                                if (rtr != null)
                                {
                                    rtr.Background = Brushes.Transparent;
                                }
                                dp.Background = Brushes.Transparent;
                            }
                        }
                        else if (item is ContentControl)
                        {
                            ContentControl cc = item as ContentControl;
                            // If the grid holds a table control and the remembered text box name
                            // contains "tab", that name is kept so the table cell stays targeted.
                            // Otherwise it is cleared below.
                            if (cc.Name.Contains("cc_table") && checkRichTextBoxName != null && checkRichTextBoxName.Contains("tab"))
                            {
                                isClearDockPanel = true;
                            }
                        }
                    }
                }

                if (!isClearDockPanel)
                {
                    checkRichTextBoxName = "";
                }

                // The single-selection name is cleared, and the multi-selection list is emptied
                // and released.
                checkControlName = "";
                if (checkAllList != null)
                {
                    checkAllList.Clear();
                    checkAllList = null;
                }
            }
        }

        /// <summary>
        /// Zooms the label view in whole slider steps while Ctrl is held. Without Ctrl, the wheel
        /// is left to normal scrolling.
        /// </summary>
        private void GridP_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                return;
            }
            // The range check runs before the step is applied, so the value tested is the one
            // before this notch.
            if ((slider.Value < 0) || (slider.Value > 7))
            {
                return;
            }
            if (e.Delta == 0)
                return;
            // Each wheel event moves exactly one step, whatever its size: a Delta of 120 gives +1,
            // and a Delta of -240 gives -1.
            var wheel = e.Delta / Math.Abs(e.Delta);

            slider.Value += wheel;
            
            var value = slider.Value;
            // sliderDic maps each integer step to a scale factor. The same factor gives the
            // percentage text, so a factor of 1.5 shows "150%".
            double pa = this.sliderDic[Convert.ToInt32(value)];
            slider.Value = value;
            if (sliderDic != null)
            {
                string str = (sliderDic[Convert.ToInt32(value)] * 100).ToString() + "%";
                tb_slider.Text = str;
            }
            ScaleTransform st = new ScaleTransform()
            {
                ScaleX = pa,
                ScaleY = pa
            };
            SetPanelZoom(st);
        }

        /// <summary>
        /// 从URL地址下载JSON文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filePath"></param>
        private void GetWebJsonFile(string url, string filePath)
        {
            try
            {
                // Uses the current Windows credentials for both the proxy and the server, and asks
                // for no caching of the response.
                WebClient webClient = new WebClient();
                webClient.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
                webClient.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                webClient.Credentials = CredentialCache.DefaultCredentials;
                string url1 = GetRandomUri(url, "?");
                byte[] bufferData = webClient.DownloadData(url);
                // The bytes are decoded as UTF-8 and written with StreamWriter's default UTF-8
                // encoding, replacing any existing file. Only WebException is caught here, so file
                // errors reach the caller.
                string data = Encoding.UTF8.GetString(bufferData);
                using (StreamWriter writer = new StreamWriter(filePath))
                {
                    string str = writer.ToString();
                    writer.Write(data);
                    writer.Dispose();
                    writer.Close();
                }
            }
            catch (System.Net.WebException ex)
            {
                string exMsg = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                ExceptionClass.WriteException(exMsg);
            }
        }

        /// <summary>
        /// Appends a query parameter made of three random digits, from 000 to 999. For example,
        /// "a.json" with "?" becomes "a.json?random=042". The separator is passed in, so a URI that
        /// already has a query can use "&amp;".
        /// </summary>
        public string GetRandomUri(string uri, string ch)
        {
            Random ran = new Random();
            string randomStr = ran.Next(10).ToString() + ran.Next(10).ToString() + ran.Next(10).ToString();
            string reUri = uri + ch + "random=" + randomStr;
            return reUri;
        }

        private void Grid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 右键点在标签的元素上：其菜单各项可用；只有点在空白标签上时菜单只剩粘贴
            Grid printGrid = GetPrintGrid();
            Visual source = e.OriginalSource as Visual;
            // The menu becomes fully active only when the click hits something inside printGrid
            // other than the grid itself. A click on printGrid or outside it falls through to the
            // paste-only check below.
            if (printGrid != null && e.OriginalSource != printGrid && (source == null || printGrid.IsAncestorOf(source)))
            {
                // 右键同左键一样选中其下的元素(已选中的保持)，菜单各项作用于它
                DependencyObject hitObject = printGrid.InputHitTest(e.GetPosition(printGrid)) as DependencyObject;
                // 文本框里命中的是其文档内容(Run、Paragraph、FlowDocument)，沿逻辑树找到其 RichTextBox
                while (hitObject is ContentElement)
                    hitObject = LogicalTreeHelper.GetParent(hitObject);
                Visual hit = hitObject as Visual;
                // Finds the direct child of printGrid that contains the hit, since the hit may be
                // a nested part such as the TextBox inside a DockPanel.
                FrameworkElement element = hit == null ? null : printGrid.Children.OfType<FrameworkElement>().FirstOrDefault(c => c == hit || c.IsAncestorOf(hit));
                // An element that is already selected, alone or as part of a multi-selection, is
                // left as it is, so right-clicking inside a multi-selection keeps the whole group.
                if (element != null && element.Name != checkControlName && (checkAllList == null || !checkAllList.Contains(element.Name)))
                {
                    // Clears the old selection first, then reuses the left-click handlers, so a
                    // right-click selects exactly like a left-click.
                    GetClearSelect(printGrid);
                    if (element is DockPanel)
                    {
                        GridWords_MouseLeftButtonDown(element, e);
                    }
                    else if (element is ContentControl)
                    {
                        ContentControl_PreviewMouseLeftButtonDown(element, e);
                    }
                }
                SetContextMenuIsEnable();
                return;
            }
            bool isCopy = false;
            ContextMenu contextMenu = (ContextMenu)FindResource("ContextMenu");
            try
            {
                // Clipboard access can throw while another process holds the clipboard. Such
                // exceptions are ignored, and paste then stays disabled.
                IDataObject iData = System.Windows.Clipboard.GetDataObject();

                if (iData.GetDataPresent(DataFormats.Text))
                {
                    string s = (string)iData.GetData(DataFormats.UnicodeText);
                    if (s != null)
                    {
                        isCopy = true;
                    }
                }
                else if (iData.GetDataPresent(DataFormats.FileDrop))
                {
                    // A file drop counts as pasteable content; only its first entry is read.
                    string s = ((string[])iData.GetData(DataFormats.FileDrop)).GetValue(0).ToString();
                    isCopy = true;
                }
            }
            catch (Exception ex)
            {
               
            }
                      

            // Items whose header contains 粘贴 are enabled only when the clipboard holds text or
            // files. Every other item is disabled.
            foreach (MenuItem item in contextMenu.Items)
            {
                if (isCopy && item.Header.ToString().Contains("粘贴"))
                {
                    item.IsEnabled = true;
                }
                else
                    item.IsEnabled = false;
            }
        }

        /// <summary>
        /// 启用右键菜单的所有项
        /// </summary>
        private void SetContextMenuIsEnable()
        {
            ContextMenu cm1 = (ContextMenu)FindResource("ContextMenu");
            if (cm1 != null)
            {
                foreach (MenuItem item in cm1.Items)
                {
                    item.IsEnabled = true;
                }
            }        
        }

        /// <summary>
        /// 选项卡上的保存按钮点击
        /// </summary>
        /// <param name="isSave"></param>
        private void Item_TransfEvent(bool isSave)
        {
            // The undo and redo history is cleared whenever the tab raises this event, whether it
            // saves or not.
            CommandStack.UndoStack.Clear();
            CommandStack.RedoStack.Clear();

            if (isSave == true)
            {
                UCTabItemWithClose utiwc = (UCTabItemWithClose)tabControl_1.SelectedItem;
                string fileName = "";
                if (utiwc != null)
                {
                    fileName = utiwc.Header.ToString();
                }

                // The layout is serialised to JSON and encoded with the same helper whose Decode
                // reads .lbl files when a layout is opened.
                var fileString = SetControlSaveJson();

                StringAndBinaryHelper sb = new StringAndBinaryHelper();
                var str = sb.Encoded(fileString);
                GC.Collect();

                // The dialog proposes the tab header as file name and the desktop as folder, and
                // only offers .lbl files.
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.FileName = fileName;
                dialog.DefaultExt = ".lbl";
                dialog.Filter = "RenviRo File (.lbl)|*.lbl";

                string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
                dialog.InitialDirectory = folderPath;

                bool? result = dialog.ShowDialog();
                if (result == true)
                {
                    try
                    {
                        SaveFile(str, dialog.FileName);
                        Global.isEdit = false;
                        // Storing the chosen path in the tab's Tag lets btn_Save_Click later save
                        // to the same file without asking.
                        utiwc.Tag = dialog.FileName;
                        MessageBox.Show("文件保存成功");
                    }
                    catch (Exception ex)
                    {
                        string exMsg = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                        ExceptionClass.WriteException(exMsg);
                    }
                }
            }
            else
            {
                // When the tab is not saved, imported data is released instead.
                SetImportLayout();
            }
            // The edit flag is reset at the end whether the user saved, cancelled or hit an error.
            Global.isEdit = false;
        }

        private void GridContent_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid printGrid = GetPrintGrid();//获取要打印的面板
            if (printGrid != null)
            {
                GetClearSelect(printGrid);  
            }
        }

        /// <summary>
        /// Reports the label length and keeps the far corner in view while the print grid resizes.
        /// The length axis is width in landscape and height in portrait.
        /// </summary>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Grid g = sender as Grid;
            double lenthMm = 0d;
            if (isHorizontal)
            {
                lenthMm = g.ActualWidth;
            }
            else
            {
                lenthMm = g.ActualHeight;
            }
            DPI dpi = new DPI();
            float dpi_x = dpi.Dpi_x;
            double mm = (lenthMm) / dpi_x * 25.4;

            // Walks up the tree built in UC_NewLable_TransfEvent: rectangleGrid, preview, GridP,
            // the user control's inner grid, then the ScrollViewer.
            Grid g1 = g.Parent as Grid;
            Grid g2 = g1.Parent as Grid;
            if (isHorizontal)
            {
                // The reported length uses the preview grid's size, which includes the paper
                // margins or blank space around the print grid.
                lenthMm = dpi.GetPxToMm(g2.ActualWidth);
            }
            else
            {
                lenthMm = dpi.GetPxToMm(g2.ActualHeight);
            }
            LableLenth.Value = lenthMm;

            Grid g3 = g2.Parent as Grid;
            Grid g4 = g3.Parent as Grid;
            ScrollViewer sv = g4.Parent as ScrollViewer;
            // Scrolls so the grid's far edge stays about 100 px inside the tab. For example, a 900
            // px wide grid in a 700 px tab scrolls to 300.
            sv.ScrollToHorizontalOffset(g.ActualWidth - this.tabControl_1.ActualWidth + 100);
            sv.ScrollToVerticalOffset(g.ActualHeight - this.tabControl_1.ActualHeight + 100);
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only single clicks clear the selection. Double clicks pass through to the elements
            // under the pointer.
            if (e.ClickCount == 1)
            {
                Grid printGrid = GetPrintGrid();//获取要打印的面板
                if (printGrid != null)
                {
                    GetClearSelect(printGrid);
                }
            }
        }

        /// <summary>
        /// Saves in place when the selected tab's Tag already holds a target, and otherwise falls
        /// back to SaveAs. With no tab selected nothing happens.
        /// </summary>
        private void btn_Save_Click(object sender, RoutedEventArgs e)
        {
            UCTabItemWithClose utiwc = (UCTabItemWithClose)tabControl_1.SelectedItem;
            bool isHave = false;
            if (utiwc != null)
            {
                if (utiwc.Tag != null)
                    isHave = true;
            }
            else
                return;

            if (isHave)
            {
                try
                {
                    var fileString = SetControlSaveJson();
                    StringAndBinaryHelper sb = new StringAndBinaryHelper();
                    var str = sb.Encoded(fileString);
                    GC.Collect();
                    // Uses the same encoding steps as the save dialog path, but writes to the
                    // stored path without asking.
                    SaveFile(str, utiwc.Tag.ToString());
                    Global.isEdit = false;
                    MessageBox.Show("文件保存成功");
                }
                catch (Exception ex)
                {
                    string exMsg = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                    ExceptionClass.WriteException(exMsg);
                }
            }
            else
            {
                SaveAs();
            }
        }

        /// <summary>
        /// Writes the grid inside the selected tab's ScrollViewer as XAML to UI.xml in the current
        /// working directory, overwriting it. Then it sets the tab's Tag to "save".
        /// </summary>
        private void SaveUIConfig()
        {
            #region 保存整个页面布局
            UCTabItemWithClose utiwc = (UCTabItemWithClose)tabControl_1.SelectedItem;
            if (utiwc != null)
            {
                ScrollViewer sv = (ScrollViewer)utiwc.Content;
                Grid g = (Grid)sv.Content;
                using (FileStream fs = new FileStream("UI.xml", FileMode.Create))
                {
                    XamlWriter.Save(g, fs);
                    MessageBox.Show("数据已保存");
                }
                utiwc.Tag = "save";
            }
            #endregion
        }
    }
}
