/*
 * Handles the text styling, zoom and picture insertion commands of the label editor window.
 * SetFont applies one of eight numbered style actions in one of two ways: to every selected text
 * box in checkAllList, or else to the single box named by checkRichTextBoxName and to the barcode
 * named by checkControlName. Text box changes are recorded on CommandStack for undo. The zoom
 * buttons and slider handlers turn a slider step from 0 to 7 into a factor through sliderDic, show
 * it as a percentage and pass one ScaleTransform to SetPanelZoom for the active tab.
 * SetInsertImage loads a picture file, fits it to the print grid, wraps it in a styled
 * ContentControl, registers its names, selects it and records an Add undo entry. setSliderDic must
 * have filled sliderDic before any zoom handler runs, since each of them indexes it.
 */
using RenviRo.Tools;
using RenviRo.UserControlDemo;
using TorveRex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TabControlWithClose;

namespace RenviRo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 设置字体
        /// </summary>
        private void SetFont(string type, string fontFamily, double fontsize)
        {
            // GetPrintGrid supplies the drawing surface, and every branch below looks controls up
            // by name in it through FindName. A null grid therefore makes the whole call do
            // nothing.
            Grid grid_printMain = GetPrintGrid();
            if (grid_printMain != null)
            {
                // With a multi-selection the action is applied to each listed text control, and
                // all changes go into one undo entry. Otherwise the single text box and the
                // selected barcode are handled separately below.
                if (checkAllList != null && checkAllList.Count > 0)
                {
                    // Collects one RedoCommandInfoModel per changed box. The whole list becomes a
                    // single undo step after the loop.
                    List<RedoCommandInfoModel> commandInfoList = new List<RedoCommandInfoModel>();
                    // Holds the command type of the last action applied. It starts as
                    // TextFontSize, so a selection where no box matched is still pushed with that
                    // type and an empty model list.
                    CommandTypes commandTypeRich = CommandTypes.TextFontSize;
                    // Names in checkAllList that FindName cannot resolve in the grid are skipped
                    // without notice.
                    foreach (string floor in checkAllList)
                    {
                        var control = grid_printMain.FindName(floor) as ContentControl;
                        if (control != null)
                        {
                            // Only names containing "dp" are treated as text controls. Other
                            // selected controls are passed over by every action here.
                            if (control.Name.Contains("dp"))
                            {
                                //文本控件
                                var control_grid = control.Content as Grid;
                                if (control_grid != null)
                                {
                                    // The RichTextBox is expected as the first child of the
                                    // control's grid. If that child is of another type, this
                                    // control is left untouched.
                                    RichTextBox rt = control_grid.Children[0] as RichTextBox;
                                    if (rt != null)
                                    {
                                        // Selecting all text makes every following
                                        // Selection.ApplyPropertyValue act on the whole content
                                        // rather than on the caret position.
                                        rt.SelectAll();
                                        if (type.Equals("1"))
                                        {
                                            //设置字体
                                            commandTypeRich = CommandTypes.TextFontFamily;
                                            // The old family is read from the box's own FontFamily
                                            // before the change, so the recorded pair is box-level
                                            // rather than per run.
                                            var model = new RedoCommandInfoModel();
                                            model.ControlName = rt.Name;
                                            model.OldFontFamily = rt.FontFamily.ToString();
                                            model.NewFontFamily = fontFamily;
                                            commandInfoList.Add(model);
                                            rt.Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, fontFamily);
                                            // Setting the box's FontFamily as well as the runs
                                            // keeps rt.FontFamily current, and the next family
                                            // change reads it as its old value.
                                            rt.FontFamily = new FontFamily(fontFamily);
                                        }

                                        if (type.Equals("2"))
                                        {
                                            //设置字体大小
                                            TextPropertyModel textPropertyModel = rt.Tag as TextPropertyModel;
                                            // Without a TextPropertyModel tag nothing changes on
                                            // screen, but an entry is still recorded, with the
                                            // scaled rt.FontSize as the old value.
                                            double old = rt.FontSize;
                                            if (textPropertyModel != null)
                                            {
                                                old = double.Parse(textPropertyModel.FontSize);
                                                // Example: fontsize 12 is drawn at 12 ×
                                                // FontSizeScale while the tag stores "12", so the
                                                // recorded old and new values are both unscaled.
                                                double new_Size = fontsize * FontSizeScale;

                                                rt.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, new_Size);
                                                // rt.FontSize is set to the scaled value too,
                                                // matching the runs that were just changed.
                                                rt.FontSize = new_Size;

                                                // The tag is written back with the unscaled value;
                                                // the step actions "7" and "8" read it from here.
                                                textPropertyModel.FontSize = fontsize.ToString();
                                                rt.Tag = textPropertyModel;
                                            }
                                            commandTypeRich = CommandTypes.TextFontSize;

                                            var model = new RedoCommandInfoModel();
                                            model.ControlName = rt.Name;
                                            model.OldFontSize = old;
                                            model.NewFontSize = fontsize;
                                            commandInfoList.Add(model);
                                        }
                                        if (type.Equals("3"))
                                        {
                                            //设置加粗
                                            Boolean isBold = false;
                                            // GetPropertyValue returns
                                            // DependencyProperty.UnsetValue when the selection has
                                            // mixed weights, which is treated as not bold.
                                            object fw = rt.Selection.GetPropertyValue(Control.FontWeightProperty);
                                            // In the multi-selection path bold is only switched
                                            // on. A box that is already bold is left as it is,
                                            // every entry records NewBold as true, and OldBold
                                            // tells whether the box was bold before.
                                            if (fw != DependencyProperty.UnsetValue && FontWeights.Bold == (FontWeight)fw)
                                            {
                                                isBold = true;
                                            }
                                            else
                                            {
                                                isBold = false;
                                                rt.Selection.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeights.Bold);
                                                rt.FontWeight = FontWeights.Bold;
                                            }

                                            commandTypeRich = CommandTypes.FontWeight;
                                            var model = new RedoCommandInfoModel();
                                            model.ControlName = rt.Name;
                                            model.OldBold = isBold;
                                            model.NewBold = true;
                                            commandInfoList.Add(model);
                                        }

                                        //设置斜体
                                        if (type.Equals("4"))
                                        {
                                            // Italic follows the same one-way rule as bold here:
                                            // it is applied only to boxes that are not already
                                            // italic, and NewItalic is always recorded as true.
                                            Boolean isItalic = false;
                                            object fi = rt.Selection.GetPropertyValue(Control.FontStyleProperty);
                                            if ((FontStyle)fi == FontStyles.Italic)
                                            {
                                                isItalic = true;
                                            }
                                            else
                                            {
                                                isItalic = false;
                                                rt.Selection.ApplyPropertyValue(TextElement.FontStyleProperty, FontStyles.Italic);
                                                rt.FontStyle = FontStyles.Italic;
                                            }

                                            commandTypeRich = CommandTypes.FontItalic;
                                            var model = new RedoCommandInfoModel();
                                            model.ControlName = rt.Name;
                                            model.OldItalic = isItalic;
                                            model.NewItalic = true;
                                            commandInfoList.Add(model);
                                        }

                                        //设置加下划线
                                        if (type.Equals("5"))
                                        {
                                            // Underline is likewise only added across a
                                            // multi-selection. OldUnderline keeps each box's prior
                                            // state.
                                            Boolean isUnderline = false;
                                            if (rt.Selection.GetPropertyValue(Inline.TextDecorationsProperty) == TextDecorations.Underline)
                                            {
                                                isUnderline = true;
                                            }
                                            else
                                            {
                                                isUnderline = false;
                                                rt.Selection.ApplyPropertyValue(TextBlock.TextDecorationsProperty, TextDecorations.Underline);
                                            }

                                            commandTypeRich = CommandTypes.FontUnderline;
                                            var model = new RedoCommandInfoModel();
                                            model.ControlName = rt.Name;
                                            model.OldUnderline = isUnderline;
                                            model.NewUnderline = true;
                                            commandInfoList.Add(model);
                                        }

                                        //设置反白处理
                                        if (type.Equals("6"))
                                        {
                                            // Reverse display swaps background and foreground. The
                                            // states before and after are kept as the strings
                                            // "Transparent" and "Black" for the undo entry.
                                            string old = "";
                                            string newStr = "";
                                            // Boxes whose name contains "tabMainGrid" switch
                                            // between a white and a black background. The test
                                            // compares ToString results, so any solid brush of the
                                            // same color matches, not only the Brushes.White
                                            // instance.
                                            if (rt.Name.Contains("tabMainGrid"))
                                            {
                                                if (rt.Background.ToString() == Brushes.White.ToString())
                                                {
                                                    old = "Transparent";
                                                    newStr = "Black";
                                                    rt.Background = Brushes.Black;
                                                    rt.Foreground = Brushes.White;
                                                }
                                                else
                                                {
                                                    old = "Black";
                                                    newStr = "Transparent";
                                                    rt.Background = Brushes.White;
                                                    rt.Foreground = Brushes.Black;
                                                }
                                            }
                                            else
                                            {
                                                // Other boxes count as inverted only on a black
                                                // background (a selected one is white); an inverted
                                                // one is reset to transparent.
                                                if (rt.Background.ToString() != Brushes.Black.ToString())
                                                {
                                                    old = "Transparent";
                                                    newStr = "Black";
                                                    rt.Background = Brushes.Black;
                                                    rt.Foreground = Brushes.White;
                                                }
                                                else
                                                {
                                                    old = "Black";
                                                    newStr = "Transparent";
                                                    rt.Background = Brushes.Transparent;
                                                    rt.Foreground = Brushes.Black;
                                                }
                                            }

                                            commandTypeRich = CommandTypes.TextAntiWhiteProperty;
                                            var model = new RedoCommandInfoModel();
                                            model.ControlName = rt.Name;
                                            model.OldWhiteOnBlack = old;
                                            model.NewWhiteOnBlack = newStr;
                                            commandInfoList.Add(model);
                                        }

                                        //增大字号
                                        if (type.Equals("7"))
                                        {
                                            // Increase by one point, read from the stored unscaled
                                            // size. Example: "10" becomes 11, the box is drawn at
                                            // 11 × FontSizeScale, the tag stores "11" and the size
                                            // box shows 11.
                                            TextPropertyModel textPropertyModel = rt.Tag as TextPropertyModel;
                                            double old = rt.FontSize;
                                            if (textPropertyModel != null)
                                            {
                                                old = double.Parse(textPropertyModel.FontSize);
                                                // The fontsize parameter is overwritten for each
                                                // box. With several boxes of different sizes,
                                                // cb_FontSize ends up showing the last box's new
                                                // size.
                                                fontsize = old + 1;
                                                double new_Size = fontsize * FontSizeScale;
                                                rt.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, new_Size);
                                                rt.FontSize = new_Size;

                                                textPropertyModel.FontSize = fontsize.ToString();
                                                rt.Tag = textPropertyModel;
                                                cb_FontSize.Text = fontsize.ToString();
                                            }
                                            commandTypeRich = CommandTypes.TextFontSize;
                                            var model = new RedoCommandInfoModel();
                                            model.ControlName = rt.Name;
                                            model.OldFontSize = old;
                                            model.NewFontSize = fontsize;
                                            commandInfoList.Add(model);
                                        }

                                        //悄小字号
                                        if (type.Equals("8"))
                                        {
                                            // Decrease mirrors the increase: a stored "10" becomes
                                            // 9, drawn at 9 × FontSizeScale, and the size box
                                            // shows 9.
                                            TextPropertyModel textPropertyModel = rt.Tag as TextPropertyModel;
                                            double old = rt.FontSize;
                                            if (textPropertyModel != null)
                                            {
                                                old = double.Parse(textPropertyModel.FontSize);
                                                fontsize = old - 1;
                                                double new_Size = fontsize * FontSizeScale;
                                                rt.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, new_Size);
                                                rt.FontSize = new_Size;
                                                textPropertyModel.FontSize = fontsize.ToString();
                                                rt.Tag = textPropertyModel;
                                                cb_FontSize.Text = fontsize.ToString();
                                            }
                                            commandTypeRich = CommandTypes.TextFontSize;
                                            var model = new RedoCommandInfoModel();
                                            model.ControlName = rt.Name;
                                            model.OldFontSize = old;
                                            model.NewFontSize = fontsize;
                                            commandInfoList.Add(model);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // One undo entry covers the whole selection. The target is null, and each
                    // model names its own control through ControlName.
                    CommandStack.AddUndo(null, commandTypeRich, new object[] { commandInfoList });
                }
                else
                {
                    // Single-selection path. Unlike the multi path, bold, italic and underline
                    // toggle here, and each action is recorded for this box at once.
                    if (!string.IsNullOrEmpty(checkRichTextBoxName))
                    {
                        // checkRichTextBoxName names the RichTextBox itself, not a wrapping
                        // ContentControl as in the multi path.
                        RichTextBox rt = grid_printMain.FindName(checkRichTextBoxName) as RichTextBox;
                        if (rt != null)
                        {
                            rt.SelectAll();
                            if (type.Equals("1"))
                            {
                                //设置字体
                                string old_p = rt.FontFamily.ToString();
                                rt.Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, fontFamily);
                                rt.FontFamily = new FontFamily(fontFamily);

                                // Family, size, reverse and step changes pass the box as target
                                // with an old and new value pair. Bold, italic and underline below
                                // pass a null target and a one-item model list instead.
                                CommandStack.AddUndo(rt, CommandTypes.TextFontFamily, new object[] { old_p, fontFamily });
                            }

                            if (type.Equals("2"))
                            {
                                //设置字体大小
                                TextPropertyModel textPropertyModel = rt.Tag as TextPropertyModel;
                                double old = rt.FontSize;
                                if (textPropertyModel != null)
                                {
                                    old = double.Parse(textPropertyModel.FontSize);
                                    double new_Size = fontsize * FontSizeScale;
                                    rt.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, new_Size);
                                    rt.FontSize = new_Size;
                                    textPropertyModel.FontSize = fontsize.ToString();
                                    rt.Tag = textPropertyModel;
                                }
                                // The undo pair is unscaled when the tag exists: the old value
                                // comes from the tag, the new one is the requested fontsize.
                                CommandStack.AddUndo(rt, CommandTypes.TextFontSize, new object[] { old, fontsize });
                            }
                            if (type.Equals("3"))
                            {
                                //设置加粗
                                bool isBold = false;
                                // A mixed weight selection returns an unset value and is treated
                                // as not bold.
                                object fw = rt.Selection.GetPropertyValue(Control.FontWeightProperty);
                                // A bold selection becomes normal and anything else becomes bold.
                                // OldBold and NewBold record the two sides of the toggle.
                                if (fw != DependencyProperty.UnsetValue && FontWeights.Bold == (FontWeight)fw)
                                {
                                    isBold = true;
                                    rt.Selection.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeights.Normal);
                                    rt.FontWeight = FontWeights.Normal;
                                }
                                else
                                {
                                    isBold = false;
                                    rt.Selection.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeights.Bold);
                                    rt.FontWeight = FontWeights.Bold;
                                }

                                List<RedoCommandInfoModel> commandInfoList = new List<RedoCommandInfoModel>();

                                var model = new RedoCommandInfoModel();
                                model.ControlName = rt.Name;
                                model.OldBold = isBold;
                                model.NewBold = !isBold;
                                commandInfoList.Add(model);

                                CommandStack.AddUndo(null, CommandTypes.FontWeight, new object[] { commandInfoList });
                            }

                            //设置斜体
                            if (type.Equals("4"))
                            {
                                bool isItalic = false;
                                object fi = rt.Selection.GetPropertyValue(Control.FontStyleProperty);
                                // Italic toggles between Italic and Normal, judged on the whole
                                // text selected by SelectAll.
                                if ((FontStyle)fi == FontStyles.Italic)
                                {
                                    isItalic = true;
                                    rt.Selection.ApplyPropertyValue(TextElement.FontStyleProperty, FontStyles.Normal);
                                    rt.FontStyle = FontStyles.Normal;
                                }
                                else
                                {
                                    isItalic = false;
                                    rt.Selection.ApplyPropertyValue(TextElement.FontStyleProperty, FontStyles.Italic);
                                    rt.FontStyle = FontStyles.Italic;
                                }

                                List<RedoCommandInfoModel> commandInfoList = new List<RedoCommandInfoModel>();

                                var model = new RedoCommandInfoModel();
                                model.ControlName = rt.Name;
                                model.OldItalic = isItalic;
                                model.NewItalic = !isItalic;
                                commandInfoList.Add(model);

                                CommandStack.AddUndo(null, CommandTypes.FontItalic, new object[] { commandInfoList });
                            }

                            //设置加下划线
                            if (type.Equals("5"))
                            {
                                bool isUnderline = false;
                                // An underlined box has its decorations cleared by applying null;
                                // otherwise Underline is applied to all text.
                                if (rt.Selection.GetPropertyValue(Inline.TextDecorationsProperty) == TextDecorations.Underline)
                                {
                                    isUnderline = true;
                                    rt.Selection.ApplyPropertyValue(TextBlock.TextDecorationsProperty, null);
                                }
                                else
                                {
                                    isUnderline = false;
                                    rt.Selection.ApplyPropertyValue(TextBlock.TextDecorationsProperty, TextDecorations.Underline);
                                }

                                List<RedoCommandInfoModel> commandInfoList = new List<RedoCommandInfoModel>();

                                var model = new RedoCommandInfoModel();
                                model.ControlName = rt.Name;
                                model.OldUnderline = isUnderline;
                                model.NewUnderline = !isUnderline;
                                commandInfoList.Add(model);

                                CommandStack.AddUndo(null, CommandTypes.FontUnderline, new object[] { commandInfoList });
                            }

                            //设置反白处理
                            if (type.Equals("6"))
                            {
                                string old = "";
                                string newStr = "";
                                // Same reverse rules as in the multi path. The undo entry carries
                                // the old and new state strings directly.
                                if (rt.Name.Contains("tabMainGrid"))
                                {
                                    if (rt.Background.ToString() == Brushes.White.ToString())
                                    {
                                        old = "Transparent";
                                        newStr = "Black";
                                        rt.Background = Brushes.Black;
                                        rt.Foreground = Brushes.White;
                                    }
                                    else
                                    {
                                        old = "Black";
                                        newStr = "Transparent";
                                        rt.Background = Brushes.White;
                                        rt.Foreground = Brushes.Black;
                                    }
                                }
                                else
                                {
                                    if (rt.Background.ToString() != Brushes.Black.ToString())
                                    {
                                        old = "Transparent";
                                        newStr = "Black";
                                        rt.Background = Brushes.Black;
                                        rt.Foreground = Brushes.White;
                                    }
                                    else
                                    {
                                        old = "Black";
                                        newStr = "Transparent";
                                        rt.Background = Brushes.Transparent;
                                        rt.Foreground = Brushes.Black;
                                    }
                                }

                                CommandStack.AddUndo(rt, CommandTypes.TextAntiWhiteProperty, new object[] { old, newStr });
                            }

                            //增大字号
                            if (type.Equals("7"))
                            {
                                // Same step logic as the multi path. Example: a stored "14"
                                // becomes 15, is drawn at 15 × FontSizeScale, and cb_FontSize
                                // shows 15.
                                TextPropertyModel textPropertyModel = rt.Tag as TextPropertyModel;
                                double old = rt.FontSize;
                                if (textPropertyModel != null)
                                {
                                    old = double.Parse(textPropertyModel.FontSize);
                                    fontsize = old + 1;
                                    double new_Size = fontsize * FontSizeScale;
                                    rt.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, new_Size);
                                    rt.FontSize = new_Size;
                                    textPropertyModel.FontSize = fontsize.ToString();
                                    rt.Tag = textPropertyModel;
                                    cb_FontSize.Text = fontsize.ToString();
                                }
                                CommandStack.AddUndo(rt, CommandTypes.TextFontSize, new object[] { old, fontsize });
                            }

                            //悄小字号
                            if (type.Equals("8"))
                            {
                                // Decrease by one point. Example: a stored "14" becomes 13, drawn
                                // at 13 × FontSizeScale.
                                TextPropertyModel textPropertyModel = rt.Tag as TextPropertyModel;
                                double old = rt.FontSize;
                                if (textPropertyModel != null)
                                {
                                    old = double.Parse(textPropertyModel.FontSize);
                                    fontsize = old - 1;
                                    double new_Size = fontsize * FontSizeScale;
                                    rt.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, new_Size);
                                    rt.FontSize = new_Size;
                                    textPropertyModel.FontSize = fontsize.ToString();
                                    rt.Tag = textPropertyModel;
                                    cb_FontSize.Text = fontsize.ToString();
                                }
                                CommandStack.AddUndo(rt, CommandTypes.TextFontSize, new object[] { old, fontsize });
                            }
                        }
                    }



                    // The barcode branch runs independently of the text box branch, so one call
                    // can change both a selected text box and the selected barcode. Barcode
                    // changes are not pushed onto CommandStack.
                    if (!string.IsNullOrWhiteSpace(checkControlName) && checkControlName.Contains("cc_bar"))
                    {
                        var control = grid_printMain.FindName(checkControlName) as ContentControl;
                        if (control != null)
                        {
                            Grid grid = control.Content as Grid;
                            if (grid != null)
                            {
                                TextBlock tb = null;
                                System.Windows.Controls.Image img_bar = null;

                                // The barcode grid holds a caption TextBlock and the barcode
                                // Image. If several children of one kind exist, the last one in
                                // child order is used.
                                foreach (FrameworkElement fe in grid.Children)
                                {
                                    if (fe is TextBlock)
                                    {
                                        tb = fe as TextBlock;
                                    }

                                    if (fe is System.Windows.Controls.Image)
                                    {
                                        img_bar = fe as System.Windows.Controls.Image;
                                    }
                                }
                                // A family change touches only the caption font, so no size
                                // recalculation follows.
                                if (type.Equals("1"))
                                {
                                    //设置字体
                                    tb.FontFamily = new FontFamily(fontFamily);
                                }
                                if (type.Equals("2"))
                                {
                                    //设置字体大小
                                    TextPropertyModel textPropertyModel = tb.Tag as TextPropertyModel;
                                    // The control's height follows the caption: it changes by the
                                    // difference of the old and new scaled sizes. Example: stored
                                    // 10, new 12, scale S, so the height grows by 2 × S.
                                    double old_p = double.Parse(textPropertyModel.FontSize) * FontSizeScale;
                                    double new_p = fontsize * FontSizeScale;
                                    control.Height = control.Height - old_p + new_p;
                                    // The image's bottom margin is set to the scaled caption size,
                                    // reserving that much space below the barcode picture.
                                    img_bar.Margin = new Thickness(0, 0, 0, fontsize * FontSizeScale);

                                    // Font size, line height and element height all get the same
                                    // scaled value, so the caption box is sized to one line.
                                    tb.FontSize = fontsize * FontSizeScale;
                                    tb.LineHeight = fontsize * FontSizeScale;
                                    textPropertyModel.FontSize = fontsize.ToString();
                                    tb.Height = fontsize * FontSizeScale;

                                    tb.Tag = textPropertyModel;
                                    cb_FontSize.Text = fontsize.ToString();
                                }
                                if (type.Equals("3"))
                                {
                                    //设置加粗
                                    if (FontWeights.Bold == tb.FontWeight)
                                    {
                                        tb.FontWeight = FontWeights.Normal;
                                    }
                                    else
                                    {
                                        tb.FontWeight = FontWeights.Bold;
                                    }
                                }
                                if (type.Equals("4"))
                                {
                                    //设置斜体
                                    if (tb.FontStyle == FontStyles.Italic)
                                    {
                                        tb.FontStyle = FontStyles.Normal;
                                    }
                                    else
                                    {
                                        tb.FontStyle = FontStyles.Italic;
                                    }
                                }
                                if (type.Equals("5"))
                                {
                                    //设置加下划线
                                    if (tb.TextDecorations == TextDecorations.Underline)
                                    {
                                        tb.TextDecorations = null;
                                    }
                                    else
                                    {
                                        tb.TextDecorations = TextDecorations.Underline;
                                    }
                                }

                                //增大字号
                                if (type.Equals("7"))
                                {
                                    // Increase by one point. Each expression reparses the stored
                                    // size, so order matters: lines before the tag update use the
                                    // old value, and lines after it use the new one. Example:
                                    // stored "10", scale S: the height grows by S, font and line
                                    // height become 11 × S, the tag stores "11" and tb.Height
                                    // becomes 11 × S.
                                    TextPropertyModel textPropertyModel = tb.Tag as TextPropertyModel;
                                    double old_p = double.Parse(textPropertyModel.FontSize) * FontSizeScale;
                                    double new_p = (1 + double.Parse(textPropertyModel.FontSize)) * FontSizeScale;
                                    control.Height = control.Height - old_p + new_p;
                                    img_bar.Margin = new Thickness(0, 0, 0, new_p);

                                    tb.FontSize = (1 + double.Parse(textPropertyModel.FontSize)) * FontSizeScale;
                                    tb.LineHeight = (1 + double.Parse(textPropertyModel.FontSize)) * FontSizeScale;
                                    textPropertyModel.FontSize = (1 + double.Parse(textPropertyModel.FontSize)).ToString();

                                    //计算厚度
                                    tb.Height = double.Parse(textPropertyModel.FontSize) * FontSizeScale;

                                    tb.Tag = textPropertyModel;
                                    cb_FontSize.Text = textPropertyModel.FontSize;
                                }

                                //悄小字号
                                if (type.Equals("8"))
                                {
                                    // Decrease mirrors the increase. Example: a stored "10"
                                    // becomes "9", the control loses S of height, and the caption
                                    // is drawn at 9 × S.
                                    TextPropertyModel textPropertyModel = tb.Tag as TextPropertyModel;
                                    var old_p = double.Parse(textPropertyModel.FontSize) * FontSizeScale;
                                    var new_p = (double.Parse(textPropertyModel.FontSize) - 1) * FontSizeScale;
                                    control.Height = control.Height - old_p + new_p;
                                    img_bar.Margin = new Thickness(0, 0, 0, new_p);

                                    tb.FontSize = (double.Parse(textPropertyModel.FontSize) - 1) * FontSizeScale;
                                    tb.LineHeight = (double.Parse(textPropertyModel.FontSize) - 1) * FontSizeScale;
                                    textPropertyModel.FontSize = (double.Parse(textPropertyModel.FontSize) - 1).ToString();

                                    //计算厚度
                                    tb.Height = double.Parse(textPropertyModel.FontSize) * FontSizeScale;

                                    tb.Tag = textPropertyModel;
                                    cb_FontSize.Text = textPropertyModel.FontSize;
                                }
                            }
                        }
                    }
                }
            }
        }

        //放大
        private void btn_plus_Click(object sender, RoutedEventArgs e)
        {
            // Step 7 is the largest key in sliderDic, so the plus button stops at 400%.
            if (slider.Value < 7)
            {
                // Example: the slider at 3 (100%) moves to 4, giving scale 1.5 and the label
                // "150%".
                double newvalue = slider.Value + 1;
                double scale = sliderDic[Convert.ToInt32(newvalue)];
                slider.Value = newvalue;

                if (sliderDic != null)
                {
                    var tb = sliderDic[Convert.ToInt32(newvalue)] * 100 + "%";
                    tb_slider.Text = tb;
                }

                // A new ScaleTransform is built each time, with the same factor on both axes.
                var scaleTransform = new ScaleTransform();
                scaleTransform.ScaleX = scale;
                scaleTransform.ScaleY = scale;

                SetPanelZoom(scaleTransform);
            }
        }

        //缩小
        private void btn_reduce_Click(object sender, RoutedEventArgs e)
        {
            // Step 0 is the smallest key in sliderDic, so reduction stops at 25%.
            if (slider.Value > 0)
            {
                // Example: the slider at 3 moves to 2, giving scale 0.75 and the label "75%".
                double newvalue = slider.Value - 1;
                double scale = sliderDic[Convert.ToInt32(newvalue)];
                slider.Value = newvalue;

                if (sliderDic != null)
                {
                    var tb = sliderDic[Convert.ToInt32(newvalue)] * 100 + "%";
                    tb_slider.Text = tb;
                }

                var scaleTransform = new ScaleTransform();
                scaleTransform.ScaleX = scale;
                scaleTransform.ScaleY = scale;
                SetPanelZoom(scaleTransform);
            }
        }

        /// <summary>
        /// 滑动条
        /// </summary>
        private void SetPanelZoom(ScaleTransform scaleTransform)
        {
            // Only the active tab is zoomed; other tabs keep the transform they were last given.
            var tabitem = (UCTabItemWithClose)tabControl_1.SelectedItem;

            if (tabitem != null)
            {
                // Walks a fixed tree: the tab's UC_AddLable content Grid, its first child Grid,
                // that grid's first child ScrollViewer, then the ScrollViewer's Grid. A
                // differently shaped tree makes the casts or lookups fail.
                UC_AddLable uc = (UC_AddLable)tabitem.Content;
                Grid thegrid = uc.Content as Grid;
                Grid maingrid_select = thegrid.Children[0] as Grid;
                //找到滚动条
                ScrollViewer thescrollviewer = maingrid_select.Children[0] as ScrollViewer;
                Grid maingrid = thescrollviewer.Content as Grid;
                // Each Grid child is a panel, and each Grid inside a panel is a print grid that
                // receives the same ScaleTransform instance. RenderTransform scales drawing only
                // and leaves layout size unchanged.
                foreach (var item in maingrid.Children)
                {
                    //panel
                    if (item is Grid)
                    {
                        Grid g = (Grid)item;

                        foreach (var item_print in g.Children)
                        {
                            if (item_print is Grid)
                            {
                                Grid g_print = (Grid)item_print;
                                g_print.RenderTransform = scaleTransform;
                                // SetControl is called once per print grid, each time with the
                                // shared transform.
                                uc.SetControl(scaleTransform);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 滑块值改变
        /// </summary>
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Convert.ToInt32 rounds to the nearest step, with halves going to the even step,
            // before the factor is looked up. Example: 2.5 becomes 2 and 3.5 becomes 4.
            double newvalue = slider.Value;

            if (sliderDic != null)
            {
                // A rounded value outside 0 to 7 has no key in sliderDic, and the dictionary
                // indexer throws.
                double scale = sliderDic[Convert.ToInt32(newvalue)];
                var tb = sliderDic[Convert.ToInt32(newvalue)] * 100 + "%";
                tb_slider.Text = tb;
                var scaleTransform = new ScaleTransform();
                scaleTransform.ScaleX = scale;
                scaleTransform.ScaleY = scale;

                SetPanelZoom(scaleTransform);
            }
        }

        /// <summary>
        /// 设置比例转换字典
        /// </summary>
        private void setSliderDic()
        {
            // Maps slider steps 0 to 7 to zoom factors. Step 3 is 1.00, shown as 100%, and the
            // factors run from 25% at step 0 to 400% at step 7, with larger gaps above step 3 than
            // below it.
            sliderDic = new Dictionary<int, double>();
            sliderDic.Add(0, 0.25);
            sliderDic.Add(1, 0.50);
            sliderDic.Add(2, 0.75);
            sliderDic.Add(3, 1.00);
            sliderDic.Add(4, 1.50);
            sliderDic.Add(5, 2.00);
            sliderDic.Add(6, 3.00);
            sliderDic.Add(7, 4.00);
        }
        /// <summary>
        /// 滚动条
        /// </summary>
        private void slider_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right || e.Key == Key.Up)
            {
                slider.Value -= 1;
            }
            else if (e.Key == Key.Left || e.Key == Key.Down)
            {
                slider.Value += 1;
            }
        }

        private void slider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Same lookup and zoom as slider_ValueChanged, run when the mouse button is released
            // over the slider.
            double newvalue = slider.Value;
            if (sliderDic != null)
            {
                double scale = sliderDic[Convert.ToInt32(newvalue)];
                var tb = sliderDic[Convert.ToInt32(newvalue)] * 100 + "%";
                tb_slider.Text = tb;
                var scaleTransform = new ScaleTransform();
                scaleTransform.ScaleX = scale;
                scaleTransform.ScaleY = scale;
                SetPanelZoom(scaleTransform);
            }
        }

        private void SetInsertImage(string filePath, string nameType)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                // An empty path does nothing. Otherwise the document is marked as edited before
                // loading starts, even if loading then fails.
                Global.isEdit = true;
                BitmapImage bitmap = new BitmapImage();
                try
                {
                    //创建图片文件
                    if (nameType == "outer")
                    {
                        // Pictures of type "outer" are decoded straight from the file path. OnLoad
                        // reads the whole image during EndInit, so the file is not kept open, and
                        // the embedded color profile is ignored.
                        bitmap.BeginInit();
                        bitmap.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                        bitmap.UriSource = new Uri(filePath);
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.EndInit();
                    }
                    else
                    {
                        //获取文件
                        byte[] bytes = System.IO.File.ReadAllBytes(filePath);
                        // Other picture types are read fully into a byte array, and
                        // ImageHelper.BytesToBitmapImage builds the image from it.
                        bitmap = ImageHelper.BytesToBitmapImage(bytes, true, false);
                    }

                    //画板
                    Grid grid_printMain = GetPrintGrid();
                    if (grid_printMain != null)
                    {
                        // Clears the current selection on the print grid before the new picture is
                        // added and selected.
                        GetClearSelect(grid_printMain);

                        double max = 0;
                        // The fitting dimension is the grid's height on a horizontal layout and
                        // its width otherwise.
                        if (isHorizontal)
                        {
                            max = grid_printMain.ActualHeight;
                        }
                        else
                        {
                            max = grid_printMain.ActualWidth;
                        }

                        //设置初始偏移量
                        double left_offset = 0;
                        // Four units are taken off for the 2-unit margins on both sides. Example:
                        // a grid 200 high gives a control 196 high.
                        double contr_Height = max - 4;
                        double contr_Width = max - 4;
                        double scale = 1;
                        //调用转换
                        if (bitmap != null)
                        {
                            if (isHorizontal)
                            {
                                // Horizontal: the width follows the picture's aspect ratio.
                                // Example: max 200 and a picture 300 pixels wide and 100 high give
                                // scale 2 and a width of 600. "outer" pictures take the grid's
                                // full width instead.
                                scale = max / bitmap.PixelHeight;
                                contr_Width = scale * bitmap.PixelWidth;
                                if (nameType == "outer")
                                {
                                    DPI dpi = new DPI();
                                    contr_Width = grid_printMain.ActualWidth;
                                }
                            }
                            else
                            {
                                // Vertical: the scale is taken from the pixel width, so the width
                                // comes out equal to max.
                                scale = max / bitmap.PixelWidth;
                                contr_Width = scale * bitmap.PixelWidth;
                                if (nameType == "outer")
                                {
                                    DPI dpi = new DPI();
                                    contr_Width = grid_printMain.ActualWidth;
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show("非支持格式或格式不正确！");
                            return;
                        }
                        // The name is built from the type and the time to a ten-thousandth of a second, with the
                        // control name prefixed "cc_" and the picture keeping the bare form. Both
                        // are registered below.
                        string padName = nameType + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff");
                        string name = "cc_" + padName;

                        // The control starts at the fitted size with 2-unit top and bottom
                        // margins; on a vertical layout these margins move to the left and right.
                        ContentControl control = new ContentControl()
                        {
                            Width = contr_Width,
                            Height = contr_Height,
                            Name = name,
                            Margin = new Thickness(left_offset, 2, left_offset, 2),
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                            VerticalAlignment = System.Windows.VerticalAlignment.Top,
                        };

                        if (!isHorizontal)
                        {
                            control.Margin = new Thickness(2, left_offset, 2, left_offset);
                        }
                        // DesignerItemStyle must exist as a resource, since FindResource throws
                        // when a key is not found.
                        Style style = (Style)FindResource("DesignerItemStyle");
                        control.Style = style;

                        control.PreviewMouseLeftButtonDown += ContentControl_PreviewMouseLeftButtonDown;

                        // Stretch.Fill makes the picture cover the control exactly, so the
                        // control's size sets the drawn proportions.
                        System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                        img.Name = padName;
                        img.Stretch = System.Windows.Media.Stretch.Fill;
                        img.Source = bitmap;
                        //保存原文件地址
                        img.Tag = filePath;
                        img.MouseLeftButtonDown += Image_MouseLeftButtonDown;

                        //插入 编辑 外部导入添加右键菜单
                        img.ContextMenu = (System.Windows.Controls.ContextMenu)FindResource("ContextMenu");

                        control.Content = img;

                        // The control is added to the grid before its size is overridden for
                        // "outer" and "insert" pictures and before its names are registered.
                        grid_printMain.Children.Add(control);
                        if (nameType == "outer")
                        {
                            // An "outer" picture is sent behind the other children and stretched
                            // over the whole print grid with no margin, acting as a backdrop.
                            Panel.SetZIndex(control, -1);
                            control.Width = grid_printMain.ActualWidth;
                            control.Height = grid_printMain.ActualHeight;
                            control.Margin = new Thickness(0);
                        }
                        else if (nameType == "insert")
                        {
                            //设置图片的是否是热敏
                            if (Global.printerInfoModel.supportHeatSensitive)
                            {
                                // On a heat-sensitive printer an inserted picture is fixed at 60 ×
                                // 60, replacing the fitted size.
                                control.Height = 60;
                                control.Width = 60;
                            }
                        }

                        // The right and bottom margins are set to the negative of the distance
                        // from the control's far edge to maxContrSize. Example: maxContrSize 1000,
                        // left margin 2 and width 100 give a right margin of -898.
                        control.Margin = new Thickness(control.Margin.Left, control.Margin.Top, -(maxContrSize - control.Margin.Left - control.Width), -(maxContrSize - control.Margin.Top - control.Height));

                        // The control is registered on the grid under its "cc_" name and the image
                        // under the bare name, so FindName lookups such as those in SetFont can
                        // locate them.
                        grid_printMain.RegisterName(name, control);
                        control.RegisterName(padName, img);
                        // The new picture becomes the current single selection, which later
                        // commands read from checkControlName.
                        checkControlName = control.Name;
                        Selector.SetIsSelected(control, true);
                        SetAlignIsEnabled();

                        // The undo entry is pushed only after sizing and registration, so it
                        // refers to the finished control.
                        CommandStack.AddUndo(control, CommandTypes.Add);

                        SetDrag();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading, decoding or placing the picture shows the same
                    // format message and writes the details to the exception log.
                    MessageBox.Show("非支持格式或格式不正确！");
                    string str = ExceptionClass.GetExceptionMsg(ex, @"数据异常" + "\r\n");
                    ExceptionClass.WriteException(str);
                }
            }
        }

        /// <summary>  
        /// Bitmap转换为 BitmapImage  
        /// </summary>  
        /// <param name="bitmap"></param>  
        /// <returns></returns>  
        private BitmapImage BitmapToBitmapImage2(System.Drawing.Bitmap bitmap)
        {
            // OnLoad makes EndInit decode the whole image before the stream is disposed at the end
            // of the using block. Freeze then makes the result read-only, so it can be shared
            // across threads.
            BitmapImage bmImg = new BitmapImage();
            using (MemoryStream stream = new MemoryStream())
            {
                // The bitmap is encoded in its own RawFormat, so the stream keeps the format the
                // bitmap carries.
                bitmap.Save(stream, bitmap.RawFormat);
                bmImg.BeginInit();
                bmImg.StreamSource = stream;
                bmImg.CacheOption = BitmapCacheOption.OnLoad;
                bmImg.EndInit();
                bmImg.Freeze();
            }
            return bmImg;
        }
    }
}
