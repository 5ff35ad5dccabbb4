/*
 * Turns a saved label description into an editable design tab, and adds helpers to save a control
 * as a PNG, zoom the page and read an image file as Base64. SetJsonToControl passes the JSON to
 * ControlToJsonHelper and hands the page model, element list and table list to ShowDemo. ShowDemo
 * first calls SetNew, which builds and selects a new tab holding a gray backdrop, a white page, a
 * dashed printable-area outline and a content grid. It then sends each saved element to a builder
 * such as SetWord by its Type string, and the builders add controls to the grid that GetPrintGrid
 * returns. SetNew writes window state (PaperMargin, dBlankPX, isHorizontal, FontSizeScale and
 * Global.printerInfoModel), and the builders read it when they turn saved coordinates and font
 * sizes into on-screen values.
 */
using BarcodeLib;
using Newtonsoft.Json;
using Microsoft.Win32;
using TorveRex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RenviRo.Tools;
using System.Windows.Input;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Xceed.Wpf.Toolkit.Primitives;
using ZXing;

namespace RenviRo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 将控件保存为图片
        /// <summary>
        /// Renders the element into a premultiplied BGRA bitmap at 96 DPI and writes it as a
        /// single-frame PNG, creating the file or overwriting it. The element must already be laid
        /// out, because its ActualWidth and ActualHeight set the bitmap size.
        /// </summary>
        private void SaveToImage(System.Windows.FrameworkElement ui, string fileName)
        {
            FileStream fs = new FileStream(fileName, FileMode.Create);
            // At 96 DPI one device-independent unit is one pixel. The int cast drops fractions and
            // two pixels are added, so an element 200.6 wide gives a 202-pixel-wide bitmap.
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)ui.ActualWidth + 2, (int)ui.ActualHeight + 2, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(ui);
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmp));
            encoder.Save(fs);
            fs.Close();
        }
        #endregion

        #region 设置缩放比例
        /// <summary>
        /// Applies a uniform scale of Multiple on both axes, with no offset, as the print grid's
        /// RenderTransform. A value of 1.5 shows the page at 150%. RenderTransform does not change
        /// layout, so surrounding controls do not reflow. Each call replaces the earlier transform
        /// rather than combining with it.
        /// </summary>
        private void SetMatrix2(double Multiple)
        {
            // The grid is looked up on the calling thread. Only the transform assignment is
            // marshalled to the UI thread, and Invoke waits for it to finish.
            var gridPrint = GetPrintGrid();
            this.Dispatcher.Invoke(new Action(() =>
            {
                MatrixTransform myMatrixTransform = new MatrixTransform();
                Matrix myMatrix = new Matrix(Multiple, 0, 0, Multiple, 0, 0);
                myMatrixTransform.Matrix = myMatrix;
                gridPrint.RenderTransform = myMatrixTransform;
            }));

        }
        #endregion

        #region 图片=>字符串
        /// <summary>
        /// Reads the whole file into memory and returns it as Base64. Any failure, such as a
        /// missing or locked file, returns null, so callers must handle null.
        /// </summary>
        protected string ImgToBase64String(string Imagefilename)
        {
            try
            {
                BinaryReader br = new BinaryReader(File.Open(Imagefilename, FileMode.Open));
                FileInfo fi = new FileInfo(Imagefilename);
                byte[] bytes = br.ReadBytes((int)fi.Length);
                br.Close();
                return Convert.ToBase64String(bytes);
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region 解析json
        private void SetJsonToControl(string jsonStr, string filePath)
        {
            // A null string, or a null result from the helper, does nothing and creates no tab.
            // filePath is passed on so the new tab can show the file name and keep the path.
            if (jsonStr != null)
            {
                var ctrjModel = ControlToJsonHelper.SetJsonToControl(jsonStr);
                if (ctrjModel != null)
                {
                    ShowDemo(ctrjModel.jsonPageModel, ctrjModel.jdmList, ctrjModel.jtList, filePath);
                }
            }
        }
        #endregion

        #region 根据json模型显示界面
        /// <summary>
        /// 根据json模型显示界面
        /// </summary>
        /// <param name="jsonPageModel"></param>
        /// <param name="jdmList"></param>
        private void ShowDemo(JsonPageModel jsonPageModel, List<JsonDemoModel> jdmList, List<JsonTableModel> jtList, string filePath, bool isParse = false)
        {
            // Stays 0 when there is no page model, so elements are then placed without a
            // page-margin offset.
            double pageMargins = 0;
            if (jsonPageModel != null)
            {
                DPI dpi = new DPI();
                // The two orientations swap the axes. On a horizontal label the top padding is the
                // paper margin and the right padding is the blank gap between labels; on a
                // vertical label it is the reverse. The gap is shown in num_Blank in millimetres,
                // rounded to a whole number by Convert.ToInt32.
                if (jsonPageModel.LableDirection.Equals("horizontal"))
                {
                    pageMargins = jsonPageModel.Padding_top;
                    num_Blank.Value = Convert.ToInt32(dpi.GetPxToMm(jsonPageModel.Padding_right));     //纸间距
                }
                else
                {
                    pageMargins = jsonPageModel.Padding_right;
                    num_Blank.Value = Convert.ToInt32(dpi.GetPxToMm(jsonPageModel.Padding_top));     //纸间距
                }
                // SetNew may overwrite PaperMargin: it sets 0 for heat-sensitive paper and
                // otherwise recomputes it from the width. The local pageMargins keeps the saved
                // padding, and that is what element positions are corrected by.
                PaperMargin = pageMargins;
                SetNew(jsonPageModel, filePath);
                Global.backGridImagePath = "";
                // 新选项卡先排版，元素按标签的实际大小生成
                UpdateLayout();
            }
            // Elements are built even when the page model is null; they then go into whichever
            // grid GetPrintGrid returns.
            if (jdmList != null && jdmList.Count > 0)
            {
                Grid elementGrid = GetPrintGrid();
                foreach (var item in jdmList)
                {
                    // 只放置本次生成的元素，并按保存的层次(index)排列
                    checkControlName = "";
                    // Children.Add appends, so a control added by a builder lands at index
                    // childCount. Example: with 3 children, a text element whose saved Index is 5
                    // makes Children[3] get ZIndex 5. If a builder adds nothing, as with an
                    // unknown Type or a table with an empty table list, no z-index is set.
                    int childCount = elementGrid.Children.Count;
                    //文字
                    if (item.Type.Equals("text") || item.Type.Equals("timeStamp"))
                    {
                        SetWord(item, item.Type, isParse, pageMargins);
                    }
                    //图片
                    if (item.Type.Equals("QRCode") || item.Type.Equals("photo") || item.Type.Equals("facial"))
                    {
                        SetAllImage(item, isParse, pageMargins);
                    }
                    //条形码
                    if (item.Type.Equals("barCode"))
                    {
                        SetNewBarCode(item, isParse, pageMargins);
                    }
                    //表格
                    if (item.Type.Equals("table"))
                    {
                        // Tables are built only when the table list has entries. The builder gets
                        // the whole list and an offset of 0 instead of pageMargins.
                        if (jtList != null && jtList.Count > 0)
                        {
                            var jtItem = jtList[jtList.Count - 1];
                            SetTableByJson(item, jtList, isParse, 0);
                        }
                    }
                    //直线
                    if (item.Type.Equals("line"))
                    {
                        SetLine(item, isParse, pageMargins);
                    }
                    //形状
                    if (item.Type.Equals("shape"))
                    {
                        SetShape(item, isParse, pageMargins);
                    }
                    if (elementGrid.Children.Count > childCount)
                    {
                        Panel.SetZIndex(elementGrid.Children[childCount], item.Index);
                    }
                }
            }
            // A normal load leaves the document marked as unedited. A paste (isParse) leaves the
            // edit flag as it was.
            if (!isParse)
            {
                Global.isEdit = false;
            }
            // Each builder pushes an Add command, and these are discarded here for a full page
            // load. Pasting elements without a page model keeps the undo history.
            if (jsonPageModel != null)
            {
                // 打开的标签从头记录撤销
                CommandStack.UndoStack.Clear();
                CommandStack.RedoStack.Clear();
            }
        }
        #endregion

        #region 设置纸张
        /// <summary>
        /// Creates and selects a new closable tab containing the page visuals. It sets paper mode,
        /// margins, orientation and font scale, which later element builders depend on.
        /// </summary>
        private void SetNew(JsonPageModel jsonPageModel, string filePath)
        {
            // The combo box is matched by the font size written as a string.
            cb_FontSize.SelectedItem = jsonPageModel.FontSize.ToString();
            //生成标签
            TabControlWithClose.UCTabItemWithClose Item = new TabControlWithClose.UCTabItemWithClose();
            // A tab opened from a file shows the file name without extension and keeps the full
            // path in Tag. An unsaved layout gets a numbered header: with 2 tabs open it becomes
            // 布局3.
            if (!string.IsNullOrEmpty(filePath))
            {
                string index = Path.GetFileNameWithoutExtension(filePath);
                Item.Header = index;
                Item.Tag = filePath;
            }
            else
                Item.Header = string.Format("布局{0}", tabControl_1.Items.Count + 1);
            Item.Margin = new Thickness(0, 0, 1, 0);
            Item.Height = 28;
            //TabControl功能：点击关闭十字时，发生的自定义事件
            Item.TransfEvent += new TabControlWithClose.UCTabItemWithClose.TransfDelegate(Item_TransfEvent);
            // The timestamp goes down to ten-thousandths of a second and makes the registered
            // names distinct. RegisterName throws if a name is already registered in the same name
            // scope.
            string timeID = System.DateTime.Now.ToString("yyyyMMddHHmmssffff");
            UserControlDemo.UC_AddLable addLable = new UserControlDemo.UC_AddLable() { Name = "addLable" + timeID, Margin = new Thickness(-3), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
            addLable.TransfEventClearCheck += AddLable_TransfEventClearCheck;
            Item.Content = addLable;
            tabControl_1.Items.Add(Item);
            tabControl_1.SelectedItem = Item;
            tabControl_1.RegisterName(addLable.Name, addLable);
            // Walks the fixed layout of UC_AddLable: content Grid, then its first child Grid, then
            // that grid's first ScrollViewer, then the scroll content Grid. If that structure
            // changes, the as-casts return null and the following lines throw.
            var grid = addLable.Content as Grid;
            var gridUC = grid.Children[0] as Grid;
            var sv = gridUC.Children[0] as ScrollViewer;
            var gridBG = sv.Content as Grid;
            // Gray backdrop that fills the scroll area and holds the white page. It handles
            // mouse-down and wheel events for the whole tab.
            Grid gridP = new Grid() { Name = "printP" + timeID, Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#aaaab1")), HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch };
            gridP.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(GridContent_PreviewMouseLeftButtonDown);
            gridP.MouseWheel += new MouseWheelEventHandler(GridP_MouseWheel);
            gridBG.Children.Add(gridP);
            gridBG.RegisterName(gridP.Name, gridP);

            // The width item has the form "50mm", and Split('m')[0] leaves "50". double.Parse
            // throws if the text before the first 'm' is not a number.
            var lableWidth = cb_lableWidth.SelectedValue.ToString();
            double pageWidth = double.Parse(lableWidth.Split('m')[0]); //纸宽
            double height = double.Parse(LableLenth.Value.ToString()); //纸高

            DPI dpi = new DPI();

            // The flag is a string and must be exactly "true". Heat-sensitive paper has no margin
            // and no blank gap, an editable length and only the right panel visible across all
            // three columns. Its paper size (converted from pixels to mm), direction and spacing
            // go into the global printer model.
            if (jsonPageModel.SupportHeatSensitive.Equals("true"))
            {
                btn_Attribute.Visibility = Visibility.Visible;
                PaperMargin = 0;
                num_Blank.Value = 0;
                dBlankPX = 0;
                LableLenth.IsEnabled = true;
                g_Left.Visibility = Visibility.Collapsed;
                g_Center.Visibility = Visibility.Collapsed;
                Grid.SetColumnSpan(g_Right, 3);
                Grid.SetColumn(g_Right, 0);

                Global.printerInfoModel.supportHeatSensitive = true;
                Global.printerInfoModel.PaperWidth = dpi.GetPxToMm(jsonPageModel.Width);
                Global.printerInfoModel.PaperHeight = dpi.GetPxToMm(jsonPageModel.Height);
                Global.printerInfoModel.PrintDirection = Convert.ToInt32(jsonPageModel.PrintDirection);
                Global.printerInfoModel.PaperSpacing = Convert.ToInt32(jsonPageModel.PaperType);
            }
            else
            {
                // Fixed-width labels lock the length. The width box is set to whichever page side
                // runs across the label, in mm rounded to one decimal: 49.96 rounds to 50 and
                // becomes "50mm".
                btn_Attribute.Visibility = Visibility.Collapsed;
                LableLenth.IsEnabled = false;
                Global.printerInfoModel.supportHeatSensitive = false;
                if (jsonPageModel.LableDirection == "vertical")
                {
                    double templeWidth = dpi.GetPxToMm(jsonPageModel.Width);
                    double tempWidth = Math.Round(templeWidth, 1);
                    cb_lableWidth.SelectedValue = tempWidth + "mm";
                }
                else if (jsonPageModel.LableDirection == "horizontal")
                {
                    double templeWidth = dpi.GetPxToMm(jsonPageModel.Height);
                    double tempWidth = Math.Round(templeWidth, 1);
                    cb_lableWidth.SelectedValue = tempWidth + "mm";
                }

                PaperMarginsHelper paperMargins = new PaperMarginsHelper();
                // The margin comes from the newly selected width and HEP, replacing the value
                // ShowDemo set. pageWidth is read again because the selection may have just
                // changed.
                PaperMargin = paperMargins.GetPaperMargin(cb_lableWidth.SelectedValue.ToString(), HEP);
                pageWidth = double.Parse(cb_lableWidth.SelectedValue.ToString().Split('m')[0]);
                g_Left.Visibility = Visibility.Visible;
                g_Center.Visibility = Visibility.Visible;
                Grid.SetColumnSpan(g_Right, 1);
                Grid.SetColumn(g_Right, 2);
            }
            // 1000 mm converted to pixels. It caps the MaxHeight or MaxWidth of the grids along
            // the direction in which the content can grow.
            double tempPrintSize = dpi.GetMmToPx(1000);
            // White page sheet, inset 70 units from the top-left of the gray backdrop.
            Grid gridPrintSize = new Grid() { Name = "printPreview" + timeID, Background = Brushes.White, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalAlignment = System.Windows.VerticalAlignment.Top, Margin = new Thickness(70, 70, 0, 0) };
            gridP.Children.Add(gridPrintSize);
            gridP.RegisterName(gridPrintSize.Name, gridPrintSize);

            // Dashed outline one unit outside the printable area. Its margins are one less than
            // gridRec's and its size is two more, so it frames gridRec exactly. It is hidden for
            // heat-sensitive paper, which has no margins.
            System.Windows.Shapes.Rectangle rec = new System.Windows.Shapes.Rectangle() { Name = "rec_" + timeID, Margin = new Thickness(dBlankPX - 1, PaperMargin - 1, dBlankPX - 1, PaperMargin - 1), Stroke = Brushes.Gray, StrokeThickness = 1, StrokeDashArray = new DoubleCollection { 2 }, Width = double.NaN, Height = double.NaN };
            gridPrintSize.Children.Add(rec);
            gridPrintSize.RegisterName(rec.Name, rec);
            if (Global.printerInfoModel.supportHeatSensitive)
            {
                rec.Visibility = Visibility.Collapsed;
            }
            else
            {
                rec.Visibility = Visibility.Visible;
            }
            // These margins match horizontal labels (blank gap left and right, paper margin top
            // and bottom). The vertical branch below swaps them.
            Grid gridRec = new Grid() { Name = "gridRec_" + timeID, Margin = new Thickness(dBlankPX, PaperMargin, dBlankPX, PaperMargin), Background = Brushes.White, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalAlignment = System.Windows.VerticalAlignment.Top };
            gridPrintSize.Children.Add(gridRec);
            gridPrintSize.RegisterName(gridRec.Name, gridRec);

            #region 添加内容grid
            //添加内容grid
            var NameT = "grid_" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
            // The name uses second precision only, unlike the ten-thousandth timeID used for the
            // other grids.
            Grid printConter = new Grid()
            {
                Name = NameT,
                Background = Brushes.White,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top
            };
            printConter.SnapsToDevicePixels = false;
            printConter.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Grid_PreviewMouseLeftButtonDown);
            printConter.SizeChanged += new SizeChangedEventHandler(Grid_SizeChanged);
            // FindResource throws if "ContextMenuGrid" is not defined in the window's resources.
            printConter.ContextMenu = (ContextMenu)this.FindResource("ContextMenuGrid");
            gridRec.Children.Add(printConter);
            gridRec.RegisterName(printConter.Name, printConter);
            if (jsonPageModel.LableDirection == "vertical")
            {
                // 纵向标签：纸张边距在左右、空白在上下，同新建标签
                isHorizontal = false;
                gridRec.Margin = new Thickness(PaperMargin, dBlankPX, PaperMargin, dBlankPX);
                rec.Margin = new Thickness(PaperMargin - 1, dBlankPX - 1, PaperMargin - 1, dBlankPX - 1);
                // Vertical labels have a fixed width of page width minus both paper margins and
                // grow downward from a minimum height, capped at 1000 mm. Example: Width 400 and
                // PaperMargin 16 give a content width of 368 and an outline width of 370. On
                // heat-sensitive paper the height is fixed to the full page height instead.
                printConter.MinWidth = 0;
                printConter.Width = jsonPageModel.Width - PaperMargin * 2;
                printConter.Height = double.NaN;
                printConter.MinHeight = jsonPageModel.Height - dBlankPX * 2;
                if (jsonPageModel.SupportHeatSensitive.Equals("true"))
                {
                    printConter.Height = jsonPageModel.Height;
                }

                gridPrintSize.MinWidth = 0;
                gridPrintSize.Width = jsonPageModel.Width;
                gridPrintSize.Height = double.NaN;
                rec.Width = jsonPageModel.Width - PaperMargin * 2 + 2;
                rec.Height = double.NaN;
                rec.MaxHeight = tempPrintSize;
                gridRec.Width = jsonPageModel.Width - PaperMargin * 2;
                gridRec.Height = double.NaN;
                gridRec.MaxHeight = tempPrintSize;


                if (!Global.printerInfoModel.supportHeatSensitive)
                {
                    // Pixels per saved font unit, assuming 8 units per mm: 400 px wide on a 50 mm
                    // label gives 400 / (50 × 8) = 1.0. On a vertical heat-sensitive page the
                    // scale keeps its previous value.
                    FontSizeScale = jsonPageModel.Width / (pageWidth * 8);
                }
            }
            else if (jsonPageModel.LableDirection == "horizontal")
            {
                // Mirror of the vertical case: the height is fixed between the paper margins, and
                // the width grows from a minimum up to the 1000 mm cap.
                isHorizontal = true;
                printConter.Height = jsonPageModel.Height - PaperMargin * 2;
                printConter.Width = double.NaN;
                printConter.MinWidth = jsonPageModel.Width - dBlankPX * 2;
                printConter.MaxWidth = tempPrintSize;

                gridPrintSize.Height = jsonPageModel.Height;
                gridPrintSize.Width = double.NaN;
                rec.Height = jsonPageModel.Height - PaperMargin * 2 + 2;
                rec.Width = double.NaN;
                rec.MaxWidth = tempPrintSize;
                gridRec.Height = jsonPageModel.Height - PaperMargin * 2;
                gridRec.Width = double.NaN;
                gridRec.MaxWidth = tempPrintSize;
                if (jsonPageModel.SupportHeatSensitive.Equals("true"))
                {
                    printConter.Width = jsonPageModel.Width;
                }
                // Only heat-sensitive paper keeps this value, where PaperWidth was just derived
                // from the same Width. Other labels overwrite it using the page height and the
                // selected width: Height 400 on a 50 mm label gives 1.0.
                FontSizeScale = jsonPageModel.Width / (Global.printerInfoModel.PaperWidth * 8);

                if (!Global.printerInfoModel.supportHeatSensitive)
                {
                    FontSizeScale = jsonPageModel.Height / (pageWidth * 8);
                }
            }
            // Published globally so code outside this window uses the same scale.
            Global.FontSizeScale = FontSizeScale;
            // An embedded Base64 image takes priority over ImgUrl. The text after the first comma
            // is decoded, which strips a data-URI prefix. With no comma, IndexOf returns -1, so
            // the whole string is used.
            if (!string.IsNullOrEmpty(jsonPageModel.BackgroundImage))
            {
                Image img = new System.Windows.Controls.Image() { Stretch = Stretch.Fill, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, IsEnabled = false, Margin = new Thickness(1), SnapsToDevicePixels = false };
                var filebase = jsonPageModel.BackgroundImage.Substring(jsonPageModel.BackgroundImage.IndexOf(",") + 1);
                // A decoding failure is ignored, and the Image is still added with no source.
                try
                {
                    var str = filebase;
                    var buffer = Convert.FromBase64String(str);
                    img.Source = ImageHelper.BytesToBitmapImage(buffer);
                }
                catch (Exception)
                {
                }
                // ZIndex -100 keeps the background behind every element. IsEnabled false stops it
                // from reacting to input.
                Panel.SetZIndex(img, -100);
                printConter.Children.Add(img);
            }
            else if (!string.IsNullOrWhiteSpace(jsonPageModel.ImgUrl))
            {
                // Downloads the image synchronously on the calling thread. A failure is logged
                // through ExceptionClass, and an empty Image is still added.
                Image img = new System.Windows.Controls.Image() { Stretch = Stretch.Fill, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch, IsEnabled = false };
                try
                {
                    System.Drawing.Bitmap bitmap;
                    System.Net.WebClient wc = new System.Net.WebClient();
                    Stream ws = wc.OpenRead(jsonPageModel.ImgUrl);
                    bitmap = new System.Drawing.Bitmap(ws);
                    ws.Dispose();
                    ws.Close();
                    img.Source = ImageHelper.BitmapToImageSource(bitmap);
                }
                catch (Exception ex)
                {

                    var exceptionMsg = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                    ExceptionClass.WriteException(exceptionMsg);
                }
                Panel.SetZIndex(img, -100);
                printConter.Children.Add(img);
            }
            #endregion
        }
        #endregion

        #region 添加文字
        /// <summary>
        /// 添加文字
        /// </summary>
        private void SetWord(JsonDemoModel model, string textTpe, bool isParse = false, double pageMargins = 0)
        {
            // Builds one text element: a DesignerItemStyle ContentControl wrapping a grid and a
            // RichTextBox, placed at the saved position corrected for gap, margin and rotation,
            // then registered for undo.
            isNewWord = false;
            //数据 - 文字
            var printGrid = GetPrintGrid();
            // The pause makes successive calls in ShowDemo's loop less likely to read the same
            // timestamp. The timestamp becomes the registered names, which must not repeat.
            Thread.Sleep(1);
            string timeID = System.DateTime.Now.ToString("yyyyMMddHHmmssffff");
            string dpid = "dp_" + timeID;
            // Made 20 units wider than the saved width to leave room for the text box's 5-unit
            // margin and the designer chrome.
            ContentControl dp = new ContentControl()
            {
                Name = dpid,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Padding = new Thickness(0),
                Width = model.Width + 20
            };
            Style style = (Style)this.FindResource("DesignerItemStyle");
            dp.Style = style;
            dp.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ContentControl_PreviewMouseLeftButtonDown);
            printGrid.Children.Add(dp);
            printGrid.RegisterName(dpid, dp);
            dp.Margin = new Thickness(dp.Margin.Left, dp.Margin.Top, -(maxContrSize - dp.Margin.Left - dp.ActualWidth), -(maxContrSize - dp.Margin.Top - dp.ActualHeight));
            Grid gridText = new Grid()
            {
                Name = "gridText_" + timeID,
                Margin = new Thickness(0),
                Background = Brushes.Transparent
            };
            dp.Content = gridText;
            dp.RegisterName(gridText.Name, gridText);
            // Saved Left/Top are relative to the whole page. The blank gap (x), the page margin
            // (y) and the text box's 5-unit margin are subtracted, plus 5 or 16 more depending on
            // rotation. Example at 0°: Left 100, dBlankPX 8 gives 100 − 8 − 10 = 82; Top 50,
            // pageMargins 16 gives 29. Other angles, such as 45, leave both at 0.
            double xMargin = 0;
            double yMargin = 0;
            if (model.Rotate == 0)
            {
                xMargin = model.Left - dBlankPX - 5 - 5;
                yMargin = model.Top - pageMargins - 5;
            }
            else if (model.Rotate == 90)
            {
                xMargin = model.Left - dBlankPX - 5;
                yMargin = model.Top - pageMargins - 5 - 5;
            }
            else if (model.Rotate == 180)
            {
                // For 180° and 270°, the extra shift is 5 on heat-sensitive paper and 16
                // otherwise.
                if (Global.printerInfoModel.supportHeatSensitive)
                {
                    xMargin = model.Left - dBlankPX - 5 - 5;
                }
                else
                {
                    xMargin = model.Left - dBlankPX - 5 - 16;
                }
                yMargin = model.Top - pageMargins - 5;
            }
            else if (model.Rotate == 270)
            {
                xMargin = model.Left - dBlankPX - 5;
                if (Global.printerInfoModel.supportHeatSensitive)
                {
                    yMargin = model.Top - pageMargins - 5 - 5;
                }
                else
                {
                    yMargin = model.Top - pageMargins - 5 - 16;
                }
            }
            // The negative far margin of maxContrSize lies on the axis where the label can grow:
            // bottom for horizontal labels and right for vertical ones.
            if (isHorizontal)
            {
                dp.Margin = new Thickness(xMargin, yMargin, 0, -maxContrSize);
            }
            else
            {
                dp.Margin = new Thickness(xMargin, yMargin, -maxContrSize, 0);
            }
            dp.ContextMenu = (ContextMenu)this.FindResource("ContextMenu");

            // The Tag keeps the unscaled font size as text, while the box shows the scaled size: a
            // saved 12 at scale 1.25 is displayed at 15.
            TextPropertyModel tpModel = new TextPropertyModel();
            tpModel.FontSize = model.FontSize.ToString();
            RichTextBox RTB = new RichTextBox()
            {
                Margin = new Thickness(5),
                Padding = new Thickness(0, 0, 0, 0),
                AllowDrop = true,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                BorderThickness = new Thickness(0),
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                BorderBrush = Brushes.Transparent,
                FontSize = model.FontSize * FontSizeScale,
                FontFamily = new System.Windows.Media.FontFamily(model.FontName),
                Background = Brushes.Transparent,
                Tag = tpModel
            };
            string tpname = "rtb_" + timeID;
            // Timestamp boxes get a name of the form rtb_date_ + 14 date digits + _ + format index
            // + _ + 4 sub-second digits, so the chosen format can be read back from the name. They
            // are read-only, and their format goes into the Tag model.
            if (textTpe.Equals("timeStamp"))
            {
                Thread.Sleep(1);
                timeID = System.DateTime.Now.ToString("yyyyMMddHHmmssffff");
                tpname = "rtb_date_" + timeID.Substring(0, 14) + "_" + model.TimestampSelectIndex + "_" + timeID.Substring(14);
                RTB.IsReadOnly = true;
                dp.Tag = model.TimestampText == null ? "" : model.TimestampText;//为后面批量打印服务
                tpModel.TimeStampFormat = model.TimestampFormat;
            }
            else if (model.InitValue != null)
            {
                // 递变文本：起始值、增量和次数回到文本属性，再次递变时沿用
                tpModel.SourceText = model.InitValue;
                tpModel.SelfGrowth = Convert.ToInt32(model.Step);
                tpModel.SelfGrowthCount = model.Count;
                RTB.IsReadOnly = true;
            }
            RTB.Name = tpname;
            RTB.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            RTB.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Rtb_PreviewMouseLeftButtonDown);
            RTB.PreviewMouseRightButtonDown += new MouseButtonEventHandler(Rtb_PreviewMouseRightButtonDown);
            RTB.Loaded += new RoutedEventHandler(Rtb_Loaded);
            RTB.GotFocus += new RoutedEventHandler(Rtb_GotFocus);
            RTB.LostFocus += new RoutedEventHandler(Rtb_LostFocus);
            RTB.ContextMenu = (ContextMenu)this.FindResource("ContextMenu");
            gridText.Children.Add(RTB);
            gridText.RegisterName(tpname, RTB);

            RTB.TextChanged += new TextChangedEventHandler(Rtb_TextChanged);
            // LayoutTransform makes layout measure the rotated size, so a 90° box takes up its
            // rotated footprint.
            RotateTransform rt = new RotateTransform(model.Rotate);
            RTB.LayoutTransform = rt;
            string content = "";
            // Stored line breaks are written as "<br/>" and become CRLF in the box.
            content = model.TextContent.ToString().Replace("<br/>", "\r\n");
            if (content.Length >= 5)
            {
                string lastStr = content.Substring(content.Length - 5, 5);
                if ("<br/>".Equals(lastStr))
                {
                    content = content.Remove(content.Length - 5, 5);
                }
            }
            // The whole text is one run in one paragraph, with a line height of 1.
            RTB.Document = new FlowDocument(new Paragraph(new Run(content)));
            RTB.Document.LineHeight = 1;

            // Everything is selected so that the underline, applied through the selection, covers
            // the whole text. Bold and italic are set on the control itself.
            RTB.SelectAll();
            if (model.IsBold == "true")
            {
                RTB.FontWeight = FontWeights.Bold;
            }
            if (model.IsUnderLine == "true")
            {
                RTB.Selection.ApplyPropertyValue(TextBlock.TextDecorationsProperty, TextDecorations.Underline);
            }
            if (model.IsItalic == "true")
            {
                RTB.FontStyle = FontStyles.Italic;
            }
            // Alignment names must match exactly; any other value keeps the default alignment.
            if (model.FontAlign == "Left")
            {
                RTB.Document.TextAlignment = TextAlignment.Left;
            }
            else if (model.FontAlign == "Center")
            {
                RTB.Document.TextAlignment = TextAlignment.Center;
            }
            else if (model.FontAlign == "Right")
            {
                RTB.Document.TextAlignment = TextAlignment.Right;
            }
            else if (model.FontAlign == "Justify")
            {
                RTB.Document.TextAlignment = TextAlignment.Justify;
            }
            if (model.IsWhiteOnBlack == "true")
            {
                RTB.Background = Brushes.Black;
                RTB.Foreground = Brushes.White;
            }
            // When pasting, each paste count offsets the copy by 5 units on both axes: with
            // PasteNum 2, Left 100 becomes 110. Earlier selections are cleared, and the new
            // wrapper becomes the checked control. Non-heat-sensitive paper gets 10 extra units of
            // width.
            if (isParse)
            {
                dp.Width = model.Width;
                if (!Global.printerInfoModel.supportHeatSensitive)
                {
                    dp.Width = model.Width + 10;
                }
                dp.Margin = new Thickness(model.Left + 5 * PasteNum, model.Top + 5 * PasteNum, dp.Width + (model.Left + 5 * PasteNum) + 20 - maxContrSize, model.Top + 5 * PasteNum + 20 - maxContrSize);
                GetClearSelect(printGrid);
                if (Global.printerInfoModel.supportHeatSensitive)
                {
                    // Only on heat-sensitive paper: a fixed size on the axis that text grows along
                    // is replaced with Auto (NaN), and the other axis gets the saved size.
                    if (model.Rotate == (double)0 || model.Rotate == (double)180)
                    {
                        if (!double.IsNaN(dp.Height))
                        {
                            dp.Width = model.Width;
                            dp.Height = double.NaN;
                        }
                    }
                    else if (model.Rotate == (double)90 || model.Rotate == (double)270)
                    {
                        if (!double.IsNaN(dp.Width))
                        {
                            dp.Height = model.Height;
                            dp.Width = double.NaN;
                        }
                    }
                }
                checkControlName = dp.Name;
                if (checkAllList != null)
                {
                    checkAllList.Clear();
                    checkAllList = null;
                }
            }
            // Each created element is pushed as an Add command, and SetDrag is called after it.
            CommandStack.AddUndo(dp, CommandTypes.Add);
            SetDrag();
        }

        /// <summary>
        /// Text builder using a DockPanel wrapper instead of the styled ContentControl. The
        /// 180°/270° shift is always 16. There is no white-on-black or timestamp-format handling. A
        /// paste shades the wrapper with GenerateRightObliqueLineBrush and gives the text box a
        /// white background.
        /// </summary>
        private void SetWord2(JsonDemoModel model, string textTpe, bool isParse = false, double pageMargins = 0)
        {
            isNewWord = false;
            //数据 - 文字
            var printGrid = GetPrintGrid();
            Thread.Sleep(1);
            string timeID = System.DateTime.Now.ToString("yyyyMMddHHmmssffff");
            string dpid = "dp_" + timeID;
            DockPanel dp = new DockPanel()
            {
                Margin = new Thickness(model.Left, model.Top, 0, 0),
                AllowDrop = true,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Name = dpid
            };
            // Same offsets as SetWord, subtracting blank gap, page margin and the box's margin.
            // The initial Margin set from Left/Top is overwritten here.
            double xMargin = 0;
            double yMargin = 0;
            if (model.Rotate == 0)
            {
                xMargin = model.Left - dBlankPX - 5 - 5;
                yMargin = model.Top - pageMargins - 5;
            }
            else if (model.Rotate == 90)
            {
                xMargin = model.Left - dBlankPX - 5;
                yMargin = model.Top - pageMargins - 5 - 5;
            }
            else if (model.Rotate == 180)
            {
                xMargin = model.Left - dBlankPX - 5 - 16;
                yMargin = model.Top - pageMargins - 5;
            }
            else if (model.Rotate == 270)
            {
                xMargin = model.Left - dBlankPX - 5;
                yMargin = model.Top - pageMargins - 5 - 16;
            }
            if (isHorizontal)
            {
                dp.Margin = new Thickness(xMargin, yMargin, 0, -maxContrSize);
            }
            else
            {
                dp.Margin = new Thickness(xMargin, yMargin, -maxContrSize, 0);
            }
            dp.Background = Brushes.Transparent;
            dp.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(GridWords_MouseLeftButtonDown);
            dp.PreviewMouseRightButtonDown += new MouseButtonEventHandler(DockPanel_PreviewMouseRightButtonDown);
            dp.ContextMenu = (ContextMenu)this.FindResource("ContextMenu");
            printGrid.Children.Add(dp);

            TextPropertyModel tpModel = new TextPropertyModel();
            tpModel.FontSize = model.FontSize.ToString();
            RichTextBox RTB = new RichTextBox()
            {
                Margin = new Thickness(5),
                AllowDrop = true,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                BorderThickness = new Thickness(1),
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                BorderBrush = Brushes.Transparent,
                FontSize = model.FontSize * FontSizeScale,
                FontFamily = new System.Windows.Media.FontFamily(model.FontName),
                Background = Brushes.Transparent,
                Tag = tpModel
            };
            string tpname = "rtb_" + timeID;
            if (textTpe.Equals("timeStamp"))
            {
                Thread.Sleep(1);
                timeID = System.DateTime.Now.ToString("yyyyMMddHHmmssffff");
                tpname = "rtb_date_" + timeID.Substring(0, 14) + "_" + model.TimestampSelectIndex + "_" + timeID.Substring(14);
                RTB.IsReadOnly = true;
                dp.Tag = model.TimestampText == null ? "" : model.TimestampText;//为后面批量打印服务
            }
            RTB.Name = tpname;
            RTB.Document = new FlowDocument() { LineHeight = 1 };
            RTB.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            RTB.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Rtb_PreviewMouseLeftButtonDown);
            RTB.PreviewMouseRightButtonDown += new MouseButtonEventHandler(Rtb_PreviewMouseRightButtonDown);
            RTB.Loaded += new RoutedEventHandler(Rtb_Loaded);
            RTB.GotFocus += new RoutedEventHandler(Rtb_GotFocus);
            RTB.LostFocus += new RoutedEventHandler(Rtb_LostFocus);
            RTB.TextChanged += new TextChangedEventHandler(Rtb_TextChanged);
            RTB.ContextMenu = (ContextMenu)this.FindResource("ContextMenu");
            dp.Children.Add(RTB);
            // The wrapper is registered in the print grid's name scope and the text box in the
            // wrapper's scope, so both names must be unique there.
            printGrid.RegisterName(dpid, dp);
            dp.RegisterName(tpname, RTB);
            RotateTransform rt = new RotateTransform(model.Rotate);
            RTB.LayoutTransform = rt;
            string content = "";
            content = model.TextContent.ToString().Replace("<br/>", "\r\n");
            if (content.Length >= 5)
            {
                string lastStr = content.Substring(content.Length - 5, 5);
                if ("<br/>".Equals(lastStr))
                {
                    content = content.Remove(content.Length - 5, 5);
                }
            }
            RTB.Document = new FlowDocument(new Paragraph(new Run(content)));
            RTB.SelectAll();
            if (model.IsBold == "true")
            {
                RTB.FontWeight = FontWeights.Bold;
            }
            if (model.IsUnderLine == "true")
            {
                RTB.Selection.ApplyPropertyValue(TextBlock.TextDecorationsProperty, TextDecorations.Underline);
            }
            if (model.IsItalic == "true")
            {
                RTB.FontStyle = FontStyles.Italic;
            }
            if (model.FontAlign == "Left")
            {
                RTB.Document.TextAlignment = TextAlignment.Left;
            }
            else if (model.FontAlign == "Center")
            {
                RTB.Document.TextAlignment = TextAlignment.Center;
            }
            else if (model.FontAlign == "Right")
            {
                RTB.Document.TextAlignment = TextAlignment.Right;
            }
            else if (model.FontAlign == "Justify")
            {
                RTB.Document.TextAlignment = TextAlignment.Justify;
            }
            if (isParse)
            {
                // The paste offset grows by 5 units per PasteNum. The right margin uses the saved
                // width directly, with no extra width.
                dp.Margin = new Thickness(model.Left + 5 * PasteNum, model.Top + 5 * PasteNum, model.Width + (model.Left + 5 * PasteNum) + 20 - maxContrSize, model.Top + 5 * PasteNum + 20 - maxContrSize);
                GetClearSelect(printGrid);
                if (RTB != null)
                {
                    dp.Background = GenerateRightObliqueLineBrush();
                    RTB.Background = Brushes.White;
                }
                checkControlName = dp.Name;
                if (checkAllList != null)
                {
                    checkAllList.Clear();
                    checkAllList = null;
                }
            }
            CommandStack.AddUndo(dp, CommandTypes.Add);
            SetDrag();
        }
        #endregion
    }
}
