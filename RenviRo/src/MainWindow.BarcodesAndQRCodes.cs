/*
 * Handles barcode placement and data-column binding for the label designer in the main window. A
 * click on a column name in a context submenu records, in importDic, the column bound to the
 * targeted control (a rich text box, an image, or the rich text box inside a dock panel), then
 * refreshes that control with the value from the selected row. GetBarCode renders a barcode image
 * and then takes one of two paths. It either edits an existing barcode group in place, moving its
 * registered names to a fresh id, replacing the image, caption, rotation and size, and pushing an
 * undo entry. Or it builds a new ContentControl, Grid, Image and TextBlock group on the print
 * grid. The right-click handler rebuilds the "改变合并字段" submenu from dtSource's columns, and
 * SetQRCode packs its arguments into a QRCodeModel for GetQRCode; these paths share importDic,
 * dtSource, checkControlName, FontSizeScale and maxContrSize.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RenviRo.Tools;
using TorveRex;

namespace RenviRo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {


        #region 版本号 20180903：1.0.0.2、20200429:1.0.0.3,20210511:1.0.0.4

        /// <summary>
        /// Binds the target control to the clicked column. The column name is the clicked item's
        /// Header, and the value comes from that column in the grid's selected row.
        /// </summary>
        private void miColName_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            // colName stays empty when the sender is not a MenuItem.
            string colName = "";
            if (menuItem != null)
            {
                colName = menuItem.Header.ToString();


            }

            //取当前列数据
            int index = dataGrid1.SelectedIndex;
            // SelectedIndex is -1 when no row is selected, so the value is read from the first row
            // instead.
            if (index < 0)
            {
                index = 0;
            }
            string data = "";
            if (dtSource != null)
            {
                // data stays empty when no table is loaded, and that empty value is what
                // UpdateControl receives.
                data = dtSource.Rows[index][colName].ToString();
            }


            // Walks from the clicked item to its parent submenu, then to the ContextMenu, and
            // takes the element the menu was opened on. The chain expects the item to sit two
            // levels deep, as the submenu built in Image_PreviewMouseRightButtonDown places it.
            UIElement parentTag = ((((e.Source
                                            as MenuItem).Parent as MenuItem)
                                            .Parent as ContextMenu)
                                            .PlacementTarget);

            // Each target kind does the same two steps: it records the binding in importDic under
            // the control's Name, then calls UpdateControl with the control, its name, the column
            // and the value.
            if (parentTag is RichTextBox)
            {
                RichTextBox riTag = parentTag as RichTextBox;
                if (riTag != null)
                {
                    // A binding that already exists is overwritten by the indexer, because
                    // Dictionary.Add would throw on a duplicate key. Each control therefore holds
                    // at most one column.
                    if (importDic != null)
                    {
                        if (importDic.ContainsKey(riTag.Name))
                        {
                            importDic[riTag.Name] = colName;
                        }
                        else
                        {
                            importDic.Add(riTag.Name, colName);
                        }
                    }

                    UpdateControl(riTag, riTag.Name, colName, data);
                }
            }
            else if (parentTag is Image)
            {
                Image imTag = parentTag as Image;
                if (imTag != null)
                {
                    if (importDic != null)
                    {

                        if (importDic.ContainsKey(imTag.Name))
                        {
                            importDic[imTag.Name] = colName;
                        }
                        else
                        {
                            importDic.Add(imTag.Name, colName);
                        }
                    }

                    UpdateControl(imTag, imTag.Name, colName, data);
                }
            }
            else if (parentTag is DockPanel)
            {
                DockPanel danelTag = parentTag as DockPanel;
                if (danelTag != null)
                {

                    // In a dock panel the bound control is its first child, read as a RichTextBox;
                    // any other first child is ignored.
                    RichTextBox riTag = danelTag.Children[0] as RichTextBox;
                    if (riTag != null)
                    {

                        if (importDic != null)
                        {

                            if (importDic.ContainsKey(riTag.Name))
                            {
                                importDic[riTag.Name] = colName;
                            }
                            else
                            {
                                importDic.Add(riTag.Name, colName);
                            }
                        }

                        UpdateControl(riTag, riTag.Name, colName, data);
                    }
                }
            }
        }

        #endregion


        #region 绘制条码
        /// <summary>
        /// Only forwards to GetBarCode; no extra work is done for imported barcodes.
        /// </summary>
        private void SetImportBarCode(BarCodeModel _barCodeModel)
        {
            GetBarCode(_barCodeModel);
        }

        // 获取条形码
        private void GetBarCode(BarCodeModel barCodeModel)
        {
            // Renders the barcode once, then branches on IsAgain. The edit path needs PreImageName
            // to name an existing "bar_" image whose companion controls can be found by name. The
            // other path creates a new group. A null model does nothing.
            if (barCodeModel != null)
            {
                // The shared edit flag is set as soon as a model arrives, even when rendering
                // later falls back to the placeholder image.
                Global.isEdit = true;
                string content = barCodeModel.FilePath;
                bool isError = false;

                CreateBarCodeHelper createBarCodeHelper = new CreateBarCodeHelper();
                BitmapImage image = createBarCodeHelper.CreaterBarCode2(barCodeModel);
                // A failed render is replaced by the packaged invalid.png. Setting isColName stops
                // the new-barcode path from adding an import binding, and isError lengthens the
                // generated id.
                if (image == null)
                {
                    BitmapImage errorImage = new BitmapImage();
                    errorImage.BeginInit();
                    errorImage.UriSource = new Uri("pack://application:,,,/Image/invalid.png");
                    errorImage.EndInit();
                    image = errorImage;
                    barCodeModel.isColName = true;
                    isError = true;
                }


                DPI dpiConvert = new DPI();
                float dpi = dpiConvert.Dpi_y;
                // Converts a 30-point height to pixels at the vertical DPI; at 96 dpi that is 30 *
                // 96 / 72 = 40. It is used only as the starting height of a new barcode control.
                double height = 30 * dpi / 72;


                Grid printGrid = GetPrintGrid();
                // The id joins the bar type, the bar width and a timestamp down to ten-thousandths
                // of a second. Calls made at different instants therefore get distinct control
                // names.
                string guidId = barCodeModel.BarType + "_" + barCodeModel.BarWidth + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff");
                bool isMatchCss = false;//条形码内容中是否含中文

                // The character class covers CJK ideographs from U+4E00 to U+9FBB. Content
                // containing any of them is captioned as it stands; other content goes through
                // GetBarShowText, which may add check or start/stop characters.
                string format = "[\u4e00-\u9fbb]";
                if (Regex.IsMatch(barCodeModel.Content, format))
                {
                    isMatchCss = true;
                }
                string _barCodeText = barCodeModel.Content;
                if (!isMatchCss)
                {
                    _barCodeText = GetBarShowText(barCodeModel.BarType.ToString(), barCodeModel.Content, barCodeModel.StarCode);

                }

                // Measures the caption in 黑体 at the same scaled 18-point size that the caption
                // TextBlock uses, so the barcode width can be widened to fit it.
                Size size = GetFontSizeWidth(_barCodeText, new FontFamily("黑体"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal, 18 * FontSizeScale);
                double textWith = size.Width;
                double textHeight = 10;
                double textRotate = 1;
                int textMultiple = 1;
                int minTextMultiple = 1;


                // textRotate is the control's minimum width along the bar direction, always a
                // whole multiple of the scaled image width. For example, an image 100 wide at
                // scale 1 with a caption 250 wide gives Ceiling(2.5) = 3, so textRotate is 300 and
                // textMultiple is 3.
                if (textWith <= image.Width * FontSizeScale)
                {
                    textRotate = image.Width * FontSizeScale;
                    textMultiple = minTextMultiple = 1;
                }
                else
                {
                    textMultiple = minTextMultiple = Convert.ToInt32(Math.Ceiling(textWith / (image.Width * FontSizeScale)));
                    textRotate = image.Width * FontSizeScale * textMultiple;
                }

                // Edit path. The old image name "bar_X" leads to its siblings through string
                // replacement: "cc_bar_X" for the ContentControl, "gridBar_X" for the inner grid
                // and "txBar_X" for the caption.
                if (barCodeModel.IsAgain)
                {
                    if (barCodeModel.PreImageName != "")
                    {

                        double addHlength = 0;
                        double addVlength = 0;
                        double addWidth = 0;
                        double addHeight = 0;
                        double preRotate = 0;

                        string preGrid = barCodeModel.PreImageName.Replace("bar", "cc_bar");
                        ContentControl ccBar = printGrid.FindName(preGrid) as ContentControl;
                        if (ccBar != null)
                        {
                            bool txIsVisibility = true;
                            string txAlign = "0";

                            string preGridBar = barCodeModel.PreImageName.Replace("bar", "gridBar");
                            Grid gridBar = printGrid.FindName(preGridBar) as Grid;

                            Image image_bar = printGrid.FindName(barCodeModel.PreImageName) as Image;

                            // The previous angle comes from the grid's RotateTransform and is 0
                            // when there is none. errorInt, the size of the angle change, decides
                            // later whether width and height are swapped.
                            RotateTransform rt = gridBar.LayoutTransform as RotateTransform;
                            if (rt != null)
                            {
                                preRotate = rt.Angle;
                            }
                            int errorInt = (int)Math.Abs(preRotate - barCodeModel.Rotate);
                            // The full rename-and-rebuild runs unless guidId contains "invalid".
                            // Otherwise only the image, the rotation and the caption visibility
                            // change.
                            if (!guidId.Contains("invalid"))
                            {
                                //删除之前的数据
                                if (gridBar != null)
                                {
                                    // Each control keeps its object; only its registered name
                                    // moves to the new id. Later FindName calls that build names
                                    // from "bar_" + id then resolve. The grid and the
                                    // ContentControl are registered in printGrid's scope, while
                                    // the image and the caption go in the ContentControl's scope.
                                    printGrid.UnregisterName(preGridBar);
                                    printGrid.RegisterName("gridBar_" + guidId, gridBar);
                                }
                                //替换原来的名称
                                ccBar.Name = "cc_bar_" + guidId;
                                string BarImageName = "bar_" + guidId;
                                image_bar.Name = "bar_" + guidId;
                                //替换图片
                                image_bar.Source = image;
                                image_bar.Stretch = Stretch.Fill;

                                //把原注册图片的名称改为新的名称
                                printGrid.RegisterName("cc_bar_" + guidId, ccBar);
                                printGrid.UnregisterName(preGrid);
                                ccBar.RegisterName("bar_" + guidId, image_bar);
                                ccBar.UnregisterName(barCodeModel.PreImageName);
                                //显示条形码内容 
                                string preText_bar = barCodeModel.PreImageName.Replace("bar", "txBar");
                                TextBlock txtBlock = printGrid.FindName(preText_bar) as TextBlock;
                                if (txtBlock != null)
                                {
                                    // The caption's current visibility and alignment are captured
                                    // before they are changed, so the undo entry can restore them.
                                    // Alignment is stored as a code from "0" to "3".
                                    if (txtBlock.Visibility == Visibility.Visible)
                                    {
                                        txIsVisibility = true;
                                    }
                                    else
                                    {
                                        txIsVisibility = false;
                                    }

                                    if (txtBlock.TextAlignment == TextAlignment.Left)
                                    {
                                        txAlign = "0";
                                    }
                                    if (txtBlock.TextAlignment == TextAlignment.Center)
                                    {
                                        txAlign = "1";
                                    }
                                    if (txtBlock.TextAlignment == TextAlignment.Right)
                                    {
                                        txAlign = "2";
                                    }
                                    if (txtBlock.TextAlignment == TextAlignment.Justify)
                                    {
                                        txAlign = "3";
                                    }
                                }


                                // 显示文本内容

                                if (barCodeModel.DisplayText)
                                {

                                    // The caption height follows its stored font size times
                                    // FontSizeScale. Without a TextPropertyModel it stays at the
                                    // default of 10. The image's bottom margin reserves that
                                    // height plus 2 pixels for the caption.
                                    TextPropertyModel tProperty = txtBlock != null ? txtBlock.Tag as TextPropertyModel : null;
                                    if (tProperty != null)
                                    {

                                        double ftSize = double.Parse(tProperty.FontSize)
                                                                            * FontSizeScale;
                                        textHeight = ftSize;
                                    }

                                    image_bar.Margin = new Thickness(0, 0, 0, textHeight + 2);

                                    // On this path, content containing CJK characters gets an
                                    // empty caption, whereas the new-barcode path shows the raw
                                    // content.
                                    string barCodeText = "";
                                    if (!isMatchCss)
                                    {
                                        barCodeText = GetBarShowText(barCodeModel.BarType.ToString(), barCodeModel.Content, barCodeModel.StarCode);
                                    }

                                    if (txtBlock != null)
                                    {
                                        txtBlock.Text = barCodeText;
                                        // Codes "0" to "3" map to Left, Center, Right and Justify.
                                        // Any other code keeps the caption's current alignment.
                                        if (barCodeModel.textAlign.Equals("0"))
                                        {
                                            txtBlock.TextAlignment = TextAlignment.Left;
                                        }
                                        else if (barCodeModel.textAlign.Equals("1"))
                                        {
                                            txtBlock.TextAlignment = TextAlignment.Center;
                                        }
                                        else if (barCodeModel.textAlign.Equals("2"))
                                        {
                                            txtBlock.TextAlignment = TextAlignment.Right;
                                        }
                                        else if (barCodeModel.textAlign.Equals("3"))
                                        {
                                            txtBlock.TextAlignment = TextAlignment.Justify;
                                        }
                                        // The caption is renamed and re-registered under the new
                                        // id in the ContentControl's scope, next to the image.
                                        txtBlock.Name = "txBar_" + guidId;

                                        string preTxBlock = barCodeModel.PreImageName.Replace("bar", "txBar");

                                        ccBar.UnregisterName(preTxBlock);


                                        ccBar.RegisterName(txtBlock.Name, txtBlock);
                                        txtBlock.Visibility = Visibility.Visible;

                                        TextPropertyModel tpModel = txtBlock.Tag as TextPropertyModel;
                                        if (tpModel != null)
                                        {
                                            tpModel.barCodeText = barCodeModel.Content;
                                            txtBlock.Tag = tpModel;
                                        }
                                    }
                                    else
                                    {
                                        // When the group had no caption, a new one is created at
                                        // the scaled 18-point size and added to the grid. This one
                                        // is not registered by name.
                                        TextBlock textblock = new TextBlock()
                                        {
                                            Name = "txBar_" + guidId,
                                            FontSize = 18 * FontSizeScale,
                                            HorizontalAlignment = HorizontalAlignment.Stretch,
                                            VerticalAlignment = VerticalAlignment.Bottom,
                                            Padding = new Thickness(0, 0, 0, 0),
                                            Height = textHeight,
                                            Text = barCodeText,
                                            Foreground = Brushes.Black
                                        };


                                        if (barCodeModel.textAlign.Equals("0"))
                                        {
                                            textblock.TextAlignment = TextAlignment.Left;
                                        }
                                        else if (barCodeModel.textAlign.Equals("1"))
                                        {
                                            textblock.TextAlignment = TextAlignment.Center;
                                        }
                                        else if (barCodeModel.textAlign.Equals("2"))
                                        {
                                            textblock.TextAlignment = TextAlignment.Right;
                                        }
                                        else if (barCodeModel.textAlign.Equals("3"))
                                        {
                                            textblock.TextAlignment = TextAlignment.Justify;
                                        }


                                        // The stored FontSize stays the unscaled "18". Scaling is
                                        // applied when the value is read back, as in the
                                        // textHeight step above.
                                        TextPropertyModel tProperty1 = new TextPropertyModel()
                                        {
                                            FontSize = "18",
                                            barCodeText = barCodeModel.Content
                                        };
                                        textblock.Tag = tProperty1;
                                        gridBar.Children.Add(textblock);

                                    }
                                }
                                else
                                {

                                    //显示之前
                                    if (txtBlock != null)
                                    {
                                        // A hidden caption is still renamed to the new id so that
                                        // name-based lookups stay consistent. The image margin
                                        // drops to zero so the bars fill the freed space.
                                        string preTxBlock = barCodeModel.PreImageName.Replace("bar", "txBar");

                                        txtBlock.Visibility = Visibility.Collapsed;
                                        txtBlock.Name = "txBar_" + guidId;

                                        ccBar.UnregisterName(preTxBlock);

                                        ccBar.RegisterName(txtBlock.Name, txtBlock);



                                        TextPropertyModel tpModel = txtBlock.Tag as TextPropertyModel;
                                        if (tpModel != null)
                                        {
                                            tpModel.barCodeText = barCodeModel.Content;
                                            txtBlock.Tag = tpModel;
                                        }
                                    }
                                    image_bar.Margin = new Thickness(0);


                                }
                                // The binding moves from the old image name to the new one, and
                                // the column name is also kept on the grid's Tag. Add cannot
                                // collide here because the new id is fresh.
                                if (importDic != null)
                                {

                                    importDic.Remove(barCodeModel.PreImageName);
                                    importDic.Add(BarImageName, barCodeModel.colName);
                                    gridBar.Tag = barCodeModel.colName;
                                }

                                // The rotation is applied as a LayoutTransform, so the surrounding
                                // layout measures the rotated bounds.
                                RotateTransform rt1 = new RotateTransform(barCodeModel.Rotate);
                                gridBar.LayoutTransform = rt1;

                                checkControlName = ccBar.Name;
                            }
                            else
                            {
                                // Fallback edit: the image and rotation are replaced and every
                                // caption in the grid is hidden, while all names stay as they
                                // were.
                                image_bar.Source = image;

                                RotateTransform rt1 = new RotateTransform(barCodeModel.Rotate);
                                gridBar.LayoutTransform = rt1;
                                foreach (UIElement txContr in gridBar.Children)
                                {
                                    if (txContr is TextBlock)
                                    {
                                        TextBlock txContrBlock = txContr as TextBlock;
                                        txContrBlock.Visibility = Visibility.Collapsed;
                                        image_bar.Margin = new Thickness(0);

                                    }
                                }



                            }
                            // The position deltas for undo are taken before any margin changes.
                            addHlength = barCodeModel.Hlength - ccBar.Margin.Left;
                            addVlength = barCodeModel.Vlength - ccBar.Margin.Top;
                            // The model's position is applied only when there is no import
                            // dictionary; both orientations set the same margin.
                            if (importDic == null)
                            {

                                if (isHorizontal)
                                {

                                    ccBar.Margin = new Thickness(barCodeModel.Hlength, barCodeModel.Vlength, ccBar.Margin.Right, ccBar.Margin.Bottom);
                                }
                                else
                                {
                                    ccBar.Margin = new Thickness(barCodeModel.Hlength, barCodeModel.Vlength, ccBar.Margin.Right, ccBar.Margin.Bottom);
                                }
                            }

                            // At 90 or 270 degrees the bars run along the height. Elength is
                            // snapped to the nearest whole number of image widths, with a minimum
                            // of textRotate. For example, with a cell width of 100, an Elength of
                            // 260 gives Round(2.6) = 3 and a height of 300. An Elength of 250
                            // gives Round(2.5) = 2, because Math.Round rounds halves to even, so
                            // the height is 200.
                            if (barCodeModel.Rotate == 90 || barCodeModel.Rotate == 270)
                            {
                                if (barCodeModel.Elength > textRotate)
                                {
                                    int addSell = Convert.ToInt32(Math.Round(barCodeModel.Elength / (textRotate / textMultiple)));
                                    addHeight = (addSell * (textRotate / textMultiple)) - ccBar.Height;
                                    ccBar.Height = addSell * (textRotate / textMultiple);

                                }
                                else
                                {

                                    addHeight = textRotate - ccBar.Height;
                                    ccBar.Height = textRotate;
                                }

                                addWidth = barCodeModel.Wlength - ccBar.Width;
                                ccBar.Width = barCodeModel.Wlength;
                            }
                            else if (barCodeModel.Rotate == 0 || barCodeModel.Rotate == 180)
                            {
                                if (barCodeModel.Wlength > textRotate)
                                {
                                    int addSell = Convert.ToInt32(Math.Round(barCodeModel.Wlength / (textRotate / textMultiple)));
                                    addWidth = (addSell * (textRotate / textMultiple)) - ccBar.Width;

                                    ccBar.Width = addSell * (textRotate / textMultiple);
                                }
                                else
                                {
                                    addWidth = textRotate - ccBar.Width;
                                    ccBar.Width = textRotate;
                                }


                                addHeight = barCodeModel.Elength - ccBar.Height;
                                ccBar.Height = barCodeModel.Elength;

                            }

                            // The model stored in the control's Tag now carries the cell width and
                            // multiple used for this size.
                            barCodeModel.PointWidth = textRotate;
                            barCodeModel.Multiple = textMultiple;
                            barCodeModel.MinMultiple = textMultiple;
                            ccBar.Tag = barCodeModel;

                            //图片重新绘制之后， 大小会发生变化  在这里强制更改一次
                            if (errorInt != 180 && errorInt != 0)
                            {
                                ccBar.Height = ccBar.ActualWidth;
                                ccBar.Width = ccBar.ActualHeight;


                            }
                            // The undo entry stores the position and size deltas plus the before
                            // and after values of rotation, caption visibility and alignment code.
                            CommandStack.AddUndo(gridBar, CommandTypes.EditBarCodeProperty, new object[] { addHlength, addVlength, addWidth, addHeight, preRotate, barCodeModel.Rotate, txIsVisibility, barCodeModel.DisplayText, txAlign, barCodeModel.textAlign });
                        }
                    }
                }
                else
                {
                    // New-barcode path. The current selection is cleared first, and the new
                    // control starts at the model's left and top with width textRotate and the
                    // 30-point height.
                    GetClearSelect(printGrid);
                    if (isError)
                    {
                        // After a failed render the id gains another bar type, bar width and
                        // timestamp prefix, giving a longer name than a successful render.
                        guidId = barCodeModel.BarType + "_" + barCodeModel.BarWidth + "_" + guidId + DateTime.Now.ToString("yyyyMMddHHmmssffff");
                    }
                    string contralName = "cc_bar_" + guidId;
                    ContentControl ccBar = new ContentControl() { Margin = new Thickness(barCodeModel.left, barCodeModel.top, 0, 0), Width = textRotate, Height = height, Name = contralName, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
                    Style designStyle = (Style)FindResource("DesignerItemStyle");
                    ccBar.Style = designStyle;
                    ccBar.PreviewMouseLeftButtonDown += ContentControl_PreviewMouseLeftButtonDown;
                    barCodeModel.PointWidth = textRotate;
                    barCodeModel.Multiple = textMultiple;
                    barCodeModel.MinMultiple = textMultiple;
                    ccBar.Tag = barCodeModel;
                    printGrid.Children.Add(ccBar);
                    printGrid.RegisterName(contralName, ccBar);
                    // The group nests as ContentControl, then Grid, then Image plus caption. All
                    // four names are registered in printGrid's scope with the same id suffix that
                    // the edit path later relies on.
                    Grid grid = new Grid() { Name = "gridBar_" + guidId, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
                    ccBar.Content = grid;
                    printGrid.RegisterName("gridBar_" + guidId, grid);
                    string barCodeId = "bar_" + guidId;
                    Image image_bar = new Image();
                    image_bar.Name = "bar_" + guidId;
                    image_bar.HorizontalAlignment = HorizontalAlignment.Left;
                    image_bar.VerticalAlignment = VerticalAlignment.Center;
                    image_bar.Stretch = Stretch.Fill;
                    image_bar.Source = image;
                    // The image Tag keeps the model's FilePath.
                    image_bar.Tag = content;
                    image_bar.Margin = new Thickness(0, 0, 0, textHeight + 2);
                    image_bar.MouseLeftButtonDown += Image_MouseLeftButtonDown;
                    image_bar.PreviewMouseRightButtonDown += Image_PreviewMouseRightButtonDown;
                    image_bar.ContextMenu = (ContextMenu)FindResource("ContextMenu");

                    grid.Children.Add(image_bar);
                    printGrid.RegisterName("bar_" + guidId, image_bar);
                    // The caption's first Text is replaced by _barCodeText a few lines below. A
                    // block line height equal to the font size, with character ellipsis, keeps the
                    // caption on one line of fixed height.
                    TextBlock textblock = new TextBlock()
                    {
                        Name = "txBar_" + guidId,
                        FontSize = 18 * FontSizeScale,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Bottom,
                        Padding = new Thickness(0, 0, 0, 0),
                        Height = textHeight,
                        Text = barCodeModel.Content,
                        Foreground = Brushes.Black,
                        FontFamily = new FontFamily("黑体"),
                        LineStackingStrategy = LineStackingStrategy.BlockLineHeight,
                        LineHeight = 18 * FontSizeScale,
                        TextTrimming = TextTrimming.CharacterEllipsis
                    };
                    textblock.ContextMenu = (ContextMenu)FindResource("ContextMenu");
                    textblock.Text = _barCodeText;


                    // As in the edit path, the stored font size is the unscaled "18", and
                    // barCodeText keeps the raw content rather than the shown text.
                    TextPropertyModel tProperty = new TextPropertyModel()
                    {
                        FontSize = "18",
                        barCodeText = barCodeModel.Content
                    };
                    textblock.Tag = tProperty;

                    if (barCodeModel.textAlign.Equals("0"))
                    {
                        textblock.TextAlignment = TextAlignment.Left;
                    }
                    else if (barCodeModel.textAlign.Equals("1"))
                    {
                        textblock.TextAlignment = TextAlignment.Center;
                    }
                    else if (barCodeModel.textAlign.Equals("2"))
                    {
                        textblock.TextAlignment = TextAlignment.Right;
                    }
                    else if (barCodeModel.textAlign.Equals("3"))
                    {
                        textblock.TextAlignment = TextAlignment.Justify;
                    }


                    grid.Children.Add(textblock);
                    printGrid.RegisterName("txBar_" + guidId, textblock);
                    // 显示文本内容

                    if (barCodeModel.DisplayText)
                    {
                        image_bar.Margin = new Thickness(0, 0, 0, textHeight + 2);
                        textblock.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        image_bar.Margin = new Thickness(0);
                        textblock.Visibility = Visibility.Collapsed;
                    }

                    double _left = ccBar.Margin.Left;
                    double _top = ccBar.Margin.Top;
                    double printSize = double.Parse(cb_lableWidth.SelectedValue.ToString().Split('m')[0]);
                    double printWidth = dpiConvert.GetMmToPx(printSize);
                    // 定位位置
                    if (isHorizontal)
                    {

                        double _right = -((tabControl_1.ActualHeight - printWidth) / 2);

                        ccBar.Margin = new Thickness(_left, _top, 0, _right);
                    }
                    else
                    {

                        double _right = -((tabControl_1.ActualWidth - printWidth) / 2);

                        ccBar.Margin = new Thickness(_left, _top, _right, 0);
                    }

                    // Right and bottom margins are set negative so that left + width − right
                    // equals maxContrSize. For example, with maxContrSize 2000, left 10 and width
                    // 300, the right margin is −1690.
                    ccBar.Margin = new Thickness(ccBar.Margin.Left, ccBar.Margin.Top, -(maxContrSize - ccBar.Margin.Left - ccBar.Width), -(maxContrSize - ccBar.Margin.Top - ccBar.Height));

                    // A binding is recorded only for a successful render with a column name.
                    // barCodeId is fresh, so Add does not collide.
                    if (!barCodeModel.isColName)
                    {
                        if (importDic != null && barCodeModel.colName != null)
                        {
                            importDic.Add(barCodeId, barCodeModel.colName);

                            grid.Tag = barCodeModel.colName;
                        }

                    }

                    checkControlName = ccBar.Name;

                    // The new control is marked selected through the Selector.IsSelected attached
                    // property, then recorded as an Add in the undo stack.
                    ccBar.SetValue(Selector.IsSelectedProperty, true);

                    SetAlignIsEnabled();
                    CommandStack.AddUndo(ccBar, CommandTypes.Add, new object[] { });
                    SetDrag();
                }
            }
        }

        // 获取文本的宽度
        public Size GetFontSizeWidth(string text, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double fontSize)
        {
            // Measures one line with FormattedText in the current UI culture and returns its Width
            // and Height. Width leaves out trailing whitespace.
            FormattedText formattedText = new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
           new Typeface(fontFamily, fontStyle, fontWeight, fontStretch), fontSize, Brushes.Black);
            Size fmSize = new Size(formattedText.Width, formattedText.Height);
            return fmSize;
        }

        // 获取条形码的实际内容 0：Interleaved 2 of 5（13 位，不含校验和字符）；1：Interleaved 2 of 5（14位，含校验和字符）；4：EAN 13（13 位，不含校验和字符）；5：EAN 13（14位，含校验和字符）；6：Codebar；7：Code11
        private string GetBarShowText(string barType, string content, string starCode)
        {
            // Empty or whitespace content gives "". Types "0", "1", "4" and "5" append the
            // helper's check string. Type "6" wraps the content in starCode, so "123" with "A"
            // becomes "A123A". Type "7" prepends "0" to even-length content before appending the
            // check string, so "1234" becomes "01234" plus the check string. Every other type
            // returns the content unchanged.
            if (!string.IsNullOrWhiteSpace(content))
            {
                string barCodeText = content;

                if (barType.Equals("0") || barType.Equals("1") ||
                        barType.Equals("4") || barType.Equals("5"))
                {
                    string checkStr = GetBarCodeCheckBitHelper.GetCheckBit(content);
                    barCodeText = barCodeText + checkStr;
                }
                else if (barType.Equals("6"))//Codebar
                {
                    barCodeText = starCode + barCodeText + starCode;
                }
                else if (barType.Equals("7"))//Code11
                {
                    string checkStr = GetBarCodeCheckBitHelper.GetCheckBit(content);
                    if (content.Length % 2 == 0)
                    {
                        barCodeText = "0" + content + checkStr;
                    }
                    else
                    {
                        barCodeText = content + checkStr;
                    }
                }
                return barCodeText;
            }
            return "";
        }

        private void Image_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

            // Runs only when both a data set and a table are loaded, and rebuilds the shared
            // context menu's field submenu before it opens.
            if (dsSource != null && dtSource != null)
            {
                Image image = sender as Image;

                string imageName = "";
                // When the sender is not an Image, the name of the currently selected control is
                // used to find the current binding.
                if (image != null)
                {
                    imageName = image.Name;
                }
                else
                {
                    imageName = checkControlName;
                }
                string fieldData = "";
                if (importDic != null && importDic.ContainsKey(imageName))
                {
                    fieldData = importDic[imageName];
                }

                ContextMenu cMenu = (ContextMenu)FindResource("ContextMenu");

                string imageUrl = @"pack://application:,,,/Image/C.png";
                BitmapImage imageCUrl = new BitmapImage();
                imageCUrl.BeginInit();
                imageCUrl.UriSource = new Uri(imageUrl);
                imageCUrl.EndInit();
                foreach (UIElement contr in cMenu.Items)
                {
                    if (contr is MenuItem)
                    {
                        MenuItem contrItem = contr as MenuItem;

                        // The submenu is cleared and refilled on every right click. "（无）" always
                        // comes first, followed by one item per table column.
                        if (contrItem.Header.ToString() == "改变合并字段")
                        {
                            //清空 以前的绑定
                            contrItem.Visibility = Visibility.Visible;
                            contrItem.Items.Clear();


                            MenuItem item1 = new MenuItem() { Header = "（无）" };
                            item1.Click += new RoutedEventHandler(MiNull_Click);

                            contrItem.Items.Add(item1);

                            for (int i = 0; i < dtSource.Columns.Count; i++)
                            {
                                string columnName = dtSource.Columns[i].ColumnName;
                                bool isMcNull = true;
                                // Skips a column whose name already appears as an item header in
                                // the submenu.
                                foreach (MenuItem itemWithName in contrItem.Items)
                                {


                                    if (itemWithName.Header.Equals(columnName))
                                    {
                                        isMcNull = false;
                                    }
                                }

                                if (isMcNull)
                                {
                                    MenuItem item = new MenuItem() { Header = dtSource.Columns[i].ColumnName };
                                    // Column items are added only while an import dictionary
                                    // exists; otherwise the submenu holds just "（无）".
                                    if (importDic != null)
                                    {
                                        // A column bound to any control, including this one, is
                                        // disabled. This control's own column is therefore both
                                        // disabled and marked with "√".
                                        if (importDic.ContainsValue(columnName))
                                        {
                                            item.IsEnabled = false;
                                        }
                                        if (fieldData != null && fieldData.Equals(columnName))
                                        {
                                            item.Icon = "√";
                                        }

                                        item.Click += new RoutedEventHandler(miColName_Click);


                                        contrItem.Items.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 设置二维码
        /// </summary>
        private void SetQRCode(string text, string version, string check, double rotate, bool isColHeader, string colName, bool isAgin, string oldName, double left, double top, double ccWidth, double ccHeight)
        {
            // Copies the arguments onto a new QRCodeModel: version becomes BarType, check becomes
            // CheckType, and ccWidth and ccHeight become Wlength and Elength. GetQRCode then does
            // all the drawing.
            QRCodeModel qrModel = new QRCodeModel();
            qrModel.Content = text;
            qrModel.BarType = version;
            qrModel.CheckType = check;
            qrModel.Rotate = rotate;
            qrModel.isColName = isColHeader;
            qrModel.colName = colName;
            qrModel.left = left;
            qrModel.top = top;
            qrModel.IsAgain = isAgin;
            qrModel.PreImageName = oldName;
            qrModel.Wlength = ccWidth;
            qrModel.Elength = ccHeight;
            GetQRCode(qrModel);
        }
    }

    #endregion
}
