/*
 * Undo and redo for the label editor. Each CommandInfo record is replayed by RestoreCommand, which
 * picks a Redo* method by CommandType. That method puts the element back in its recorded state and
 * pushes the opposite record onto CommandStack.UndoStack through AddUndo. Redo leaves that
 * opposite record on the undo stack. Undo compares the undo stack size before and after the
 * restore and moves whatever was pushed onto the redo stack. Records store either deltas or
 * before/after pairs, so each method negates the deltas or swaps the pair when it records the
 * reverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using TorveRex;

namespace RenviRo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑：撤销与重做
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 撤销：还原最新的撤销记录，其反向记录进入重做栈
        /// </summary>
        private void btn_Undo_Click(object sender, RoutedEventArgs e)
        {
            if (CommandStack.UndoStack.Count == 0)
            {
                return;
            }
            // The record is popped before the count is taken, so the count is the baseline that
            // shows which records the restore pushed.
            CommandInfo commandInfo = (CommandInfo)CommandStack.UndoStack.Pop();
            int count = CommandStack.UndoStack.Count;
            RestoreCommand(commandInfo);
            // 还原方法把反向记录压入撤销栈，撤销时把它移到重做栈
            while (CommandStack.UndoStack.Count > count)
            {
                // Records are popped in last-pushed-first order. If the restore pushed nothing,
                // such as RedoAdd on an element whose parent is not a Panel, the loop doesn't run
                // and the popped record is on neither stack.
                CommandInfo reverse = (CommandInfo)CommandStack.UndoStack.Pop();
                // A non-null gridTable marks a table record, and AddSerialize records carry the
                // old and new data tables. Each goes through its matching redo call so those
                // payloads are kept.
                if (reverse.gridTable != null)
                {
                    CommandStack.AddRedoTable(reverse.Felement, reverse.gridTable, reverse.CommandType, reverse.Object);
                }
                else if (reverse.CommandType == CommandTypes.AddSerialize)
                {
                    CommandStack.AddSerializeRedo(reverse.Felement, reverse.CommandType, reverse.oldDt, reverse.newDt, reverse.Object);
                }
                else
                {
                    CommandStack.AddRedo(reverse.Felement, reverse.CommandType, reverse.Object);
                }
            }
        }

        /// <summary>
        /// 重做：还原最新的重做记录，其反向记录回到撤销栈
        /// </summary>
        private void btn_Redo_Click(object sender, RoutedEventArgs e)
        {
            if (CommandStack.RedoStack.Count > 0)
            {
                // The restore pushes the opposite record onto the undo stack and it stays there,
                // so the redone action can be undone again.
                RestoreCommand((CommandInfo)CommandStack.RedoStack.Pop());
            }
        }

        /// <summary>
        /// 按命令类型还原一条记录；还原期间的文本变化不再记录
        /// </summary>
        private void RestoreCommand(CommandInfo commandInfo)
        {
            // Both flags are raised before dispatch and lowered in finally, so they are cleared
            // even when a restore throws.
            isUndo = true;
            CommandStack.IsRestoring = true;
            try
            {
                FrameworkElement element = commandInfo.Felement;
                // A CommandType with no case changes nothing and pushes no reverse record, but
                // still sets Global.isEdit.
                switch (commandInfo.CommandType)
                {
                    case CommandTypes.Add: RedoAdd(element); break;
                    case CommandTypes.Delete: RedoDelete(element); break;
                    case CommandTypes.Move: RedoMove(element, commandInfo); break;
                    case CommandTypes.Rotate: RedoRotate(element, commandInfo); break;
                    case CommandTypes.EditImageProperty: RedoEditImageProperty(element, commandInfo); break;
                    case CommandTypes.EditRtbProperty: RedoEditRtbProperty(element, commandInfo); break;
                    case CommandTypes.RichTextBoxEdit: RedoRichTextBoxEdit(element, commandInfo); break;
                    case CommandTypes.EditTableProperty: RedoEditTableProperty(element, commandInfo.gridTable, commandInfo); break;
                    case CommandTypes.EditBarCodeProperty: RedoEditBarCodeProperty(element, commandInfo); break;
                    case CommandTypes.TextFontFamily: RedoTextFontFamilyProperty(element, commandInfo); break;
                    case CommandTypes.TextFontSize: RedoTextFontSizeProperty(element, commandInfo); break;
                    case CommandTypes.AddSerialize: RedoAddSerialize(element, commandInfo); break;
                    case CommandTypes.TextAntiWhiteProperty: RedoTextAntiWhiteProperty(element, commandInfo); break;
                    case CommandTypes.ControlAlign: RedoControlAlign(element, commandInfo); break;
                    case CommandTypes.FontWeight: RedoFontWeight(element, commandInfo); break;
                    case CommandTypes.FontItalic: RedoFontItalic(element, commandInfo); break;
                    case CommandTypes.FontUnderline: RedoFontUnderline(element, commandInfo); break;
                }
                Global.isEdit = true;
            }
            finally
            {
                isUndo = false;
                CommandStack.IsRestoring = false;
            }
        }

        /// <summary>
        /// 撤销添加：元素离开标签，记为删除
        /// </summary>
        private void RedoAdd(FrameworkElement element)
        {
            // Only a Panel parent is handled. GetClearSelect runs on the print grid before the
            // element is removed.
            Panel panel = element.Parent as Panel;
            if (panel != null)
            {
                GetClearSelect(GetPrintGrid());
                panel.Children.Remove(element);
                CommandStack.AddUndo(element, CommandTypes.Delete);
            }
        }

        /// <summary>
        /// 撤销删除：元素回到标签(名称重新注册)，记为添加
        /// </summary>
        private void RedoDelete(FrameworkElement element)
        {
            Grid printGrid = GetPrintGrid();
            // The Parent == null check skips an element that already sits on a panel, since adding
            // an element that has a parent throws.
            if (printGrid != null && element != null && element.Parent == null)
            {
                printGrid.Children.Add(element);
                // Only a name missing from the namescope is registered, because registering a
                // duplicate name throws.
                if (printGrid.FindName(element.Name) == null)
                {
                    printGrid.RegisterName(element.Name, element);
                }
                // 删除表格时注销了单元格和分隔线的名称，随表格重新注册
                Grid tabMainGrid = ((element as ContentControl)?.Content as Grid)?.Children.OfType<Grid>().FirstOrDefault();
                if (element.Name.Contains("cc_table") && tabMainGrid != null)
                {
                    // Only RichTextBox and GridSplitter children whose names are missing from the
                    // table grid's namescope are registered again. Other children are left as they
                    // are.
                    foreach (FrameworkElement part in tabMainGrid.Children.OfType<FrameworkElement>().Where(c => (c is RichTextBox || c is GridSplitter) && tabMainGrid.FindName(c.Name) == null))
                    {
                        tabMainGrid.RegisterName(part.Name, part);
                    }
                }
                // Recording Add means that undoing this restore goes through RedoAdd, which
                // removes the element again.
                CommandStack.AddUndo(element, CommandTypes.Add);
            }
        }

        /// <summary>
        /// 撤销移动：记录的是移动量(横、纵)
        /// </summary>
        private void RedoMove(FrameworkElement element, CommandInfo commandInfo)
        {
            // Object[0] and Object[1] hold the horizontal and vertical move. Example: a move of
            // (10, 5) takes Margin.Left from 110 to 100 and Top from 45 to 40, and records (-10,
            // -5). Replaying that record subtracts -10 and -5 and returns to 110 and 45.
            double moveX = double.Parse(commandInfo.Object[0].ToString());
            double moveY = double.Parse(commandInfo.Object[1].ToString());
            element.Margin = new Thickness(element.Margin.Left - moveX, element.Margin.Top - moveY, element.Margin.Right, element.Margin.Bottom);
            CommandStack.AddUndo(element, CommandTypes.Move, -moveX, -moveY);
        }

        /// <summary>
        /// 撤销旋转：记录的是旋转前、后角度。同 cm_rotate0/90/180/270：条码、直线、形状(转的是 Grid)横竖互换时外层容器宽高互换；
        /// ContentControl 中的文本按角度把固定的边移到宽(0°、180°)或高(90°、270°)；图片、图标、二维码只转角度
        /// </summary>
        private void RedoRotate(FrameworkElement element, CommandInfo commandInfo)
        {
            double oldAngle = double.Parse(commandInfo.Object[0].ToString());
            double newAngle = double.Parse(commandInfo.Object[1].ToString());
            // The element is set straight to the old angle rather than turned by the difference.
            element.LayoutTransform = new RotateTransform(oldAngle);
            ContentControl container = element.Parent as ContentControl;
            // The test checks whether each angle is upright, meaning 90 after the int cast and %
            // 180. Example: 0 to 90 gives false versus true, so width and height swap; 90 to 270
            // gives true for both, so nothing swaps.
            if (element is Grid && container != null && ((int)oldAngle % 180 == 90) != ((int)newAngle % 180 == 90))
            {
                // ActualWidth is read before Width is assigned, because the swap needs the size
                // from before the change.
                double width = container.ActualWidth;
                container.Width = container.ActualHeight;
                container.Height = width;
            }
            // A text box counts only when it sits in a Grid whose parent is a ContentControl.
            ContentControl textContainer = element is RichTextBox && element.Parent is Grid ? ((Grid)element.Parent).Parent as ContentControl : null;
            // Going back to 0 or 180 moves a fixed Height into Width and lets Height size itself
            // (NaN). Going back to 90 or 270 does the opposite.
            if (textContainer != null && (int)oldAngle % 180 == 0 && !double.IsNaN(textContainer.Height))
            {
                textContainer.Width = textContainer.Height;
                textContainer.Height = double.NaN;
            }
            else if (textContainer != null && (int)oldAngle % 180 == 90 && !double.IsNaN(textContainer.Width))
            {
                textContainer.Height = textContainer.Width;
                textContainer.Width = double.NaN;
            }
            // The angles are recorded swapped so that the reverse record sets newAngle back.
            CommandStack.AddUndo(element, CommandTypes.Rotate, newAngle, oldAngle);
        }

        /// <summary>
        /// 撤销图片、二维码、图标、直线、形状的属性：记录的是外层容器的位置、大小变化量和旋转前、后角度
        /// </summary>
        private void RedoEditImageProperty(FrameworkElement element, CommandInfo commandInfo)
        {
            // Object must hold six numbers: horizontal move, vertical move, width change, height
            // change, old angle and new angle.
            double[] values = new double[6];
            for (int i = 0; i < 6; i++)
            {
                values[i] = double.Parse(commandInfo.Object[i].ToString());
            }
            ContentControl container = element.Parent as ContentControl;
            if (container != null)
            {
                container.Margin = new Thickness(container.Margin.Left - values[0], container.Margin.Top - values[1], container.Margin.Right, container.Margin.Bottom);
                // Width and Height are adjusted from their set values, not from ActualWidth and
                // ActualHeight, so a NaN (auto) size stays NaN.
                container.Width = container.Width - values[2];
                container.Height = container.Height - values[3];
            }
            element.LayoutTransform = new RotateTransform(values[4]);
            // The deltas are negated and the two angles swapped, so replaying the reverse record
            // undoes this one.
            CommandStack.AddUndo(element, CommandTypes.EditImageProperty, -values[0], -values[1], -values[2], -values[3], values[5], values[4]);
        }

        /// <summary>
        /// 撤销文本位置和角度：记录的是容器位置变化量、旋转前、后角度和文字是否改变；
        /// 日期改了文字时还记有改前的名称、文字、容器 Tag 和文本框 Tag，一并还原
        /// </summary>
        private void RedoEditRtbProperty(FrameworkElement element, CommandInfo commandInfo)
        {
            double distanceH = double.Parse(commandInfo.Object[0].ToString());
            double distanceV = double.Parse(commandInfo.Object[1].ToString());
            double preRotate = double.Parse(commandInfo.Object[2].ToString());
            double newRotate = double.Parse(commandInfo.Object[3].ToString());
            // A text box inside a Grid is moved through the grid's parent. Any other element is
            // moved through its direct parent.
            FrameworkElement container = element.Parent is Grid ? ((Grid)element.Parent).Parent as FrameworkElement : element.Parent as FrameworkElement;
            if (container != null)
            {
                container.Margin = new Thickness(container.Margin.Left - distanceH, container.Margin.Top - distanceV, container.Margin.Right, container.Margin.Bottom);
            }
            element.LayoutTransform = new RotateTransform(preRotate);
            RichTextBox richTextBox = element as RichTextBox;
            // Object[4] is the text-changed flag. The name, text and tags need indexes 5 to 8,
            // hence the Length > 8 check.
            if ((bool)commandInfo.Object[4] && commandInfo.Object.Length > 8 && richTextBox != null && container != null)
            {
                // The current name, text and tags are captured first so the reverse record can
                // bring them back. Trailing CR and LF are trimmed from the text.
                object[] current = { richTextBox.Name, new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Text.TrimEnd('\r', '\n'), container.Tag, richTextBox.Tag };
                Grid printGrid = GetPrintGrid();
                richTextBox.Name = commandInfo.Object[5].ToString();
                // The restored name is registered in the print grid's namescope before the current
                // name is unregistered.
                printGrid.RegisterName(richTextBox.Name, richTextBox);
                printGrid.UnregisterName(current[0].ToString());
                // The document is replaced by one paragraph holding one run, so the restored text
                // keeps no other formatting.
                richTextBox.Document = new FlowDocument(new Paragraph(new Run(commandInfo.Object[6].ToString())));
                container.Tag = commandInfo.Object[7];
                richTextBox.Tag = commandInfo.Object[8];
                CommandStack.AddUndo(element, CommandTypes.EditRtbProperty, -distanceH, -distanceV, newRotate, preRotate, true, current[0], current[1], current[2], current[3]);
                return;
            }
            // Without the text payload, only position and angle are reversed and the flag is
            // passed on unchanged.
            CommandStack.AddUndo(element, CommandTypes.EditRtbProperty, -distanceH, -distanceV, newRotate, preRotate, commandInfo.Object[4]);
        }

        /// <summary>
        /// 撤销文字编辑：一条记录是一次文字变化(改前、改后的文字)，还原为改前的文字；
        /// 没有文本框的记录是段落对齐(每个文本框的改前、改后对齐方式，数值同 TextAlignment)
        /// </summary>
        private void RedoRichTextBoxEdit(FrameworkElement element, CommandInfo commandInfo)
        {
            RichTextBox richTextBox = element as RichTextBox;
            if (richTextBox != null)
            {
                string oldText = commandInfo.Object[0].ToString();
                // A trailing \r\n is removed before assignment. TextRange.Text over a whole
                // document ends with a paragraph break, and writing that back would add an empty
                // paragraph.
                new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Text = oldText.EndsWith("\r\n") ? oldText.Substring(0, oldText.Length - 2) : oldText;
                // rtbLastText is read again from the document so it matches what the box now
                // holds.
                rtbLastText = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Text;
                // The pair is swapped in the reverse record: Object[1] becomes the text to restore
                // next, and the untrimmed oldText becomes the new text.
                CommandStack.AddUndo(richTextBox, CommandTypes.RichTextBoxEdit, commandInfo.Object[1], oldText);
            }
            else if (commandInfo.Object.Length > 0 && commandInfo.Object[0] is List<RedoCommandInfoModel>)
            {
                // Boxes that can no longer be found by name are skipped and left out of the
                // reverse record.
                List<RedoCommandInfoModel> reverse = new List<RedoCommandInfoModel>();
                foreach (RedoCommandInfoModel item in (List<RedoCommandInfoModel>)commandInfo.Object[0])
                {
                    RichTextBox alignedBox = GetPrintGrid().FindName(item.ControlName) as RichTextBox;
                    if (alignedBox != null)
                    {
                        // Alignment values are stored as numbers and converted to TextAlignment
                        // through Convert.ToInt32.
                        alignedBox.Document.TextAlignment = (TextAlignment)Convert.ToInt32(item.OldTextAlignment);
                        reverse.Add(new RedoCommandInfoModel { ControlName = item.ControlName, OldTextAlignment = item.NewTextAlignment, NewTextAlignment = item.OldTextAlignment });
                    }
                }
                // The reverse record has no element, which sends it back into this branch. A
                // record whose Object is empty or not a list pushes nothing.
                CommandStack.AddUndo(null, CommandTypes.RichTextBoxEdit, reverse);
            }
        }
    }
}
