/*
 * Lets the user reset selection, align and space controls on the label print grid, and send a
 * label over a serial port. Selection lives in shared fields: checkControlName is the primary
 * control, checkAllList holds the multi-selection names and checkRichTextBoxName tracks a table
 * text box. GetClearSelect clears these fields and their visuals, keeping them while Ctrl is held,
 * and then calls SetAlignIsEnabled so the alignment buttons match the new selection size.
 * SetAlign1 aligns controls to the grid itself, SetAlign2 aligns them to the primary control, and
 * the two spacing handlers spread controls evenly; each saves the old margins and pushes one
 * ControlAlign undo entry. ComPrinterByTP renders an element to a bitmap, rotates and pads or
 * crops it, turns it into bytes and writes them to a serialPort field that is kept between calls.
 */
using RenviRo.Tools;
using TorveRex;
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RenviRo.ChildWindow;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading;
using System.Data.OleDb;
using System.Diagnostics;

namespace RenviRo
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Enables the grid context menu's parse item only when the clipboard holds text. Only
        /// direct MenuItem children named MI_ContextMenuGrid_Parse are touched. Both branches walk
        /// the same menu resource and differ only in the IsEnabled value they set.
        /// </summary>
        private void ContextMenu_Grid_Opened(object sender, RoutedEventArgs e)
        {
            System.Windows.IDataObject ido = Clipboard.GetDataObject();
            if (!ido.GetDataPresent(DataFormats.Text))
            {
                ContextMenu menu = (ContextMenu)this.FindResource("ContextMenuGrid");
                foreach (var item in menu.Items)
                {
                    if (item is MenuItem)
                    {
                        MenuItem mi = item as MenuItem;
                        if (mi.Name.ToString() == "MI_ContextMenuGrid_Parse")
                        {
                            mi.IsEnabled = false;
                        }
                    }
                }
            }
            else
            {
                ContextMenu menu = (ContextMenu)this.FindResource("ContextMenuGrid");
                foreach (var item in menu.Items)
                {
                    if (item is MenuItem)
                    {
                        MenuItem mi = item as MenuItem;
                        if (mi.Name.ToString() == "MI_ContextMenuGrid_Parse")
                        {
                            mi.IsEnabled = true;
                        }
                    }
                }
            }
        }

        #region 控件选择初始化
        /// <summary>
        /// Clears the selection visuals of every print grid child and resets the shared selection
        /// fields. A null grid does nothing, and the alignment buttons then keep their current
        /// state.
        /// </summary>
        private void GetClearSelect(Grid printGrid)
        {
            if (printGrid != null)
            {
                bool checkTableName = false;
                foreach (UIElement layoutRootElement in printGrid.Children)
                {
                    if (layoutRootElement != null)
                    {

                        // The Selector.IsSelected attached flag is cleared on every child,
                        // whatever its type, before the type-specific visual reset below.
                        Selector.SetIsSelected(layoutRootElement, false);
                        if (layoutRootElement is RichTextBox)
                        {
                            RichTextBox rtb = layoutRootElement as RichTextBox;
                            // A plain RichTextBox gets its 1-pixel border back.
                            rtb.BorderThickness = new Thickness(1);
                        }
                        else if (layoutRootElement is DockPanel)
                        {
                            DockPanel dp = layoutRootElement as DockPanel;
                            if (dp != null)
                            {
                                // The DockPanel's first child is taken as its text box; any other
                                // type gives null from the cast, and only the panel background is
                                // reset.
                                RichTextBox rtb = dp.Children[0] as RichTextBox;
                                if (rtb != null)
                                {
                                    // 反白的文本保持黑底
                                    if (rtb.Background.ToString() != System.Windows.Media.Brushes.Black.ToString())
                                        rtb.Background = System.Windows.Media.Brushes.Transparent;
                                    // Moves focus to the print button, away from the text box
                                    // being deselected.
                                    btn_Print.Focus();
                                }

                                // The panel's own background is cleared even when the inner text
                                // box keeps its black background.
                                dp.Background = System.Windows.Media.Brushes.Transparent;
                            }
                        }
                        else if (layoutRootElement is ContentControl)
                        {
                            // A ContentControl whose name contains cc_table, while
                            // checkRichTextBoxName contains tab, sets checkTableName so the reset
                            // after the loop keeps that name. A name containing tabMain is cleared
                            // here anyway.
                            ContentControl checkCc = layoutRootElement as ContentControl;

                            //判断是不是Table表格
                            if (checkCc.Name.Contains("cc_table") && checkRichTextBoxName != null && checkRichTextBoxName.Contains("tab"))
                            {
                                if (checkRichTextBoxName != "" && checkRichTextBoxName.Contains("tabMain"))
                                {
                                    checkRichTextBoxName = "";
                                }
                                checkTableName = true;
                                btn_Print.Focus();

                            }
                        }


                    }
                }

                // If no such table matched, the tracked text box name is always cleared.
                if (!checkTableName)
                {
                    checkRichTextBoxName = "";
                }

                // Holding either Ctrl key keeps checkControlName and checkAllList so the next
                // click can extend a multi-selection. Without Ctrl, the list is set to null rather
                // than left empty, and SetAlignIsEnabled treats a null list differently from an
                // empty one.
                if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    checkControlName = "";
                    if (checkAllList != null)
                    {
                        checkAllList.Clear();
                        checkAllList = null;
                    }
                }


                btn_Select.Focus();//设置初始化

                // Runs after the fields are reset. Without Ctrl held, checkControlName is now
                // empty, so every alignment control ends up disabled.
                SetAlignIsEnabled(); //设置对齐的IsEnabled



            }
        }
        #endregion

        #region 清除相关

        /// <summary>
        /// Removes the imported data column bound to a text box. The column name comes from
        /// importDic by the box's Name; if there is no entry it is an empty string. Nothing happens
        /// unless dtSource exists, so the importDic entry stays when dtSource is null.
        /// </summary>
        private void SetAlterText(RichTextBox rtb)
        {
            string string1 = "";
            if (importDic != null)
            {
                if (importDic.ContainsKey(rtb.Name))
                {
                    string1 = importDic[rtb.Name];
                }
            }
            if (dtSource != null)
            {
                // Columns are only removed while dsSource is null.
                if (dtSource.Columns.Contains(string1) && dsSource == null)
                {
                    dtSource.Columns.Remove(string1);
                    // Clearing ItemsSource before assigning the view again makes the DataGrid
                    // rebind, so the removed column disappears from it.
                    dataGrid1.ItemsSource = null;
                    dataGrid1.ItemsSource = dtSource.DefaultView;
                }
                // When at most one column is left, the table is dropped, LayoutRoot spans three
                // rows again, and the table panel and gs_2 are collapsed.
                if (dtSource.Columns.Count <= 1 && dsSource == null)
                {
                    dtSource.Clear();
                    dtSource = null;
                    Grid.SetRowSpan(LayoutRoot, 3);
                    grid_Table.Visibility = Visibility.Collapsed;
                    gs_2.Visibility = Visibility.Collapsed;
                }
                // importDic is checked again because it can be null even when dtSource is not.
                // Once its last mapping is removed, ClearContextMenu runs.
                if (importDic != null && importDic.ContainsKey(rtb.Name))
                {
                    importDic.Remove(rtb.Name);
                    if (!(importDic.Count > 0))
                        ClearContextMenu();
                }
            }

        }
        #endregion

        #region 设置对齐方式(第一种规则)

        #region 水平左对齐
        /// <summary>
        /// Each of these six handlers passes one fixed AlignTypes value to SetAlign1, which aligns
        /// the selection to the print grid's own edges or centre.
        /// </summary>
        private void btn_HorizontalLeftAlign_Click(object sender, RoutedEventArgs e)
        {
            SetAlign1(AlignTypes.HorizontalLeftAlign);
        }
        #endregion

        #region 水平居中
        private void btn_HorizontalMiddle_Click(object sender, RoutedEventArgs e)
        {
            SetAlign1(AlignTypes.HorizontalMiddle);
        }
        #endregion

        #region 水平右对齐
        private void btn_HorizontalRightAlign_Click(object sender, RoutedEventArgs e)
        {
            SetAlign1(AlignTypes.HorizontalRightAlign);
        }
        #endregion

        #region 垂直顶端对齐
        private void btn_VerticalTopAlign_Click(object sender, RoutedEventArgs e)
        {
            SetAlign1(AlignTypes.VerticalTopAlign);
        }
        #endregion

        #region 垂直居中对齐
        private void btn_VerticalCenter_Click_1(object sender, RoutedEventArgs e)
        {
            SetAlign1(AlignTypes.VerticalCenter);
        }
        #endregion

        #region 垂直底端对齐
        private void btn_VerticalBottomAlign_Click(object sender, RoutedEventArgs e)
        {
            SetAlign1(AlignTypes.VerticalBottomAlign);
        }
        #endregion

        #region 控件排列第一种规则
        /// <summary>
        /// Aligns controls against the print grid itself. A non-empty checkAllList moves every
        /// listed child; otherwise the single control named by checkControlName is moved. Position
        /// is held in Margin.Left and Margin.Top, and sizes come from ActualWidth and ActualHeight,
        /// which stay zero until layout has run. When the grid exists, one ControlAlign undo entry
        /// is always pushed, even with an empty list if nothing matched.
        /// </summary>
        private void SetAlign1(AlignTypes alignTypes)
        {
            if ((checkAllList != null && checkAllList.Count > 0) || !string.IsNullOrWhiteSpace(checkControlName))//判断是否多选
            {
                //首先判断本次操作的类型
                Grid elementGird = this.GetPrintGrid();
                if (elementGird != null)
                {
                    List<RedoCommandInfoModel> listRedo = new List<RedoCommandInfoModel>();
                    if (checkAllList != null && checkAllList.Count > 0) //进行多选设置
                    {
                        // Only the selected children are moved, and only they are recorded with their
                        // before-positions.
                        foreach (FrameworkElement item in elementGird.Children)
                        {
                            // A record is built for every child, but only selected children get
                            // their old position stored and are added to listRedo.
                            RedoCommandInfoModel redoCommand = new RedoCommandInfoModel();
                            redoCommand.ControlName = item.Name;

                            if (checkAllList.Contains(item.Name))
                            {
                                //缓存移动前的值
                                redoCommand.BeforeMoveX = item.Margin.Left;
                                redoCommand.BeforeMoveY = item.Margin.Top;
                                //设置属性值
                                double x = 0;
                                double y = 0;
                                // Each case sets one axis and copies the other from the current
                                // margin. For HorizontalMiddle, a 400-wide grid and a 100-wide
                                // item give x = 200 - 50 = 150.
                                switch (alignTypes)
                                {
                                    case AlignTypes.HorizontalLeftAlign: //处理多选的左对齐
                                        x = 0;
                                        y = item.Margin.Top;
                                        break;
                                    case AlignTypes.HorizontalMiddle: //处理多选的水平居中
                                        x = (elementGird.ActualWidth / 2) - (item.ActualWidth / 2);
                                        y = item.Margin.Top;
                                        break;
                                    case AlignTypes.HorizontalRightAlign:  //处理多选的右对齐
                                        // The right edge meets the grid edge: a 400-wide grid and
                                        // a 120-wide item give x = 280.
                                        x = (elementGird.ActualWidth) - (item.ActualWidth);
                                        y = item.Margin.Top;
                                        break;
                                    case AlignTypes.VerticalTopAlign:  //处理多选的顶端对齐
                                        y = 0;
                                        x = item.Margin.Left;
                                        break;
                                    case AlignTypes.VerticalCenter:  //处理多选的垂直居中
                                        y = (elementGird.ActualHeight / 2) - (item.ActualHeight / 2);
                                        x = item.Margin.Left;
                                        break;
                                    case AlignTypes.VerticalBottomAlign:  //垂直底端对齐
                                        // Bottom alignment works the same way: a 300-high grid and
                                        // a 40-high item give y = 260.
                                        y = (elementGird.ActualHeight) - (item.ActualHeight);
                                        x = item.Margin.Left;
                                        break;
                                }
                                // Controls whose name contains cc_bar are snapped to whole
                                // millimetres. x and y go through DPI to mm, are rounded to zero
                                // decimals, and are turned back to pixels; a value of 12.4 mm
                                // becomes 12 mm.
                                if (item.Name.Contains("cc_bar"))
                                {
                                    DPI dpi = new DPI();
                                    double px_x = Math.Round(dpi.GetPxToMm(x), 0);
                                    double px_y = Math.Round(dpi.GetPxToMm(y), 0);
                                    x = dpi.GetMmToPx(px_x);
                                    y = dpi.GetMmToPx(px_y);
                                }
                                // The whole Margin is replaced, keeping Right and Bottom as they
                                // were.
                                item.Margin = new Thickness(x, y, item.Margin.Right, item.Margin.Bottom);
                                listRedo.Add(redoCommand);
                            }
                        }
                    }//进行单选设置
                    else if (!string.IsNullOrWhiteSpace(checkControlName))
                    {
                        // The single control is found by name in the grid's name scope. If it is
                        // not found, nothing moves and an empty list is still recorded below.
                        FrameworkElement item = elementGird.FindName(checkControlName) as FrameworkElement;
                        if (item != null)
                        {
                            RedoCommandInfoModel redoCommand = new RedoCommandInfoModel();
                            redoCommand.ControlName = item.Name;

                            //缓存移动前的值
                            redoCommand.BeforeMoveX = item.Margin.Left;
                            redoCommand.BeforeMoveY = item.Margin.Top;
                            //设置属性值
                            double x = 0;
                            double y = 0;
                            switch (alignTypes)
                            {
                                case AlignTypes.HorizontalLeftAlign: //处理单选的左对齐
                                    x = 0;
                                    y = item.Margin.Top;
                                    break;
                                case AlignTypes.HorizontalMiddle: //处理单选的水平居中
                                    x = (elementGird.ActualWidth / 2) - (item.ActualWidth / 2);
                                    y = item.Margin.Top;
                                    break;
                                case AlignTypes.HorizontalRightAlign:  //处理单选的右对齐
                                    x = (elementGird.ActualWidth) - (item.ActualWidth);
                                    y = item.Margin.Top;
                                    break;
                                case AlignTypes.VerticalTopAlign:  //处理单选的顶端对齐
                                    y = 0;
                                    x = item.Margin.Left;
                                    break;
                                case AlignTypes.VerticalCenter:  //处理单选的垂直居中
                                    y = (elementGird.ActualHeight / 2) - (item.ActualHeight / 2);
                                    x = item.Margin.Left;
                                    break;
                                case AlignTypes.VerticalBottomAlign:  //垂直底端对齐
                                    y = (elementGird.ActualHeight) - (item.ActualHeight);
                                    x = item.Margin.Left;
                                    break;
                            }
                            if (item.Name.Contains("cc_bar"))
                            {
                                DPI dpi = new DPI();
                                double px_x = Math.Round(dpi.GetPxToMm(x), 0);
                                double px_y = Math.Round(dpi.GetPxToMm(y), 0);
                                x = dpi.GetMmToPx(px_x);
                                y = dpi.GetMmToPx(px_y);
                            }
                            item.Margin = new Thickness(x, y, item.Margin.Right, item.Margin.Bottom);
                            listRedo.Add(redoCommand);
                        }


                    }
                    // All moves from this call go into one undo entry, so one undo restores the
                    // whole group.
                    CommandStack.AddUndo(null, CommandTypes.ControlAlign, listRedo);

                }


            }

        }
        #endregion

        #endregion


        #region 设置对齐方式(第二种规则)

        #region 选中组件左对齐
        /// <summary>
        /// These six handlers pass fixed AlignTypes values to SetAlign2, which aligns the other
        /// selected controls to the primary one.
        /// </summary>
        private void btn_2LeftAlign_Click(object sender, RoutedEventArgs e)
        {
            SetAlign2(AlignTypes.LeftAlign);
        }
        #endregion

        #region 选中组件右对齐
        private void btn_2RightAlign_Click(object sender, RoutedEventArgs e)
        {
            SetAlign2(AlignTypes.RightAlign);

        }
        #endregion

        #region 选中组件顶端对齐
        private void btn_UpperAlign_Click(object sender, RoutedEventArgs e)
        {
            SetAlign2(AlignTypes.UpperAlign);
        }
        #endregion

        #region 选中组件底端对齐
        private void btn_BottomAlign_Click(object sender, RoutedEventArgs e)
        {
            SetAlign2(AlignTypes.BottomAlign);
        }
        #endregion

        #region 选中组件水平居中对齐
        private void btn_HorizontalCenterAlign_Click(object sender, RoutedEventArgs e)
        {
            SetAlign2(AlignTypes.HorizontalCenterAlign);
        }
        #endregion

        #region 选中组件垂直居中对齐
        private void btn_VerticalCenterAlign_Click(object sender, RoutedEventArgs e)
        {
            SetAlign2(AlignTypes.VerticalCenterAlign);
        }
        #endregion

        #region 控件排列第二种规则
        /// <summary>
        /// Aligns every other selected control to the primary control named by checkControlName.
        /// This needs at least two names in checkAllList and a primary name. The primary control is
        /// neither moved nor recorded. An undo entry is pushed only when the primary control is
        /// found in the grid.
        /// </summary>
        private void SetAlign2(AlignTypes alignTypes)
        {
            if (checkAllList != null && checkAllList.Count >= 2 && !string.IsNullOrWhiteSpace(checkControlName))//判断是否多选
            {
                //先获取被选中的元素
                Grid elementGird = this.GetPrintGrid();
                if (elementGird != null)
                {

                    FrameworkElement item_element = elementGird.FindName(checkControlName) as FrameworkElement;
                    List<RedoCommandInfoModel> listRedo = new List<RedoCommandInfoModel>();
                    if (checkAllList != null && checkAllList.Count >= 2 && item_element != null) //进行多选设置
                    {
                        foreach (FrameworkElement item in elementGird.Children)
                        {
                            if (checkAllList.Contains(item.Name) && !item.Name.Equals(checkControlName))
                            {
                                RedoCommandInfoModel redoCommand = new RedoCommandInfoModel();
                                redoCommand.ControlName = item.Name;
                                //缓存移动前的值
                                redoCommand.BeforeMoveX = item.Margin.Left;
                                redoCommand.BeforeMoveY = item.Margin.Top;
                                //设置属性值
                                double x = 0;
                                double y = 0;
                                switch (alignTypes)
                                {
                                    case AlignTypes.LeftAlign: //处理多选的左对齐
                                        x = item_element.Margin.Left;
                                        y = item.Margin.Top;
                                        break;
                                    case AlignTypes.RightAlign: //处理多选的右对齐
                                        // Right edges line up: with the anchor at Left 50 and 200
                                        // wide, a 80-wide item gets x = 50 + 120 = 170, so both
                                        // end at 250.
                                        x = item_element.Margin.Left + (item_element.ActualWidth - item.ActualWidth);
                                        y = item.Margin.Top;
                                        break;
                                    case AlignTypes.UpperAlign:  //处理多选的上对齐
                                        y = item_element.Margin.Top;
                                        x = item.Margin.Left;
                                        break;
                                    case AlignTypes.BottomAlign:  //处理多选的下对齐
                                        // Bottom edges line up the same way, using the anchor's
                                        // top plus the difference in heights.
                                        y = item_element.Margin.Top + (item_element.ActualHeight - item.ActualHeight);
                                        x = item.Margin.Left;
                                        break;
                                    case AlignTypes.HorizontalCenterAlign:  //处理多选的水平居中
                                        // HorizontalCenterAlign moves y, centring the item on the
                                        // anchor's horizontal centre line. With anchor top 30 and
                                        // height 60, centerY is 60, and a 20-high item gets y =
                                        // 50.
                                        double centerY = item_element.Margin.Top + (item_element.ActualHeight / 2);
                                        y = centerY - (item.ActualHeight / 2);
                                        x = item.Margin.Left;
                                        break;
                                    case AlignTypes.VerticalCenterAlign:  //处理多选的垂直居中
                                        // VerticalCenterAlign moves x onto the anchor's vertical
                                        // centre line. With anchor left 100 and width 80, centerX
                                        // is 140, and a 40-wide item gets x = 120.
                                        double centerX = item_element.Margin.Left + (item_element.ActualWidth / 2);
                                        x = centerX - (item.ActualWidth / 2);
                                        y = item.Margin.Top;
                                        break;

                                }
                                // cc_bar controls get the same whole-millimetre snapping as in
                                // SetAlign1.
                                if (item.Name.Contains("cc_bar"))
                                {
                                    DPI dpi = new DPI();
                                    double px_x = Math.Round(dpi.GetPxToMm(x), 0);
                                    double px_y = Math.Round(dpi.GetPxToMm(y), 0);
                                    x = dpi.GetMmToPx(px_x);
                                    y = dpi.GetMmToPx(px_y);
                                }
                                item.Margin = new Thickness(x, y, item.Margin.Right, item.Margin.Bottom);
                                listRedo.Add(redoCommand);
                            }


                        }
                        //命令流纪录当前对齐
                        CommandStack.AddUndo(null, CommandTypes.ControlAlign, listRedo);

                    }
                }

            }
        }
        #endregion

        #endregion


        #region 同垂直间距
        /// <summary>
        /// Spaces three or more selected controls so the vertical gaps between them are equal. The
        /// topmost and bottommost controls stay put; the ones in between are placed in ascending
        /// top order. Free space is the span from the top of the highest control to the bottom of
        /// the lowest, minus the sum of all heights, divided by count - 1. Example: tops 0, 50, 200
        /// with heights 20, 30, 40 give a span of 240, free space 150 and a gap of 75. The middle
        /// control moves to 20 + 75 = 95, and its bottom at 125 leaves 75 before the control at
        /// 200.
        /// </summary>
        private void btn_SameVerticalSpacing_Click(object sender, RoutedEventArgs e)
        {
            if (checkAllList != null && checkAllList.Count >= 3)
            {
                Grid elementGird = this.GetPrintGrid();
                if (elementGird != null)
                {
                    //获取控件母体
                    Dictionary<string, double> dicChangeImage = new Dictionary<string, double>();  //构建传入字典
                    List<double> listControlTop = new List<double>();
                    double minControlTop = 0;
                    double minControlHeight = 0;
                    double maxControlTop = 0;
                    double maxControlHeight = 0;
                    double allControlIsHeight = 0;
                    foreach (FrameworkElement item in elementGird.Children)
                    {
                        if (checkAllList.Contains(item.Name))
                        {
                            allControlIsHeight += item.ActualHeight;
                            // The dictionary maps each selected name to its original top, so a
                            // control can be found again from a sorted top value.
                            dicChangeImage.Add(item.Name, item.Margin.Top);
                            listControlTop.Add(item.Margin.Top);
                            // Min and max are seeded from the first selected item, so they always
                            // start from the position of a real selected item.
                            if (listControlTop.Count == 1)
                            {
                                maxControlTop = item.Margin.Top;
                                maxControlHeight = item.ActualHeight;
                                minControlTop = item.Margin.Top;
                                minControlHeight = item.ActualHeight;
                            }
                            if (item.Margin.Top > maxControlTop)
                            {
                                maxControlTop = item.Margin.Top;
                                maxControlHeight = item.ActualHeight;
                            }
                            if (item.Margin.Top < minControlTop)
                            {
                                minControlTop = item.Margin.Top;
                                minControlHeight = item.ActualHeight;
                            }
                        }
                    }
                    double residueValue = (maxControlTop - minControlTop) - minControlHeight;
                    double allNrvValue = (((maxControlTop - minControlTop) + maxControlHeight) - allControlIsHeight);
                    // The divisor uses checkAllList.Count, so every listed name counts toward the
                    // number of gaps.
                    double nrvValue = allNrvValue / ((checkAllList.Count - 2) + 1);
                    double[] tId = listControlTop.ToArray();

                    // Bubble sort of the tops in ascending order. Equal neighbours are swapped
                    // too, which leaves their values in the same order.
                    for (int i = 0; i < tId.Length - 1; i++)
                    {
                        for (int j = 0; j < tId.Length - 1 - i; j++)
                        {
                            if (tId[j] >= tId[j + 1])
                            {
                                double k = 0;
                                k = tId[j];
                                tId[j] = tId[j + 1];
                                tId[j + 1] = k;
                            }
                        }
                    }

                    List<RedoCommandInfoModel> listRedo = new List<RedoCommandInfoModel>();
                    // Placement starts from the bottom edge of the topmost control.
                    double number = (minControlTop + minControlHeight);
                    // Indexes 1 to Length - 2 skip the first and last sorted tops, so the outer
                    // controls never move.
                    for (int i = 1; i < tId.Length - 1; i++)
                    {
                        number += nrvValue;
                        double value = tId[i];
                        // The first entry with this top value is used and then removed at the end
                        // of the step. That way two controls with the same top map to different
                        // controls on successive steps.
                        string key = dicChangeImage.FirstOrDefault(q => q.Value == value).Key;
                        FrameworkElement item_temp = elementGird.FindName(key) as FrameworkElement;
                        if (item_temp != null)
                        {
                            RedoCommandInfoModel redoCommand = new RedoCommandInfoModel();
                            redoCommand.ControlName = item_temp.Name;
                            //缓存移动前的值
                            redoCommand.BeforeMoveX = item_temp.Margin.Left;
                            redoCommand.BeforeMoveY = item_temp.Margin.Top;
                            listRedo.Add(redoCommand);
                            // For cc_bar controls the running position is snapped to whole
                            // millimetres, and later controls continue from the snapped value.
                            if (item_temp.Name.Contains("cc_bar"))
                            {
                                DPI dpi = new DPI();
                                double px_x = Math.Round(dpi.GetPxToMm(number), 0);
                                number = dpi.GetMmToPx(px_x);
                            }
                            item_temp.Margin = new Thickness(item_temp.Margin.Left, number, item_temp.Margin.Right, item_temp.Margin.Bottom);
                            // Advancing by this control's height makes the next gap start at its
                            // bottom edge.
                            number += item_temp.ActualHeight;
                        }
                        dicChangeImage.Remove(key);
                    }
                    //命令流纪录当前对齐
                    CommandStack.AddUndo(null, CommandTypes.ControlAlign, listRedo);
                }
            }
        }
        #endregion

        #region 同水平间距
        /// <summary>
        /// Horizontal version of the equal-spacing routine: the same algorithm on Margin.Left and
        /// ActualWidth. Variables named Height here hold widths. Example: lefts 0, 100, 300 with
        /// widths 50, 50, 50 give a span of 350, free space 200 and a gap of 100, so the middle
        /// control moves to 50 + 100 = 150.
        /// </summary>
        private void btn_SameHorizontalSpacing_Click(object sender, RoutedEventArgs e)
        {
            if (checkAllList != null && checkAllList.Count >= 3)
            {
                Grid elementGird = this.GetPrintGrid();
                if (elementGird != null)
                {
                    //获取控件母体
                    Dictionary<string, double> dicChangeImage = new Dictionary<string, double>();  //构建传入字典
                    List<double> listControlLeft = new List<double>();
                    double minControlLeft = 0;
                    double minControlHeight = 0;
                    double maxControlLeft = 0;
                    double maxControlHeight = 0;
                    double allControlIsHeight = 0;
                    foreach (FrameworkElement item in elementGird.Children)
                    {
                        if (checkAllList.Contains(item.Name))
                        {
                            allControlIsHeight += item.ActualWidth;
                            dicChangeImage.Add(item.Name, item.Margin.Left);
                            listControlLeft.Add(item.Margin.Left);
                            if (listControlLeft.Count == 1)
                            {
                                maxControlLeft = item.Margin.Left;
                                maxControlHeight = item.ActualWidth;
                                minControlLeft = item.Margin.Left;
                                minControlHeight = item.ActualWidth;
                            }
                            if (item.Margin.Left > maxControlLeft)
                            {
                                maxControlLeft = item.Margin.Left;
                                maxControlHeight = item.ActualWidth;
                            }
                            if (item.Margin.Left < minControlLeft)
                            {
                                minControlLeft = item.Margin.Left;
                                minControlHeight = item.ActualWidth;
                            }
                        }
                    }
                    double residueValue = (maxControlLeft - minControlLeft) - minControlHeight;
                    double allNrvValue = (((maxControlLeft - minControlLeft) + maxControlHeight) - allControlIsHeight);
                    double nrvValue = allNrvValue / ((checkAllList.Count - 2) + 1);
                    double[] tId = listControlLeft.ToArray();

                    for (int i = 0; i < tId.Length - 1; i++)
                    {
                        for (int j = 0; j < tId.Length - 1 - i; j++)
                        {
                            if (tId[j] >= tId[j + 1])
                            {
                                double k = 0;
                                k = tId[j];
                                tId[j] = tId[j + 1];
                                tId[j + 1] = k;
                            }
                        }
                    }

                    List<RedoCommandInfoModel> listRedo = new List<RedoCommandInfoModel>();
                    double number = (minControlLeft + minControlHeight);
                    // Only the inner controls in sorted left order move; the leftmost and
                    // rightmost stay.
                    for (int i = 1; i < tId.Length - 1; i++)
                    {
                        number += nrvValue;
                        double value = tId[i];
                        // Removing the key after each step lets controls with equal lefts each be
                        // found once.
                        string key = dicChangeImage.FirstOrDefault(q => q.Value == value).Key;
                        FrameworkElement item_temp = elementGird.FindName(key) as FrameworkElement;
                        if (item_temp != null)
                        {
                            RedoCommandInfoModel redoCommand = new RedoCommandInfoModel();
                            redoCommand.ControlName = item_temp.Name;
                            //缓存移动前的值
                            redoCommand.BeforeMoveX = item_temp.Margin.Left;
                            redoCommand.BeforeMoveY = item_temp.Margin.Top;
                            listRedo.Add(redoCommand);

                            if (item_temp.Name.Contains("cc_bar"))
                            {
                                DPI dpi = new DPI();
                                double px_x = Math.Round(dpi.GetPxToMm(number), 0);
                                number = dpi.GetMmToPx(px_x);
                            }
                            item_temp.Margin = new Thickness(number, item_temp.Margin.Top, item_temp.Margin.Right, item_temp.Margin.Bottom);
                            // The next control's gap starts from this control's right edge.
                            number += item_temp.ActualWidth;
                        }
                        dicChangeImage.Remove(key);
                    }
                    //命令流纪录当前对齐
                    CommandStack.AddUndo(null, CommandTypes.ControlAlign, listRedo);

                }
            }
        }
        #endregion

        #region 设置按钮IsEnabled
        /// <summary>
        /// Enables alignment controls by their index in grid_Alignment, based on the selection.
        /// With no primary name, every child of any type is disabled. With a primary name and a
        /// null list or a one-item list, Buttons at indexes 0 to 5 are enabled and the rest
        /// disabled. Two selected enables indexes 0 to 12. Three or more enables every Button. A
        /// non-empty primary name with an empty list changes nothing. The thresholds of two and
        /// three match the counts that SetAlign2 and the spacing handlers check.
        /// </summary>
        private void SetAlignIsEnabled()
        {

            if (!string.IsNullOrWhiteSpace(checkControlName))
            {
                if (checkAllList == null)
                {
                    for (int i = 0; i < grid_Alignment.Children.Count; i++)
                    {
                        var item = grid_Alignment.Children[i] as FrameworkElement;
                        // In these branches only Button children change state; other element types
                        // keep their IsEnabled.
                        if (i <= 5)
                        {
                            if (item is Button)
                            {
                                item.IsEnabled = true;
                            }
                        }
                        else
                        {
                            if (item is Button)
                            {
                                item.IsEnabled = false;
                            }
                        }
                    }
                }
                else
                {
                    if (checkAllList.Count >= 3)
                    {
                        for (int i = 0; i < grid_Alignment.Children.Count; i++)
                        {
                            var item = grid_Alignment.Children[i] as FrameworkElement;
                            if (item is Button)
                            {
                                item.IsEnabled = true;
                            }
                        }
                    }
                    else if (checkAllList.Count == 2)
                    {
                        for (int i = 0; i < grid_Alignment.Children.Count; i++)
                        {
                            var item = grid_Alignment.Children[i] as FrameworkElement;
                            if (i <= 12)
                            {
                                if (item is Button)
                                {
                                    item.IsEnabled = true;
                                }
                            }
                            else
                            {
                                if (item is Button)
                                {
                                    item.IsEnabled = false;
                                }
                            }
                        }
                    }
                    else if (checkAllList.Count == 1)
                    {
                        for (int i = 0; i < grid_Alignment.Children.Count; i++)
                        {
                            var item = grid_Alignment.Children[i] as FrameworkElement;
                            if (i <= 5)
                            {
                                if (item is Button)
                                {
                                    item.IsEnabled = true;
                                }
                            }
                            else
                            {
                                if (item is Button)
                                {
                                    item.IsEnabled = false;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (FrameworkElement item in grid_Alignment.Children)
                {
                    // Here every child is disabled, whether or not it is a Button.
                    item.IsEnabled = false;
                }
            }

        }
        #endregion

        #region 添加标签属性窗体
        /// <summary>
        /// 添加属性窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Attribute_Click(object sender, RoutedEventArgs e)
        {
            // Label settings are copied from Global.printerInfoModel, with the numeric print
            // settings turned into strings for the property window.
            NewLableModel lableModel = new NewLableModel
            {
                SupportHeatSensitive = true,
                LableWidth = Global.printerInfoModel.PaperWidth,
                LableHeigth = Global.printerInfoModel.PaperHeight,
                PrintDirection = Global.printerInfoModel.PrintDirection.ToString(),
                PrintDensity = Global.printerInfoModel.PrintDensity.ToString(),
                PrintSpeed = Global.printerInfoModel.PrintSpeed.ToString(),
                PaperSpacing = Global.printerInfoModel.PaperSpacing.ToString()
            };

            Grid elementGird = this.GetPrintGrid();
            if (elementGird != null)
            {
                string iBase64Str = "";
                byte[] bt = null;
                // Only the first Image child is encoded; the loop stops after it. With no image,
                // ImageBase stays an empty string.
                foreach (UIElement item in elementGird.Children)
                {
                    if (item is System.Windows.Controls.Image)
                    {
                        System.Windows.Controls.Image img = item as System.Windows.Controls.Image;
                        BitmapImage bimg = img.Source as BitmapImage;
                        if (bimg != null)
                        {
                            // A BitmapImage source goes through
                            // ImageHelper.GetJPGFromImageControl; any other source is PNG-encoded
                            // below.
                            bt = RenviRo.Tools.ImageHelper.GetJPGFromImageControl(img.Source as BitmapImage);
                            iBase64Str = Convert.ToBase64String(bt);
                        }
                        else
                        {
                            MemoryStream ms = new MemoryStream();
                            PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
                            // BitmapFrame.Create needs a BitmapSource, so the cast throws for an
                            // ImageSource of another kind.
                            pngBitmapEncoder.Frames.Add(BitmapFrame.Create((BitmapSource)img.Source));
                            pngBitmapEncoder.Save(ms);
                            bt = ms.ToArray();
                            iBase64Str = Convert.ToBase64String(bt);
                            ms.Close();
                        }

                        // Both branches get the same data-URI prefix in front of the base64 text.
                        iBase64Str = "data:image/png;base64," + iBase64Str;
                        break;
                    }
                }

                lableModel.ImageBase = iBase64Str;
            }


            // The window opens modally, owned by this window and hidden from the taskbar. Its
            // edits come back through LablePropertyWindow_TransfEvent, which is subscribed before
            // ShowDialog blocks.
            LablePropertyWindow lpw = new LablePropertyWindow(lableModel);
            lpw.Owner = this;
            lpw.ShowInTaskbar = false;
            lpw.TransfEvent += LablePropertyWindow_TransfEvent;
            lpw.ShowDialog();

        }
        #endregion

        #region VideoCourse
        private void MI_VideoCourse_Click(object sender, RoutedEventArgs e)
        {
            // Opens the video course window modally over this window, hidden from the taskbar.
            VideoCourseWindow vcw = new VideoCourseWindow();
            vcw.Owner = this;
            vcw.ShowInTaskbar = false;
            vcw.ShowDialog();
        }
        #endregion


        /// <summary>
        /// 串口1打印方法（通用打印方式）
        /// </summary>
        /// <param name="framework">用于打印的ui元素</param>
        /// <param name="comNumber">串口号</param>
        /// <param name="lableWidth">标签宽度(mm)</param>
        /// <param name="isHorizontal">标签类型(false:竖向 true:横向)</param>
        /// <param name="printerModel">打印设置(份数、自动分页)</param>
        /// <param name="MatrixTransform">截图缩放比例</param>
        /// <param name="isCloseSerial">打印后是否关闭串口</param>
        /// <returns></returns>
        public bool ComPrinterByTP(FrameworkElement framework, string comNumber, double lableWidth,
            bool isHorizontal, PrinterModel printerModel = null, double MatrixTransform = 1.0, bool isCloseSerial = false)
        {
            // When the shared Global.isCancel flag is set, the call returns false at once and
            // nothing is rendered or sent. Otherwise the result is false only when an exception is
            // caught.
            if (Global.isCancel == true)
            {
                return false;
            }
            else
            {
                bool res = true;

                DPI myDpi = new DPI();//打印模型
                // Label size in millimetres, from the element's rendered size. It is used below to
                // compute left padding.
                double labelWidth = myDpi.GetPxToMm(framework.ActualWidth); //获取图像宽度
                double labelHeight = myDpi.GetPxToMm(framework.ActualHeight);//获取图像高度

                // currentMaxWidth stays 0 unless the configured printer name matches the one
                // string checked; then it comes from the TorveRex printer class's maxWidth.
                int currentMaxWidth = 0;

                if (Global.printerInfoModel.checkPrinterName.Equals("QY-M110"))
                {
                    TorveRex.PrinterM110 printerM110 = new TorveRex.PrinterM110();
                    currentMaxWidth = printerM110.maxWidth;
                }

                // The element is captured to a bitmap without being shown, scaled by
                // MatrixTransform.
                System.Drawing.Bitmap bitmap = RenviRo.Tools.ControlToImageConverter.CreateNotRanderElementScreenshot(framework, true, MatrixTransform);
                // PrintDirection 1 rotates by 270 degrees, 2 by 90 and 3 by 180; any other value
                // leaves the image as captured.
                if (Global.printerInfoModel.PrintDirection == 1)
                {
                    bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                }
                else if (Global.printerInfoModel.PrintDirection == 2)
                {
                    bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                }
                else if (Global.printerInfoModel.PrintDirection == 3)
                {
                    bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                }

                int width = bitmap.Width;
                int Height = bitmap.Height;

                // A height that is an exact multiple of 384 gets one extra row; 768 becomes 769.
                // This larger Height only takes effect in the crop and pad branches below.
                if (bitmap.Height % 384 == 0)
                {
                    Height = bitmap.Height + 1;
                }
                Bitmap bitmap2 = null;
                // An image wider than currentMaxWidth is cropped to its left 384 columns from the
                // top. When currentMaxWidth is 0, any non-empty image takes this branch.
                if (width > currentMaxWidth)
                {
                    bitmap2 = RenviRo.Tools.ImageHelper.GetCutOutBitmap(bitmap, 0, 0, 384, Height);
                    width = currentMaxWidth;
                }
                else if (width < currentMaxWidth)
                {
                    // A narrower image gets white padding on the left. The padding is
                    // currentMaxWidth minus the label size in millimetres times 8, with the
                    // millimetres truncated to an integer first. Example: a maximum of 384 and a
                    // 40.7 mm label give 384 - 320 = 64 pixels of padding.
                    int resWidth = 0;
                    if (Global.printerInfoModel.PrintDirection == 2 || Global.printerInfoModel.PrintDirection == 1)
                    {
                        // For quarter-turn directions 1 and 2 the label height is used, because
                        // rotation has swapped the axes.
                        resWidth = currentMaxWidth - ((int)labelHeight * 8);
                    }
                    else
                    {
                        resWidth = currentMaxWidth - ((int)labelWidth * 8);
                    }


                    // The padded canvas is filled white, and the original image is drawn at x =
                    // resWidth.
                    bitmap2 = new Bitmap(bitmap.Width + resWidth, Height);
                    using (Graphics g = Graphics.FromImage(bitmap2))
                    {
                        g.Clear(System.Drawing.Color.White);
                        g.DrawImage(bitmap, resWidth, 0);
                    }
                }
                else
                {
                    // At exactly the maximum width the rotated bitmap is used unchanged.
                    bitmap2 = bitmap;
                }
                // The image is converted to greyscale before ImageHelper.transferToNvH turns it
                // into the raster bytes that are sent.
                Bitmap bitmap3 = RenviRo.Tools.ImageHelper.GetGrayImage(bitmap2);
                byte[] by_1 = HexStringToByteArray("1D763000");
                byte[] by_3 = RenviRo.Tools.ImageHelper.transferToNvH(bitmap3);

                byte[] by_4 = HexStringToByteArray("0A");
                byte[] by_x = HexStringToByteArray("1B40");

                List<byte> listValues = new List<byte>();
                Stopwatch sw = new Stopwatch();
                sw.Start();

                // The message is by_x, then by_1, then the raster bytes, then by_4, in that order,
                // held in one buffer so each copy is a single write.
                listValues.AddRange(by_x);
                listValues.AddRange(by_1);
                listValues.AddRange(by_3);
                listValues.AddRange(by_4);
                byte[] by_ = listValues.ToArray();
                sw.Stop();
                try
                {
                    // serialPort is a shared field reused across calls. A new port at 115200 baud,
                    // 8 data bits, no parity and one stop bit, with RTS on, is created only when
                    // none exists or the old one is closed. Its DataReceived handler fires on
                    // every received byte.
                    if (serialPort == null || !serialPort.IsOpen)
                    {
                        serialPort = new SerialPort(comNumber, 115200, Parity.None, 8, StopBits.One);
                        serialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);
                        serialPort.ReceivedBytesThreshold = 1;
                        serialPort.RtsEnable = true;
                        serialPort.Open();

                    }

                    if (Global.printerInfoModel.PrintDensity != 0)
                    {
                        // Density is sent only when non-zero, as a hex string with a leading zero;
                        // a density of 5 gives "05", appended to the fixed prefix.
                        string pD = "0" + Convert.ToString(Global.printerInfoModel.PrintDensity, 16);
                        byte[] byteField = HexStringToByteArray("1F1102" + pD);
                        serialPort.Write(byteField, 0, byteField.Length);
                    }

                    if (Global.printerInfoModel.PrintSpeed != 0)
                    {
                        // Speed is formatted and sent the same way as density, also only when
                        // non-zero.
                        string pD = "0" + Convert.ToString(Global.printerInfoModel.PrintSpeed, 16);
                        byte[] byteField = HexStringToByteArray("1F1123" + pD);
                        serialPort.Write(byteField, 0, byteField.Length);
                    }

                    byte[] byteField_2 = null;
                    // PaperSpacing 0 and 1 each pick one fixed command; any other value sends
                    // none.
                    if (Global.printerInfoModel.PaperSpacing == 0)
                    {
                        byteField_2 = HexStringToByteArray("1F110B");
                    }
                    else if (Global.printerInfoModel.PaperSpacing == 1)
                    {
                        byteField_2 = HexStringToByteArray("1F110A");
                    }

                    if (byteField_2 != null)
                    {
                        serialPort.Write(byteField_2, 0, byteField_2.Length);
                    }

                    // 非自动分页.循环打印
                    if (printerModel != null && !printerModel.AutoPage)
                    {
                        for (int i = 0; i < printerModel.CopyNumber; i++)
                        {
                            serialPort.Write(by_, 0, by_.Length);
                        }
                    }
                    else
                    {
                        // 自动分页.
                        serialPort.Write(by_, 0, by_.Length);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure to open or write shows the message and returns false. The port
                    // is left open or closed as it was, and the pause and close below are skipped.
                    MessageBox.Show("错误报告：" + ex.Message);
                    return false;
                }
                // The half-second sleep runs on the calling thread, so a caller on the UI thread
                // freezes for that time on every call.
                Thread.Sleep(500);
                // If the port is not closed, the next call reuses it instead of opening a new one.
                if (isCloseSerial)//判断是否关闭串口
                {
                    serialPort.Close();
                }
                GC.Collect();
                return res;
            }
        }


        #region 把输入的字符串格式转化成byte[]格式
        /// <summary>
        /// 把输入的字符串格式转化成byte[]格式
        /// </summary>
        /// <param name="s">输入的字符串格式</param>
        /// <returns></returns>
        public byte[] HexStringToByteArray(string s)
        {
            // Parses two hex digits per byte, upper or lower case; "0A" gives a single byte of 10.
            // Before parsing, each run of three non-breaking spaces is reduced to one. An
            // odd-length string throws when its last pair is read, and any non-hex pair throws a
            // FormatException.
            s = s.Replace("\u00A0\u00A0\u00A0", "\u00A0");
            byte[] buffer = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 2)
                buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
            return buffer;
        }
        #endregion

    }
}
