/*
 * Removes a clicked element from the print layout grid and keeps the shared data table, the
 * control-to-column map and the undo stack in step with it. It also applies paragraph alignment,
 * vertical alignment, text direction and font commands from the toolbar to the selected rich text
 * boxes. Deletion works on window fields it shares with other handlers: dtSource (the table bound
 * to dataGrid1), dsSource, importDic (keys are control names, values are column names) and
 * checkControlName (the name of the clicked control). Formatting handlers find their targets
 * either through the multi-selection list checkAllList or through the single name in
 * checkRichTextBoxName, resolved with FindName on the grid from GetPrintGrid. Text alignment and
 * rotation changes are pushed to CommandStack so they can be undone.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using NPOI.HPSF;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using TorveRex;
using System;
using System.CodeDom;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Printing;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using Clipboard = System.Windows.Clipboard;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using TextBox = System.Windows.Controls.TextBox;
using RichTextBox = System.Windows.Controls.RichTextBox;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using System.Xml.Serialization;
using System.Windows.Threading;
using System.Web.UI;
using System.Windows.Markup;
using System.Windows;

namespace RenviRo
{
    /// <summary>
    /// 主窗口
    /// </summary>
    public partial class MainWindow : Window
    {
        #region ■ 删除控件 ■
        /// <summary>
        /// 删除当前点击的元素
        /// </summary>
        /// <param name="printGrid">当前编辑区的打印Grid</param>
        /// <param name="crruUi">当前点击的元素</param>
        private void SetDeleteControl(Grid printGrid, UIElement crruUi)
        {
            // A null element is ignored completely: nothing is removed from the grid, no name is
            // unregistered and checkControlName keeps its value.
            if (crruUi != null)
            {
                // A ContentControl can be a table, a data text box, a barcode or a plain image,
                // and each branch below handles one of these. A DockPanel is handled only when the
                // clicked name marks it as a data text box. Any other element is simply removed
                // from the grid at the end.
                if (crruUi is ContentControl)
                {
                    ContentControl cc = crruUi as ContentControl;
                    // A table is a Grid of child Grids. Every RichTextBox inside may be bound to a
                    // column through importDic, and each bound box contributes one column to
                    // remove.
                    if (cc != null && cc.Name.Contains("cc_table"))
                    {
                        Grid ccGrid = cc.Content as Grid;
                        if (ccGrid != null)
                        {
                            // The copy is taken before any column is removed, so the undo record
                            // can restore the table as it was before the deletion. It stays null
                            // if no table was loaded.
                            DataTable oldDt = null;
                            if (dtSource != null)
                            {
                                oldDt = dtSource.Copy();
                            }
                            // These collect the bound box names and their column names as
                            // comma-separated lists for a single undo record that covers the whole
                            // table.
                            string bindingName = "";
                            string columnName = "";
                            foreach (UIElement ui in ccGrid.Children)
                            {
                                if (ui is Grid)
                                {
                                    Grid childGrid = ui as Grid;
                                    foreach (UIElement cui in childGrid.Children)
                                    {
                                        if (cui is RichTextBox)
                                        {
                                            RichTextBox textBox = cui as RichTextBox;
                                            // This stays empty when the box has no importDic
                                            // entry. In that case the name lists are not extended
                                            // and the column lookup below uses the empty name.
                                            string columnNameText = "";
                                            if (importDic != null)
                                            {
                                                if (importDic.ContainsKey(textBox.Name))
                                                {
                                                    columnNameText = importDic[textBox.Name];
                                                    bindingName += textBox.Name + ",";
                                                    columnName += columnNameText + ",";
                                                }
                                            }
                                            if (dtSource != null)
                                            {
                                                // Columns are only removed while dsSource is null.
                                                // When dsSource is set, dtSource keeps its columns
                                                // and only the importDic entries below are dropped.
                                                if (dtSource.Columns.Contains(columnNameText)&& dsSource == null)
                                                {
                                                    dtSource.Columns.Remove(columnNameText);
                                                    //刷新绑定
                                                    dataGrid1.ItemsSource = null;
                                                    dataGrid1.ItemsSource = dtSource.DefaultView;
                                                }
                                                // When one column or none is left, the table is
                                                // cleared and discarded. LayoutRoot is set to span
                                                // three rows, and the data grid panel and its
                                                // splitter are collapsed.
                                                if (dtSource.Columns.Count <= 1 && dsSource == null)
                                                {
                                                    dtSource.Clear();
                                                    dtSource = null;
                                                    Grid.SetRowSpan(LayoutRoot, 3);
                                                    grid_Table.Visibility = Visibility.Collapsed;
                                                    gs_2.Visibility = Visibility.Collapsed;
                                                }
                                                if (importDic != null)
                                                {
                                                    if (importDic.ContainsKey(textBox.Name))
                                                    {
                                                        importDic.Remove(textBox.Name);
                                                        // When the last mapping is gone, ClearContextMenu is
                                                        // called.
                                                        if (!(importDic.Count > 0))
                                                        {
                                                            ClearContextMenu();
                                                        }
                                                    }
                                                }
                                            }

                                            // Unregistering the box's name means FindName will no
                                            // longer return it once the table is taken off the
                                            // grid.
                                            textBox.UnregisterName(textBox.Name);
                                        }
                                        // Splitters inside the table are registered by name too,
                                        // so their names are released in the same way.
                                        if (cui is GridSplitter)
                                        {
                                            GridSplitter gs = cui as GridSplitter;
                                            gs.UnregisterName(gs.Name);
                                        }
                                    }
                                }
                            }
                            // An undo record is pushed only when at least one box in the table was
                            // bound. Deleting a table with no bindings adds nothing here.
                            if (!String.IsNullOrWhiteSpace(bindingName))
                            {
                                // Each list ends with a comma, which is trimmed here. For example,
                                // "rtb1,rtb2," becomes "rtb1,rtb2" and "A,B," becomes "A,B".
                                bindingName = bindingName.Remove(bindingName.Length - 1, 1);
                                columnName = columnName.Remove(columnName.Length - 1, 1);
                                // The record carries the table control, the tables before and
                                // after the deletion, and the parallel lists of box names and
                                // column names.
                                CommandStack.AddSerializeUndo(cc, CommandTypes.AddSerialize, oldDt,dtSource, bindingName, columnName);
                            }                            
                        }
                    }
                    // This test and the barcode test below use checkControlName, not cc.Name, and
                    // they are separate ifs. A name that contains both markers would run both
                    // branches on the same control.
                    if (checkControlName.Contains("dp"))
                    {
                        Grid dpsysgrid = cc.Content as Grid;
                        if (dpsysgrid != null)
                        {
                            // The data text box is expected to be the first child of the content
                            // Grid. If another element sits there, the cast gives null and the
                            // branch does nothing.
                            RichTextBox dpSysRichBox = dpsysgrid.Children[0] as RichTextBox;
                            // Without a loaded table this branch records nothing and leaves
                            // importDic untouched.
                            if (dpSysRichBox != null && dtSource != null)
                            {
                                Point dpSystartPoint1 = Mouse.GetPosition(dpSysRichBox);
                                string dpSysColumnName = "";
                                if (importDic != null)
                                {
                                    if (importDic.ContainsKey(dpSysRichBox.Name))
                                    {
                                        dpSysColumnName = importDic[dpSysRichBox.Name];
                                    }
                                }
                                // The snapshot comes before either removal so that undo restores
                                // both columns.
                                DataTable oldDt = dtSource.Copy();
                                // Two columns may be removed: one named after the box itself and
                                // one named by its importDic mapping. Either one can be absent.
                                if (dtSource.Columns.Contains(dpSysRichBox.Name) && dsSource == null)
                                {
                                    dtSource.Columns.Remove(dpSysRichBox.Name);
                                    //刷新绑定
                                    dataGrid1.ItemsSource = null;
                                    dataGrid1.ItemsSource = dtSource.DefaultView;
                                }
                                if (dtSource.Columns.Contains(dpSysColumnName) && dsSource == null)
                                {
                                    dtSource.Columns.Remove(dpSysColumnName);
                                    //刷新绑定
                                    dataGrid1.ItemsSource = null;
                                    dataGrid1.ItemsSource = dtSource.DefaultView;
                                }
                                // With one column or none left, the table is discarded and the
                                // table area collapsed, the same way as in the table branch.
                                if (dtSource.Columns.Count <= 1 && dsSource == null)
                                {
                                    dtSource.Clear();
                                    dtSource = null;
                                    Grid.SetRowSpan(LayoutRoot, 3);
                                    grid_Table.Visibility = Visibility.Collapsed;
                                    gs_2.Visibility = Visibility.Collapsed;
                                }
                                // Despite its name, bindingName here holds the mapped column name.
                                // It is read before the mapping is removed below, which is why the
                                // lookup is repeated.
                                string bindingName = "";
                                if (importDic != null)
                                {
                                    if (importDic.ContainsKey(dpSysRichBox.Name))
                                    {
                                        bindingName = importDic[dpSysRichBox.Name];
                                    }
                                }
                                if (importDic != null)
                                {
                                    if (importDic.ContainsKey(dpSysRichBox.Name))
                                    {
                                        importDic.Remove(dpSysRichBox.Name);
                                        if (!(importDic.Count > 0))
                                        {
                                            ClearContextMenu();
                                        }
                                    }
                                }

                                // The argument order matches the table branch: the box name first,
                                // then the column name.
                                CommandStack.AddSerializeUndo(dpSysRichBox, CommandTypes.AddSerialize, oldDt, dtSource, dpSysRichBox.Name, bindingName);
                            }
                        }
                    }
                    if (checkControlName.Contains("bar"))
                    {
                        Grid barGrid = cc.Content as Grid;
                        if (barGrid != null)
                        {
                            Image imgBar = null;
                            TextBlock textBlock = null;
                            // If the barcode Grid holds several images or text blocks, the last
                            // one of each is kept. The text block is found but not used further in
                            // this branch.
                            foreach (var item in barGrid.Children)
                            {
                                if (item is Image)
                                {
                                    imgBar = item as Image;
                                }

                                if (item is TextBlock)
                                {
                                    textBlock = item as TextBlock;
                                }
                            }
                            // Like the text branches, this branch records an undo step for the
                            // column it removes.
                            if (imgBar != null && dtSource != null)
                            {
                                // The image's importDic entry gives the column that feeds the
                                // barcode. Without an entry, only the empty-name lookup runs.
                                string barColumnName = "";
                                if (importDic != null)
                                {
                                    if (importDic.ContainsKey(imgBar.Name))
                                    {
                                        barColumnName = importDic[imgBar.Name];
                                    }
                                }
                                // The snapshot is taken before the column is removed so that undo
                                // restores it.
                                DataTable oldDt = dtSource.Copy();
                                if (dtSource.Columns.Contains(barColumnName) && dsSource == null)
                                {
                                    dtSource.Columns.Remove(barColumnName);
                                    //刷新绑定
                                    dataGrid1.ItemsSource = null;
                                    dataGrid1.ItemsSource = dtSource.DefaultView;
                                }
                                // Discards the table and collapses the table area once one column
                                // or none is left, matching the other branches.
                                if (dtSource.Columns.Count <= 1 && dsSource == null)
                                {
                                    dtSource.Clear();
                                    dtSource = null;
                                    Grid.SetRowSpan(LayoutRoot, 3);
                                    grid_Table.Visibility = Visibility.Collapsed;
                                    gs_2.Visibility = Visibility.Collapsed;
                                }
                                // Reads the column name again before the mapping is removed, so
                                // the undo record can restore the binding.
                                string bindingName = "";
                                if (importDic != null)
                                {
                                    if (importDic.ContainsKey(imgBar.Name))
                                    {
                                        bindingName = importDic[imgBar.Name];
                                    }
                                }
                                if (importDic != null)
                                {
                                    if (importDic.ContainsKey(imgBar.Name))
                                    {
                                        importDic.Remove(imgBar.Name);
                                        if (!(importDic.Count > 0))
                                        {
                                            ClearContextMenu();
                                        }
                                    }
                                }
                                CommandStack.AddSerializeUndo(imgBar, CommandTypes.AddSerialize, oldDt, dtSource, imgBar.Name, bindingName);
                            }
                        }
                    }
                    // An image placed directly as the content only loses its importDic entry. No
                    // column is touched and no undo record is pushed for it.
                    if(cc != null)
                    {
                        Image img = cc.Content as Image;
                        if (img != null)
                        {
                            if (importDic != null)
                            {
                                if (importDic.ContainsKey(img.Name))
                                {
                                    importDic.Remove(img.Name);
                                    if (!(importDic.Count > 0))
                                    {
                                        ClearContextMenu();
                                    }
                                }
                            }
                        }
                    }
                }
                //删除数据库元素
                else if (crruUi is DockPanel && checkControlName.Contains("dp"))
                {
                    // The data text box is expected to be the DockPanel's first child.
                    DockPanel dp = crruUi as DockPanel;
                    RichTextBox dpSysRichBox = dp.Children[0] as RichTextBox;
                    if (dpSysRichBox != null && dtSource != null)
                    {
                        Point dpSystartPoint1 = Mouse.GetPosition(dpSysRichBox);
                        string dpSysColumnName = "";
                        if (importDic != null)
                        {
                            if (importDic.ContainsKey(dpSysRichBox.Name))
                            {
                                dpSysColumnName = importDic[dpSysRichBox.Name];
                            }
                        }
                        DataTable oldDt = dtSource.Copy();
                        // Unlike the ContentControl path, this removal of the column named after
                        // the box is not conditioned on dsSource. The removal through the mapped
                        // column name below still is.
                        if (dtSource.Columns.Contains(dpSysRichBox.Name))
                        {
                            dtSource.Columns.Remove(dpSysRichBox.Name);
                            //刷新绑定
                            dataGrid1.ItemsSource = null;
                            dataGrid1.ItemsSource = dtSource.DefaultView;
                        }
                        if (dtSource.Columns.Contains(dpSysColumnName)&& dsSource == null)
                        {
                            dtSource.Columns.Remove(dpSysColumnName);
                            //刷新绑定
                            dataGrid1.ItemsSource = null;
                            dataGrid1.ItemsSource = dtSource.DefaultView;
                        }
                        // Discards the table and collapses the table area once one column or none
                        // is left.
                        if (dtSource.Columns.Count <= 1 && dsSource == null)
                        {
                            dtSource.Clear();
                            dtSource = null;
                            Grid.SetRowSpan(LayoutRoot, 3);
                            grid_Table.Visibility = Visibility.Collapsed;
                            gs_2.Visibility = Visibility.Collapsed;
                        }
                        // Holds the mapped column name, read before the mapping is removed below.
                        string bindingName = "";
                        if (importDic != null)
                        {
                            if (importDic.ContainsKey(dpSysRichBox.Name))
                            {
                                bindingName = importDic[dpSysRichBox.Name];
                            }
                        }
                        if (importDic != null)
                        {
                            if (importDic.ContainsKey(dpSysRichBox.Name))
                            {
                                importDic.Remove(dpSysRichBox.Name);
                                if (!(importDic.Count > 0))
                                {
                                    ClearContextMenu();
                                }
                            }
                        }                   
                        // Pushes the undo record with the pre-deletion copy, the current table,
                        // the box name and its column name.
                        CommandStack.AddSerializeUndo(dpSysRichBox, CommandTypes.AddSerialize, oldDt, dtSource, dpSysRichBox.Name, bindingName);
                    }
                }

                // Every non-null element is removed from the print grid whatever its type, even
                // when no branch above matched it.
                printGrid.Children.Remove(crruUi);
                //控件注销
                printGrid.UnregisterName(checkControlName);
                // checkControlName is reset so that later handlers no longer see a selection.
                checkControlName = "";
            }
        }

        #endregion
        #region ■ 段落对齐方式 ■

        /// <summary>
        /// 左对齐
        /// </summary>
        private void btn_LeftAlign_Click(object sender, RoutedEventArgs e)
        {
            // The codes "0" to "3" match the integer values of WPF's TextAlignment enum (Left 0,
            // Right 1, Center 2, Justify 3). The undo data stores the old alignment as that
            // integer text, so both values use the same scale.
            SetAlignment("0");
        }

        /// <summary>
        /// 右对齐
        /// </summary>
        private void btn_RightAlign_Click(object sender, RoutedEventArgs e)
        {
            SetAlignment("1");
        }

        /// <summary>
        /// 居中
        /// </summary>
        private void btn_CenterAlign_Click(object sender, RoutedEventArgs e)
        {
            SetAlignment("2");
        }

        /// <summary>
        /// 两段对齐
        /// </summary>
        private void btn_JustifyAlign_Click(object sender, RoutedEventArgs e)
        {
            SetAlignment("3");
        }

        /// <summary>
        /// 顶部
        /// </summary>
        private void btn_TopAlign_Click(object sender, RoutedEventArgs e)
        {
            // Vertical alignment sets the RichTextBox's own VerticalAlignment inside its
            // container, not the paragraph alignment of its document.
            SetVerticalAlignment(System.Windows.VerticalAlignment.Top);
        }

        /// <summary>
        /// 垂直居中对齐
        /// </summary>
        private void btn_VerticalCenter_Click(object sender, RoutedEventArgs e)
        {
            SetVerticalAlignment(System.Windows.VerticalAlignment.Center);
        }

        /// <summary>
        /// 设置所选文本(多选时其中的文本)在文本框中的垂直对齐方式
        /// </summary>
        private void SetVerticalAlignment(System.Windows.VerticalAlignment alignment)
        {
            // Without a current print grid, nothing is changed.
            Grid printGrid = GetPrintGrid();
            if (printGrid != null)
            {
                List<RichTextBox> rtbList = new List<RichTextBox>();
                // A multi-selection takes priority. The single box in checkRichTextBoxName is used
                // only when checkAllList is null or empty.
                if (checkAllList != null && checkAllList.Count > 0)
                {
                    foreach (string imName in checkAllList)
                    {
                        FrameworkElement element = printGrid.FindName(imName) as FrameworkElement;
                        if (element != null)
                        {
                            // GetTextBox resolves each selected element to its text box. A null
                            // result is added to the list and skipped in the loop below.
                            rtbList.Add(GetTextBox(element));
                        }
                    }
                }
                else if (!String.IsNullOrEmpty(checkRichTextBoxName))
                {
                    // FindName returns null if the name is not registered in this grid, and that
                    // null entry is skipped below.
                    rtbList.Add(printGrid.FindName(checkRichTextBoxName) as RichTextBox);
                }
                // No undo entry is pushed for vertical alignment, unlike text alignment.
                foreach (RichTextBox rtb in rtbList)
                {
                    if (rtb != null)
                    {
                        rtb.VerticalAlignment = alignment;
                    }
                }
            }
        }
        /// <summary>
        /// 设置对齐方式
        /// </summary>
        private void SetAlignment(string type)
        {
            // Without a current print grid, nothing is changed.
            Grid printGrid = GetPrintGrid();
            if (printGrid != null)
            {
                // In a multi-selection, only content controls whose names contain "dp" are
                // changed. Other selected controls are skipped, and all changed boxes share one
                // undo record.
                if (checkAllList != null && checkAllList.Count > 0)
                {
                    List<RedoCommandInfoModel> commandInfoList = new List<RedoCommandInfoModel>();//声明撤销集合
                    foreach (string imName in checkAllList)
                    {
                        ContentControl cc = printGrid.FindName(imName) as ContentControl;
                        if (cc != null)
                        {
                            if (cc.Name.Contains("dp"))
                            {
                                Grid grd = cc.Content as Grid;
                                if (grd != null)
                                {
                                    // The rich text box is taken from the first child of the
                                    // content Grid.
                                    RichTextBox rtb = grd.Children[0] as RichTextBox;
                                    if (rtb != null)
                                    {
                                        // The current alignment is recorded as its enum integer
                                        // text before it changes. For example, Center is stored as
                                        // "2", so undoing a switch to Left ("0") can restore
                                        // Center.
                                        string oldTextAlignment = Convert.ToInt32(rtb.Document.TextAlignment).ToString();
                                        if ("0".Equals(type))
                                        {
                                            rtb.Document.TextAlignment = TextAlignment.Left;
                                        }
                                        else if ("1".Equals(type))
                                        {
                                            rtb.Document.TextAlignment = TextAlignment.Right;
                                        }
                                        else if ("2".Equals(type))
                                        {
                                            rtb.Document.TextAlignment = TextAlignment.Center;
                                        }
                                        else if ("3".Equals(type))
                                        {
                                            rtb.Document.TextAlignment = TextAlignment.Justify;
                                        }

                                        // Each entry pairs the box name with its old and new
                                        // codes, so one undo step can restore every box in the
                                        // selection.
                                        RedoCommandInfoModel richTextBoxEdit = new RedoCommandInfoModel();
                                        richTextBoxEdit.ControlName = rtb.Name;
                                        richTextBoxEdit.OldTextAlignment = oldTextAlignment;
                                        richTextBoxEdit.NewTextAlignment = type;
                                        commandInfoList.Add(richTextBoxEdit);
                                    }

                                }
                            }
                        }                        
                    }
                    // One undo step covers all the boxes changed by this click. The owner argument
                    // is null because the entries identify the boxes by name.
                    CommandStack.AddUndo(null,CommandTypes.RichTextBoxEdit, commandInfoList);
                }
                else
                {
                    // With no multi-selection, only the single box named in checkRichTextBoxName
                    // is changed. If that name is empty, nothing happens.
                    if (!String.IsNullOrEmpty(checkRichTextBoxName))
                    {
                        RichTextBox rtbPrint = printGrid.FindName(checkRichTextBoxName) as RichTextBox;
                        if (rtbPrint != null)
                        {
                            // The old alignment is captured before the change, using the same
                            // integer text as the codes.
                            string oldTextAlignment = Convert.ToInt32(rtbPrint.Document.TextAlignment).ToString();
                            List<RedoCommandInfoModel> commandInfoList = new List<RedoCommandInfoModel>();//声明撤销集合
                            if ("0".Equals(type))
                            {
                                rtbPrint.Document.TextAlignment = TextAlignment.Left;
                            }
                            else if ("1".Equals(type))
                            {
                                rtbPrint.Document.TextAlignment = TextAlignment.Right;
                            }
                            else if ("2".Equals(type))
                            {
                                rtbPrint.Document.TextAlignment = TextAlignment.Center;
                            }
                            else if ("3".Equals(type))
                            {
                                rtbPrint.Document.TextAlignment = TextAlignment.Justify;
                            }
                            RedoCommandInfoModel richTextBoxEdit = new RedoCommandInfoModel();
                            richTextBoxEdit.ControlName = rtbPrint.Name;
                            richTextBoxEdit.OldTextAlignment = oldTextAlignment;
                            richTextBoxEdit.NewTextAlignment = type;
                            commandInfoList.Add(richTextBoxEdit);
                            // The single-box change is pushed as a list with one entry, in the
                            // same form as a multi-selection.
                            CommandStack.AddUndo(null, CommandTypes.RichTextBoxEdit, commandInfoList);
                        }
                    }
                }
            }
        }

        #endregion
        #region ■ 文字横排 ■
        /// <summary>
        /// 横排
        /// </summary>
        private void MI_Transverse_Click(object sender, RoutedEventArgs e)
        {
            // Horizontal text is a rotation of 0 degrees on the selected box's LayoutTransform. It
            // applies only to the single box in checkRichTextBoxName.
            Grid printGrid = GetPrintGrid();
            if (printGrid != null)
            {
                if (!String.IsNullOrWhiteSpace(checkRichTextBoxName))
                {
                    RichTextBox rtb = printGrid.FindName(checkRichTextBoxName) as RichTextBox;
                    if (rtb != null)
                    {
                        double oldAngle = 0;
                        // The box is expected to sit in a Grid inside a ContentControl. In that
                        // case the control's fixed height becomes its width and its height becomes
                        // automatic. For example, a control with width NaN and height 120 ends up
                        // with width 120 and height NaN.
                        Grid parentGrid = rtb.Parent as Grid;
                        if(parentGrid != null)
                        {
                            ContentControl cc = parentGrid.Parent as ContentControl;
                            if(cc != null)
                            {
                                // The size swap happens before the angle check below, so it also
                                // runs when the text is already horizontal. It is not part of the
                                // undo record.
                                if (!double.IsNaN(cc.Height))
                                {
                                    cc.Width = cc.Height;
                                    cc.Height = Double.NaN;
                                }
                            }
                        }                       
                        RotateTransform layoutTransformOld = rtb.LayoutTransform as RotateTransform;
                        // If the box already has a RotateTransform at 0 degrees, nothing more is
                        // done and no undo record is pushed. Any other transform, or none, leaves
                        // oldAngle at 0, and rotation still proceeds.
                        if (layoutTransformOld != null)
                        {
                            oldAngle = layoutTransformOld.Angle;
                            // The cast to int truncates the angle, so a value such as 0.5 also
                            // counts as horizontal.
                            if ((int)oldAngle == 0)
                                return;
                        }
                        RotateTransform sourceRotateTransform = new RotateTransform(0d);
                        rtb.LayoutTransform = sourceRotateTransform;
                        // The undo record holds the old and new angles. Going from 90 to
                        // horizontal records 90 then 0.
                        CommandStack.AddUndo(rtb, CommandTypes.Rotate, oldAngle, 0);
                    }
                }
            }
        }
        /// <summary>
        /// 竖排
        /// </summary>
        private void MI_Vertical_Click(object sender, RoutedEventArgs e)
        {
            // Vertical text is a rotation of 90 degrees, the mirror of the horizontal handler.
            Grid printGrid = GetPrintGrid();
            if (printGrid != null)
            {
                if (!String.IsNullOrWhiteSpace(checkRichTextBoxName))
                {
                    RichTextBox rtb = printGrid.FindName(checkRichTextBoxName) as RichTextBox;
                    if (rtb != null)
                    {
                        double oldAngle = 0;
                        Grid parentGrid = rtb.Parent as Grid;
                        if(parentGrid != null)
                        {
                            ContentControl cc = parentGrid.Parent as ContentControl;
                            if (cc != null)
                            {
                                // The control's fixed width becomes its height and its width
                                // becomes automatic. This happens before the angle check below and
                                // is not included in the undo record.
                                if (!double.IsNaN(cc.Width))
                                {
                                    cc.Height = cc.Width;
                                    cc.Width = Double.NaN;
                                }
                            }
                        }
                        RotateTransform layoutTransformOld = rtb.LayoutTransform as RotateTransform;
                        // A box already at 90 degrees (after truncation to int) is left as it is,
                        // with no undo record.
                        if (layoutTransformOld != null)
                        {
                            oldAngle = layoutTransformOld.Angle;
                            if ((int)oldAngle == 90)
                                return;
                        }
                        RotateTransform sourceRotateTransform = new RotateTransform(90d);
                        rtb.LayoutTransform = sourceRotateTransform;
                        // The undo record holds the old angle and 90. Going from horizontal
                        // records 0 then 90.
                        CommandStack.AddUndo(rtb, CommandTypes.Rotate, oldAngle, 90);
                    }
                }
            }
        }
        #endregion
        #region ■ 字体样式 ■

        /// <summary>
        ///  字体选择改变
        /// </summary>
        private void cb_FontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change with no selected item is ignored.
            if (cb_FontFamily.SelectedItem != null)
            {
                // Changes are applied only while the mouse is over the combo box. A SelectedItem
                // set from code while the pointer is elsewhere does not call SetFont.
                if (cb_FontFamily.IsMouseOver)
                {
                    string fontFamilyText = cb_FontFamily.SelectedItem.ToString();
                    // Code "1" passes the family name, with a size of 0 because the size is not
                    // part of this action.
                    SetFont("1", fontFamilyText, 0);
                }
            }
        }

        /// <summary>
        /// 字号选择改变
        /// </summary>
        private void cb_FontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change with no selected item is ignored.
            if (cb_FontSize.SelectedItem != null)
            {
                // The same mouse-over guard as the family box, so only changes made with the
                // pointer on the control call SetFont.
                if (cb_FontSize.IsMouseOver)
                {
                    string fontSizeText = cb_FontSize.SelectedItem.ToString();
                    // double.Parse throws a FormatException if the item text is not a number and
                    // follows the current culture's number format. Code "2" passes an empty family
                    // name.
                    SetFont("2", "", double.Parse(fontSizeText));
                }
            }
        }

        /// <summary>
        /// 加粗
        /// </summary>
        private void btn_Blod_Click(object sender, RoutedEventArgs e)
        {
            // Codes "3" to "8" pass an empty family name and a size of 0. These calls differ only
            // in the code they pass.
            SetFont("3", "", 0);
        }
        /// <summary>
        /// 斜体
        /// </summary>
        private void btn_Italic_Click(object sender, RoutedEventArgs e)
        {
            // Code "4" is passed for italic, with the same empty family name and zero size.
            SetFont("4", "", 0);
        }
        /// <summary>
        /// 下划线
        /// </summary>
        private void btn_Underline_Click(object sender, RoutedEventArgs e)
        {
            // Code "5" is passed for underline.
            SetFont("5", "", 0);
        }
        /// <summary>
        /// 反白
        /// </summary>
        private void btn_AntiWhite_Click(object sender, RoutedEventArgs e)
        {
            // Code "6" is passed for reversed (white-on-dark) text.
            SetFont("6", "", 0);
        }
        /// <summary>
        /// 增大字体
        /// </summary>
        private void btn_FontsizeAdd_Click(object sender, RoutedEventArgs e)
        {
            // Code "7" is passed to increase the size, with no explicit size value.
            SetFont("7", "", 0);
        }
        /// <summary>
        /// 减小字体
        /// </summary>
        private void btn_FontsizeReduce_Click(object sender, RoutedEventArgs e)
        {
            // Code "8" is passed to decrease the size, mirroring code "7".
            SetFont("8", "", 0);
        }
        #endregion
    }
}
