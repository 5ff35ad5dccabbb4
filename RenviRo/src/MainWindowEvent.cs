/*
 * Handles the label editor's insert and edit flows for outer images, shapes, barcodes, QR codes,
 * date stamps and icons. A toolbar button opens a modal dialog owned by this window, but only when
 * a tab is selected. The dialog sends its result model back through a TransfEvent callback. For a
 * new item, that callback clears the selection and builds a ContentControl with DesignerItemStyle
 * inside the print grid. It registers the control's name so FindName can locate it later, fills
 * it, marks it selected and records an Add undo entry. For an edit, it looks up the existing named
 * element, applies the new values and records the position and size deltas and the old and new
 * angles. Selection state is shared through checkControlName and checkAllList.
 */
using BarcodeLib;
using TorveRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace RenviRo
{
    public partial class MainWindow
    {
		
		#region 插入图片
        /// <summary>
        /// Gets the result of the outer-image dialog. A null model does nothing. When IsAgain is
        /// set, the existing Image named PreImageName is updated in place. Otherwise the path is
        /// handed to SetInsertImage with the "outer" marker to create a new image.
        /// </summary>
        private void OuterWindow_TransfEvent(OuterModel outerModel)
        {
            if (outerModel == null) { return; }
            if (outerModel.IsAgain)
            {
                // The image must be registered in the print grid's name scope. If FindName returns
                // nothing, no change is made and no undo entry is recorded.
                Grid printGrid = GetPrintGrid();
                Image imgTemp = printGrid.FindName(outerModel.PreImageName) as Image;
                if (imgTemp != null)
                {
                    // These hold new-minus-old deltas for left, top, width and height, plus the
                    // old angle. They stay zero when the image has no ContentControl parent or no
                    // RotateTransform, and they are what the undo entry receives.
                    double distanceH = 0.00;
                    double distanceV = 0.00;
                    double distanceW = 0.00;
                    double distanceE = 0.00;
                    double pre_rotate = 0.00;
                    // The image's Tag holds the path it was loaded from. The bitmap is rebuilt
                    // only when the dialog returns a different path, and the Tag is updated so the
                    // next edit compares against the new path.
                    if (!imgTemp.Tag.ToString().Equals(outerModel.FilePath))
                    {
                        // BitmapImage accepts UriSource only between BeginInit and EndInit, so the
                        // order of these calls matters.
                        BitmapImage bi3 = new BitmapImage();
                        bi3.BeginInit();
                        bi3.UriSource = new Uri(outerModel.FilePath);
                        bi3.EndInit();
                        imgTemp.Source = bi3;
                        imgTemp.Tag = outerModel.FilePath;
                    }

                    ContentControl ccImgTemp = imgTemp.Parent as ContentControl;
                    if (ccImgTemp != null)
                    {
                        // Deltas are taken before the container is overwritten. Example: an old
                        // left margin of 20 with Hlength 35 gives distanceH 15, and an old width
                        // of 120 with Wlength 100 gives distanceW −20. Right and bottom margins
                        // are kept unchanged.
                        distanceH = outerModel.Hlength - ccImgTemp.Margin.Left;
                        distanceV = outerModel.Vlength - ccImgTemp.Margin.Top;
                        distanceW = outerModel.Wlength - ccImgTemp.Width;
                        distanceE = outerModel.Elength - ccImgTemp.Height;
                        ccImgTemp.Margin = new Thickness(outerModel.Hlength, outerModel.Vlength, ccImgTemp.Margin.Right, ccImgTemp.Margin.Bottom);
                        ccImgTemp.Height = outerModel.Elength;
                        ccImgTemp.Width = outerModel.Wlength;
                    }
                    // Rotation for outer images lives on the Image's LayoutTransform. The old
                    // angle is read first, then a new RotateTransform replaces the old one.
                    RotateTransform rt = imgTemp.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        pre_rotate = rt.Angle;
                    }
                    RotateTransform rt1 = new RotateTransform(outerModel.Rotate);
                    imgTemp.LayoutTransform = rt1;
                    // The undo entry gets the image, the EditImageProperty type, the four deltas,
                    // then the old angle followed by the new one.
                    CommandStack.AddUndo(imgTemp, CommandTypes.EditImageProperty, distanceH, distanceV, distanceW, distanceE, pre_rotate, outerModel.Rotate);
                }
            }
            else
            {
                SetInsertImage(outerModel.FilePath, "outer");
            }
        }
        #endregion

        #region 编辑或新增图形
        /// <summary>
        /// Does nothing unless a tab in tabControl_1 is selected. Otherwise it opens ShapeWindow as
        /// a modal, owned dialog hidden from the taskbar, whose results arrive in
        /// ShapeWindow_TransfEvent.
        /// </summary>
        private void btn_Shape_Click(object sender, RoutedEventArgs e)
        {
            TabControlWithClose.UCTabItemWithClose ctrl = (TabControlWithClose.UCTabItemWithClose)this.tabControl_1.SelectedItem;
            if (ctrl == null)
            {
                return;
            }
            ShapeWindow shapeWindow = new ShapeWindow();
            shapeWindow.Owner = this;
            shapeWindow.ShowInTaskbar = false;
            shapeWindow.TransfEvent += new ShapeWindow.TransfDelegate(ShapeWindow_TransfEvent);
            shapeWindow.ShowDialog();
        }

        /// <summary>
        /// Gets the shape dialog's result. A new shape is built from scratch, and an existing one
        /// found by StrControlName is redrawn in place. Both paths need a non-null model and a
        /// print grid. Global.isEdit is set as soon as a model arrives.
        /// </summary>
        private void ShapeWindow_TransfEvent(ShapeModel shapeModel)
        {
            if (shapeModel != null)
            {
                Global.isEdit = true;
                Grid printGrid = GetPrintGrid();
                if (printGrid != null)
                {
                    // An 18-digit timestamp down to ten-thousandths of a second forms the shared
                    // suffix of the container, grid and shape names created for this call.
                    var str_time = System.DateTime.Now.ToString("yyyyMMddHHmmssffff");
                    DPI dpi = new DPI();
                    // The model's LineWidth is passed through GetMmToPx. The result becomes the
                    // border thickness or stroke, and each branch raises it to 1 when it is below
                    // 1.
                    double strokeThickness = dpi.GetMmToPx(shapeModel.LineWidth);
                    if (!shapeModel.IsAgain)
                    {
                        // Clears the existing selection before adding the new shape, so the new
                        // container ends up as the one selected item.
                        GetClearSelect(printGrid);
                        string strControlName = "cc_" + ControlNameEnum.shape + "_" + str_time;
                        // Left and top alignment make the Margin act as the item's position. The
                        // item starts at the grid's top-left, sized 100×100.
                        ContentControl contentWord = new ContentControl()
                        {
                            Width = 100,
                            Height = 100,
                            Name = strControlName,
                            Margin = new Thickness(0, 0, 0, 0),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            VerticalAlignment = VerticalAlignment.Top
                        };
                        // The container gets the shared DesignerItemStyle resource and the common
                        // click-to-select handler, the same as date items below.
                        Style left = this.FindResource("DesignerItemStyle") as Style;
                        contentWord.Style = left;
                        contentWord.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ContentControl_PreviewMouseLeftButtonDown);
                        // For printers reporting supportHeatSensitive, the starting size drops to
                        // 60×60.
                        if (Global.printerInfoModel.supportHeatSensitive)
                        {
                            contentWord.Height = 60;
                            contentWord.Width = 60;
                        }

                        // The ShapeModel is kept in the container's Tag; the edit path replaces it
                        // with the newer model.
                        contentWord.Tag = shapeModel;
                        // The right and bottom margins are negative, so left + width − right
                        // equals maxContrSize. Example: maxContrSize 1000, left 0 and width 100
                        // give a right margin of −900.
                        contentWord.Margin = new Thickness(contentWord.Margin.Left, contentWord.Margin.Top, -(this.maxContrSize - contentWord.Margin.Left - contentWord.Width), -(this.maxContrSize - contentWord.Margin.Top - contentWord.Height));
                        printGrid.Children.Add(contentWord);
                        // Registering in the print grid's name scope is what lets the edit path
                        // call FindName(StrControlName) and get this container back.
                        printGrid.RegisterName(strControlName, contentWord);

                        #region 初始化容器

                        // The Transparent background (rather than none) makes the whole inner grid
                        // hit-testable, so clicks anywhere inside the shape reach its handlers and
                        // context menu.
                        Grid grid = new Grid()
                        { Margin = new Thickness(0, 0, 0, 0), Name = "grid_" + ControlNameEnum.shape + "_" + str_time, Background = Brushes.Transparent };

                        contentWord.Content = grid;
                        grid.ContextMenu = this.FindResource("ContextMenu") as System.Windows.Controls.ContextMenu;
                        grid.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(GridText_PreviewMouseLeftButtonDown);

                        contentWord.Content = grid;
                        // The inner grid is registered in the container's own name scope, not the
                        // print grid's.
                        contentWord.RegisterName(grid.Name, grid);
                        #endregion

                        #region 画画
                        // ShapeType "0" is a plain rectangle and "1" the same with corner radius
                        // 5. Both are drawn as a Border that fills the inner grid.
                        if (shapeModel.ShapeType.Equals("0") || shapeModel.ShapeType.Equals("1"))//矩形
                        {
                            Border border = new Border()
                            {
                                Name = "border" + ControlNameEnum.shape + "_" + str_time,
                                BorderThickness = new Thickness(strokeThickness),
                                Margin = new Thickness(0, 0, 0, 0),
                                BorderBrush = Brushes.Black,
                                Background = Brushes.Transparent,
                                CornerRadius = new CornerRadius(0)
                            };
                            if (shapeModel.ShapeType.Equals("1"))
                            {
                                border.CornerRadius = new CornerRadius(5);
                            }
                            if (shapeModel.IsFill)
                            {
                                border.Background = Brushes.Black;
                            }
                            // Keeps the outline visible: a converted width under 1 pixel is drawn
                            // as 1.
                            if (strokeThickness < 1)
                            {
                                border.BorderThickness = new Thickness(1);
                            }
                            grid.Children.Add(border);
                            grid.RegisterName(border.Name, border);
                        }
                        else if (shapeModel.ShapeType.Equals("2") || shapeModel.ShapeType.Equals("3"))//圆型
                        {
                            // ShapeType "2" and "3" are ellipses. The ellipse carries its own
                            // context menu because it sits above the grid that also has one.
                            Ellipse ellipse = new Ellipse()
                            {
                                Name = ControlNameEnum.shape + "_" + str_time,
                                Stroke = Brushes.Black,
                                StrokeThickness = strokeThickness,
                                Fill = Brushes.Transparent,
                                Margin = new Thickness(0, 0, 0, 0),
                            };
                            ellipse.ContextMenu = this.FindResource("ContextMenu") as System.Windows.Controls.ContextMenu;
                            grid.Children.Add(ellipse);
                            grid.RegisterName(ellipse.Name, ellipse);
                            // Type "3" halves the height after sizing. A 100-wide container
                            // becomes 50 tall, or 30 when the heat-sensitive 60×60 default
                            // applies.
                            if ("3".Equals(shapeModel.ShapeType))
                            {
                                contentWord.Height = contentWord.Width / 2;
                            }

                            if (shapeModel.IsFill)
                            {
                                ellipse.Fill = Brushes.Black;
                            }
                            if (strokeThickness < 1)
                            {
                                ellipse.StrokeThickness = 1;
                            }
                        }
                        #endregion

                        // Finishes like the other insert paths. It records the container as the
                        // current selection, marks it selected, refreshes alignment buttons,
                        // pushes an Add undo entry and reapplies drag handling.
                        checkControlName = contentWord.Name;
                        contentWord.SetValue(Selector.IsSelectedProperty, true);
                        SetAlignIsEnabled();
                        CommandStack.AddUndo(contentWord, CommandTypes.Add);
                        SetDrag();
                    }
                    else
                    {
                        // Edit path. If no container has the model's StrControlName, nothing
                        // changes and no undo entry is recorded.
                        ContentControl move_ccShape = printGrid.FindName(shapeModel.StrControlName) as ContentControl;
                        if (move_ccShape != null)
                        {
                            move_ccShape.Tag = shapeModel;
                            double distanceH = 0.00;
                            double distanceV = 0.00;
                            double distanceW = 0.00;
                            double distanceE = 0.00;
                            // The old angle is read from the inner grid's LayoutTransform, because
                            // shapes rotate the grid and not the container. It stays 0 when there
                            // is no RotateTransform.
                            double rotate = 0.00;
                            Grid gridShape = move_ccShape.Content as Grid;
                            if (gridShape != null)
                            {
                                RotateTransform rtShape = gridShape.LayoutTransform as RotateTransform;
                                if (rtShape != null)
                                {
                                    rotate = rtShape.Angle;
                                }
                                // The inner grid is emptied and redrawn from the model, so
                                // changing the shape type or fill is handled by rebuilding rather
                                // than by altering the old element.
                                gridShape.Children.Clear();
                                #region 画画
                                if (shapeModel.ShapeType.Equals("0") || shapeModel.ShapeType.Equals("1"))//矩形
                                {
                                    Border border = new Border()
                                    {
                                        Name = "border" + ControlNameEnum.shape + "_" + str_time,
                                        BorderThickness = new Thickness(strokeThickness),
                                        Margin = new Thickness(0, 0, 0, 0),
                                        BorderBrush = Brushes.Black,
                                        Background = Brushes.Transparent,
                                        CornerRadius = new CornerRadius(0)
                                    };
                                    if (shapeModel.ShapeType.Equals("1"))
                                    {
                                        border.CornerRadius = new CornerRadius(5);
                                    }
                                    if (shapeModel.IsFill)
                                    {
                                        border.Background = Brushes.Black;
                                    }
                                    if (strokeThickness < 1)
                                    {
                                        border.BorderThickness = new Thickness(1);
                                    }
                                    gridShape.Children.Add(border);
                                    gridShape.RegisterName(border.Name, border);
                                }
                                else if (shapeModel.ShapeType.Equals("2") || shapeModel.ShapeType.Equals("3"))//圆型
                                {
                                    Ellipse ellipse = new Ellipse()
                                    {
                                        Name = ControlNameEnum.shape + "_" + str_time,
                                        Stroke = Brushes.Black,
                                        StrokeThickness = strokeThickness,
                                        Fill = Brushes.Transparent,
                                        Margin = new Thickness(0, 0, 0, 0),
                                    };
                                    ellipse.ContextMenu = this.FindResource("ContextMenu") as System.Windows.Controls.ContextMenu;
                                    gridShape.Children.Add(ellipse);
                                    gridShape.RegisterName(ellipse.Name, ellipse);
                                    if ("3".Equals(shapeModel.ShapeType))
                                    {
                                        move_ccShape.Height = move_ccShape.Width / 2;
                                    }
                                    if (shapeModel.IsFill)
                                    {
                                        ellipse.Fill = Brushes.Black;
                                    }
                                    if (strokeThickness < 1)
                                    {
                                        ellipse.StrokeThickness = 1;
                                    }
                                }

                                // The position deltas are measured against the old margin before
                                // the model's Hlength and Vlength overwrite it.
                                distanceH = shapeModel.Hlength - move_ccShape.Margin.Left;
                                distanceV = shapeModel.Vlength - move_ccShape.Margin.Top;
                                #endregion
                                if (isHorizontal)
                                {
                                    // Both orientation branches set the same margin from the
                                    // model, keeping the existing right and bottom margins.
                                    move_ccShape.Margin = new Thickness(shapeModel.Hlength, shapeModel.Vlength, move_ccShape.Margin.Right, move_ccShape.Margin.Bottom);
                                }
                                else
                                {
                                    move_ccShape.Margin = new Thickness(shapeModel.Hlength, shapeModel.Vlength, move_ccShape.Margin.Right, move_ccShape.Margin.Bottom);
                                }
                                #region 适应布局
                                // distanceW and distanceE start as the negated old size. The final
                                // size is added after any width/height swap, so each delta is new
                                // minus old.
                                distanceW = -move_ccShape.Width;
                                distanceE = -move_ccShape.Height;
                                // Width and height are first taken from the model and then swapped
                                // below if needed.
                                move_ccShape.Height = shapeModel.Elength;
                                move_ccShape.Width = shapeModel.Wlength;
                                RotateTransform rt1 = new RotateTransform(shapeModel.Rotate);
                                gridShape.LayoutTransform = rt1;
                                // Width and height swap only when the angle moves between the
                                // 0/180 group and the 90/270 group. Example: a 100×50 shape
                                // rotated from 0 to 90 becomes 50 wide and 100 tall, so distanceW
                                // is −100+50 = −50 and distanceE is −50+100 = 50.
                                if (shapeModel.Rotate == 0 || shapeModel.Rotate == 180)
                                {
                                    if (rotate == 90 || rotate == 270)
                                    {
                                        move_ccShape.Height = shapeModel.Wlength;
                                        move_ccShape.Width = shapeModel.Elength;
                                    }
                                }
                                else if (shapeModel.Rotate == 90 || shapeModel.Rotate == 270)
                                {
                                    if (rotate == 0 || rotate == 180)
                                    {
                                        move_ccShape.Height = shapeModel.Wlength;
                                        move_ccShape.Width = shapeModel.Elength;
                                    }
                                }

                                // 大小的变化量按交换宽高之后的大小计
                                distanceW += move_ccShape.Width;
                                distanceE += move_ccShape.Height;
                                // The undo target is the inner grid (gridShape) rather than the
                                // container, together with both deltas and the old and new angles.
                                CommandStack.AddUndo(gridShape, CommandTypes.EditImageProperty, distanceH, distanceV, distanceW, distanceE, rotate, shapeModel.Rotate);
                                #endregion
                            }
                        }
                    }

                }
            }

        }

         #endregion

        #region 插入条形码
        /// <summary>
        /// Opens BarCodeWindow2 as an owned modal dialog, but only when a tab is selected. Its
        /// result goes to BarCodeWindow_TransfEvent.
        /// </summary>
        private void btn_BarCode_Click(object sender, RoutedEventArgs e)
        {
            TabControlWithClose.UCTabItemWithClose ctrl = (TabControlWithClose.UCTabItemWithClose)this.tabControl_1.SelectedItem;
            if (ctrl == null)
            {

                return;
            }
            BarCodeWindow2 barWindow = new BarCodeWindow2();
            barWindow.Owner = this;
            barWindow.ShowInTaskbar = false;
            barWindow.TransfEvent += new BarCodeWindow2.TransfDelegate(BarCodeWindow_TransfEvent);
            barWindow.ShowDialog();
        }

        /// <summary>
        /// Maps width codes "0", "1" and "2" to 50, 75 and 150 points and converts them with
        /// dpiX/72. At 96 DPI this gives 66.67, 100 and 200 pixels. Any other string returns 0.
        /// </summary>
        private double SetBarCodeWidth(string strWidth)
        {
            double pointwidth = 0;
            DPI dpi = new DPI();
            float dpiX = dpi.Dpi_x;
            if (strWidth == "0")
            {
                pointwidth = 50 * dpiX / 72;
            }
            else if (strWidth == "1")
            {
                pointwidth = 75 * dpiX / 72;
            }
            else if (strWidth == "2")
            {
                pointwidth = 150 * dpiX / 72;
            }
            return pointwidth;
        }

        /// <summary>
        /// Receives results from both the new-barcode and the edit-barcode dialogs. isColName is
        /// cleared before GetBarCode, and a null model is ignored.
        /// </summary>
        private void BarCodeWindow_TransfEvent(BarCodeModel barCodeModel)
        {
            if (barCodeModel != null)
            {
                barCodeModel.isColName = false;
                GetBarCode(barCodeModel);
            }
        }

        #endregion

        /// <summary>
        /// 选中容器
        /// </summary>
        private void ContentControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Selection handler for every designer container. Ctrl+click toggles the container in
            // the multi-select list checkAllList, while a plain click makes it the single
            // selection held in checkControlName. A null checkAllList means no multi-selection is
            // active.
            ContentControl cc = sender as ContentControl;
            // Any pending drag-drop state is cleared on every press before selection is handled.
            isDragDropInEffect = false;
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // With a list already present, Ctrl+click toggles: a listed container is
                // deselected and removed, and an unlisted one is selected and added.
                if (checkAllList != null)
                {
                    if (checkAllList.Contains(cc.Name))
                    {
                        cc.SetValue(Selector.IsSelectedProperty, false);
                        checkAllList.Remove(cc.Name);
                        // When the last listed item is removed, the single-selection name is
                        // cleared too, leaving nothing selected.
                        if (!(checkAllList.Count > 0))
                        {
                            checkControlName = "";
                        }
                        // SetCheckControl re-marks every container still in the list as selected.
                        SetCheckControl();
                    }
                    else
                    {
                        cc.SetValue(Selector.IsSelectedProperty, true);
                        checkAllList.Add(cc.Name);
                        SetCheckControl();
                    }
                }
                else
                {
                    // On the first Ctrl+click, the list is seeded with the previously
                    // single-selected name, if any, plus this container. Example: with "cc_a"
                    // selected, Ctrl+clicking "cc_b" gives the list [cc_a, cc_b].
                    cc.SetValue(Selector.IsSelectedProperty, true);
                    checkAllList = new List<string>();
                    if (checkControlName != "")
                    {
                        checkAllList.Add(checkControlName);
                    }
                    checkAllList.Add(cc.Name);
                    SetCheckControl();
                    checkControlName = cc.Name;
                }
            }
            else
            {
                // A plain click selects only this container and drops the multi-select list
                // altogether.
                cc.SetValue(Selector.IsSelectedProperty, true);
                checkControlName = cc.Name;
                if (checkAllList != null)
                {
                    checkAllList.Clear();
                    checkAllList = null;
                }
                // For containers whose name contains "bar", the last TextBlock in the inner grid
                // supplies its TextPropertyModel font size and its font family to the toolbar
                // combo boxes.
                if (cc.Name.Contains("bar"))
                {
                    if (cc.Content is Grid grid)
                    {
                        TextBlock tb = null;
                        foreach (FrameworkElement item in grid.Children)
                        {
                            if (item is TextBlock tbTemp)
                            {
                                tb = tbTemp;
                            }
                        }
                        if (tb != null)
                        {
                            TextPropertyModel model = tb.Tag as TextPropertyModel;
                            if (model != null)
                            {
                                cb_FontSize.Text = model.FontSize;
                                cb_FontFamily.Text = tb.FontFamily.ToString();
                            }
                        }
                    }
                }
            }

            // The alignment buttons are refreshed after every selection change, whichever branch
            // ran.
            SetAlignIsEnabled();
        }

        /// <summary>
        /// Sets IsSelected on each ContentControl directly in the print grid whose name is in
        /// checkAllList. It does not deselect the others. It does nothing when there is no print
        /// grid or no list.
        /// </summary>
        private void SetCheckControl()
        {
            Grid printGrid = GetPrintGrid();
            if (printGrid != null && checkAllList != null)
            {
                foreach (UIElement item in printGrid.Children)
                {
                    if (item is ContentControl)
                    {
                        ContentControl cc = item as ContentControl;
                        if (cc != null)
                        {
                            if (checkAllList.Contains(cc.Name))
                            {
                                cc.SetValue(Selector.IsSelectedProperty, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A double-click on a barcode or QR image reopens its dialog, prefilled from the current
        /// element. Single clicks and other name prefixes are ignored.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                isDragDropInEffect = false;
                double pre_rotate = 0.00;
                if (sender is Image)
                {
                    var img = (Image)sender;
                    var imgName = img.Name;
                    // The name is read as underscore-separated parts. The first part is "bar" or
                    // "qr", and for barcodes parts [1] and [2] are parsed as integers into BarType
                    // and BarWidth.
                    string[] strName = imgName.Split('_');
                    if (strName[0] == "bar")
                    {
                        // Barcode rotation lives on the inner grid whose parent is the container.
                        // The old angle defaults to 0 when there is no RotateTransform.
                        if (img.Parent is Grid grid)
                        {
                            ContentControl cc = grid.Parent as ContentControl;
                            RotateTransform rtTemp = grid.LayoutTransform as RotateTransform;
                            if (rtTemp != null)
                            {
                                pre_rotate = rtTemp.Angle;
                            }
                            Grid printGrid = GetPrintGrid();
                            // TranslatePoint gives the container's top-left in print-grid
                            // coordinates, which the dialog receives as its position instead of
                            // the raw margin.
                            Point cc_point = cc.TranslatePoint(new Point(), printGrid);
                            bool displayText = true;
                            string textAlign = "";
                            string starCode = "";
                            double pointWidth = 0;
                            var multiple = 1;
                            // Display, alignment, start-code, point-width and multiple settings
                            // come from the BarCodeModel in the container's Tag. Defaults apply
                            // when the Tag holds no such model.
                            var barCodeModel = cc.Tag as BarCodeModel;
                            if (barCodeModel != null)
                            {
                                displayText = barCodeModel.DisplayText;
                                textAlign = barCodeModel.textAlign;
                                starCode = barCodeModel.StarCode;
                                pointWidth = barCodeModel.PointWidth;
                                multiple = barCodeModel.Multiple;
                            }
                            string strBarCode = "";
                            // The text comes from the last TextBlock in the grid. Its
                            // TextPropertyModel barCodeText is preferred over the displayed text
                            // when present.
                            foreach (UIElement item in grid.Children)
                            {
                                if (item is TextBlock)
                                {
                                    TextBlock tb = item as TextBlock;
                                    if (tb != null)
                                    {
                                        strBarCode = tb.Text;
                                        if (tb.Tag != null)
                                        {
                                            TextPropertyModel tpm = tb.Tag as TextPropertyModel;
                                            if (tpm != null)
                                            {
                                                strBarCode = tpm.barCodeText;
                                            }
                                        }
                                    }
                                }

                            }
                            string colName = "";
                            // The inner grid's Tag, when set, carries the column name passed back
                            // to the dialog.
                            if (grid.Tag != null)
                            {
                                colName = grid.Tag.ToString();
                            }
                            // IsAgain and PreImageName route the dialog's result to the edit path
                            // for this image, not to a new insertion. The actual size and the
                            // current blank, margin and orientation settings are passed along.
                            BarCodeModel barModel = new BarCodeModel()
                            {
                                BarType = Convert.ToInt32(strName[1]),
                                BarWidth = Convert.ToInt32(strName[2]),
                                DisplayText = displayText,
                                textAlign = textAlign,
                                StarCode = starCode,
                                Content = strBarCode,
                                IsAgain = true,
                                PreImageName = imgName,
                                Hlength = cc_point.X,
                                Vlength = cc_point.Y,
                                Wlength = cc.ActualWidth,
                                Elength = cc.ActualHeight,
                                IsSaveSize = true,
                                Rotate = pre_rotate,
                                colName = colName,
                                dBlank = this.dBlankPX,
                                paperMargin = this.PaperMargin,
                                isHorizontal = this.isHorizontal,
                                PointWidth = pointWidth,
                                Multiple = multiple
                            };
                            BarCodeWindow2 barWindow = new BarCodeWindow2(barModel);
                            barWindow.Owner = this;
                            barWindow.ShowInTaskbar = false;
                            barWindow.TransfEvent += new BarCodeWindow2.TransfDelegate(BarCodeWindow_TransfEvent);
                            barWindow.ShowDialog();
                        }
                    }
                    else if (strName[0] == "qr")
                    {
                        ContentControl cc = img.Parent as ContentControl;

                        // For QR codes the rotation sits on the image itself, not on an inner grid as
                        // it does for barcodes.
                        RotateTransform rtTemp = img.LayoutTransform as RotateTransform;
                        if (rtTemp != null)
                        {
                            pre_rotate = rtTemp.Angle;
                        }
                        // The QR image's Tag is split on underscores. Part [0] is BarType, part
                        // [1] is CheckType and part [2] is the column name, which is read only
                        // when there are at least three parts. The whole Tag is also passed as
                        // FilePath.
                        var tempName = img.Tag.ToString().Split('_');
                        var colName = "";
                        if (tempName.Length >= 3)
                        {
                            colName = tempName[2];
                        }
                        Grid printGrid = GetPrintGrid();
                        Point cc_point = cc.TranslatePoint(new Point(), printGrid);
                        // QR content is read from the container's Tag. As with barcodes, the
                        // position comes from TranslatePoint and the size from the actual width
                        // and height.
                        QRCodeModel barModel = new QRCodeModel()
                        {
                            IsAgain = true,
                            PreImageName = imgName,
                            Content = cc.Tag.ToString(),
                            FilePath = img.Tag.ToString(),
                            Hlength = cc_point.X,
                            Vlength = cc_point.Y,
                            Wlength = cc.ActualWidth,
                            Elength = cc.ActualHeight,
                            IsSaveSize = true,
                            Rotate = pre_rotate,
                            dBlank = this.dBlankPX,
                            paperMargin = this.PaperMargin,
                            isHorizontal = this.isHorizontal,
                            BarType = tempName[0],
                            CheckType = tempName[1],
                            colName = colName,
                        };
                        QRCodeWindow barWindow = new QRCodeWindow(barModel);
                        barWindow.Owner = this;
                        barWindow.ShowInTaskbar = false;
                        barWindow.TransfEvent += new QRCodeWindow.TransfDelegate(QRCodeWindow_TransfEvent);
                        barWindow.ShowDialog();
                    }
                }
            }
        }
        #region 插入二维码

        /// <summary>
        /// Opens QRCodeWindow as an owned modal dialog, but only when a tab is selected. Its result
        /// goes to QRCodeWindow_TransfEvent.
        /// </summary>
        private void btn_QRcode_Click(object sender, RoutedEventArgs e)
        {
            TabControlWithClose.UCTabItemWithClose ctrl = (TabControlWithClose.UCTabItemWithClose)this.tabControl_1.SelectedItem;
            if (ctrl == null)
            {
                return;
            }
            QRCodeWindow barWindow = new QRCodeWindow();
            barWindow.Owner = this;
            barWindow.ShowInTaskbar = false;
            barWindow.TransfEvent += new QRCodeWindow.TransfDelegate(QRCodeWindow_TransfEvent);
            barWindow.ShowDialog();
        }

        /// <summary>
        /// Receives results from both the new-QR and the edit-QR dialogs. isColName is cleared
        /// before GetQRCode, and a null model is ignored.
        /// </summary>
        private void QRCodeWindow_TransfEvent(QRCodeModel qRCodeModel)
        {
            if (qRCodeModel != null)
            {
                qRCodeModel.isColName = false;
                GetQRCode(qRCodeModel);
            }
        }

        #endregion 插入二维码

        #region 插入日期
        /// <summary>
        /// Opens TimeStampWindow as an owned modal dialog, but only when a tab is selected. Its
        /// result goes to TimeWindow_TransfEvent.
        /// </summary>
        private void btn_TimeStamp_Click(object sender, RoutedEventArgs e)
        {
            TabControlWithClose.UCTabItemWithClose ctrl = (TabControlWithClose.UCTabItemWithClose)this.tabControl_1.SelectedItem;
            if (ctrl == null)
            {
                return;
            }
            TimeStampWindow timeWindow = new TimeStampWindow();
            timeWindow.Owner = this;
            timeWindow.ShowInTaskbar = false;
            timeWindow.TransfEvent += new TimeStampWindow.TransfDelegate(TimeWindow_TransfEvent);
            timeWindow.ShowDialog();
        }

        /// <summary>
        /// Gets the date-stamp dialog's result. When IsAgain is set, it updates the RichTextBox
        /// named ControlName in place. Otherwise it builds a new container holding a read-only
        /// RichTextBox that shows StrPreview.
        /// </summary>
        private void TimeWindow_TransfEvent(TimeStampModel timeStampModel)
        {
            if (timeStampModel != null)
            {
                // Both flags are raised for either path before any lookup happens.
                isNewWord = true;
                Global.isEdit = true;
                Grid printGrid = GetPrintGrid();
                if (timeStampModel.IsAgain)
                {
                    RichTextBox rtb_temp = printGrid.FindName(timeStampModel.ControlName) as RichTextBox;
                    // The RichTextBox name is built from DtDateTime to the second plus
                    // SelectIndex. It is applied only when the preview text has changed.
                    string strRichTextBox = "rtb_date_" + timeStampModel.DtDateTime.ToString("yyyyMMddHHmmss") + "_" + timeStampModel.SelectIndex;
                    ContentControl cc = null;
                    Grid gridTemp = rtb_temp.Parent as Grid;
                    if (gridTemp != null)
                    {
                        cc = gridTemp.Parent as ContentControl;
                    }
                    double distanceH = 0.00;
                    double distanceV = 0.00;
                    double pre_rotate = 0.00;
                    if (cc != null)
                    {
                        // The container margin sits 5 below the model's coordinates. Example:
                        // Hlength 45 puts the left margin at 40, and from an old left margin of 30
                        // that records a distanceH of 10.
                        distanceH = timeStampModel.Hlength - 5 - cc.Margin.Left;
                        distanceV = timeStampModel.Vlength - 5 - cc.Margin.Top;
                        cc.Margin = new Thickness(timeStampModel.Hlength - 5, timeStampModel.Vlength - 5, cc.Margin.Right, cc.Margin.Bottom);
                    }
                    // Date rotation lives on the RichTextBox's own LayoutTransform. The old angle
                    // defaults to 0.
                    RotateTransform rt = rtb_temp.LayoutTransform as RotateTransform;
                    if (rt != null)
                    {
                        pre_rotate = rt.Angle;
                    }
                    RotateTransform rt1 = new RotateTransform(timeStampModel.Rotate);
                    rtb_temp.LayoutTransform = rt1;

                    // If the preview text is unchanged, only position and rotation are recorded,
                    // with false as the content-changed flag. Otherwise the text, Tags and name
                    // are replaced as well.
                    if (timeStampModel.StrOldPreview.Equals(timeStampModel.StrPreview))
                    {
                        CommandStack.AddUndo(rtb_temp, CommandTypes.EditRtbProperty, distanceH, distanceV, pre_rotate, timeStampModel.Rotate, false);
                    }
                    else
                    {
                        // The old container and RichTextBox Tags are captured before being
                        // overwritten, so the undo entry can carry them along with the old name
                        // and old preview.
                        object oldTimeStamp = cc.Tag;
                        object oldProperty = rtb_temp.Tag;
                        cc.Tag = timeStampModel.TimeStamp;
                        TextPropertyModel tpm = new TextPropertyModel()
                        {
                            TimeStampFormat = timeStampModel.TimeStampFormat
                        };
                        // The new TextPropertyModel carries only TimeStampFormat from the dialog.
                        rtb_temp.Tag = tpm;
                        rtb_temp.Name = strRichTextBox;
                        // The document is rebuilt as a single paragraph holding one run of the new
                        // preview text.
                        System.Windows.Documents.FlowDocument fd = new System.Windows.Documents.FlowDocument();
                        System.Windows.Documents.Paragraph p = new System.Windows.Documents.Paragraph();
                        System.Windows.Documents.Run r = new System.Windows.Documents.Run(timeStampModel.StrPreview);
                        p.Inlines.Add(r);
                        fd.Blocks.Add(p);
                        rtb_temp.Document = fd;
                        // The new name is registered before the old one is unregistered, so
                        // FindName keeps working under the new name on later edits.
                        printGrid.RegisterName(strRichTextBox, rtb_temp);
                        printGrid.UnregisterName(timeStampModel.ControlName);

                        CommandStack.AddUndo(rtb_temp, CommandTypes.EditRtbProperty, distanceH, distanceV, pre_rotate, timeStampModel.Rotate, true, timeStampModel.ControlName, timeStampModel.StrOldPreview, oldTimeStamp, oldProperty);
                    }



                }
                else
                {
                    // New date item: the selection is cleared first, and the container is named
                    // "dp_" plus the 18-digit timestamp and registered in the print grid.
                    GetClearSelect(printGrid);
                    var datetime = System.DateTime.Now.ToString("yyyyMMddHHmmssffff");
                    string cc_name = "dp_" + datetime;
                    ContentControl contentWord = new ContentControl()
                    { Name = cc_name, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, Padding = new Thickness(0), Tag = timeStampModel.TimeStamp };


                    Style left = this.FindResource("DesignerItemStyle") as Style;

                    contentWord.Style = left;

                    contentWord.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ContentControl_PreviewMouseLeftButtonDown);
                    printGrid.Children.Add(contentWord);

                    printGrid.RegisterName(cc_name, contentWord);


                    // Applies the same negative right/bottom margin rule as for shapes, but
                    // computed from the container's actual width and height.
                    contentWord.Margin = new Thickness(contentWord.Margin.Left, contentWord.Margin.Top, -(this.maxContrSize - contentWord.Margin.Left - contentWord.ActualWidth), -(this.maxContrSize - contentWord.Margin.Top - contentWord.ActualHeight));

                    Grid grid = new Grid()
                    { Name = "gridText_" + datetime, Margin = new Thickness(0, 0, 0, 0), Background = Brushes.Transparent };
                    grid.ContextMenu = this.FindResource("ContextMenu") as System.Windows.Controls.ContextMenu;
                    grid.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(GridText_PreviewMouseLeftButtonDown);
                    contentWord.Content = grid;
                    contentWord.RegisterName(grid.Name, grid);


                    //画个富文本
                    TextPropertyModel tpm = new TextPropertyModel();
                    // The stored font size is the string "22". The RichTextBox's real FontSize is
                    // 22 multiplied by FontSizeScale, using the family selected in the toolbar
                    // combo box.
                    tpm.FontSize = "22";
                    string strRichTextBox = "rtb_date_" + timeStampModel.DtDateTime.ToString("yyyyMMddHHmmss") + "_" + timeStampModel.SelectIndex;

                    // The box is read-only, borderless and transparent, with a 5-unit margin
                    // inside the inner grid.
                    RichTextBox rtb = new RichTextBox()
                    {
                        Name = strRichTextBox,
                        Padding = new Thickness(0, 0, 0, 0),
                        Margin = new Thickness(5),
                        AllowDrop = true,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        BorderThickness = new Thickness(0),
                        VerticalAlignment = VerticalAlignment.Top,
                        BorderBrush = Brushes.Transparent,
                        FontSize = 22 * FontSizeScale,
                        FontFamily = new System.Windows.Media.FontFamily(cb_FontFamily.SelectedValue.ToString()),
                        Background = Brushes.Transparent,
                        Tag = tpm,
                        IsReadOnly = true
                    };
                    // The new container and its RichTextBox become the current selection targets.
                    checkControlName = cc_name;
                    checkRichTextBoxName = strRichTextBox;
                    // Vertical scrolling is disabled.
                    rtb.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;

                    #region 双击富文本获取焦点
                    // These handlers give date boxes the same focus, click and right-click
                    // behavior as other rich-text items.
                    rtb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Rtb_PreviewMouseLeftButtonDown);
                    rtb.Loaded += new RoutedEventHandler(Rtb_Loaded);
                    rtb.GotFocus += new RoutedEventHandler(Rtb_GotFocus);
                    rtb.PreviewMouseRightButtonDown += new MouseButtonEventHandler(Rtb_PreviewMouseRightButtonDown);
                    rtb.LostFocus += new RoutedEventHandler(Rtb_LostFocus);
                    #endregion
                    rtb.Document = new FlowDocument(new Paragraph(new Run(timeStampModel.StrPreview)));
                    // A LineHeight of 1 keeps the single line of date text tightly sized.
                    rtb.Document.LineHeight = 1;
                    rtb.ContextMenu = this.FindResource("ContextMenu") as System.Windows.Controls.ContextMenu;
                    grid.Children.Add(rtb);
                    grid.RegisterName(rtb.Name, rtb);
                    //计算容丢得宽度
                    System.Windows.Media.FormattedText fText = new System.Windows.Media.FormattedText(timeStampModel.StrPreview,
                                System.Globalization.CultureInfo.CurrentUICulture,
                                FlowDirection.LeftToRight,
                                new System.Windows.Media.Typeface(rtb.FontFamily, rtb.FontStyle, rtb.FontWeight, rtb.FontStretch),
                                rtb.FontSize,
                                Brushes.Black);
                    // The container is sized to the measured text width plus 23. Example: text 150
                    // wide gives a container 173 wide.
                    Size treeSize = new Size(fText.Width, fText.Height);
                    contentWord.Width = treeSize.Width + 23;

                    //打印机不支持热敏时
                    if (!Global.printerInfoModel.supportHeatSensitive)
                    {
                        // Only for non-heat-sensitive printers, the box width follows the text on
                        // every change: the formatted width including trailing whitespace, plus
                        // 12.
                        rtb.TextChanged += (o, t) =>
                        {
                            rtb.Width = FlowDocumentExtensions.GetFormattedText(rtb.Document).WidthIncludingTrailingWhitespace + 12;
                        };
                    }
                    // Rtb_TextChanged is attached for every date box, alongside the width handler
                    // above when that one applies.
                    rtb.TextChanged += new TextChangedEventHandler(Rtb_TextChanged);


                    // Finishes like the shape path: marks the item selected, refreshes alignment
                    // buttons, records an Add undo entry and reapplies drag handling.
                    contentWord.SetValue(Selector.IsSelectedProperty, true);
                    SetAlignIsEnabled();
                    CommandStack.AddUndo(contentWord, CommandTypes.Add);
                    SetDrag();
                }
            }
        }

        #endregion 插入日期


        #region 插入图标

        /// <summary>
        /// Opens InsertIconWindow as an owned modal dialog, but only when a tab is selected. Its
        /// result goes to insertIconWindow_TransfEvent.
        /// </summary>
        private void btn_Icon_Click(object sender, RoutedEventArgs e)
        {
            TabControlWithClose.UCTabItemWithClose ctrl = (TabControlWithClose.UCTabItemWithClose)this.tabControl_1.SelectedItem;
            if (ctrl == null)
            {
                return;
            }
            InsertIconWindow insertIconWindow = new InsertIconWindow();
            insertIconWindow.Owner = this;
            insertIconWindow.ShowInTaskbar = false;
            insertIconWindow.TransfEvent += new InsertIconWindow.TransfDelegate(insertIconWindow_TransfEvent);
            insertIconWindow.ShowDialog();
        }
         #endregion
    }
}
