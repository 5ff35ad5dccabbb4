/*
 * Adds and edits QR code images on the current label's print grid, handles several menu commands
 * (print settings, exit, select all, insert picture, insert text), makes label elements draggable,
 * and starts a new label. Every element is registered by name on the print grid, so later calls
 * can find it with FindName: the edit path, select-all and multi-select dragging all rely on those
 * names. Shared window state links the parts. Global.isEdit marks unsaved changes for the exit and
 * new-label prompts, checkAllList and checkControlName hold the selection, and undoLeft, undoTop,
 * pos and isDragDropInEffect carry a drag from mouse-down through mouse-move to mouse-up. Each
 * change pushes an entry onto CommandStack so it can be undone.
 */
using Newtonsoft.Json;
using RenviRo.Tools;
using RenviRo.UserControlDemo;
using TorveRex;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Drawing;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Printing;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Cursors = System.Windows.Input.Cursors;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using RichTextBox = System.Windows.Controls.RichTextBox;
using TextBox = System.Windows.Controls.TextBox;

namespace RenviRo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow
    {
        #region//二维码
        /// <summary>
        /// 新增或修改二维码
        /// </summary>
        private void GetQRCode(QRCodeModel qRCodeModel)
        {
            // A null model does nothing, and the document is not marked as edited.
            if (qRCodeModel != null)
            {
                // Marks the document as modified, so exiting or starting a new label will ask
                // whether to save.
                Global.isEdit = true;
                bool isInvalid = false;
                CreateQRCodeHelper qrCodeHelper = new CreateQRCodeHelper();
                // Renders the content as a 200 by 200 bitmap for the chosen code type and check
                // level. A null result means no image could be produced, which leads to the
                // placeholder below.
                BitmapImage bitmapImage = qrCodeHelper.Create2DCode(qRCodeModel.Content, qRCodeModel.BarType, qRCodeModel.CheckType, 200, 200);
                if (bitmapImage == null)
                {
                    // Uses the packed invalid.png resource as the image. Setting isColName to true
                    // keeps a newly added invalid image out of importDic (see the add branch).
                    BitmapImage invalidImage = new BitmapImage();
                    invalidImage.BeginInit();
                    invalidImage.UriSource = new Uri("pack://application:,,,/Image/invalid.png");
                    invalidImage.EndInit();
                    bitmapImage = invalidImage;
                    qRCodeModel.isColName = true;
                    isInvalid = true;
                }
                Grid printGrid = GetPrintGrid();
                string nameSuffix = "";
                if (isInvalid)
                {
                    // The timestamp goes down to ten-thousandths of a second, which keeps
                    // generated names distinct between calls.
                    nameSuffix = "isInvalid" + DateTime.Now.ToString("yyyyMMddHHmmssffff");
                }
                else
                {
                    // Valid codes encode their type in the name, for example BarType "QR" and
                    // CheckType "M" give "QR_M_<timestamp>".
                    nameSuffix = qRCodeModel.BarType + "_" + qRCodeModel.CheckType + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff");
                }
                // IsAgain selects between editing an existing QR element and adding a new one.
                if (qRCodeModel.IsAgain)
                {
                    #region//修改
                    double offsetLeft = 0;
                    double offsetTop = 0;
                    double offsetWidth = 0;
                    double offsetHeight = 0;
                    double oldAngle = 0;
                    // PreImageName is expected to start with the three-character "qr_" prefix.
                    // Stripping it and adding "cc_qr_" gives the container's name, for example
                    // "qr_QR_M_1" becomes "cc_qr_QR_M_1". A name shorter than three characters
                    // makes Substring throw.
                    string preName = qRCodeModel.PreImageName.Substring(3, qRCodeModel.PreImageName.Length - 3);
                    string preContainerName = "cc_qr_" + preName;
                    // If no container with that name is registered, the edit is skipped entirely
                    // and no undo entry is pushed.
                    ContentControl container = printGrid.FindName(preContainerName) as ContentControl;
                    if (container != null)
                    {
                        Image qrImage = printGrid.FindName(qRCodeModel.PreImageName) as Image;
                        // The previous rotation is saved for the undo entry. It stays 0 when the
                        // image has no RotateTransform.
                        RotateTransform oldRotate = qrImage.LayoutTransform as RotateTransform;
                        if (oldRotate != null)
                        {
                            oldAngle = oldRotate.Angle;
                        }
                        if (!nameSuffix.Contains("invalid"))
                        {
                            // Gives the container and the image names built from the new suffix.
                            // The new names are registered before the old ones are unregistered,
                            // so FindName resolves the same controls under their new names.
                            container.Name = "cc_qr_" + nameSuffix;
                            container.Tag = qRCodeModel.Content;
                            string imageName = "qr_" + nameSuffix;
                            qrImage.Name = "qr_" + nameSuffix;
                            qrImage.Source = bitmapImage;
                            qrImage.Stretch = Stretch.Fill;
                            printGrid.RegisterName("cc_qr_" + nameSuffix, container);
                            printGrid.UnregisterName(preContainerName);
                            container.RegisterName("qr_" + nameSuffix, qrImage);
                            container.UnregisterName(qRCodeModel.PreImageName);
                            RotateTransform rotate = new RotateTransform(qRCodeModel.Rotate);
                            qrImage.LayoutTransform = rotate;
                            // importDic maps an image name to its bound data column, so the entry
                            // is moved from the old image name to the new one.
                            if (importDic != null)
                            {
                                importDic.Remove(qRCodeModel.PreImageName);
                                importDic.Add(imageName, qRCodeModel.colName);
                            }
                        }
                        else
                        {
                            qrImage.Source = bitmapImage;
                            RotateTransform rotate = new RotateTransform(qRCodeModel.Rotate);
                            qrImage.LayoutTransform = rotate;
                        }
                        if (importDic != null)
                        {
                            // With an import dictionary, the Tag holds "type_check_column". The
                            // first two segments are kept and the column is replaced, for example
                            // "QR_M_Name" with colName "Code" becomes "QR_M_Code". At least two
                            // underscore-separated parts are required.
                            string[] tagParts = qrImage.Tag.ToString().Split('_');
                            qrImage.Tag = tagParts[0] + "_" + tagParts[1] + "_" + qRCodeModel.colName;
                        }
                        else
                        {
                            qrImage.Tag = qRCodeModel.BarType + "_" + qRCodeModel.CheckType;
                        }
                        // Offsets are the new values minus the current ones, taken before the
                        // margin changes. For example, an old left margin of 10 and an Hlength of
                        // 25 give an offsetLeft of 15.
                        offsetLeft = qRCodeModel.Hlength - container.Margin.Left;
                        offsetTop = qRCodeModel.Vlength - container.Margin.Top;
                        if (importDic == null)
                        {
                            if (isHorizontal)
                            {
                                container.Margin = new Thickness(qRCodeModel.Hlength, qRCodeModel.Vlength, container.Margin.Right, container.Margin.Bottom);
                            }
                            else
                            {
                                container.Margin = new Thickness(qRCodeModel.Hlength, qRCodeModel.Vlength, container.Margin.Right, container.Margin.Bottom);
                            }
                        }
                        // Size deltas are computed before the new size is applied, so they record
                        // the difference from the old size.
                        offsetWidth = qRCodeModel.Wlength - container.Width;
                        offsetHeight = qRCodeModel.Elength - container.Height;
                        container.Height = qRCodeModel.Elength;
                        container.Width = qRCodeModel.Wlength;
                        // The undo entry records position and size deltas together with the old
                        // and new angles, so a single undo can reverse the whole property edit.
                        CommandStack.AddUndo(qrImage, CommandTypes.EditImageProperty, new object[] { offsetLeft, offsetTop, offsetWidth, offsetHeight, oldAngle, qRCodeModel.Rotate });
                    }
                    #endregion
                }
                else
                {
                    #region//新增
                    // Clears the current selection first, so that only the new item ends up
                    // selected.
                    GetClearSelect(printGrid);
                    double size = 0;
                    // The starting side length comes from the grid's height in horizontal layout
                    // and its width otherwise. Subtracting 4 fits the square inside the 2-pixel
                    // margin, for example a height of 200 gives a 196 by 196 container.
                    if (isHorizontal)
                    {
                        size = printGrid.ActualHeight;
                    }
                    else
                    {
                        size = printGrid.ActualWidth;
                    }
                    string containerName = "cc_qr_" + nameSuffix;
                    ContentControl container = new ContentControl()
                    {
                        Width = size - 4,
                        Height = size - 4,
                        Name = containerName,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        Margin = new Thickness(2)
                    };
                    Style style = (Style)this.FindResource("DesignerItemStyle");
                    container.Style = style;
                    container.PreviewMouseLeftButtonDown += ContentControl_PreviewMouseLeftButtonDown;
                    container.Tag = qRCodeModel.Content;
                    // When the selected printer supports heat-sensitive printing, the size is
                    // fixed at 60 by 60 instead.
                    if (Global.printerInfoModel.supportHeatSensitive)
                    {
                        container.Width = 60;
                        container.Height = 60;
                    }
                    // The right and bottom margins are negative: -(maxContrSize - left - width).
                    // This lets the container's layout slot reach past the grid edge. For example,
                    // with maxContrSize 1000, left 2 and width 60, the right margin is -938.
                    container.Margin = new Thickness(container.Margin.Left, container.Margin.Top, -(maxContrSize - container.Margin.Left - container.Width), -(maxContrSize - container.Margin.Top - container.Height));
                    string imageName = "qr_" + nameSuffix;
                    Image qrImage = new Image();
                    qrImage.Name = "qr_" + nameSuffix;
                    qrImage.Stretch = Stretch.Fill;
                    qrImage.Source = bitmapImage;
                    // The Tag starts as "type_check". When the code is bound to a column, a third
                    // segment is appended below, matching the format the edit branch expects.
                    qrImage.Tag = qRCodeModel.BarType + "_" + qRCodeModel.CheckType;
                    qrImage.MouseLeftButtonDown += Image_MouseLeftButtonDown;
                    qrImage.PreviewMouseRightButtonDown += Image_PreviewMouseRightButtonDown;
                    qrImage.ContextMenu = (ContextMenu)this.FindResource("ContextMenu");
                    container.Content = qrImage;
                    printGrid.Children.Add(container);
                    // Registers both names so that the edit path, select-all and drag code can
                    // locate them with FindName.
                    printGrid.RegisterName(containerName, container);
                    container.RegisterName("qr_" + nameSuffix, qrImage);
                    // Only valid codes are recorded in importDic. Invalid ones had isColName set
                    // to true above.
                    if (!qRCodeModel.isColName)
                    {
                        if (importDic != null)
                        {
                            importDic.Add(imageName, qRCodeModel.colName);
                            qrImage.Tag = qrImage.Tag + "_" + qRCodeModel.colName;
                        }
                    }
                    // The new container becomes the current, selected control, and align buttons
                    // are refreshed to reflect a selection.
                    checkControlName = container.Name;
                    System.Windows.Controls.Primitives.Selector.SetIsSelected(container, true);
                    SetAlignIsEnabled();
                    // The Add undo entry carries no extra data, because the container itself
                    // identifies what to remove.
                    CommandStack.AddUndo(container, CommandTypes.Add, new object[0]);
                    // Walks the grid again so that the newly added container receives the mouse
                    // drag handlers.
                    SetDrag();
                    #endregion
                }
            }
        }
        #endregion

        #region//菜单
        /// <summary>
        /// 打印设置
        /// </summary>
        private void MI_PrintSet_Click(object sender, RoutedEventArgs e)
        {
            Grid printGrid = GetPrintGrid();
            if (printGrid != null)
            {
                // Auto length is inferred from the UI: a fixed-length value is editable only when
                // auto length is off.
                bool isAutoLength = true;
                if (LableLenth.IsEnabled)
                {
                    isAutoLength = false;
                }
                // Copies the current label settings into the model shown by the print settings
                // dialog. The nullable numeric controls are read with .Value.
                PrinterModel printerModel = new PrinterModel()
                {
                    PrinterName = Global.printerInfoModel.checkPrinterName,
                    OutputType = "标准",
                    PageSize = cb_lableWidth.SelectedValue.ToString(),
                    LableLength = LableLenth.Value.Value,
                    PageMargins = num_Blank.Value.Value,
                    LabelHorizontal = isHorizontal,
                    IsAutoLenth = isAutoLength
                };
                // The serial printer port is checked before the dialog opens.
                CheckSerialPrinterPort();
                PrinterWindow printSetWindow = new PrinterWindow(printerModel);
                printSetWindow.Owner = this;
                printSetWindow.ShowInTaskbar = false;
                // Results come back through events. TransfEvent writes the chosen settings back
                // into this window, and TransfEventPrint handles printing from the dialog.
                printSetWindow.TransfEvent += PrintSetWindow_TransfEvent;
                printSetWindow.TransfEventPrint += PrinterWindow_TransfEventPrint;
                printSetWindow.ShowDialog();
            }
        }

        /// <summary>
        /// 打印设置返回
        /// </summary>
        private void PrintSetWindow_TransfEvent(PrinterModel printerModel)
        {
            if (printerModel != null)
            {
                // The grid is resized only when a page size was returned. An empty size keeps the
                // current one.
                if (!string.IsNullOrEmpty(printerModel.PageSize))
                {
                    cb_lableWidth.SelectedValue = printerModel.PageSize;
                    SetPrintGridSize(printerModel.PageSize);
                }
                num_Blank.Value = printerModel.PageMargins;
                LableLenth.Value = printerModel.LableLength;
                // The auto and fixed-length check boxes are set as opposites. Enabling LableLenth
                // is what MI_PrintSet_Click and Element_MouseMove read as fixed-length mode.
                if (printerModel.IsAutoLenth)
                {
                    LableLenth.IsEnabled = false;
                    cb_Auto.IsChecked = true;
                    cb_FixedLength.IsChecked = false;
                }
                else
                {
                    LableLenth.IsEnabled = true;
                    cb_Auto.IsChecked = false;
                    cb_FixedLength.IsChecked = true;
                }
                if (printerModel.LabelHorizontal)
                {
                    // Calls the orientation button handlers with null arguments to reuse their
                    // layout switch.
                    btn_Horizontal_Click(null, null);
                }
                else
                {
                    btn_Vertical_Click(null, null);
                }
                // Keeps the printer combo box in step with the printer index stored globally.
                cb_LocalPrint.SelectedIndex = Global.printerInfoModel.checkPrinterIndex;
            }
        }

        /// <summary>
        /// 退出
        /// </summary>
        private void MI_Exit_Click(object sender, RoutedEventArgs e)
        {
            // Unsaved changes prompt Yes, No or Cancel. Yes saves before deleting temporary files
            // and shutting down, No discards changes, and Cancel leaves the window open.
            if (Global.isEdit)
            {
                MessageBoxResult result = MessageBox.Show("是否对文件进行保存？", "提示", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // isClose is set before Close() on both prompted paths.
                    isClose = true;
                    SaveAs();
                    DeleteTempFile();
                    Close();
                    Application.Current.Shutdown();
                }
                else if (result == MessageBoxResult.No)
                {
                    isClose = true;
                    DeleteTempFile();
                    Close();
                    Application.Current.Shutdown();
                }
            }
            else
            {
                DeleteTempFile();
                Close();
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void MI_CheckAll_Click(object sender, RoutedEventArgs e)
        {
            Grid printGrid = GetPrintGrid();
            if (printGrid != null)
            {
                // The selection list is rebuilt from scratch on each select-all.
                checkAllList = new List<string>();
                int index = 0;
                foreach (UIElement child in printGrid.Children)
                {
                    if (child is DockPanel)
                    {
                        DockPanel dockPanel = child as DockPanel;
                        if (dockPanel != null)
                        {
                            // DockPanels show selection with an oblique-line brush instead of the
                            // Selector selected state.
                            dockPanel.Background = GenerateRightObliqueLineBrush();
                            checkAllList.Add(dockPanel.Name);
                        }
                    }
                    else if (child is ContentControl)
                    {
                        ContentControl contentControl = child as ContentControl;
                        if (contentControl != null)
                        {
                            System.Windows.Controls.Primitives.Selector.SetIsSelected(contentControl, true);
                            checkAllList.Add(contentControl.Name);
                            // index counts every child, not only ContentControls, so
                            // checkControlName is set only when the grid's first child is a
                            // ContentControl.
                            if (index == 0)
                            {
                                checkControlName = contentControl.Name;
                            }
                        }
                    }
                    // Children that are neither DockPanel nor ContentControl are not selected, but
                    // they still advance the index.
                    index++;
                }
                // Refreshes the align buttons now that several items are selected.
                SetAlignIsEnabled();
            }
        }

        /// <summary>
        /// 插入图片
        /// </summary>
        private void MI_Picture_Click(object sender, RoutedEventArgs e)
        {
            // Inserting requires an open label tab. Without one, nothing happens.
            TabControlWithClose.UCTabItemWithClose tabItem = (TabControlWithClose.UCTabItemWithClose)tabControl_1.SelectedItem;
            if (tabItem != null)
            {
                Global.isEdit = true;
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Title = "读取图像文件";
                // The first filter entry combines every supported image type, and FilterIndex 1
                // selects it by default.
                openFileDialog.Filter = "图像文件（*.BMP;*.WMF;*.EMF;*.JPG;*.TIF;*.PNG）|*.BMP;*.WMF;*.EMF;*.JPG;*.TIF;*.PNG|位图(*.BMP)|*.BMP|图元文件(*.WMF;*.EMF)|*.WMF;*.EMF|JPEG(*.JPG)|*.JPG|TIFF(*.TIF)|*.TIF|PNG(*.PNG)|*.PNG";
                openFileDialog.FileName = string.Empty;
                openFileDialog.FilterIndex = 1;
                openFileDialog.RestoreDirectory = true;
                openFileDialog.DefaultExt = "BMP";
                System.Windows.Forms.DialogResult dialogResult = openFileDialog.ShowDialog();
                // Only Cancel aborts. Any other dialog result passes the chosen path on to
                // SetInsertImage in "insert" mode.
                if (dialogResult == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }
                string fileName = openFileDialog.FileName;
                SetInsertImage(fileName, "insert");
            }
        }

        /// <summary>
        /// 插入文本
        /// </summary>
        private void MI_SetText_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the auto-text button handler, so the menu item and the button behave
            // identically.
            btn_SetAutoText_Click(sender, e);
        }
        #endregion

        #region//拖动
        /// <summary>
        /// 为标签上的控件绑定拖动事件
        /// </summary>
        private void SetDrag()
        {
            Grid printGrid = GetPrintGrid();
            foreach (UIElement child in printGrid.Children)
            {
                // Buttons, text boxes and the other listed controls handle mouse button events
                // themselves. AddHandler with handledEventsToo set to true still delivers those
                // events to the drag handlers. These controls also get LostFocus so their border
                // can be reset.
                if (child is Button || child is TextBox || child is RichTextBox || child is Border)
                {
                    child.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(Element_MouseLeftButtonDown), true);
                    child.AddHandler(UIElement.MouseMoveEvent, new System.Windows.Input.MouseEventHandler(Element_MouseMove), true);
                    child.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(Element_MouseLeftButtonUp), true);
                    child.GotFocus += Element_GotFocus;
                    child.LostFocus += Element_LostFocus;
                }
                else
                {
                    // Other elements receive ordinary, unhandled mouse events, so plain
                    // subscriptions are enough.
                    child.MouseMove += Element_MouseMove;
                    child.MouseLeftButtonDown += Element_MouseLeftButtonDown;
                    child.MouseLeftButtonUp += Element_MouseLeftButtonUp;
                    child.GotFocus += Element_GotFocus;
                }
            }
        }

        private void Element_LostFocus(object sender, RoutedEventArgs e)
        {
            UIElement element = sender as UIElement;
            if (element is TextBox || element is RichTextBox)
            {
                // SetCurrentValue changes the border thickness without replacing any binding or
                // style on the property.
                element.SetCurrentValue(Border.BorderThicknessProperty, new Thickness(1));
            }
        }

        private void Element_GotFocus(object sender, RoutedEventArgs e)
        {
            UIElement element = sender as UIElement;
            if (element is TextBox || element is RichTextBox)
            {
                element.SetCurrentValue(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1));
                // Every rich text box is first reset to Tag "0", and then the focused one gets Tag
                // 1 (an integer). This marks which box is active for alignment.
                SetAlignmentTag();
                RichTextBox richTextBox = element as RichTextBox;
                if (richTextBox != null)
                {
                    richTextBox.Tag = 1;
                }
            }
        }

        /// <summary>
        /// 重置所有文本框的对齐标记
        /// </summary>
        private void SetAlignmentTag()
        {
            TabControlWithClose.UCTabItemWithClose tabItem = (TabControlWithClose.UCTabItemWithClose)tabControl_1.SelectedItem;
            if (tabItem != null)
            {
                // Expects the tab content to be a ScrollViewer holding a Grid. Only RichTextBoxes
                // inside that grid's child Grids are reset, one level deep.
                ScrollViewer scrollViewer = (ScrollViewer)tabItem.Content;
                Grid contentGrid = (Grid)scrollViewer.Content;
                foreach (UIElement child in contentGrid.Children)
                {
                    if (child is Grid)
                    {
                        Grid grid = (Grid)child;
                        foreach (UIElement item in grid.Children)
                        {
                            if (item is RichTextBox)
                            {
                                RichTextBox richTextBox = (RichTextBox)item;
                                richTextBox.Tag = "0";
                            }
                        }
                    }
                }
            }
        }

        private void Element_MouseMove(object sender, MouseEventArgs e)
        {
            if (isDragDropInEffect)
            {
                // Pointer positions are in window pixels and are divided by the zoom factor looked
                // up from the slider position to get label units. For example, at scale 2 a
                // 20-pixel pointer move shifts the element by 10.
                double scale = sliderDic[Convert.ToInt32(slider.Value)];
                FrameworkElement element = sender as FrameworkElement;
                double offsetX = e.GetPosition(this).X / scale - pos.X / scale;
                double offsetY = e.GetPosition(this).Y / scale - pos.Y / scale;
                // The new left and top values are the current margin plus the pointer delta since
                // the last move event.
                double left = e.GetPosition(this).X / scale - pos.X / scale + element.Margin.Left;
                double top = e.GetPosition(this).Y / scale - pos.Y / scale + element.Margin.Top;
                if (isHorizontal)
                {
                    // Later assignments override earlier ones. DockPanels get a -5 far margin, and
                    // fixed-length mode sets both far margins to -maxContrSize so the element can
                    // extend past the grid.
                    double bottom = -maxContrSize;
                    element.Margin = new Thickness(left, top, 0, bottom);
                    if (element is DockPanel)
                    {
                        element.Margin = new Thickness(left, top, -5, bottom);
                    }
                    if (LableLenth.IsEnabled)
                    {
                        element.Margin = new Thickness(left, top, -maxContrSize, -maxContrSize);
                    }
                }
                else
                {
                    double right = -maxContrSize;
                    element.Margin = new Thickness(left, top, right, 0);
                    if (element is DockPanel)
                    {
                        element.Margin = new Thickness(left, top, right, -5);
                    }
                    if (LableLenth.IsEnabled)
                    {
                        element.Margin = new Thickness(left, top, -maxContrSize, -maxContrSize);
                    }
                }
                // pos is updated on every move, so each event applies only the incremental delta.
                pos = e.GetPosition(this);
                Global.isEdit = true;
                //多选时一起移动
                if (checkAllList != null && checkAllList.Count > 0)
                {
                    Grid printGrid = GetPrintGrid();
                    foreach (string name in checkAllList)
                    {
                        // Each other selected element is shifted by the same scaled delta. The
                        // dragged element is skipped because it was moved above.
                        FrameworkElement other = printGrid.FindName(name) as FrameworkElement;
                        if (other != null && !other.Name.Equals(element.Name))
                        {
                            if (isHorizontal)
                            {
                                other.Margin = new Thickness(offsetX + other.Margin.Left, offsetY + other.Margin.Top, -maxContrSize, -maxContrSize);
                            }
                            else
                            {
                                double right = -maxContrSize;
                                other.Margin = new Thickness(offsetX + other.Margin.Left, offsetY + other.Margin.Top, right, 0);
                            }
                        }
                    }
                }
            }
        }

        private void Element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a single click starts a drag. Double clicks are left to the control, for
            // example for text editing.
            if (e.ClickCount == 1)
            {
                FrameworkElement element = sender as FrameworkElement;
                // The starting margin is kept so that mouse-up can compute the total move for
                // undo.
                undoLeft = element.Margin.Left;
                undoTop = element.Margin.Top;
                isDragDropInEffect = true;
                pos = e.GetPosition(this);
                // Capturing the mouse keeps move and up events coming to this element even when
                // the pointer leaves it.
                element.CaptureMouse();
                element.Cursor = Cursors.Hand;
            }
        }

        private void Element_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragDropInEffect)
            {
                if (checkAllList != null && checkAllList.Count > 0)
                {
                    // The dragged element's total displacement is applied backwards to every
                    // selected control to recover its pre-drag position. For example, a control
                    // now at left 50 after a move of 15 was at 35.
                    double moveX = 0;
                    double moveY = 0;
                    FrameworkElement element = sender as FrameworkElement;
                    if (element != null)
                    {
                        moveX = element.Margin.Left - undoLeft;
                        moveY = element.Margin.Top - undoTop;
                    }
                    Grid printGrid = GetPrintGrid();
                    List<RedoCommandInfoModel> commandInfos = new List<RedoCommandInfoModel>();
                    foreach (string name in checkAllList)
                    {
                        FrameworkElement control = printGrid.FindName(name) as FrameworkElement;
                        if (control != null)
                        {
                            RedoCommandInfoModel commandInfo = new RedoCommandInfoModel();
                            commandInfo.ControlName = control.Name;
                            commandInfo.BeforeMoveX = control.Margin.Left - moveX;
                            commandInfo.BeforeMoveY = control.Margin.Top - moveY;
                            commandInfos.Add(commandInfo);
                            control.ReleaseMouseCapture();
                        }
                    }
                    // A single ControlAlign entry stores every control's former position, so one
                    // undo restores the whole group.
                    CommandStack.AddUndo(null, CommandTypes.ControlAlign, new object[] { commandInfos });
                }
                else
                {
                    FrameworkElement element = sender as FrameworkElement;
                    if (element != null)
                    {
                        //条码位置取整毫米
                        if (element.Name.Contains("cc_bar"))
                        {
                            DPI dpi = new DPI();
                            double leftMm = Math.Round(dpi.GetPxToMm(element.Margin.Left), 0);
                            double topMm = Math.Round(dpi.GetPxToMm(element.Margin.Top), 0);
                            double leftPx = dpi.GetMmToPx(leftMm);
                            double topPx = dpi.GetMmToPx(topMm);
                            element.Margin = new Thickness(leftPx, topPx, element.Margin.Right, element.Margin.Bottom);
                        }
                    }
                    // An undo entry is pushed only when the position actually changed, so a plain
                    // click adds nothing.
                    if (element.Margin.Left - undoLeft != 0 || element.Margin.Top - undoTop != 0)
                    {
                        CommandStack.AddUndo(element, CommandTypes.Move, new object[] { element.Margin.Left - undoLeft, element.Margin.Top - undoTop });
                    }
                    element.ReleaseMouseCapture();
                }
                // Clearing the flag stops Element_MouseMove from moving anything until the next
                // mouse-down.
                isDragDropInEffect = false;
            }
        }
        #endregion

        #region//新建
        /// <summary>
        /// 新建标签
        /// </summary>
        private void btn_New_Click(object sender, RoutedEventArgs e)
        {
            if (tabControl_1.Items.Count > 0)
            {
                // With unsaved changes, Yes and No pass true or false to Item_TransfEvent, and
                // Cancel aborts the new label entirely.
                if (Global.isEdit)
                {
                    MessageBoxResult result = MessageBox.Show("是否对文件进行保存？", "提示", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        Item_TransfEvent(true);
                    }
                    else
                    {
                        if (result == MessageBoxResult.Cancel)
                        {
                            return;
                        }
                        if (result == MessageBoxResult.No)
                        {
                            Item_TransfEvent(false);
                        }
                    }
                }
                // Removes the first tab and empties both undo stacks, whose entries refer to
                // controls on the removed label.
                tabControl_1.Items.RemoveAt(0);
                CommandStack.UndoStack.Clear();
                CommandStack.RedoStack.Clear();
            }
            // The new-label panel is sized to the window height minus 110.
            double windowHeight = this.ActualHeight - 110;
            NewLableModel newLableModel = new NewLableModel() { WHeight = windowHeight };
            UC_NewLable newLable = new UC_NewLable(newLableModel);
            newLable.TransfEvent += UC_NewLable_TransfEvent;
            grid_newLabel.Children.Add(newLable);
            grid_newLabel.Visibility = Visibility.Visible;
            newLable.LoadUc();
            // Slider position 3 is paired with the "100%" text, resetting the zoom for the new
            // label.
            slider.Value = 3;
            tb_slider.Text = "100%";
            // Forces a garbage collection after the old label's controls were dropped.
            GC.Collect();
        }
        #endregion
    }
}
