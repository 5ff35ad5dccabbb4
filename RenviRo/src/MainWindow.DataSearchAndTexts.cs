/*
 * Handles two jobs for the main window: searching the imported data table shown in dataGrid1, and
 * placing data-bound text boxes, barcodes and QR codes on the print grid. The Find button opens
 * SelectWindow, and its callback runs SetFocus. SetFocus scans the grid cell by cell, keeps its
 * place in selectByRCModel between calls, then scrolls to the matching cell and paints it through
 * SetFocusCellBackground. The Bind button passes the column names to BindingDataWindow, and its
 * callback places one element per chosen column, using the first data row as sample content. Each
 * value box's name is recorded with its column in importDic. The right-click handlers rebuild the
 * shared context menu's merge-field submenu from those same dtSource columns and importDic
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Drawing.Imaging;
using TorveRex;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing.Printing;
using Microsoft.Win32;
using Point = System.Windows.Point;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Media.Effects;
using System.Web;
using System.Windows.Threading;
using System.Windows.Documents;


namespace RenviRo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 设置行位置按钮可用状态
        /// </summary>
        /// <param name="rowIndex">行坐标</param>
        private void SetRowBtnEnabled(int rowIndex)
        {
            // Without a data table the navigation buttons keep whatever state they already had.
            if (dtSource != null)
            {
                // The last-row test runs first. With a single row, index 0 is also the last index,
                // so First/Previous end up enabled and Next/Last disabled.
                if (rowIndex == dtSource.Rows.Count - 1)
                {
                    btn_FirstRow.IsEnabled = true;
                    btn_PreRow.IsEnabled = true;
                    btn_LastRow.IsEnabled = false;
                    btn_NextRow.IsEnabled = false;
                }
                else if (rowIndex == 0)
                {
                    btn_FirstRow.IsEnabled = false;
                    btn_PreRow.IsEnabled = false;
                    btn_LastRow.IsEnabled = true;
                    btn_NextRow.IsEnabled = true;
                }
                else
                {
                    // Every index that is neither first nor last enables all four buttons,
                    // including indexes outside the table's range.
                    btn_FirstRow.IsEnabled = true;
                    btn_PreRow.IsEnabled = true;
                    btn_LastRow.IsEnabled = true;
                    btn_NextRow.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// 查找
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Find_Click(object sender, RoutedEventArgs e)
        {
            // The search dialog opens only when there is at least one row to search.
            if (dtSource != null && dtSource.Rows.Count > 0)
            {
                SelectWindow sw = new SelectWindow();
                sw.Owner = this;
                sw.ShowInTaskbar = false;
                // Each time the dialog raises TransfEvent, the handler below receives the typed
                // text. ShowDialog keeps the main window blocked while the dialog is open.
                sw.TransfEvent += new SelectWindow.TransfDelegate(SelectWindow_TransfEvent);
                sw.ShowDialog();
            }
        }

        /// <summary>
        /// 查询文件写入缓冲的传值方法
        /// </summary>
        /// <param name="strSelectText"></param>
        private void SelectWindow_TransfEvent(string strSelectText)
        {
            // Non-empty text means "find next". Empty text ends the search: the grid is rebound,
            // the last found row is reselected and the search state is dropped, so the next search
            // starts from the top.
            if (strSelectText != "")
            {
                SetFocus(strSelectText);
            }
            else
            {
                SetDataGridBinding(dtSource);
                if (selectByRCModel != null)
                {
                    dataGrid1.SelectedIndex = selectByRCModel.focusRow;
                    selectByRCModel = null;
                }
            }

        }

        /// <summary>
        /// 在datagrid中查找并定位到匹配的单元格
        /// </summary>
        /// <param name="strSelect"></param>
        public void SetFocus(string strSelect)
        {
            // selectByRCModel carries the search between calls. starRow is where the scan resumes,
            // and focusRow/focusCol is the cell currently painted. Null means no search is in
            // progress.
            bool isNewSearch = selectByRCModel == null;
            if (selectByRCModel == null)
            {
                selectByRCModel = new SelectByRCModel();
                selectByRCModel.starRow = 0;
                selectByRCModel.starCol = 0;
                // A fresh search scrolls the grid back to the top before scanning.
                SetScrollOffset(0);
            }
            // Scanning resumes at the row of the last hit, and every row is read from column 0.
            // The filter further down skips cells at or before the current focus.
            for (int i = selectByRCModel.starRow; i < dataGrid1.Items.Count; i++)
            {
                bool isBreak = false;
                DataRowView dataR = dataGrid1.Items[i] as DataRowView;
                DataRow dataRow = dataR.Row;
                for (int j = 0; j < dataRow.ItemArray.Length; j++)
                {
                    // Cells are compared as text, so a search for "12" matches a cell holding 123
                    // or "A12". A database null becomes an empty string here.
                    string itemValue = dataRow.ItemArray[j].ToString();
                    if (itemValue.Contains(strSelect))
                    {
                        // This accepts only a match strictly after the current focus, in row-major
                        // order. Without it, "find next" would stop again on the cell already
                        // highlighted. A fresh search takes the first match, including cell (0,0).
                        if (isNewSearch || (i == selectByRCModel.focusRow && j > selectByRCModel.focusCol) || i > selectByRCModel.focusRow)
                        {
                            selectByRCModel.starRow = i;
                            selectByRCModel.starCol = j;
                            isBreak = true;
                            // Un-highlights the previous hit. ContainerFromIndex returns null for
                            // rows that have no generated container, and then that step is
                            // skipped.
                            DataGridRow dataRowOld = (DataGridRow)dataGrid1.ItemContainerGenerator.ContainerFromIndex(selectByRCModel.focusRow);
                            if (dataRowOld != null)
                            {
                                dataRowOld.IsSelected = false;
                                var cells = GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(dataRowOld);
                                DataGridCell cell1d = (DataGridCell)cells.ItemContainerGenerator.ContainerFromIndex(selectByRCModel.focusCol);
                                // Turns the previously painted cell back to white, undoing the red
                                // set by SetFocusCellBackground.
                                cell1d.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
                                cell1d.Focus();
                            }
                            selectByRCModel.focusRow = i;
                            selectByRCModel.focusCol = j;

                            //设置触发datagrid滚动
                            var dataRows = (dataGrid1.ActualHeight - 30) / 26;
                            int scrollRowCount = (int)dataRows;
                            if (selectByRCModel.focusRow > scrollRowCount)
                            {
                                int nowOffsetValue = selectByRCModel.focusRow - scrollRowCount;
                                SetScrollOffset(nowOffsetValue);
                            }
                            // Scrolling happens before painting, so the target row is on screen
                            // when its container is looked up.
                            SetFocusCellBackground();
                            break;
                        }
                    }
                    // Reached only when the last cell of the last row is not an accepted match.
                    // State is reset and the grid rebound. A continued search then restarts once
                    // as a fresh search, which wraps to the first match in the table. If a fresh
                    // search finds nothing, it simply stops, so the recursion is at most one level
                    // deep.
                    if (i == dataGrid1.Items.Count - 1 && j == dataRow.ItemArray.Length - 1)
                    {
                        selectByRCModel = null;
                        SetDataGridBinding(dtSource);
                        if (!isNewSearch)
                        {
                            SetFocus(strSelect);
                        }
                    }
                }
                // Carries the inner loop's break out to the row loop, so only one match is handled
                // per call.
                if (isBreak)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 设置datagrid的滚动条
        /// </summary>
        /// <param name="offsetValue"></param>
        private void SetScrollOffset(double offsetValue)
        {
            // Reaches the DataGrid's inner ScrollViewer through the automation peer. The peer's
            // Scroll pattern is a ScrollViewerAutomationPeer, and its Owner is the ScrollViewer
            // itself.
            DataGridAutomationPeer peer = new DataGridAutomationPeer(dataGrid1);
            ScrollViewerAutomationPeer svap = peer.GetPattern(System.Windows.Automation.Peers.PatternInterface.Scroll) as ScrollViewerAutomationPeer;
            var scroll = svap.Owner as ScrollViewer;
            scroll.ScrollToVerticalOffset(offsetValue);
        }

        /// <summary>
        /// 设置datagrid查询的颜色
        /// </summary>
        private void SetFocusCellBackground()
        {
            // UpdateLayout followed by ScrollIntoView makes the target row's container exist.
            // ContainerFromIndex below returns null for rows that are not realized, so this order
            // is required.
            dataGrid1.UpdateLayout();
            dataGrid1.ScrollIntoView(dataGrid1.Items[selectByRCModel.focusRow]);
            DataGridRow dataRow = null;

            dataRow = (DataGridRow)dataGrid1.ItemContainerGenerator.ContainerFromIndex(selectByRCModel.focusRow);
            dataRow.IsSelected = true;
            dataRow.Focus();
            // Cells are generated by the DataGridCellsPresenter inside the row. focusCol, an
            // ItemArray index, is used as the cell index, which relies on the displayed column
            // order matching the data column order.
            var cells = GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(dataRow);
            DataGridCell cell1 = (DataGridCell)cells.ItemContainerGenerator.ContainerFromIndex(selectByRCModel.focusCol);
            cell1.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
            cell1.Focus();
            // Setting SelectedIndex keeps the grid's selection on the found row. The reset path in
            // SelectWindow_TransfEvent restores that same row.
            dataGrid1.SelectedIndex = selectByRCModel.focusRow;
        }

        /// <summary>
        /// 查找指定类型的可视子元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static T GetVisualChild<T>(System.Windows.Media.Visual parent) where T : System.Windows.Media.Visual
        {
            // Depth-first search that returns the first descendant of type T; the parent itself is
            // not tested. Returns null when nothing matches.
            T child = default(T);
            int numVisuals = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                System.Windows.Media.Visual v = (System.Windows.Media.Visual)System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        /// <summary>
        /// 绑定数据源
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Bind_Click(object sender, RoutedEventArgs e)
        {
            // Binding needs at least one column and one row, because the first row supplies the
            // sample values.
            if (dtSource != null && dtSource.Columns.Count > 0 && dtSource.Rows.Count > 0)
            {
                Grid printGrid = GetPrintGrid();

                GetClearSelect(printGrid);

                // Builds a comma-separated list of the column names, e.g. columns Name, Code and
                // Qty give "Name,Code,Qty" once the trailing comma is removed.
                string strCols = "";
                for (int i = 0; i < dtSource.Columns.Count; i++)
                {
                    strCols += dtSource.Columns[i].ColumnName.ToString() + ",";
                }
                strCols = strCols.Remove(strCols.Length - 1, 1);

                BindingDataWindow bdw = new BindingDataWindow(strCols,false);
                bdw.Owner = this;
                bdw.ShowInTaskbar = false;
                // The dialog hands back the chosen columns, a with-label flag and the element kind
                // through TransfEvent.
                bdw.TransfEvent += new BindingDataWindow.TransfDelegate(BindingDataWindow_TransfEvent);
                bdw.ShowDialog();
            }
        }


        /// <summary>
        /// 绑定数据传值
        /// </summary>
        /// <param name="colNames"></param>
        /// <param name="isText"></param>
        private void BindingDataWindow_TransfEvent(string colNames, bool isText, string type)
        {
            // colNames comes back in the same comma-separated form. An empty result places
            // nothing.
            if (!string.IsNullOrEmpty(colNames))
            {
                if (importDic == null)
                {
                    // Created on demand so SetWord and the barcode/QR helpers can record which
                    // column each new element shows.
                    importDic = new System.Collections.Generic.Dictionary<string, string>();
                }
                Grid printGrid = GetPrintGrid();

                string[] colNameArr = colNames.Split(',');
                for (int i = 0; i < colNameArr.Length; i++)
                {
                    string colName = colNameArr[i];

                    // The type string selects the element kind: "文本" is text, "一维码" is a
                    // one-dimensional barcode and "二维码" is a QR code. The three values differ, so
                    // at most one branch runs per column.
                    if (type == "文本")
                    {
                        if (importDic != null)
                        {
                            double top = 0;
                            double left = 0;
                            double rightValue = 0;
                            double bottomValue = 0;

                            // Forces the font size to 20 before SetWord reads cb_FontSize.Text.
                            cb_FontSize.SelectedItem = "20";
                            // Takes the label width from the combo text up to the first 'm', e.g.
                            // "60mm" gives 60, then converts millimetres to pixels.
                            double nowWidth = double.Parse(cb_lableWidth.SelectedValue.ToString().Split('m')[0]);
                            DPI dpiConvert = new DPI();
                            double lableWidth = dpiConvert.GetMmToPx(nowWidth);

                            if (isHorizontal)
                            {
                                // Centres the label in the tab: a 500 px tab with a 300 px label
                                // gives -100. Only one of the two values is filled, depending on
                                // orientation; the other stays 0.
                                rightValue = -((tabControl_1.ActualHeight - lableWidth) / 2);
                            }
                            else
                            {
                                bottomValue = -((tabControl_1.ActualWidth - lableWidth) / 2);
                            }


                            // Each existing importDic entry that names a RichTextBox on the print
                            // grid pushes the new element 30 px lower. The loop adds one entry per
                            // placed value box, so three columns bound in one pass land at top 0,
                            // 30 and 60.
                            foreach (string tag in importDic.Keys)
                            {
                                RichTextBox imtb = printGrid.FindName(tag) as RichTextBox;
                                if (imtb != null)
                                {
                                    top = top + 30;
                                    left = left + imtb.Width + 10;
                                }

                            }
                            // With a label, the column name is placed first at left 0, then the
                            // value box starts where GetLastElePoint2 says the label ends. The
                            // label is created with isColName true, so only the value box is
                            // entered in importDic.
                            if (isText)
                            {
                                SetWord(colName, "", top, 0, true, bottomValue, rightValue);
                                //获取打印区域的最后一个元素位置
                                double[] lastPoints = GetLastElePoint2(printGrid);
                                // Row 0's value is the sample shown in the designer for this
                                // column.
                                SetWord(dtSource.Rows[0][colName].ToString(), colName, top, lastPoints[0], false, bottomValue, rightValue);
                            }
                            else
                            {
                                SetWord(dtSource.Rows[0][colName].ToString(), colName, top, 0, false, bottomValue, rightValue);
                            }
                        }
                    }
                    if (type == "一维码")
                    {
                        if (importDic != null)
                        {
                            double top = 0;
                            double left = 0;
                            //加载之前先获取偏移量
                            foreach (string tag in importDic.Keys)
                            {
                                RichTextBox imtb = printGrid.FindName(tag) as RichTextBox;
                                if (imtb != null)
                                {
                                    top = top + 30;
                                    left = left + imtb.Width + 10;
                                }
                                Image imtb2 = printGrid.FindName(tag) as Image;
                                if (imtb2 != null)
                                {
                                    top += 30;
                                    if (double.IsNaN(imtb2.Width))
                                    {
                                        left += imtb2.ActualWidth + 10;
                                    }
                                    else
                                    {
                                        left += imtb2.Width + 10;
                                    }
                                }

                            }
                            if (isText)
                            {
                                // The column-name label comes first, and the barcode then starts
                                // at the label's end, on the same top.
                                SetWord(colName, "", top, 0, true, 0, 0);
                                //获取打印区域的最后一个元素位置
                                double[] lastPoints = GetLastElePoint2(printGrid);

                                //如果和文字一起，则文字在条码的上方，文字水平居中
                                TorveRex.BarCodeModel barCodeModel = new BarCodeModel()
                                {
                                    BarType = 3,
                                    BarWidth = 2,
                                    Content = dtSource.Rows[0][colName].ToString(),
                                    isColName = false,
                                    colName = colName,
                                    IsAgain = false,
                                    PreImageName = "",
                                    left = lastPoints[0],
                                    top = top,
                                    Wlength = 0,
                                    Elength = 0,
                                    DisplayText = true,
                                    textAlign = "1",
                                    StarCode = "",
                                    Rotate = 0
                                };
                                // The barcode is built by SetImportBarCode from the model's
                                // content, column name and position.
                                SetImportBarCode(barCodeModel);
                            }
                            else
                            {
                                //如果不和文字一起，则生成单个条码
                                TorveRex.BarCodeModel barCodeModel = new BarCodeModel()
                                {
                                    BarType = 3,
                                    BarWidth = 2,
                                    Content = dtSource.Rows[0][colName].ToString(),
                                    isColName = false,
                                    colName = colName,
                                    IsAgain = false,
                                    PreImageName = "",
                                    left = 0,
                                    top = top,
                                    Wlength = 0,
                                    Elength = 0,
                                    DisplayText = true,
                                    textAlign = "1",
                                    StarCode = "",
                                    Rotate = 0
                                };
                                SetImportBarCode(barCodeModel);
                            }
                        }
                    }
                    // QR codes use the accumulated left as well as top, so they also move right
                    // past the widths of already bound elements.
                    if (type == "二维码")
                    {
                        if (importDic != null)
                        {
                            double top = 0;
                            double left = 0;
                            //加载之前先获取偏移量
                            foreach (string tag in importDic.Keys)
                            {
                                RichTextBox imtb = printGrid.FindName(tag) as RichTextBox;
                                if (imtb != null)
                                {
                                    top = top + 30;
                                    left = left + imtb.Width + 10;
                                }
                                Image imtb2 = printGrid.FindName(tag) as Image;
                                if (imtb2 != null)
                                {
                                    top = top + 30;
                                    if (double.IsNaN(imtb2.Width))
                                    {
                                        left = left + imtb2.ActualWidth + 10;
                                    }
                                    else
                                    {
                                        left = left + imtb2.Width + 10;
                                    }
                                }
                            }
                            if (isText)
                            {
                                // The label goes at left 0, and the QR code is placed at the
                                // accumulated offset, not at the label's end.
                                SetWord(colName, "", top, 0, true, 0, 0);
                                SetQRCode(dtSource.Rows[0][colName].ToString(), "0", "0", 0, false, colName, false, "", left, top, 0, 0);
                            }
                            else
                            {
                                SetQRCode(dtSource.Rows[0][colName].ToString(), "0", "0", 0, false, colName, false, "", left, top, 0, 0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取打印区域最后一个元素的位置
        /// </summary>
        /// <param name="printGrid"></param>
        /// <returns>左边距和上边距</returns>
        private double[] GetLastElePoint2(Grid printGrid)
        {
            // Returns { left, top } for the next element, measured from the print grid's last
            // child: its right edge when horizontal, its bottom edge when vertical. An empty grid
            // gives { 0, 0 }.
            double left = 0;
            double top = 0;
            if (isHorizontal)
            {
                if (printGrid.Children != null && printGrid.Children.Count > 0)
                {
                    FrameworkElement lastElement = printGrid.Children[printGrid.Children.Count - 1] as FrameworkElement;
                    // Text panels are measured by their inner RichTextBox's Width and
                    // ContentControls by their own Width. Other element types leave left at 0.
                    if (lastElement is DockPanel)
                    {
                        DockPanel dockPanel = lastElement as DockPanel;
                        RichTextBox richTextBox = dockPanel.Children[0] as RichTextBox;
                        if (richTextBox != null)
                        {
                            left = lastElement.Margin.Left + richTextBox.Width;
                        }
                    }
                    if (lastElement is ContentControl)
                    {
                        left = lastElement.Margin.Left + lastElement.Width;
                    }
                    // The next element shares the last element's top.
                    top = lastElement.Margin.Top;
                    //超过标签长度则换行
                    if (LableLenth.IsEnabled)
                    {
                        DPI dpiConvert = new DPI();
                        double maxLength = dpiConvert.GetMmToPx((double)LableLenth.Value.Value) - dBlankPX;
                        if (left >= maxLength)
                        {
                            left = 0;
                            top += lastElement.ActualHeight;
                        }
                    }
                }
            }
            else
            {
                // Vertical layout mirrors the horizontal one, with rotated text advancing top
                // instead of left. Only a DockPanel moves top here.
                if (printGrid.Children != null && printGrid.Children.Count > 0)
                {
                    FrameworkElement lastElement = printGrid.Children[printGrid.Children.Count - 1] as FrameworkElement;
                    if (lastElement is DockPanel)
                    {
                        DockPanel dockPanel = lastElement as DockPanel;
                        RichTextBox richTextBox = dockPanel.Children[0] as RichTextBox;
                        if (richTextBox != null)
                        {
                            top = lastElement.Margin.Top + richTextBox.Height;
                        }
                    }
                    left = lastElement.Margin.Left;
                    //超过标签长度则换列
                    if (LableLenth.IsEnabled)
                    {
                        DPI dpiConvert = new DPI();
                        double maxLength = dpiConvert.GetMmToPx((double)LableLenth.Value.Value) - dBlankPX;
                        if (top >= maxLength)
                        {
                            top = 0;
                            left += lastElement.ActualWidth;
                        }
                    }
                }
            }
            return new double[] { left, top };
        }

        /// <summary>
        /// 点击事件获得点击对应的元素
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridWords_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Resets the drag flag on each press on a text panel.
            isDragDropInEffect = false;
            if (e.ClickCount == 1)
            {
                DockPanel gridWords = sender as DockPanel;
                if (gridWords != null)
                {
                    RichTextBox richTextBox = gridWords.Children[0] as RichTextBox;
                    if (richTextBox != null)
                    {
                        // Marks the panel as selected with the hatched brush. The box turns white
                        // unless its brush prints as black, so black backgrounds are kept.
                        gridWords.Background = GenerateRightObliqueLineBrush();
                        if (richTextBox.Background.ToString() != Brushes.Black.ToString())
                            richTextBox.Background = Brushes.White;
                    }
                    // checkControlName is the selected panel. Rtb_LostFocus reads it to leave that
                    // panel's highlight in place.
                    checkControlName = gridWords.Name;
                    //清空全选集合
                    if (checkAllList != null)
                    {
                        // A single click on one panel cancels any select-all set.
                        checkAllList.Clear();
                        checkAllList = null;
                    }
                }
            }
        }

        /// <summary>
        /// 向打印区域插入文本框
        /// </summary>
        /// <param name="colText"></param>
        private void SetWord(string colText, string colName, double top, double left, bool isColName, double right = 0, double bottom = 0)
        {
            // Flags the design as edited.
            Global.isEdit = true;
            isNewWord = true;
            Grid printGrid = GetPrintGrid();
            if (printGrid == null)
            {
                return;
            }
            GetClearSelect(printGrid);

            //等待1毫秒，保证用时间生成的控件名称不重复
            System.Threading.Thread.Sleep(1);
            string strDataTime = DateTime.Now.ToString("yyyyMMddHHmmssffff");
            // The panel ("dp_") and its box ("rtb_") share one stamp, which links each pair by
            // name.
            string strNameTarget = "dp" + "_" + strDataTime;

            DockPanel dockBack = new DockPanel()
            {
                Margin = new Thickness(left, top, 0, 0),
                AllowDrop = true,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Name = strNameTarget,
                UseLayoutRounding = true,
                SnapsToDevicePixels = true
            };

            dockBack.Background = GenerateRightObliqueLineBrush();
            dockBack.MouseLeftButtonDown += new MouseButtonEventHandler(GridWords_MouseLeftButtonDown);
            dockBack.PreviewMouseRightButtonDown += new MouseButtonEventHandler(DockPanel_PreviewMouseRightButtonDown);
            dockBack.ContextMenu = (ContextMenu)this.FindResource("ContextMenu");
            // The panel joins the grid before registration further down. Its margin is set again
            // below according to orientation.
            printGrid.Children.Add(dockBack);

            TextPropertyModel tpm = new TextPropertyModel();
            // The TextPropertyModel in the box's Tag keeps the font size text chosen at creation.
            tpm.FontSize = cb_FontSize.Text;

            RichTextBox richTextBox = new RichTextBox()
            {
                Margin = new Thickness(5),
                AllowDrop = true,
                HorizontalAlignment = HorizontalAlignment.Left,
                BorderThickness = new Thickness(1),
                VerticalAlignment = VerticalAlignment.Top,
                BorderBrush = Brushes.Transparent,
                FontSize = Convert.ToInt32(cb_FontSize.Text) * FontSizeScale,
                FontFamily = new System.Windows.Media.FontFamily(cb_FontFamily.SelectedValue.ToString()),
                Background = Brushes.Transparent,
                Tag = tpm
            };
            string strRichTextBoxName = "rtb" + "_" + strDataTime;
            richTextBox.Name = strRichTextBoxName;
            // LineHeight 1 keeps the lines tight. With an empty colText this empty document stays
            // in place.
            richTextBox.Document = new FlowDocument() { LineHeight = 1 };
            richTextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            richTextBox.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Rtb_PreviewMouseLeftButtonDown);
            richTextBox.Loaded += new RoutedEventHandler(Rtb_Loaded);
            richTextBox.GotFocus += new RoutedEventHandler(Rtb_GotFocus);
            richTextBox.PreviewMouseRightButtonDown += new MouseButtonEventHandler(Rtb_PreviewMouseRightButtonDown);
            richTextBox.TextChanged += new TextChangedEventHandler(Rtb_TextChanged);
            richTextBox.LostFocus += new RoutedEventHandler(Rtb_LostFocus);
            if (!string.IsNullOrEmpty(colText))
            {
                // "<br/>" markers in the text become line breaks.
                richTextBox.Document = new FlowDocument(new Paragraph(new Run(colText.Replace("<br/>", "\r\n"))));
            }
            richTextBox.ContextMenu = (ContextMenu)this.FindResource("ContextMenu");

            // Vertical layout rotates the box 90 degrees with a LayoutTransform, so the layout
            // uses the rotated size. PaperMargin is taken off the left margin in vertical layout
            // and off the top margin in horizontal layout.
            if (!isHorizontal)
            {
                System.Windows.Media.RotateTransform myRotateTransform = new System.Windows.Media.RotateTransform(90d);
                richTextBox.LayoutTransform = myRotateTransform;
                //竖向属性是反着写的
                dockBack.Margin = new Thickness(left - PaperMargin, top - 5, right, -5);
                if (string.IsNullOrEmpty(colText))
                {
                    // An empty box gets a fixed 20 px length along the text direction, so it can
                    // still be clicked.
                    dockBack.Height = 20;
                }
                // With a label length set, the margins are replaced and the -5 offsets dropped.
                if (LableLenth.IsEnabled)
                {
                    dockBack.Margin = new Thickness(left - PaperMargin, top, right, bottom);
                }
            }
            else
            {
                dockBack.Margin = new Thickness(left - 5, top - PaperMargin, -5, bottom);
                if (string.IsNullOrEmpty(colText))
                    dockBack.Width = 20;
                if (LableLenth.IsEnabled)
                {
                    dockBack.Margin = new Thickness(left, top - PaperMargin, 0, bottom);
                }
            }
            dockBack.Children.Add(richTextBox);
            // The names are registered so that FindName can later resolve importDic keys. Because
            // the panel is already in the grid's Children, its own RegisterName call reaches the
            // grid's name scope.
            printGrid.RegisterName(strNameTarget, dockBack);
            dockBack.RegisterName(strRichTextBoxName, richTextBox);

            checkRichTextBoxName = strRichTextBoxName;

            //判断文本是否是导入文本，是则直接传colName，不是，把colName为空传路径
            if (!isColName)
            {
                //合并字段缓存，为了根据textBox的名称获取合并字段的名。
                if (importDic != null)
                {
                    //key是文本控件的Name，值是集合中的objText属性
                    importDic.Add(strRichTextBoxName, colName);
                }
            }

            checkControlName = strNameTarget;
            checkRichTextBoxName = strRichTextBoxName;

            // Records the panel's addition so undo can remove it.
            CommandStack.AddUndo(dockBack, CommandTypes.Add);

            SetDrag();
        }

        /// <summary>
        /// 文本框失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rtb_LostFocus(object sender, RoutedEventArgs e)
        {
            RichTextBox myRichTextBox = sender as RichTextBox;
            if (myRichTextBox != null)
            {
                // Only boxes hosted in a DockPanel are handled. The panel loses its highlight
                // unless it is still the selected one, and black box backgrounds are kept.
                if (myRichTextBox.Parent is DockPanel)
                {
                    DockPanel dockPanel = (DockPanel)myRichTextBox.Parent;

                    if (dockPanel.Name != checkControlName)
                    {
                        dockPanel.Background = Brushes.Transparent;
                        if (myRichTextBox.Background.ToString() != Brushes.Black.ToString())
                            myRichTextBox.Background = Brushes.Transparent;
                    }
                }
            }
        }

        private void Rtb_TextChanged(object sender, TextChangedEventArgs e)
        {
            RichTextBox textbox = sender as RichTextBox;
            if (textbox != null)
            {
                //判断该文本进行了编辑
                Global.isEdit = true;

                // Unless the printer supports heat-sensitive printing, the box is sized to its
                // text, and a hosting ContentControl returns to automatic size (NaN).
                if (!Global.printerInfoModel.supportHeatSensitive)
                {
                    Grid gd = textbox.Parent as Grid;
                    if (gd != null)
                    {
                        ContentControl cc = gd.Parent as ContentControl;
                        if (cc != null)
                        {
                            if (!Global.printerInfoModel.supportHeatSensitive)
                            {
                                if (!double.IsNaN(cc.Width))
                                {
                                    cc.Width = double.NaN;
                                }
                                if (!double.IsNaN(cc.Height))
                                {
                                    cc.Height = double.NaN;
                                }
                            }
                        }
                    }

                    // OS version 6.1 (Windows 7) gets 18 px of padding and others get 16 px, so
                    // 100 px of text gives a 116 px box on other systems.
                    if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1)
                    {
                        textbox.Width = textbox.Document.GetFormattedText().WidthIncludingTrailingWhitespace + 18;
                    }
                    else
                    {
                        textbox.Width = textbox.Document.GetFormattedText().WidthIncludingTrailingWhitespace + 16;
                    }
                    textbox.Document.LineHeight = 1;
                    // Clearing isDataGrid lets the undo check below record this edit.
                    isDataGrid = false;

                    //判断长度是否超过标签指定宽度
                    if (LableLenth.IsEnabled)
                    {
                        DPI dpiConvert = new DPI();
                        float dpi = dpiConvert.Dpi_x;

                        double lableLenth = (double)LableLenth.Value.Value;
                        // Converts the label length from millimetres with dpi / 25.4: 50 mm at 96
                        // dpi is about 189 px. Twice dBlankPX is then taken off.
                        double rightMarginValue = (lableLenth * dpi / 25.4) - dBlankPX * 2;
                        if (gd != null)
                        {
                            ContentControl cc = gd.Parent as ContentControl;
                            // When the box's right edge comes within 20 px of the limit, the
                            // ContentControl gets a negative right margin and a bottom margin 50
                            // px lower.
                            if (cc != null && textbox.Width + cc.Margin.Left >= rightMarginValue - 20)
                            {
                                if (cc != null)
                                {
                                    cc.Margin = new Thickness(cc.Margin.Left, cc.Margin.Top, -textbox.Width - rightMarginValue, cc.Margin.Bottom - 50);
                                }
                            }
                        }
                    }
                }
                TextRange textRang = new TextRange(textbox.Document.ContentStart, textbox.Document.ContentEnd);
                // An undo entry is added only when the text differs from rtbLastText, no undo is
                // being replayed, and isDataGrid is clear. rtbLastText is a single field shared by
                // every box.
                if (rtbLastText != textRang.Text.ToString() && !isUndo && !isDataGrid)
                {
                    // The entry carries the text before and after this change.
                    CommandStack.AddUndo(textbox, CommandTypes.RichTextBoxEdit, rtbLastText, textRang.Text.ToString());
                    rtbLastText = textRang.Text.ToString();
                }
            }
        }

        /// <summary>
        /// 添加右键快捷菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rtb_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            //必须导入数据，才能显示右键菜单
            if (dsSource != null && dtSource != null)
            {
                RichTextBox myRichTextBox = sender as RichTextBox;
                string myRichTextBoxName = "";
                if (myRichTextBox != null)
                {
                    myRichTextBoxName = myRichTextBox.Name;
                }
                else
                {
                    //文字过小了，可能不是RichTextBox而是控件的其他空白区域
                    myRichTextBoxName = checkRichTextBoxName;
                }
                string tempColName = "";
                // tempColName is the column currently bound to this box; that entry gets a check
                // mark below.
                if (importDic != null && importDic.ContainsKey(myRichTextBoxName))
                {
                    tempColName = importDic[myRichTextBoxName];
                }
                ContextMenu cm = (ContextMenu)this.FindResource("ContextMenu");

                string c_icon = "pack://application:,,,/Image/C.png";
                BitmapImage icon = new BitmapImage();
                icon.BeginInit();
                icon.UriSource = new Uri(c_icon);
                icon.EndInit();

                foreach (var item in cm.Items)
                {
                    MenuItem mi = null;
                    if (item is MenuItem)
                    {
                        mi = item as MenuItem;
                        if (mi.Header.ToString() == "改变合并字段")
                        {
                            mi.Visibility = Visibility.Visible;
                            // The submenu is emptied, then "（无）" (none) goes first; it unbinds
                            // through MiNull_Click.
                            mi.Items.Clear();
                            MenuItem me = new MenuItem();
                            me.Header = "（无）";
                            me.Click += new RoutedEventHandler(MiNull_Click);
                            mi.Items.Add(me);

                            for (int i = 0; i < dtSource.Columns.Count; i++)
                            {
                                var str = dtSource.Columns[i].ColumnName;
                                bool isCan = true;
                                // Skips a column whose name already appears in the submenu, so
                                // each header is listed once.
                                foreach (MenuItem m in mi.Items)
                                {
                                    if (m.Header.Equals(str))
                                    {
                                        isCan = false;
                                    }
                                }
                                if (isCan)
                                {
                                    MenuItem menuItem = new MenuItem();
                                    menuItem.Header = dtSource.Columns[i].ColumnName;
                                    //如果列的值已经设置了打印则Menu不可用，防止合并字段重复打印
                                    if (importDic.ContainsValue(str))
                                    {
                                        menuItem.IsEnabled = false;
                                    }
                                    if (tempColName == str)
                                    {
                                        //√ 为选中
                                        menuItem.Icon = "√";
                                    }
                                    // Choosing a column runs miColName_Click.
                                    menuItem.Click += new RoutedEventHandler(miColName_Click);
                                    mi.Items.Add(menuItem);
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same submenu as Rtb_PreviewMouseRightButtonDown, but uses the panel's Name as
        /// the importDic lookup key.
        /// </summary>
        private void DockPanel_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            //必须导入数据，才能显示右键菜单
            if (dsSource != null && dtSource != null)
            {
                DockPanel myRichTextBox = sender as DockPanel;
                string myRichTextBoxName = "";
                if (myRichTextBox != null)
                {
                    myRichTextBoxName = myRichTextBox.Name;
                }
                else
                {
                    //文字过小了，可能不是RichTextBox而是控件的其他空白区域
                    myRichTextBoxName = checkRichTextBoxName;
                }
                string tempColName = "";
                if (importDic != null && importDic.ContainsKey(myRichTextBoxName))
                {
                    tempColName = importDic[myRichTextBoxName];
                }
                ContextMenu cm = (ContextMenu)this.FindResource("ContextMenu");

                string c_icon = "pack://application:,,,/Image/C.png";
                BitmapImage icon = new BitmapImage();
                icon.BeginInit();
                icon.UriSource = new Uri(c_icon);
                icon.EndInit();

                foreach (var item in cm.Items)
                {
                    MenuItem mi = null;
                    if (item is MenuItem)
                    {
                        mi = item as MenuItem;
                        if (mi.Header.ToString() == "改变合并字段")
                        {
                            mi.Visibility = Visibility.Visible;
                            mi.Items.Clear();
                            MenuItem me = new MenuItem();
                            me.Header = "（无）";
                            me.Click += new RoutedEventHandler(MiNull_Click);
                            mi.Items.Add(me);

                            for (int i = 0; i < dtSource.Columns.Count; i++)
                            {
                                var str = dtSource.Columns[i].ColumnName;
                                bool isCan = true;
                                foreach (MenuItem m in mi.Items)
                                {
                                    if (m.Header.Equals(str))
                                    {
                                        isCan = false;
                                    }
                                }
                                if (isCan)
                                {
                                    MenuItem menuItem = new MenuItem();
                                    menuItem.Header = dtSource.Columns[i].ColumnName;
                                    //如果列的值已经设置了打印则Menu不可用，防止合并字段重复打印
                                    if (importDic.ContainsValue(str))
                                    {
                                        menuItem.IsEnabled = false;
                                    }
                                    if (tempColName == str)
                                    {
                                        //√ 为选中
                                        menuItem.Icon = "√";
                                    }
                                    menuItem.Click += new RoutedEventHandler(miColName_Click);
                                    mi.Items.Add(menuItem);
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 隐藏并清空右键快捷菜单中的合并字段
        /// </summary>
        private void ClearContextMenu()
        {
            // Hides and empties the merge-field submenu. Items that are not MenuItems, such as
            // separators, leave mi null and are skipped.
            ContextMenu cm = (ContextMenu)this.FindResource("ContextMenu");
            foreach (var item in cm.Items)
            {
                MenuItem mi = null;
                if (item is MenuItem)
                {
                    mi = item as MenuItem;
                }
                if (mi != null)
                {
                    if (mi.Header.ToString() == "改变合并字段")
                    {
                        mi.Visibility = Visibility.Collapsed;
                        mi.Items.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// 右键菜单中改变绑定的列值为空
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MiNull_Click(object sender, RoutedEventArgs e)
        {
            // Finds the element the menu was opened on by walking from the clicked item to its
            // parent submenu item, then to the ContextMenu, then to its PlacementTarget.
            UIElement parent2 = (((e.Source as MenuItem).Parent as MenuItem).Parent as ContextMenu).PlacementTarget;

            //判断类型，区分是文本控件的改变还是图片控件的改变
            if (parent2 is RichTextBox)
            {
                RichTextBox richTextBox = parent2 as RichTextBox;
                if (richTextBox != null)
                {
                    if (importDic != null && importDic.ContainsKey(richTextBox.Name))
                    {
                        // Removing the entry unbinds the text box, so its column becomes
                        // selectable again in the submenu.
                        importDic.Remove(richTextBox.Name);
                    }
                }
            }
            else if (parent2 is Image)
            {
                Image image = parent2 as Image;
                if (image != null)
                {
                    if (importDic != null && importDic.ContainsKey(image.Name))
                    {
                        importDic.Remove(image.Name);
                    }
                    // Barcode images, whose names contain "bar", get their host Grid's Tag set to
                    // "" when it has one, so the barcode is marked as having no bound text.
                    if (image.Name.Contains("bar"))
                    {
                        //因为一对多时，条码也可以设置的不显示文字，因此标记一下空
                        Grid imagegrid = image.Parent as Grid;
                        if (imagegrid != null)
                        {
                            if (imagegrid.Tag != null)
                            {
                                imagegrid.Tag = "";
                            }
                        }
                    }
                    else if (image.Name.Contains("qr"))
                    {
                        if (image.Tag != null)
                        {
                            // For QR images, any Tag part after the second underscore-separated
                            // part is dropped, e.g. "x_y_z" becomes "x_y". Tags with fewer than
                            // two parts are left as they are.
                            string[] tags = image.Tag.ToString().Split('_');
                            if (tags.Length >= 2)
                            {
                                image.Tag = tags[0] + "_" + tags[1];
                            }
                        }
                    }
                }
            }
        }
    }
}
