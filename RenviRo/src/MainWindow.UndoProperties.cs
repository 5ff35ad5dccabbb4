/*
 * Replays recorded property changes on the label's design controls and also holds several toolbar
 * handlers of the main window. Each Redo method reads the values a CommandInfo carries in its
 * Object array and applies the stored values to a table, barcode or rich text box. It then pushes
 * a mirrored record through CommandStack so that the step can be reversed in turn. Commands that
 * span several controls carry a list of RedoCommandInfoModel entries, and each entry is found by
 * name with FindName on the grid from GetPrintGrid. The remaining handlers fill the printer list,
 * keep the chosen printer in Global.printerInfoModel, open the upload dialog and set a background
 * image.
 */
using RenviRo.ChildWindow;
using RenviRo.Tools;
using TorveRex;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RenviRo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region ModifyControlProperty 修改控件属性

        /// <summary>
        /// 撤销表格属性
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="gridTable"></param>
        /// <param name="commandInfo"></param>
        private void RedoEditTableProperty(FrameworkElement frameworkElement, FrameworkElement gridTable, CommandInfo commandInfo)
        {
            //移动横坐标、移动纵坐标、大小宽度、大小高度、旋转角度、旋转前角度、表格行列操作、操作的行或列位置、操作的行或列的数量、行或列操作类型、增加删除的类型、操作前表格行或列数量、操作后表格行或列数量、表格样式
            double OldMoveX = double.Parse(commandInfo.Object[0].ToString());
            // Each slot is read through its ToString text, so a boxed number and a string both
            // work. double.Parse follows the current culture's number format. Every slot is read
            // before any control is touched, so a value that fails to parse changes nothing.
            double OldMoveY = double.Parse(commandInfo.Object[1].ToString());
            double OldSizeWidth = double.Parse(commandInfo.Object[2].ToString());
            double OldSizeHeight = double.Parse(commandInfo.Object[3].ToString());
            // Slot 4 is the angle to apply and slot 5 the angle the table shows now. Unlike the
            // move and size slots, these are absolute degrees, and they change places in the
            // reverse record.
            double OldRotateAngle = double.Parse(commandInfo.Object[4].ToString());
            double OldNowAngle = double.Parse(commandInfo.Object[5].ToString());
            // Slot 6 names the row operation, "addRow" or "deleteRow". An empty value means the
            // step changed no rows. Any other text leaves the rows alone but is still copied into
            // the reverse record.
            string OldOperateType = commandInfo.Object[6].ToString();
            int OldOperatePosition = Convert.ToInt32(commandInfo.Object[7]);
            int OldOperateCount = Convert.ToInt32(commandInfo.Object[8]);
            // Slots 9 to 11 hold the same three values for columns, with "addCol" or "deleteCol"
            // as the type.
            string OldColOperateType = commandInfo.Object[9].ToString();
            int OldColOperatePosition = Convert.ToInt32(commandInfo.Object[10]);
            int OldColOperateCount = Convert.ToInt32(commandInfo.Object[11]);
            int OldRowCount = Convert.ToInt32(commandInfo.Object[12]);
            int OldLineStyle = Convert.ToInt32(commandInfo.Object[13]);
            // The move and size values are offsets (new minus old), not absolute values. They are
            // taken off the current margin and size and pushed negated onto the reverse record.
            // Example: with a left margin of 40 and an OldMoveX of 15, the left margin becomes 25.
            if (frameworkElement is ContentControl)
            {
                ContentControl contentControl = frameworkElement as ContentControl;
                if (contentControl != null)
                {
                    // Only Left and Top are shifted, which moves the table while its Right and
                    // Bottom margins stay as they are.
                    contentControl.Margin = new Thickness(contentControl.Margin.Left - OldMoveX, contentControl.Margin.Top - OldMoveY, contentControl.Margin.Right, contentControl.Margin.Bottom);
                    // Example: a width of 120 with an OldSizeWidth of 20 becomes 100. A negative
                    // offset, as found in a reverse record, widens the table instead.
                    contentControl.Width = contentControl.Width - OldSizeWidth;
                    contentControl.Height = contentControl.Height - OldSizeHeight;
                }
                // The new transform replaces the old one outright, so the stored angle is applied
                // as an absolute value. LayoutTransform makes layout measure the rotated bounds.
                RotateTransform rotateTransform = new RotateTransform(OldRotateAngle);
                contentControl.LayoutTransform = rotateTransform;
                if (!string.IsNullOrEmpty(OldOperateType))
                {
                    // gridTable is the grid that holds the table cells. It comes in as a separate
                    // argument from the ContentControl that is moved and sized.
                    Grid grid = gridTable as Grid;
                    // Slots 7 and 8 are the grid row counts before and after the step. A recorded
                    // "addRow" is reverted by deleting back to the count before, a "deleteRow" by
                    // adding back up to it; both helpers take the smaller count first. The type is
                    // then flipped and the counts swapped for the reverse record.
                    if (OldOperateType.Equals("addRow"))
                    {
                        SetDeleteTableRow(grid, OldOperatePosition, OldOperateCount);
                        OldOperateType = "deleteRow";
                    }
                    else if (OldOperateType.Equals("deleteRow"))
                    {
                        // The ContentControl's Tag holds the table's line style as an integer, and
                        // it is handed on so that re-added rows draw the same lines.
                        // Convert.ToInt32 yields 0 if the Tag is null.
                        SetAddTableRow(grid, OldOperateCount, OldOperatePosition, Convert.ToInt32(contentControl.Tag));
                        // Keeps the restored row count in the newRow field. The addRow branch
                        // leaves that field as it was.
                        newRow = OldOperatePosition;
                        OldOperateType = "addRow";
                    }
                }
                // Columns are handled apart from rows, so one call can revert both a row change
                // and a column change. The calls mirror the row branch, using slots 9 to 11.
                if (!string.IsNullOrEmpty(OldColOperateType))
                {
                    Grid grid = gridTable as Grid;
                    if (OldColOperateType.Equals("addCol"))
                    {
                        SetDeleteTableCol(grid, OldColOperatePosition, OldColOperateCount);
                        OldColOperateType = "deleteCol";
                    }
                    else if (OldColOperateType.Equals("deleteCol"))
                    {
                        // Added columns take their line style from the Tag in the same way as
                        // added rows do.
                        SetAddTableCol(grid, OldColOperateCount, OldColOperatePosition, Convert.ToInt32(contentControl.Tag));
                        // newCol receives the restored column count, as newRow does for rows.
                        newCol = OldColOperatePosition;
                        OldColOperateType = "addCol";
                    }
                }
                // Slot 12 is the line style before the step and slot 13 the one after; the one
                // before is reapplied only when they differ.
                if (OldRowCount != OldLineStyle)
                {
                    //表格线条样式
                    Grid grid = gridTable as Grid;
                    // The style goes onto the grid first and then into the Tag. Later row or
                    // column additions read the Tag, so they draw with this style.
                    SetTableLineStyle(grid, OldRowCount);
                    contentControl.Tag = OldRowCount;
                }
                // The angles, operation types, counts and line styles are recorded reversed and
                // the offsets negated.
                CommandStack.AddUndoTable(frameworkElement, gridTable, CommandTypes.EditTableProperty, new Object[] { -OldMoveX, -OldMoveY, -OldSizeWidth, -OldSizeHeight, OldNowAngle, OldRotateAngle, OldOperateType, OldOperateCount, OldOperatePosition, OldColOperateType, OldColOperateCount, OldColOperatePosition, OldLineStyle, OldRowCount });
            }
        }

        /// <summary>
        /// 撤销条码属性
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="commandInfo"></param>
        private void RedoEditBarCodeProperty(FrameworkElement frameworkElement, CommandInfo commandInfo)
        {
            //X横坐标、Y纵坐标、条码宽度、条码高度、旋转角度、文本旋转角度、是否显示条码文本、是否显示条码、文本对齐方式、上次的文本对齐方式
            double OldMoveX = double.Parse(commandInfo.Object[0].ToString());
            double OldMoveY = double.Parse(commandInfo.Object[1].ToString());
            double OldSizeWidth = double.Parse(commandInfo.Object[2].ToString());
            double OldSizeHeight = double.Parse(commandInfo.Object[3].ToString());
            double OldRotateAngle = double.Parse(commandInfo.Object[4].ToString());
            double OldNowAngle = double.Parse(commandInfo.Object[5].ToString());
            // Slots 6 and 7 are cast, not parsed, so they must hold boxed bools. Slot 6 says
            // whether the barcode text should be visible after this call, and slot 7 whether it is
            // visible now.
            bool OldText = (bool)commandInfo.Object[6];
            bool OldShowText = (bool)commandInfo.Object[7];
            // Slot 8 is the alignment code to apply and slot 9 the current one, both as text: "0"
            // is Left, "1" Center, "2" Right and "3" Justify.
            string OldTextAlign = commandInfo.Object[8].ToString();
            string ReallyTextAlign = commandInfo.Object[9].ToString();
            // Only the barcode's inner Grid is handled. Its parent ContentControl carries the
            // position, the size and the BarCodeModel. For any other element nothing changes and
            // nothing is recorded.
            if (frameworkElement is Grid)
            {
                Grid gridContent = frameworkElement as Grid;
                if (gridContent != null)
                {
                    ContentControl contentControl = gridContent.Parent as ContentControl;
                    if (contentControl != null)
                    {
                        // Position and size are reverted on the parent ContentControl by the same
                        // offset subtraction as for tables.
                        contentControl.Margin = new Thickness(contentControl.Margin.Left - OldMoveX, contentControl.Margin.Top - OldMoveY, contentControl.Margin.Right, contentControl.Margin.Bottom);
                        contentControl.Width = contentControl.Width - OldSizeWidth;
                        contentControl.Height = contentControl.Height - OldSizeHeight;
                        // temp is the absolute angle change truncated to an int. Example: going
                        // from 90 back to 0 gives 90, so width and height are exchanged, because a
                        // quarter turn swaps the box's sides. A change of 0 or 180 keeps them.
                        int temp = (int)Math.Abs(OldRotateAngle - OldNowAngle);
                        if (temp != 180 && temp != 0)
                        {
                            // ActualWidth and ActualHeight come from the last layout pass, not
                            // from the Width and Height assigned just above. Example: an actual
                            // 200 by 80 becomes Width 80 and Height 200.
                            contentControl.Height = contentControl.ActualWidth;
                            contentControl.Width = contentControl.ActualHeight;
                        }
                    }
                    // Unlike the table, the rotation goes on the inner Grid, not on the
                    // ContentControl.
                    RotateTransform rotateTransform = new RotateTransform(OldRotateAngle);
                    gridContent.LayoutTransform = rotateTransform;
                    //修改条码的显示信息
                    BarCodeModel barCodeModel = null;
                    // barCodeModel stays null when the Tag holds something other than a
                    // BarCodeModel. The model updates below are then skipped, while the visuals
                    // still change.
                    if (contentControl.Tag != null)
                    {
                        barCodeModel = contentControl.Tag as BarCodeModel;
                    }
                    // This is the branch for showing the text. The children are only touched when
                    // the text was hidden before, and the alignment is applied only in this
                    // branch.
                    if (OldText)
                    {
                        //展示或者隐藏条码值
                        if (!OldShowText)
                        {
                            // Showing the text gives the image a bottom margin of 10, which
                            // reserves a strip below it. The hiding branch resets this margin to
                            // 0.
                            foreach (FrameworkElement item in gridContent.Children)
                            {
                                if (item is System.Windows.Controls.Image)
                                {
                                    item.Margin = new Thickness(0, 0, 0, 10);
                                }
                                if (item is TextBlock)
                                {
                                    item.Visibility = Visibility.Visible;
                                }
                            }
                        }
                        // The alignment is rewritten only when the target code differs from the
                        // current one. A code outside 0 to 3 leaves the TextBlock's alignment
                        // unchanged but still makes it visible.
                        if (!OldTextAlign.Equals(ReallyTextAlign))
                        {
                            foreach (FrameworkElement item in gridContent.Children)
                            {
                                if (item is TextBlock)
                                {
                                    item.Visibility = Visibility.Visible;
                                    TextBlock textBlock = item as TextBlock;
                                    if (OldTextAlign.Equals("0"))
                                    {
                                        textBlock.TextAlignment = TextAlignment.Left;
                                    }
                                    else if (OldTextAlign.Equals("1"))
                                    {
                                        textBlock.TextAlignment = TextAlignment.Center;
                                    }
                                    else if (OldTextAlign.Equals("2"))
                                    {
                                        textBlock.TextAlignment = TextAlignment.Right;
                                    }
                                    else if (OldTextAlign.Equals("3"))
                                    {
                                        textBlock.TextAlignment = TextAlignment.Justify;
                                    }
                                }
                            }
                        }
                        // The model mirrors the visual state: the alignment code and DisplayText
                        // are stored on it, and it is put back into the Tag.
                        if (barCodeModel != null)
                        {
                            barCodeModel.textAlign = OldTextAlign;
                            barCodeModel.DisplayText = true;
                            contentControl.Tag = barCodeModel;
                        }
                    }
                    else
                    {
                        // This is the branch for hiding the text. The TextBlock is collapsed only
                        // if it is shown now, and the alignment code stored on the model stays as
                        // it was.
                        if (OldShowText)
                        {
                            foreach (FrameworkElement item in gridContent.Children)
                            {
                                if (item is System.Windows.Controls.Image)
                                {
                                    item.Margin = new Thickness(0, 0, 0, 0);
                                }
                                if (item is TextBlock)
                                {
                                    item.Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                        if (barCodeModel != null)
                        {
                            barCodeModel.DisplayText = false;
                            contentControl.Tag = barCodeModel;
                        }
                    }
                    // Both the visibility pair and the alignment pair are swapped and the offsets
                    // negated, so the reverse step restores the state that existed before this call.
                    CommandStack.AddUndo(frameworkElement, CommandTypes.EditBarCodeProperty, new Object[] { -OldMoveX, -OldMoveY, -OldSizeWidth, -OldSizeHeight, OldNowAngle, OldRotateAngle, OldShowText, OldText, ReallyTextAlign, OldTextAlign });
                }
            }
        }

        /// <summary>
        /// 撤销文字字体属性
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="commandInfo"></param>
        private void RedoTextFontFamilyProperty(FrameworkElement frameworkElement, CommandInfo commandInfo)
        {
            //字体样式、上一次的字体样式
            if (frameworkElement is RichTextBox)
            {
                // Slot 0 is the font family name to apply and slot 1 the one in use now. The pair
                // is swapped in the reverse record.
                string OldFontFamily = commandInfo.Object[0].ToString();
                string ReallyFontFamily = commandInfo.Object[1].ToString();
                RichTextBox richTextBox = frameworkElement as RichTextBox;
                if (richTextBox != null)
                {
                    // SelectAll makes ApplyPropertyValue reach every run already in the box, and
                    // setting FontFamily sets the control's own default as well. The whole content
                    // stays selected afterwards.
                    richTextBox.SelectAll();
                    richTextBox.Selection.ApplyPropertyValue(FontFamilyProperty, OldFontFamily);
                    richTextBox.FontFamily = new FontFamily(OldFontFamily);
                    CommandStack.AddUndo(frameworkElement, CommandTypes.TextFontFamily, new Object[] { ReallyFontFamily, OldFontFamily });
                }
            }
            else
            {
                // This is the multi-control form. Slot 0 holds a list of RedoCommandInfoModel
                // entries, and the frameworkElement argument is reassigned for each entry, so its
                // incoming value is not used here.
                if (commandInfo != null)
                {
                    List<RedoCommandInfoModel> redoCommandInfoModels = commandInfo.Object[0] as List<RedoCommandInfoModel>;
                    if (redoCommandInfoModels != null && redoCommandInfoModels.Count > 0)
                    {
                        Grid gridContent = GetPrintGrid();
                        List<RedoCommandInfoModel> commandInfoModels = new List<RedoCommandInfoModel>();
                        foreach (var item in redoCommandInfoModels)
                        {
                            // Names are looked up on the print grid. An entry whose name is not
                            // found, or that is not a RichTextBox, is left out of the reverse
                            // record.
                            frameworkElement = gridContent.FindName(item.ControlName) as FrameworkElement;
                            if (frameworkElement != null)
                            {
                                if (frameworkElement is RichTextBox)
                                {
                                    RichTextBox richTextBox = frameworkElement as RichTextBox;
                                    RedoCommandInfoModel commandInfoModel = new RedoCommandInfoModel();
                                    commandInfoModel.ControlName = richTextBox.Name;
                                    // The reverse entry swaps the new and old family, so replaying
                                    // it puts back the family shown before this call.
                                    commandInfoModel.OldFontFamily = item.NewFontFamily;
                                    commandInfoModel.NewFontFamily = item.OldFontFamily;
                                    commandInfoModels.Add(commandInfoModel);
                                    richTextBox.SelectAll();
                                    richTextBox.Selection.ApplyPropertyValue(FontFamilyProperty, item.OldFontFamily);
                                    richTextBox.FontFamily = new FontFamily(item.OldFontFamily);
                                }
                            }
                        }
                        // The record is pushed with a null element even when no entry matched and
                        // the list is empty. The names in the list identify the controls.
                        CommandStack.AddUndo(null, CommandTypes.TextFontFamily, new Object[] { commandInfoModels });
                    }
                }
            }
        }

        /// <summary>
        /// 撤销文字字号
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="commandInfo"></param>
        private void RedoTextFontSizeProperty(FrameworkElement frameworkElement, CommandInfo commandInfo)
        {
            if (frameworkElement is RichTextBox)
            {
                // The stored sizes are unscaled, and FontSizeScale turns them into the displayed
                // size. Example: a stored 10 with a FontSizeScale of 1.5 shows as 15, while the
                // TextPropertyModel keeps "10".
                double OldFontSize = double.Parse(commandInfo.Object[0].ToString());
                double ReallyFontSize = double.Parse(commandInfo.Object[1].ToString());
                RichTextBox richTextBox = frameworkElement as RichTextBox;
                if (richTextBox != null)
                {
                    richTextBox.SelectAll();
                    richTextBox.Selection.ApplyPropertyValue(FontSizeProperty, OldFontSize * FontSizeScale);
                    richTextBox.FontSize = OldFontSize * FontSizeScale;
                    // The RichTextBox's Tag holds its TextPropertyModel, which keeps the size as
                    // text. The model is written back after the change.
                    TextPropertyModel textPropertyModel = richTextBox.Tag as TextPropertyModel;
                    textPropertyModel.FontSize = OldFontSize.ToString();
                    richTextBox.Tag = textPropertyModel;
                    // The reverse record carries the unscaled pair swapped, so the scaling is
                    // applied again on replay.
                    CommandStack.AddUndo(frameworkElement, CommandTypes.TextFontSize, new object[] { ReallyFontSize, OldFontSize });
                }
            }
            else
            {
                if (commandInfo != null)
                {
                    // This is the multi-control form, as for font families. Only names that
                    // resolve to a RichTextBox are changed and recorded.
                    List<RedoCommandInfoModel> redoCommandInfoModels = commandInfo.Object[0] as List<RedoCommandInfoModel>;
                    if (redoCommandInfoModels != null && redoCommandInfoModels.Count > 0)
                    {
                        Grid gridContent = GetPrintGrid();
                        List<RedoCommandInfoModel> commandInfoModels = new List<RedoCommandInfoModel>();
                        foreach (var item in redoCommandInfoModels)
                        {
                            RichTextBox richTextBox = gridContent.FindName(item.ControlName) as RichTextBox;
                            if (richTextBox != null)
                            {
                                richTextBox.SelectAll();
                                richTextBox.Selection.ApplyPropertyValue(FontSizeProperty, item.OldFontSize * FontSizeScale);
                                richTextBox.FontSize = item.OldFontSize * FontSizeScale;
                                TextPropertyModel textPropertyModel = richTextBox.Tag as TextPropertyModel;
                                textPropertyModel.FontSize = item.OldFontSize.ToString();
                                richTextBox.Tag = textPropertyModel;
                                //加入撤销
                                RedoCommandInfoModel commandInfoModel = new RedoCommandInfoModel();
                                commandInfoModel.ControlName = richTextBox.Name;
                                // Only the size pair and the name are set on the reverse entry,
                                // and the pair is swapped.
                                commandInfoModel.OldFontSize = item.NewFontSize;
                                commandInfoModel.NewFontSize = item.OldFontSize;
                                commandInfoModels.Add(commandInfoModel);
                            }
                        }
                        CommandStack.AddUndo(null, CommandTypes.TextFontSize, new Object[] { commandInfoModels });
                    }
                }
            }
        }
        #endregion ModifyControlProperty 修改控件属性

        #region 导入数据表格

        /// <summary>
        /// 撤销导入Excel
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="commandInfo"></param>
        private void RedoAddSerialize(FrameworkElement frameworkElement, CommandInfo commandInfo)
        {
            //操作前数据集合和操作后数据集合
            DataTable oldDt = commandInfo.oldDt;
            // oldDt is the data table that existed before the import step and newDt the one after.
            // A null oldDt means no table was loaded before the step.
            DataTable newDt = commandInfo.newDt;
            // Slots 0 and 1 are comma-separated lists paired by position: the i-th name in slot 0
            // maps to the i-th field in slot 1. Example: "A,B" and "X,Y" map A to X and B to Y in
            // importDic.
            string replaceExcelFieldStr = commandInfo.Object[0].ToString();
            string excelFieldStr = commandInfo.Object[1].ToString();
            //变量名字和替换值
            string[] replaceExcelFieldStrArr = replaceExcelFieldStr.Split(',');
            string[] excelFieldStrArr = excelFieldStr.Split(',');
            for (int i = 0; i < replaceExcelFieldStrArr.Length; i++)
            {
                if (importDic != null)
                {
                    // Names already in importDic keep their current mapping and only missing ones
                    // are added, so replaying the same lists adds nothing twice.
                    if (!importDic.ContainsKey(replaceExcelFieldStrArr[i]))
                    {
                        importDic.Add(replaceExcelFieldStrArr[i], excelFieldStrArr[i]);
                    }
                }
                else
                {
                    // importDic is created on first use, when it is still null.
                    importDic = new Dictionary<string, string>();
                    importDic.Add(replaceExcelFieldStrArr[i], excelFieldStrArr[i]);
                }
            }
            if (dtSource == null)
            {
                dtSource = new DataTable();
            }
            // When a previous table exists, dtSource becomes a Copy of it. Later edits to dtSource
            // then leave the oldDt kept by the reverse record unchanged.
            if (oldDt != null)
            {
                dtSource = oldDt.Copy();
            }
            else
            {
                // Without a previous table there is no data to show. The data grid is unbound,
                // grid_Table and gs_2 are collapsed, and LayoutRoot is set to span three rows.
                dtSource = null;
                dataGrid1.ItemsSource = null;
                Grid.SetRowSpan(LayoutRoot, 3);
                grid_Table.Visibility = Visibility.Collapsed;
                gs_2.Visibility = Visibility.Collapsed;
            }
            if (dtSource != null)
            {
                // SetDataGridBinding runs only when a table remains after the steps above.
                SetDataGridBinding(dtSource);
            }
            //原文本框不接受鼠标和键盘输入
            if (frameworkElement is RichTextBox)
            {
                RichTextBox txt = frameworkElement as RichTextBox;
                // The text box is made read-only whether or not a table was restored.
                txt.IsReadOnly = true;
            }
            // The field lists are recorded as given, and both tables are passed on to
            // AddSerializeUndo for the reverse step.
            CommandStack.AddSerializeUndo(frameworkElement, CommandTypes.AddSerialize, newDt, oldDt, new object[] { replaceExcelFieldStr, excelFieldStr });
        }

        #endregion 导入数据表格

        #region 条码文字设置

        /// <summary>
        /// 撤销文字反白属性
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="commandInfo"></param>
        private void RedoTextAntiWhiteProperty(FrameworkElement frameworkElement, CommandInfo commandInfo)
        {
            //操作之前的反白状态、操作之后的反白状态
            if (frameworkElement is RichTextBox)
            {
                // Slot 0 is the colour state to apply and slot 1 the current one. "Transparent"
                // means black text on a clear background and "Black" means white text on black.
                // Any other text changes nothing but is still recorded.
                string OldWhiteOnBlack = commandInfo.Object[0].ToString();
                string ReallyWhiteOnBlack = commandInfo.Object[1].ToString();
                RichTextBox richTextBox = frameworkElement as RichTextBox;
                if (richTextBox != null)
                {
                    if ("Transparent".Equals(OldWhiteOnBlack))
                    {
                        richTextBox.Background = Brushes.Transparent;
                        richTextBox.Foreground = Brushes.Black;
                    }
                    else if ("Black".Equals(OldWhiteOnBlack))
                    {
                        richTextBox.Background = Brushes.Black;
                        richTextBox.Foreground = Brushes.White;
                    }
                    CommandStack.AddUndo(frameworkElement, CommandTypes.TextAntiWhiteProperty, new object[] { ReallyWhiteOnBlack, OldWhiteOnBlack });
                }
            }
            else
            {
                // This is the multi-control form. Each named RichTextBox gets the same two colour
                // cases, and entries that are not found are left out of the reverse record.
                Grid gridContent = GetPrintGrid();
                if (gridContent != null)
                {
                    //还原操作之前的值
                    List<RedoCommandInfoModel> redoCommandInfoModels = commandInfo.Object[0] as List<RedoCommandInfoModel>;
                    if (redoCommandInfoModels != null && redoCommandInfoModels.Count > 0)
                    {
                        List<RedoCommandInfoModel> commandInfoModels = new List<RedoCommandInfoModel>();
                        foreach (var item in redoCommandInfoModels)
                        {
                            RichTextBox richTextBox = gridContent.FindName(item.ControlName) as RichTextBox;
                            if (richTextBox != null)
                            {
                                if ("Transparent".Equals(item.OldWhiteOnBlack))
                                {
                                    richTextBox.Background = Brushes.Transparent;
                                    richTextBox.Foreground = Brushes.Black;
                                }
                                else if ("Black".Equals(item.OldWhiteOnBlack))
                                {
                                    richTextBox.Background = Brushes.Black;
                                    richTextBox.Foreground = Brushes.White;
                                }
                                //加入撤销
                                RedoCommandInfoModel commandInfoModel = new RedoCommandInfoModel();
                                commandInfoModel.ControlName = richTextBox.Name;
                                // The reverse entry swaps the states, so replaying it restores the
                                // colours shown before this call.
                                commandInfoModel.OldWhiteOnBlack = item.NewWhiteOnBlack;
                                commandInfoModel.NewWhiteOnBlack = item.OldWhiteOnBlack;
                                commandInfoModels.Add(commandInfoModel);
                            }
                        }
                        CommandStack.AddUndo(null, CommandTypes.TextAntiWhiteProperty, new Object[] { commandInfoModels });
                    }
                }
            }
        }

        #endregion 条码文字设置

        #region Alt侧控件左右移动

        /// <summary>
        /// 撤销侧控件移动
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="commandInfo"></param>
        private void RedoControlAlign(FrameworkElement frameworkElement, CommandInfo commandInfo)
        {
            // Moves each named control back to the margins stored in its entry. These entries
            // carry absolute Left and Top values, not offsets as the table and barcode steps do.
            Grid gridContent = GetPrintGrid();
            if (gridContent != null)
            {
                //还原操作之前的值
                List<RedoCommandInfoModel> redoCommandInfoModels = commandInfo.Object[0] as List<RedoCommandInfoModel>;
                if (redoCommandInfoModels != null && redoCommandInfoModels.Count > 0)
                {
                    List<RedoCommandInfoModel> commandInfoModels = new List<RedoCommandInfoModel>();
                    foreach (var item in redoCommandInfoModels)
                    {
                        frameworkElement = gridContent.FindName(item.ControlName) as FrameworkElement;
                        if (frameworkElement != null)
                        {
                            //加入撤销
                            RedoCommandInfoModel commandInfoModel = new RedoCommandInfoModel();
                            commandInfoModel.ControlName = frameworkElement.Name;
                            // The current Left and Top are read before the move, so the reverse
                            // entry holds where the control stood at this call. Example: a control
                            // at 50 that is restored to 30 records 50, and replaying moves it back
                            // to 50.
                            commandInfoModel.BeforeMoveX = frameworkElement.Margin.Left;
                            commandInfoModel.BeforeMoveY = frameworkElement.Margin.Top;
                            commandInfoModels.Add(commandInfoModel);
                            //移动
                            frameworkElement.Margin = new Thickness(item.BeforeMoveX, item.BeforeMoveY, frameworkElement.Margin.Right, frameworkElement.Margin.Bottom);
                        }
                    }
                    // Unlike the text steps, the element passed on here is the last one the loop
                    // looked up. It is null if that name was not found.
                    CommandStack.AddUndo(frameworkElement, CommandTypes.ControlAlign, new Object[] { commandInfoModels });
                }
            }
        }

        #endregion Alt侧控件左右移动

        #region 修改字体样式

        /// <summary>
        /// 撤销加粗
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="commandInfo"></param>
        private void RedoFontWeight(FrameworkElement frameworkElement, CommandInfo commandInfo)
        {
            // Applies each entry's OldBold value. No SelectAll precedes it here, so
            // ApplyPropertyValue touches only the box's current selection, while FontWeight sets
            // the control's own value.
            Grid gridContent = GetPrintGrid();
            if (gridContent != null)
            {
                //还原操作之前的值
                List<RedoCommandInfoModel> redoCommandInfoModels = commandInfo.Object[0] as List<RedoCommandInfoModel>;
                if (redoCommandInfoModels != null && redoCommandInfoModels.Count > 0)
                {
                    List<RedoCommandInfoModel> commandInfoModels = new List<RedoCommandInfoModel>();
                    foreach (var item in redoCommandInfoModels)
                    {
                        RichTextBox richTextBox = gridContent.FindName(item.ControlName) as RichTextBox;
                        if (richTextBox != null)
                        {
                            if (item.OldBold)
                            {
                                richTextBox.Selection.ApplyPropertyValue(FontWeightProperty, FontWeights.Bold);
                                richTextBox.FontWeight = FontWeights.Bold;
                            }
                            else
                            {
                                richTextBox.Selection.ApplyPropertyValue(FontWeightProperty, FontWeights.Normal);
                                richTextBox.FontWeight = FontWeights.Normal;
                            }
                            //加入撤销
                            RedoCommandInfoModel commandInfoModel = new RedoCommandInfoModel();
                            commandInfoModel.ControlName = richTextBox.Name;
                            commandInfoModel.OldBold = item.NewBold;
                            commandInfoModel.NewBold = item.OldBold;
                            // The bold pair is swapped for the reverse record.
                            commandInfoModels.Add(commandInfoModel);
                        }
                    }
                    CommandStack.AddUndo(null, CommandTypes.FontWeight, new Object[] { commandInfoModels });
                }
            }
        }

        /// <summary>
        /// 撤销斜体
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="commandInfo"></param>
        private void RedoFontItalic(FrameworkElement frameworkElement, CommandInfo commandInfo)
        {
            // Italic is restored the same way as bold, through the current selection and the
            // control's FontStyle.
            Grid gridContent = GetPrintGrid();
            if (gridContent != null)
            {
                //还原操作之前的值
                List<RedoCommandInfoModel> redoCommandInfoModels = commandInfo.Object[0] as List<RedoCommandInfoModel>;
                if (redoCommandInfoModels != null && redoCommandInfoModels.Count > 0)
                {
                    List<RedoCommandInfoModel> commandInfoModels = new List<RedoCommandInfoModel>();
                    foreach (var item in redoCommandInfoModels)
                    {
                        RichTextBox richTextBox = gridContent.FindName(item.ControlName) as RichTextBox;
                        if (richTextBox != null)
                        {
                            if (item.OldItalic)
                            {
                                richTextBox.Selection.ApplyPropertyValue(FontStyleProperty, FontStyles.Italic);
                                richTextBox.FontStyle = FontStyles.Italic;
                            }
                            else
                            {
                                richTextBox.Selection.ApplyPropertyValue(FontStyleProperty, FontStyles.Normal);
                                richTextBox.FontStyle = FontStyles.Normal;
                            }
                            //加入撤销
                            RedoCommandInfoModel commandInfoModel = new RedoCommandInfoModel();
                            commandInfoModel.ControlName = richTextBox.Name;
                            commandInfoModel.OldItalic = item.NewItalic;
                            commandInfoModel.NewItalic = item.OldItalic;
                            commandInfoModels.Add(commandInfoModel);
                        }
                    }
                    CommandStack.AddUndo(null, CommandTypes.FontItalic, new Object[] { commandInfoModels });
                }
            }
        }

        /// <summary>
        /// 撤销下划线
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="commandInfo"></param>
        private void RedoFontUnderline(FrameworkElement frameworkElement, CommandInfo commandInfo)
        {
            // Underline is restored on the current selection only, and no control-level value is
            // set. Passing null removes the decorations.
            Grid gridContent = GetPrintGrid();
            if (gridContent != null)
            {
                //还原操作之前的值
                List<RedoCommandInfoModel> redoCommandInfoModels = commandInfo.Object[0] as List<RedoCommandInfoModel>;
                if (redoCommandInfoModels != null && redoCommandInfoModels.Count > 0)
                {
                    List<RedoCommandInfoModel> commandInfoModels = new List<RedoCommandInfoModel>();
                    foreach (var item in redoCommandInfoModels)
                    {
                        RichTextBox richTextBox = gridContent.FindName(item.ControlName) as RichTextBox;
                        if (richTextBox != null)
                        {
                            if (item.OldUnderline)
                            {
                                richTextBox.Selection.ApplyPropertyValue(TextBlock.TextDecorationsProperty, TextDecorations.Underline);
                            }
                            else
                            {
                                richTextBox.Selection.ApplyPropertyValue(TextBlock.TextDecorationsProperty, null);
                            }
                            //加入撤销
                            RedoCommandInfoModel commandInfoModel = new RedoCommandInfoModel();
                            commandInfoModel.ControlName = richTextBox.Name;
                            commandInfoModel.OldUnderline = item.NewUnderline;
                            commandInfoModel.NewUnderline = item.OldUnderline;
                            commandInfoModels.Add(commandInfoModel);
                        }
                    }
                    CommandStack.AddUndo(null, CommandTypes.FontUnderline, new Object[] { commandInfoModels });
                }
            }
        }

        #endregion 修改字体样式

        #region 原工具栏

        /// <summary>
        /// 设置打印机
        /// </summary>
        private void SetPrinter()
        {
            // Items are cleared first, so a repeated call rebuilds the list instead of adding to
            // it.
            cb_LocalPrint.Items.Clear();
            PrinterTypeSetHelper printerTypeSetHelper = new PrinterTypeSetHelper();
            // The product list comes from the file at Global.PrinterTypePath. When
            // Global.printerInfoModel.supportHeatSensitive is set, only products that support
            // heat-sensitive printing are kept.
            List<ProductModel> productModel = printerTypeSetHelper.StreamReaderFile(Global.PrinterTypePath);
            if (Global.printerInfoModel.supportHeatSensitive)
            {
                productModel = productModel.FindAll(o => o.supportHeatSensitive == true);
            }
            if (productModel != null && productModel.Count > 0)
            {
                foreach (ProductModel item in productModel)
                {
                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    cb_LocalPrint.Items.Add(comboBoxItem);
                    StackPanel stackPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
                    comboBoxItem.Content = stackPanel;
                    // Each product shows an icon named after it from the PTI folder under the
                    // application base directory. When that file is missing, a bundled default
                    // image is used.
                    string imagePath = AppDomain.CurrentDomain.BaseDirectory + "PTI/" + item.productName + ".png";
                    BitmapImage bitmapImage = null;
                    if (!File.Exists(imagePath))
                    {
                        imagePath = @"pack://application:,,,/Image/Printing.png";
                        bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.UriSource = new Uri(imagePath);
                        bitmapImage.EndInit();
                    }
                    else
                    {
                        byte[] buffer = File.ReadAllBytes(imagePath);
                        // The icon is decoded from bytes read into memory rather than loaded from
                        // its path.
                        bitmapImage = ImageHelper.BytesToBitmapImage(buffer, false, false);
                    }
                    System.Windows.Controls.Image image = new System.Windows.Controls.Image { Width = 20, Height = 20, Source = bitmapImage };
                    stackPanel.Children.Add(image);
                    // The TextBlock carries the product name as its text and the product number in
                    // its Tag, which the selection handler reads back.
                    TextBlock textBlock = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 0, 0), Text = item.productName, Tag = item.productNum };
                    stackPanel.Children.Add(textBlock);
                }
            }
            if (!string.IsNullOrEmpty(Global.printerInfoModel.checkPrinterName))
            {
                // The saved printer is selected by its name (the saved index may come from another
                // list), or the first entry when the heat-sensitive filter left it out.
                cb_LocalPrint.SelectedIndex = Math.Max(0, productModel.FindIndex(o => o.productName == Global.printerInfoModel.checkPrinterName));
            }
            else
            {
                // With no saved printer name, the first entry is chosen if the list has any.
                if (cb_LocalPrint.Items.Count > 0)
                {
                    cb_LocalPrint.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// 选择设备名称
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cb_LocalPrint_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (cb_LocalPrint.SelectedValue != null)
            {
                // The selected value is cast to the ComboBoxItem built in SetPrinter; if it is
                // anything else, nothing is stored.
                ComboBoxItem comboBoxItem = cb_LocalPrint.SelectedValue as ComboBoxItem;
                if (comboBoxItem != null)
                {
                    StackPanel stackPanel = comboBoxItem.Content as StackPanel;
                    if (stackPanel != null)
                    {
                        foreach (FrameworkElement item in stackPanel.Children)
                        {
                            if (item is TextBlock)
                            {
                                TextBlock textBlock = item as TextBlock;
                                // The name, the index and the product number from the TextBlock's
                                // Tag are copied into Global.printerInfoModel.
                                Global.printerInfoModel.checkPrinterName = textBlock.Text;
                                Global.printerInfoModel.checkPrinterIndex = cb_LocalPrint.SelectedIndex;
                                Global.printerInfoModel.checkPrinterNum = textBlock.Tag.ToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 不收键盘的输入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cb_LocalPrint_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marking every key as handled in the preview stage stops the combo box from changing
            // its selection by keyboard, so only the mouse can pick a printer.
            e.Handled = true;
        }

        /// <summary>
        /// 上传标签
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Upload_Click(object sender, RoutedEventArgs e)
        {
            // The header of the open tab is passed to the upload window as its name. With no tab
            // open, nothing happens.
            TabControlWithClose.UCTabItemWithClose tabItem = (TabControlWithClose.UCTabItemWithClose)tabControl_1.SelectedItem;
            string tabName = "";
            if (tabItem != null)
            {
                tabName = tabItem.Header.ToString();
            }
            else
            {
                return;
            }
            //清空选择虚线
            Grid gridContent = GetPrintGrid();
            // Clears every selection marker on the print grid before the layout is serialized: the
            // selected flag, a border width of 1 on text boxes and a transparent background on
            // dock panels.
            foreach (UIElement item in gridContent.Children)
            {
                if (item != null)
                {
                    Selector.SetIsSelected(item, false);
                    if (item is RichTextBox)
                    {
                        RichTextBox richTextBox = item as RichTextBox;
                        richTextBox.BorderThickness = new Thickness(1);
                    }
                    else if (item is DockPanel)
                    {
                        DockPanel dockPanel = item as DockPanel;
                        dockPanel.Background = Brushes.Transparent;
                    }
                }
            }
            //记录选中的选择
            checkControlName = "";
            checkRichTextBoxName = "";
            // SetControlSaveJson runs after the markers and the selected names are cleared. The
            // JSON and the tab name go to the upload dialog, which is shown modally over this
            // window.
            string json = SetControlSaveJson();
            //打开上传窗体
            UploadWindow selectWindow = new UploadWindow(json, tabName);
            selectWindow.Owner = this;
            selectWindow.ShowInTaskbar = false;
            selectWindow.ShowDialog();
        }

        /// <summary>
        /// 设置背景底图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_SetBackground_Click(object sender, RoutedEventArgs e)
        {
            // The background can be set only while a tab is open.
            TabControlWithClose.UCTabItemWithClose gridPageTabItem = (TabControlWithClose.UCTabItemWithClose)tabControl_1.SelectedItem;
            if (gridPageTabItem == null)
            {
                return;
            }
            else
            {
                // The label is flagged as edited before the file dialog opens, so the flag stays
                // set even if the user cancels.
                Global.isEdit = true;
                System.Windows.Forms.OpenFileDialog openDialog = new System.Windows.Forms.OpenFileDialog();
                openDialog.Title = "读取图像文件";
                // The filter lists the accepted image types, and FilterIndex 1 preselects the
                // combined first entry.
                openDialog.Filter = "图像文件（*.BMP;*.WMF;*.EMF;*.JPG;*.TIF;*.PNG）|*.BMP;*.WMF;*.EMF;*.JPG;*.TIF;*.PNG|位图(*.BMP)|*.BMP|图元文件(*.WMF;*.EMF)|*.WMF;*.EMF|JPEG(*.JPG)|*.JPG|TIFF(*.TIF)|*.TIF|PNG(*.PNG)|*.PNG";
                openDialog.FileName = string.Empty;
                openDialog.FilterIndex = 1;
                openDialog.RestoreDirectory = true;
                openDialog.DefaultExt = "BMP";
                System.Windows.Forms.DialogResult result = openDialog.ShowDialog();
                //判断是否选择文件
                if (result == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }
                string filePath = openDialog.FileName;
                try
                {
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    // Loading happens inside try, so a file that fails to load here shows a
                    // message and is logged instead of changing the background.
                    bitmapImage.UriSource = new Uri(filePath);
                    bitmapImage.EndInit();
                    Grid gridContent = GetPrintGrid();
                    System.Windows.Controls.Image txtLogo = null;
                    // The loop keeps the last Image child of the print grid. That image is reused
                    // for the background, and a new one is added only when none exists.
                    foreach (UIElement item in gridContent.Children)
                    {
                        if (item is System.Windows.Controls.Image)
                        {
                            txtLogo = item as System.Windows.Controls.Image;
                        }
                    }
                    if (txtLogo != null)
                    {
                        txtLogo.Source = bitmapImage;
                    }
                    else
                    {
                        txtLogo = new System.Windows.Controls.Image
                        {
                            Stretch = Stretch.Fill,
                            Source = bitmapImage,
                            HorizontalAlignment = HorizontalAlignment.Stretch,
                            VerticalAlignment = VerticalAlignment.Stretch,
                            Margin = new Thickness(1),
                            SnapsToDevicePixels = false//允许图像停止到半个像素点上
                        };
                        // The new image is disabled so it takes no input and cannot be picked like
                        // the label's controls.
                        txtLogo.IsEnabled = false;
                        gridContent.Children.Add(txtLogo);
                        // A ZIndex of -100 keeps the image beneath the grid's children that have a
                        // higher ZIndex.
                        Panel.SetZIndex(txtLogo, (-100));
                    }
                    // The path is stored only after the image has been set, so a failed load
                    // leaves the previous path in place.
                    Global.backGridImagePath = filePath;
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("非支持格式或格式不正确！");
                    // The exception text is written to the log through ExceptionClass after the
                    // modal message box is closed.
                    string PrintTXT = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                    ExceptionClass.WriteException(PrintTXT);
                }
            }
        }

        #endregion 原工具栏
    }
}
