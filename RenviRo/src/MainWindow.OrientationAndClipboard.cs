/*
 * Switches the label between portrait and landscape and handles cut, copy and paste of label
 * elements. The two orientation buttons flip the shared isHorizontal flag, swap their icons and
 * call SetLableOrient, which sizes the print grid, its two parent grids and the preview's dashed
 * rectangle from the selected paper width and label length. The copy path runs from the context
 * menu handlers to GetCopy, which finds the element to save, reads its z-order, position, rotation
 * and text style, and puts the JSON from ControlToJsonHelper on the clipboard. Cut runs copy first
 * and then deletes, unless GetCopy set isTextCut because only selected text was cut. Paste reads
 * the clipboard and does one of three things: JSON becomes models for ShowDemo, plain text goes
 * into the focused text box or becomes a new text element, and a dropped image file is inserted.
 * PasteNum is shared by both sides: copy resets it and each paste raises it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenviRo.Tools;
using TorveRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RenviRo
{
	
	public partial class MainWindow : Window
	{
        #region 标签方向


        /// <summary>
        /// Does nothing if the label is already landscape. Otherwise it swaps both button icons to
        /// show the new state and lays the label out again.
        /// </summary>
        private void btn_Horizontal_Click(object sender, RoutedEventArgs e)
        {
            // isHorizontal is the flag SetLableOrient reads to pick its layout branch, so the
            // early return also skips reloading the icons and laying the label out again.
            if (isHorizontal)
            {
                return;
            }
            // The flag must be set before SetLableOrient runs at the end of this handler. That
            // method takes its branch only from this flag, so setting it later would lay out the
            // old orientation.
            isHorizontal = true;

            // Pack URIs point to images built into the application. In the landscape state
            // img_Vertical shows Label_2 and img_Horizontal shows Label_1. The portrait handler
            // uses Label_4 and Label_3 for the same two controls.
            var logo_1 = "pack://application:,,,/Image/NewImage/Label_2.png";
            BitmapImage imagePath_bitmapImage_1 = new BitmapImage();
            // UriSource can only be set between BeginInit and EndInit. The bitmap is created from
            // the URI when EndInit runs, and only then is it given to the Image control.
            imagePath_bitmapImage_1.BeginInit();
            imagePath_bitmapImage_1.UriSource = new System.Uri(logo_1);
            imagePath_bitmapImage_1.EndInit();
            img_Vertical.Source = imagePath_bitmapImage_1;

            var logo_0 = "pack://application:,,,/Image/NewImage/Label_1.png";
            BitmapImage imagePath_bitmapImage_0 = new BitmapImage();
            imagePath_bitmapImage_0.BeginInit();
            imagePath_bitmapImage_0.UriSource = new System.Uri(logo_0);
            imagePath_bitmapImage_0.EndInit();
            img_Horizontal.Source = imagePath_bitmapImage_0;
            // This runs only after both icons are replaced, so the new orientation's layout goes
            // with icons that already show it.
            SetLableOrient();
        }
        /// <summary>
        /// Mirror of the landscape handler: it returns early when already portrait.
        /// </summary>
        private void btn_Vertical_Click(object sender, RoutedEventArgs e)
        {
            if (!isHorizontal)
            {
                return;
            }
            // As in the landscape handler, the flag changes before the icons and before
            // SetLableOrient, which reads it.
            isHorizontal = false;

            var logo_2 = "pack://application:,,,/Image/NewImage/Label_4.png";
            BitmapImage imagePath_bitmapImage_2 = new BitmapImage();
            imagePath_bitmapImage_2.BeginInit();
            imagePath_bitmapImage_2.UriSource = new System.Uri(logo_2);
            imagePath_bitmapImage_2.EndInit();
            // In portrait, img_Vertical gets Label_4 and img_Horizontal gets Label_3, the reverse
            // pair to the landscape state.
            img_Vertical.Source = imagePath_bitmapImage_2;



            var logo_3 = "pack://application:,,,/Image/NewImage/Label_3.png";
            BitmapImage imagePath_bitmapImage_3 = new BitmapImage();
            imagePath_bitmapImage_3.BeginInit();
            imagePath_bitmapImage_3.UriSource = new System.Uri(logo_3);
            imagePath_bitmapImage_3.EndInit();
            img_Horizontal.Source = imagePath_bitmapImage_3;
            // Re-lays the label with the portrait branch, because isHorizontal is now false.
            SetLableOrient();
        }
        /// <summary>
        /// The angle parameter is not read. Orientation comes only from isHorizontal.
        /// </summary>
        private void SetLableOrient(double angle = 0)
        {
            // If there is no print grid, nothing is resized and the button change has only updated
            // the flag and icons.
            Grid grid = GetPrintGrid();
            if (grid != null)
            {
                // SelectedValue must be set. With no paper width selected, ToString is called on
                // null and throws.
                string w = cb_lableWidth.SelectedValue.ToString();
                // The width entry is taken to be a number followed by "mm", so "60mm" gives 60;
                // any other format throws here.
                double width = double.Parse(w.Split('m')[0]);
                // The label length comes from the LableLenth control in millimetres and is parsed
                // through its string form, so a value that does not parse as a double throws.
                double height = double.Parse(LableLenth.Value.ToString());

                // DPI turns millimetres into screen pixels. All the sizes below are in pixels,
                // apart from the subtraction of dBlankPX and PaperMargin.
                DPI dPI = new DPI();
                // 长度含两端的空白(Grid_SizeChanged 按预览写入)，标签本身的最小长度除去空白
                double heightPx = dPI.GetMmToPx(height) - dBlankPX * 2;
                // widthPx is the full paper width. The label itself loses PaperMargin on each
                // side: with widthPx 240 and PaperMargin 10, the label is 220 wide and the dashed
                // frame is 222.
                double widthPx = dPI.GetMmToPx(width);

                // The layout needs the print grid to sit inside a Grid, which in turn sits inside
                // the preview Grid. With a different nesting these casts give null and the next
                // property access throws.
                Grid topGrid = grid.Parent as Grid;
                // 纸张预览面板和虚线框随方向交换尺寸和边距，同新建标签
                Grid preview = topGrid.Parent as Grid;
                // First throws when the preview has no Rectangle. The first Rectangle child is
                // taken as the dashed frame that outlines the label.
                System.Windows.Shapes.Rectangle back = preview.Children.OfType<System.Windows.Shapes.Rectangle>().First();

                // In portrait the width is fixed and the height stays on Auto, with the label
                // length as its minimum, so the label grows downwards with its content.
                if (!isHorizontal)
                {
                    // The old minimum is cleared before the new size is set, so a minimum left
                    // over from the other orientation cannot keep the label too large.
                    topGrid.MinWidth = 0;
                    // Paper width across, minus a margin on each side. This is the fixed dimension
                    // in portrait.
                    topGrid.Width = widthPx - PaperMargin * 2;
                    // NaN is WPF's Auto, so the height follows the content, with MinHeight as the
                    // lower bound.
                    topGrid.Height = double.NaN;
                    topGrid.MinHeight = heightPx;
                    // The inner print grid gets the same size rules as its parent, so the two stay
                    // the same width and grow together.
                    grid.Width = widthPx - PaperMargin * 2;
                    grid.MinWidth = 0;
                    grid.Height = double.NaN;
                    grid.MinHeight = heightPx;
                    // PaperMargin goes left and right and dBlankPX top and bottom. These are the
                    // blank ends that were subtracted from heightPx.
                    topGrid.Margin = new Thickness(PaperMargin, dBlankPX, PaperMargin, dBlankPX);
                    // The frame is one pixel larger on every side than the label: its margins are
                    // 1 less and its width is 2 more. So the dashed line is drawn just outside the
                    // label area.
                    back.Margin = new Thickness(PaperMargin - 1, dBlankPX - 1, PaperMargin - 1, dBlankPX - 1);
                    back.Width = widthPx - PaperMargin * 2 + 2;
                    back.Height = double.NaN;
                    // The preview panel takes the full paper width, so the label plus its two
                    // PaperMargin margins fill it exactly.
                    preview.Width = widthPx;
                    preview.Height = double.NaN;
                }
                else
                {
                    // In landscape the axes swap. The paper width becomes the fixed height, and
                    // the label length becomes the minimum width, so the label grows to the right.
                    topGrid.MinHeight = 0;
                    topGrid.Height = widthPx - PaperMargin * 2;
                    topGrid.Width = double.NaN;
                    topGrid.MinWidth = heightPx;
                    // As in portrait, the minimum on the dimension that is now fixed is cleared
                    // before the new size is applied.
                    grid.MinHeight = 0;
                    grid.Height = widthPx - PaperMargin * 2;
                    grid.Width = double.NaN;
                    grid.MinWidth = heightPx;
                    // The margins swap with the axes: dBlankPX now goes left and right at the
                    // label's ends, and PaperMargin top and bottom.
                    topGrid.Margin = new Thickness(dBlankPX, PaperMargin, dBlankPX, PaperMargin);
                    back.Margin = new Thickness(dBlankPX - 1, PaperMargin - 1, dBlankPX - 1, PaperMargin - 1);
                    // The frame is again one pixel outside the label, this time on its height, and
                    // its width is left on Auto.
                    back.Height = widthPx - PaperMargin * 2 + 2;
                    back.Width = double.NaN;
                    // The preview is as tall as the paper is wide, and its width follows the
                    // label's length.
                    preview.Height = widthPx;
                    preview.Width = double.NaN;
                }

            }

        }
        #endregion


        #region 复制粘贴
        /// <summary>
        /// Shared between cm_Cut_Click and GetCopy. GetCopy sets it when only the selected text of
        /// a text container was cut, and cm_Cut_Click then skips deleting the element. It is reset
        /// before each cut.
        /// </summary>
        private bool isTextCut = false;

        /// <summary>
        /// Cut on a text box only copies, so the text box keeps its content. Every other element is
        /// copied first and then deleted, unless only its selected text was cut, and that order must
        /// stay so the element still exists while its JSON is built.
        /// </summary>
        private void cm_Cut_Click(object sender, RoutedEventArgs e)
        {

            // Both menu handlers find the element through the menu item's ContextMenu. A click
            // that does not come from a context menu item does nothing.
            MenuItem mi = e.Source as MenuItem;
            if (mi != null)
            {
                ContextMenu cm = mi.Parent as ContextMenu;
                if (cm != null)
                {
                    // PlacementTarget is the element the context menu was opened on. For a
                    // RichTextBox this decides whether the element is deleted after copying.
                    UIElement imgu = (e.Source as MenuItem).Parent is ContextMenu ? ((e.Source as MenuItem).Parent as ContextMenu).PlacementTarget : null;
                    if (imgu is RichTextBox)
                    {
                        // cm_Copy_Click reads the 剪切 header, so a cut here still passes isCut to
                        // GetCopy. If the box is the marked one and has focus, the selected text
                        // is cut through rich.Cut. Otherwise the whole box is copied as JSON and
                        // stays in place.
                        cm_Copy_Click(sender, e);
                    }
                    else
                    {
                        // The flag is cleared before copying, so a text cut from an earlier action
                        // cannot keep this element from being deleted.
                        isTextCut = false;
                        cm_Copy_Click(sender, e);
                        // isTextCut is set only when GetCopy cut selected text inside the element.
                        // In every other case the element's JSON is already on the clipboard when
                        // the delete runs.
                        if (!isTextCut)
                            btn_Delete_Click(sender, e);
                    }
                }
            }
        }

        /// <summary>
        /// Finds which element the menu refers to and passes it, with a cut flag, to GetCopy.
        /// Tables are the exception: they go to GetTableCopy instead.
        /// </summary>
        private void cm_Copy_Click(object sender, RoutedEventArgs e)
        {
            // Copying resets the paste counter so the first paste after a new copy starts again at
            // the smallest offset.
            PasteNum = 0;
            isDragDropInEffect = false;
            MenuItem mi = e.Source as MenuItem;
            if (mi != null)
            {
                ContextMenu cm = mi.Parent as ContextMenu;
                if (cm != null)
                {
                    // The target may be replaced below by its container, so the element that
                    // reaches GetCopy is not always the one the menu was opened on.
                    UIElement target = cm.PlacementTarget;
                    // 整个表格的菜单(TabMenu2)挂在表格内的 gridBorder 上：按表格复制，剪切时删除的也是这个表格
                    ContentControl tableControl = (target as FrameworkElement)?.Parent as ContentControl;
                    // A table is recognised by the substring cc_table in the name of the
                    // ContentControl around the clicked element.
                    if (tableControl != null && tableControl.Name.Contains("cc_table"))
                    {
                        // checkControlName is set to the table so that, on a cut, the following
                        // delete acts on this table. The return skips GetCopy and the cut test, so
                        // a table copy does not pass isCut to anything.
                        checkControlName = tableControl.Name;
                        GetTableCopy(tableControl);
                        return;
                    }
                    // 直线、形状的菜单挂在容器内没有文本框的 Grid 上(圆形挂在其中的椭圆上)：同工具栏一样复制其容器
                    Grid targetGrid = target is System.Windows.Shapes.Ellipse ? ((FrameworkElement)target).Parent as Grid : target as Grid;
                    // A Grid with no RichTextBox child is treated as a line or shape and replaced
                    // by its ContentControl. A Grid that holds a text box stays the target and
                    // goes to GetCopy's Grid branch.
                    if (targetGrid != null && targetGrid.Parent is ContentControl && !targetGrid.Children.OfType<RichTextBox>().Any())
                    {
                        target = (ContentControl)targetGrid.Parent;
                    }
                    bool isCut = false;
                    // Cut is recognised by the menu header text, so renaming that menu item turns
                    // cut into a plain copy.
                    if (mi.Header.ToString().Equals("剪切"))
                    {
                        isCut = true;
                    }
                    // The result depends on the element's type. GetCopy handles Image,
                    // RichTextBox, ContentControl, DockPanel, Grid and TextBlock, and any other
                    // type puts nothing on the clipboard.
                    GetCopy(target, isCut);
                }
            }
        }

        #region 复制一个对象
        /// <summary>
        /// 复制一个对象
        /// </summary>
        /// <param name="Element"></param>
        /// <param name="isCut"></param>
        private void GetCopy(UIElement Element, bool isCut)
        {
            // The paste counter is reset here as well, so a copy that reaches GetCopy without
            // going through cm_Copy_Click also starts pastes again at the smallest offset.
            PasteNum = 0;
            // Positions are measured against the print grid. Some branches then replace the
            // measured point with the element's margin.
            Grid printGrid = GetPrintGrid();
            //复制的元素是图片
            if (Element is System.Windows.Controls.Image)
            {
                // An image is saved as its ContentControl, not as the bare Image, so a paste
                // recreates the whole container.
                Image imag = Element as Image;
                if (imag != null)
                {
                    RotateTransform rotateTransform = null;
                    ContentControl control = null;
                    // Barcode images sit inside a Grid inside the ContentControl, so the rotation
                    // is taken from that Grid; other images sit directly in the ContentControl.
                    if (imag.Name.Contains("bar"))
                    {
                        Grid grid = imag.Parent as Grid;
                        if (grid != null)
                        {
                            control = grid.Parent as ContentControl;
                            rotateTransform = grid.LayoutTransform as RotateTransform;
                        }
                    }
                    else
                    {
                        control = imag.Parent as ContentControl;
                        rotateTransform = imag.LayoutTransform as RotateTransform;
                    }

                    // The z-order is saved so that a paste can put the copy at the same stacking
                    // level.
                    int ZIndex = Panel.GetZIndex(control);
                    // Unlike the ContentControl branch, images and barcodes store the point
                    // translated into print-grid coordinates, not their margin.
                    Point point = control.TranslatePoint(new Point(), printGrid);
                    // The variable e here shadows the event-args parameter name and holds only the
                    // rotation angle. With no RotateTransform the angle stays 0.
                    double e = 0;
                    if (rotateTransform != null)
                    {
                        e = rotateTransform.Angle;
                    }

                    // Images carry no text, so the bold, italic and underline flags are passed as
                    // empty strings and the white flag as "false".
                    string str = ControlToJsonHelper.GetControlToJson(control, ZIndex, point, e, "", "", "", "false");
                    // WinForms SetDataObject with copy set to true keeps the data on the clipboard
                    // after the application exits. It retries 5 times, 20 ms apart, if the
                    // clipboard is busy.
                    System.Windows.Forms.Clipboard.SetDataObject(str, true, 5, 20);
                }
            }
            //复制的是文本框，没有选中文本的情况下，会复制整个文本框，包括其他样式
            else if (Element is System.Windows.Controls.RichTextBox)
            {
                RichTextBox rich = Element as RichTextBox;
                #region 是复制的文本框并且没有选中文本，则复制文本框的样式和内容
                //复制的元素是文本框，并且选中文本，此时判断是否有选中文本，标记为相同就会复制文本
                if (rich == null)
                {
                    return;
                }
                // Only when this box is the marked one and has keyboard focus does copy act on the
                // selected text; otherwise the whole box with its style is serialised.
                if (checkRichTextBoxName == rich.Name && rich.IsFocused)
                {
                    // This uses the RichTextBox's own clipboard commands, so only the selected
                    // content is placed, not JSON. On a cut the text leaves the box, but the box
                    // stays.
                    if (isCut)
                        rich.Cut();
                    else
                        rich.Copy();
                }
                else
                {
                    // A bare text box stores its translated position, not its margin.
                    Point point = rich.TranslatePoint(new Point(), printGrid);
                    RotateTransform rotateTransform = rich.LayoutTransform as RotateTransform;
                    double angle = 0;
                    if (rotateTransform != null)
                    {
                        angle = rotateTransform.Angle;
                    }
                    string isbold = "false";
                    string isitalic = "false";
                    string isunder = "false";
                    // SelectAll makes the style queries below read the whole text. A mixed style
                    // returns UnsetValue and is recorded as "false".
                    TextPointer selectionStart = rich.Selection.Start, selectionEnd = rich.Selection.End; // 读完样式后恢复用户的选择
                    // The selection is saved above so that taking the whole text for the style
                    // reads does not change what the user had selected.
                    rich.SelectAll();

                    // Reads the weight over the whole text. For example, text that is all bold
                    // gives Bold and "true"; text with some normal words gives UnsetValue and
                    // "false".
                    object a = rich.Selection.GetPropertyValue(Xceed.Wpf.Toolkit.RichTextBoxFormatBarManager.FontWeightProperty);
                    if (a == DependencyProperty.UnsetValue)
                        isbold = "false";
                    else
                    {
                        // The cast is safe only because UnsetValue was ruled out above. Any weight
                        // other than Bold, such as SemiBold, is saved as "false".
                        if (FontWeights.Bold == (FontWeight)a)
                            isbold = "true";
                        else
                            isbold = "false";
                    }

                    object f = rich.Selection.GetPropertyValue(Xceed.Wpf.Toolkit.RichTextBoxFormatBarManager.FontStyleProperty);
                    if (f == DependencyProperty.UnsetValue)
                        isitalic = "false";
                    else
                    {
                        if ((FontStyle)f == FontStyles.Italic)
                            isitalic = "true";
                        else
                            isitalic = "false";
                    }

                    // The decorations are compared with the shared TextDecorations.Underline value
                    // using ==. Mixed decorations give UnsetValue and so save "false".
                    if (rich.Selection.GetPropertyValue(Inline.TextDecorationsProperty) == TextDecorations.Underline)
                        isunder = "true";
                    else
                        isunder = "false";
                    // Puts back the user's selection, so the copy does not leave the whole text
                    // highlighted.
                    rich.Selection.Select(selectionStart, selectionEnd);

                    int ZIndex1 = Panel.GetZIndex(rich);
                    // The white flag is "false" for a bare text box; only the container branches
                    // check for a black background.
                    string str = ControlToJsonHelper.GetControlToJson(rich, ZIndex1, point, angle, isbold, isitalic, isunder, "false");

                    System.Windows.Forms.Clipboard.SetDataObject(str, true, 5, 20);
                }
                #endregion
            }
            //复制的元素如果是容器类型，如文本框或者图片或者表格
            else if (Element is ContentControl)
            {
                // This branch covers containers for text, images and other content, and also
                // handles a multi-selection when checkAllList has entries.
                ContentControl cont = Element as ContentControl;
                string isbold = "false";
                string isitalic = "false";
                string isunder = "false";
                string iswhite = "false";
                RotateTransform rotateTransform = null;
                // The single-element path runs only when there is no multi-selection list. An
                // empty list also skips the multi-copy below, so in that case nothing is copied.
                if (cont != null && checkAllList == null)
                {
                    // A Grid content holds either a text box (names containing dp) or other drawn
                    // content. An Image content is a picture.
                    if (cont.Content is Grid)
                    {
                        Grid grid = cont.Content as Grid;
                        rotateTransform = grid.LayoutTransform as RotateTransform;
                        // The substring dp in the container name marks a text element. Its Grid's
                        // first child is expected to be the RichTextBox, and the code below uses
                        // that box without a null check.
                        if (cont.Name.Contains("dp"))
                        {
                            RichTextBox richTextBox = grid.Children[0] as RichTextBox;
                            //当控件带有文本框的时候复制对象时，先判断文本框的焦点有没有，存在代表是复制文本的
                            if (!string.IsNullOrWhiteSpace(richTextBox.Selection.Text))
                            {
                                //判断标记的控件名是否是当前的控件，如果是，并且是复制快捷键复制的，则不复制控件，只复制内容并返回
                                if (checkRichTextBoxName == richTextBox.Name && isKeyboard)
                                {
                                    // Nothing is written to the clipboard in this case, so the
                                    // clipboard keeps the text the keyboard copy placed there.
                                    return;
                                }
                                // On a cut, only the selected text is removed and placed on the
                                // clipboard. isTextCut then tells cm_Cut_Click not to delete the
                                // container.
                                if (isCut)
                                {
                                    richTextBox.Cut();
                                    isTextCut = true;
                                    return;
                                }
                            }
                            TextPointer selectionStart = richTextBox.Selection.Start, selectionEnd = richTextBox.Selection.End; // 读完样式后恢复用户的选择
                            // The rest of this block is the same style read as the bare text box
                            // branch: select everything, read weight, style and decoration, then
                            // restore the selection.
                            richTextBox.SelectAll();
                            object fontweight = richTextBox.Selection.GetPropertyValue(Xceed.Wpf.Toolkit.RichTextBoxFormatBarManager.FontWeightProperty);
                            if (fontweight == DependencyProperty.UnsetValue)
                                isbold = "false";
                            else
                            {
                                if (FontWeights.Bold == (FontWeight)fontweight)
                                    isbold = "true";
                                else
                                    isbold = "false";
                            }

                            object roman = richTextBox.Selection.GetPropertyValue(Xceed.Wpf.Toolkit.RichTextBoxFormatBarManager.FontStyleProperty);
                            if (roman == DependencyProperty.UnsetValue)
                                isitalic = "false";
                            else
                            {
                                if ((FontStyle)roman == FontStyles.Italic)
                                    isitalic = "true";
                                else
                                    isitalic = "false";
                            }

                            if (richTextBox.Selection.GetPropertyValue(Inline.TextDecorationsProperty) == TextDecorations.Underline)
                                isunder = "true";
                            else
                                isunder = "false";
                            richTextBox.Selection.Select(selectionStart, selectionEnd);


                            // A black background is saved as the white flag, which marks inverted
                            // text.
                            if (richTextBox.Background.ToString() == System.Windows.Media.Brushes.Black.ToString())
                            {
                                iswhite = "true";
                            }
                            else
                            {
                                iswhite = "false";
                            }
                            // For a text container the rotation comes from the RichTextBox and
                            // replaces the one read from the Grid above. If the box has no
                            // RotateTransform the angle becomes 0.
                            rotateTransform = richTextBox.LayoutTransform as RotateTransform;
                        }
                    }
                    else if (cont.Content is Image)
                    {
                        Image image = cont.Content as Image;
                        rotateTransform = image.LayoutTransform as RotateTransform;
                    }

                    // The z-order is read from the container, since that is the element a paste
                    // recreates.
                    int ZIndex = Panel.GetZIndex(cont);
                    Point point = cont.TranslatePoint(new Point(), printGrid);
                    // The position stored is the margin, not the translated point, so the saved
                    // coordinates are relative to the element's own layout slot.
                    point.X = cont.Margin.Left;
                    point.Y = cont.Margin.Top;
                    double angle = 0;
                    if (rotateTransform != null)
                    {
                        angle = rotateTransform.Angle;
                    }

                    // The arguments are the element, z-order, margin position, angle, the three
                    // style flags and the white flag, all as strings.
                    string str = ControlToJsonHelper.GetControlToJson(cont, ZIndex, point, angle, isbold, isitalic, isunder, iswhite);
                    // The clipboard is cleared first so an earlier copy in another format cannot
                    // be pasted alongside the new JSON.
                    System.Windows.Forms.Clipboard.Clear();
                    System.Windows.Forms.Clipboard.SetDataObject(str, true, 5, 20);

                }
                //复制全选控件
                if (checkAllList != null && checkAllList.Count > 0)
                {
                    #region 多个复制
                    // The JSON array is built by joining strings. Names in the list that no longer
                    // resolve are skipped.
                    string result = "{\"content\":[";
                    // Each name is looked up again on the print grid, so the JSON reflects the
                    // elements' current state when the copy runs.
                    foreach (string name in checkAllList)
                    {
                        // FindName resolves the name in the print grid's name scope. A name that
                        // does not resolve, or does not resolve to a ContentControl, is skipped.
                        ContentControl contentControl = printGrid.FindName(name) as ContentControl;
                        if (contentControl != null)
                        {
                            string isbold1 = "false";
                            string isitalic1 = "false";
                            string isunder1 = "false";
                            string iswhite1 = "false";
                            RotateTransform rotateTransform1 = null;
                            if (contentControl.Content is Grid)
                            {
                                Grid grid = contentControl.Content as Grid;
                                rotateTransform1 = grid.LayoutTransform as RotateTransform;
                                // Each listed element gets the same text and style handling as in
                                // the single-element path, with separate flag variables for each
                                // element.
                                if (contentControl.Name.Contains("dp"))
                                {
                                    RichTextBox richTextBox = grid.Children[0] as RichTextBox;
                                    //当控件带有文本框的时候复制对象时，先判断文本框的焦点有没有，存在代表是复制文本的
                                    if (!string.IsNullOrWhiteSpace(richTextBox.Selection.Text))
                                    {
                                        //判断标记的控件名是否是当前的控件，如果是，并且是复制快捷键复制的，则不复制控件，只复制内容并返回
                                        if (checkRichTextBoxName == richTextBox.Name && isKeyboard)
                                        {
                                            // A text selection inside any selected element stops
                                            // the whole multi-copy at this point, and no JSON is
                                            // written.
                                            return;
                                        }
                                        // As in the single path, a cut of selected text ends the
                                        // loop. Nothing is copied as JSON, and isTextCut keeps the
                                        // selection from being deleted.
                                        if (isCut)
                                        {
                                            richTextBox.Cut();
                                            isTextCut = true;
                                            return;
                                        }
                                    }
                                    TextPointer selectionStart = richTextBox.Selection.Start, selectionEnd = richTextBox.Selection.End; // 读完样式后恢复用户的选择
                                    richTextBox.SelectAll();
                                    object fontweight = richTextBox.Selection.GetPropertyValue(Xceed.Wpf.Toolkit.RichTextBoxFormatBarManager.FontWeightProperty);
                                    if (fontweight == DependencyProperty.UnsetValue)
                                        isbold1 = "false";
                                    else
                                    {
                                        if (FontWeights.Bold == (FontWeight)fontweight)
                                            isbold1 = "true";
                                        else
                                            isbold1 = "false";
                                    }

                                    object roman = richTextBox.Selection.GetPropertyValue(Xceed.Wpf.Toolkit.RichTextBoxFormatBarManager.FontStyleProperty);
                                    if (roman == DependencyProperty.UnsetValue)
                                        isitalic1 = "false";
                                    else
                                    {
                                        if ((FontStyle)roman == FontStyles.Italic)
                                            isitalic1 = "true";
                                        else
                                            isitalic1 = "false";
                                    }

                                    if (richTextBox.Selection.GetPropertyValue(Inline.TextDecorationsProperty) == TextDecorations.Underline)
                                        isunder1 = "true";
                                    else
                                        isunder1 = "false";
                                    richTextBox.Selection.Select(selectionStart, selectionEnd);


                                    if (richTextBox.Background.ToString() == System.Windows.Media.Brushes.Black.ToString())
                                    {
                                        iswhite1 = "true";
                                    }
                                    else
                                    {
                                        iswhite1 = "false";
                                    }
                                    rotateTransform1 = richTextBox.LayoutTransform as RotateTransform;
                                }
                            }
                            else if (contentControl.Content is Image)
                            {
                                Image image = contentControl.Content as Image;
                                rotateTransform1 = image.LayoutTransform as RotateTransform;
                            }

                            // The position is the element's margin, as in the single-element path,
                            // so pasted copies keep their spacing relative to each other.
                            int ZIndex = Panel.GetZIndex(contentControl);
                            Point point = contentControl.TranslatePoint(new Point(), printGrid);
                            point.X = contentControl.Margin.Left;
                            point.Y = contentControl.Margin.Top;
                            double angle = 0;
                            if (rotateTransform1 != null)
                            {
                                angle = rotateTransform1.Angle;
                            }

                            string json = ControlToJsonHelper.GetControlToJson(contentControl, ZIndex, point, angle, isbold1, isitalic1, isunder1, iswhite1);
                            // Each element's JSON is followed by a comma. With two elements the
                            // string is {"content":[A,B, before the last comma is removed below.
                            result += json + ",";
                        }
                    }
                    // This removes the trailing comma. If no listed name resolved, it removes the
                    // "[" instead and the result is not valid JSON.
                    result = result.Remove(result.Length - 1, 1);
                    // This closes the array and the object. With A and B the final text is
                    // {"content":[A,B]}, the form the paste path detects by the word content.
                    result += "]}";
                    System.Windows.Forms.Clipboard.Clear();
                    // The clipboard is cleared first, as in the single-element copy, and then the
                    // whole list is set as one string.
                    System.Windows.Forms.Clipboard.SetDataObject(result, true, 5, 20);
                    #endregion
                }
            }
            //复制的是DockPanel容器，只有文本框有这个容器，需要判断文本框内文是否全选
            else if (Element is DockPanel)
            {
                // A DockPanel stores its margin as its position, and its angle comes from the
                // first child when that child is a RichTextBox.
                DockPanel dock = Element as DockPanel;
                if (dock != null)
                {
                    Point point = dock.TranslatePoint(new Point(), printGrid);
                    point.X = dock.Margin.Left;
                    point.Y = dock.Margin.Top;
                    double angle = 0;

                    // Children[0] is read before the loop. If the first child is not a
                    // RichTextBox, the angle stays 0, even when a later child is a rotated text
                    // box.
                    RichTextBox richTextBox = dock.Children[0] as RichTextBox;
                    if (richTextBox != null)
                    {
                        RotateTransform rotateTransform = richTextBox.LayoutTransform as RotateTransform;
                        if (rotateTransform != null)
                        {
                            angle = rotateTransform.Angle;
                        }
                    }

                    string isbold = "false";
                    string isitalic = "false";
                    string isunder = "false";
                    // Each RichTextBox child overwrites the flags, so with more than one text box
                    // the saved style is the last box's.
                    foreach (UIElement ele in dock.Children)
                    {
                        if (ele is RichTextBox)
                        {
                            RichTextBox richText = ele as RichTextBox;
                            //当控件带有文本框的时候复制对象时，先判断文本框的焦点有没有，存在代表是复制文本的
                            if (!string.IsNullOrWhiteSpace(richText.Selection.Text))
                            {
                                //判断标记的控件名是否是当前的控件，如果是，并且是复制快捷键复制的，则不复制控件，只复制内容并返回
                                if (checkRichTextBoxName == richText.Name && isKeyboard)
                                {
                                    // Returning here leaves the clipboard as the keyboard shortcut
                                    // set it, and skips the JSON copy of the whole dock.
                                    return;
                                }
                                if (isCut)
                                {
                                    // The text cut ends the method, so isTextCut keeps
                                    // cm_Cut_Click from deleting the dock.
                                    richText.Cut();
                                    isTextCut = true;
                                    return;
                                }
                            }
                            TextPointer selectionStart = richText.Selection.Start, selectionEnd = richText.Selection.End; // 读完样式后恢复用户的选择
                            richText.SelectAll();
                            object fontweight = richText.Selection.GetPropertyValue(Xceed.Wpf.Toolkit.RichTextBoxFormatBarManager.FontWeightProperty);
                            if (fontweight == DependencyProperty.UnsetValue)
                                isbold = "false";
                            else
                            {
                                if (FontWeights.Bold == (FontWeight)fontweight)
                                    isbold = "true";
                                else
                                    isbold = "false";
                            }

                            object roman = richText.Selection.GetPropertyValue(Xceed.Wpf.Toolkit.RichTextBoxFormatBarManager.FontStyleProperty);
                            if (roman == DependencyProperty.UnsetValue)
                                isitalic = "false";
                            else
                            {
                                if ((FontStyle)roman == FontStyles.Italic)
                                    isitalic = "true";
                                else
                                    isitalic = "false";
                            }

                            if (richText.Selection.GetPropertyValue(Inline.TextDecorationsProperty) == TextDecorations.Underline)
                                isunder = "true";
                            else
                                isunder = "false";
                            richText.Selection.Select(selectionStart, selectionEnd);
                        }
                    }
                    // The z-order is read from the DockPanel, the element that is serialised.
                    int ZIndex = Panel.GetZIndex(dock);
                    string str = ControlToJsonHelper.GetControlToJson(dock, ZIndex, point, angle, isbold, isitalic, isunder, "false");
                    System.Windows.Forms.Clipboard.Clear();
                    System.Windows.Forms.Clipboard.SetDataObject(str, true, 5, 20);
                }
            }
            //复制的是Grid容器，需要判断其中文本框的文本是否全选
            else if (Element is Grid)
            {
                // The Grid branch handles a Grid that holds a text box. Those are the Grids
                // cm_Copy_Click leaves as they are, instead of replacing them with their
                // container.
                Grid gridElement = Element as Grid;
                if (gridElement != null)
                {
                    // This first point is kept only when the Grid has no ContentControl parent.
                    // Otherwise it is replaced just below.
                    Point point = gridElement.TranslatePoint(new Point(), printGrid);
                    point.X = gridElement.Margin.Left;
                    point.Y = gridElement.Margin.Top;
                    double angle = 0;

                    // For a Grid inside a ContentControl, the outer control's margin replaces the
                    // Grid's own, so a paste recreates the element at the container's position.
                    ContentControl parentControl = gridElement.Parent as ContentControl;
                    if (parentControl != null)
                    {
                        point = parentControl.TranslatePoint(new Point(), printGrid);
                        point.X = parentControl.Margin.Left;
                        point.Y = parentControl.Margin.Top;
                    }

                    // As in the DockPanel branch, only the first child supplies the rotation.
                    // Style flags come from whichever text box child the loop meets last.
                    RichTextBox richTextBox = gridElement.Children[0] as RichTextBox;
                    if (richTextBox != null)
                    {
                        RotateTransform rotateTransform = richTextBox.LayoutTransform as RotateTransform;
                        if (rotateTransform != null)
                        {
                            angle = rotateTransform.Angle;
                        }
                    }

                    string isbold = "false";
                    string isitalic = "false";
                    string isunder = "false";
                    foreach (UIElement ele in gridElement.Children)
                    {
                        if (ele is RichTextBox)
                        {
                            RichTextBox richText = ele as RichTextBox;
                            // The check for selected text, with its keyboard and cut exits,
                            // matches the other container branches.
                            if (!string.IsNullOrWhiteSpace(richText.Selection.Text))
                            {
                                if (checkRichTextBoxName == richText.Name && isKeyboard)
                                {
                                    return;
                                }
                                if (isCut)
                                {
                                    richText.Cut();
                                    isTextCut = true;
                                    return;
                                }
                            }
                            TextPointer selectionStart = richText.Selection.Start, selectionEnd = richText.Selection.End; // 读完样式后恢复用户的选择
                            richText.SelectAll();
                            object fontweight = richText.Selection.GetPropertyValue(Xceed.Wpf.Toolkit.RichTextBoxFormatBarManager.FontWeightProperty);
                            if (fontweight == DependencyProperty.UnsetValue)
                                isbold = "false";
                            else
                            {
                                if (FontWeights.Bold == (FontWeight)fontweight)
                                    isbold = "true";
                                else
                                    isbold = "false";
                            }

                            object roman = richText.Selection.GetPropertyValue(Xceed.Wpf.Toolkit.RichTextBoxFormatBarManager.FontStyleProperty);
                            if (roman == DependencyProperty.UnsetValue)
                                isitalic = "false";
                            else
                            {
                                if ((FontStyle)roman == FontStyles.Italic)
                                    isitalic = "true";
                                else
                                    isitalic = "false";
                            }

                            if (richText.Selection.GetPropertyValue(Inline.TextDecorationsProperty) == TextDecorations.Underline)
                                isunder = "true";
                            else
                                isunder = "false";
                            richText.Selection.Select(selectionStart, selectionEnd);
                        }
                    }
                    // The Grid itself is what is serialised, but with the container's position
                    // when there is one, so a paste rebuilds it where the container was.
                    int ZIndex = Panel.GetZIndex(gridElement);
                    string str = ControlToJsonHelper.GetControlToJson(gridElement, ZIndex, point, angle, isbold, isitalic, isunder, "false");
                    System.Windows.Forms.Clipboard.Clear();
                    System.Windows.Forms.Clipboard.SetDataObject(str, true, 5, 20);
                }
            }
            //复制的是条形码下方的文字，复制整个条形码
            else if (Element is TextBlock)
            {
                // A TextBlock is copied only when its name contains txBar. Other TextBlocks fall
                // through, and nothing is copied.
                TextBlock textBlock = Element as TextBlock;
                // Clicking the caption under a barcode copies the whole barcode element, found two
                // levels up.
                if (textBlock != null && textBlock.Name.Contains("txBar"))
                {
                    ContentControl control = null;
                    Grid grid = textBlock.Parent as Grid;
                    if (grid != null)
                    {
                        // The caption's parent Grid is the barcode's inner Grid. Its parent
                        // ContentControl is the element serialised, and the rotation comes from
                        // that Grid, as in the barcode image case.
                        control = grid.Parent as ContentControl;
                        int ZIndex = Panel.GetZIndex(control);
                        // Like the image branch, this stores the translated point, not the margin.
                        Point point = control.TranslatePoint(new Point(), printGrid);
                        RotateTransform rotateTransform = grid.LayoutTransform as RotateTransform;
                        double angle = 0;
                        if (rotateTransform != null)
                        {
                            angle = rotateTransform.Angle;
                        }
                        // Empty style strings match the image branch, since a barcode is saved as
                        // an image-like element.
                        string str = ControlToJsonHelper.GetControlToJson(control, ZIndex, point, angle, "", "", "", "false");
                        System.Windows.Forms.Clipboard.SetDataObject(str, true, 5, 20);
                    }
                }
            }
        }


        #endregion

        #region 粘贴剪切板上的对象
        /// <summary>
        /// Chooses between three paste sources, in order: JSON text from a copy, plain text, and a
        /// dropped image file.
        /// </summary>
        private void cm_Paste_Click(object sender, RoutedEventArgs e)
        {
            // PasteNum grows by one on every paste and is reset to 0 by every copy, so it counts
            // pastes since the last copy and drives the cascading offset used below.
            PasteNum++;
            // Without a print grid nothing is pasted, but PasteNum has already gone up by one.
            Grid printgrid = GetPrintGrid();
            if (printgrid != null)
            {
                // Any exception in parsing or building elements is written through ExceptionClass
                // and not passed on, so a failed paste does not close the window.
                try
                {
                    bool res = true;
                    // The clipboard is read through WPF and written through WinForms. Both use the
                    // same system clipboard, so JSON copied here can be read back here.
                    System.Windows.IDataObject data = System.Windows.Clipboard.GetDataObject();
                    // The text branch and the file branch are both tested, so a clipboard that
                    // offers both formats adds both a text element and an image.
                    if (data.GetDataPresent(System.Windows.DataFormats.Text))
                    {
                        // Presence is tested with Text and the data is read as UnicodeText. If the
                        // Unicode form is missing, son is null and the text branch is skipped.
                        string son = data.GetData(System.Windows.DataFormats.UnicodeText) as string;
                        if (son != null)
                        {

                            // res starts true and is set to false when parsing fails or gives no
                            // object. That is how JSON from a copy is told apart from other text.
                            JObject obj = null;
                            try
                            {
                                // Text that parses as JSON but not as an object, such as a bare
                                // number or an array, gives null here and is treated as plain
                                // text, the same as text that fails to parse.
                                obj = JsonConvert.DeserializeObject(son) as JObject;
                                if (obj == null)
                                {
                                    res = false;
                                }
                            }
                            catch (Exception)
                            {
                                res = false;
                            }

                            //复制的是JSON对象
                            if (res)
                            {
                                // Multi-selection copies are wrapped as {"content":[...]}, so the
                                // word "content" picks the list parser. A single element whose own
                                // JSON text holds that word would also take this branch.
                                if (son.Contains("content"))
                                {
                                    // The new list is replaced by the out argument from the
                                    // parser, which returns the element models and any table
                                    // models separately.
                                    List<JsonTableModel> listtable = new List<JsonTableModel>();
                                    List<JsonDemoModel> list = ControlToJsonHelper.GetJsonToModel2(son, out listtable);
                                    // Both JSON forms go to ShowDemo with the same arguments; they
                                    // differ only in the parser used before.
                                    ShowDemo(null, list, listtable, "", true);
                                }
                                else
                                {
                                    List<JsonTableModel> listtable = new List<JsonTableModel>();
                                    // GetJsonToModel parses a single element's JSON, the form
                                    // GetCopy writes for one element.
                                    List<JsonDemoModel> list = ControlToJsonHelper.GetJsonToModel(son, out listtable);
                                    ShowDemo(null, list, listtable, "", true);
                                }
                            }
                            else
                            {
                                //粘贴的时候，在文本框中会直接粘贴内容（包括文本）
                                if (checkRichTextBoxName != "")
                                {
                                    // The marked text box is looked up again by name, so a box
                                    // that has since been removed gives null and the text becomes
                                    // a new element.
                                    RichTextBox rich = printgrid.FindName(checkRichTextBoxName) as RichTextBox;
                                    // Plain text goes into the marked text box only when that box
                                    // still has focus; otherwise it becomes a new text element on
                                    // the label.
                                    if (rich != null && rich.IsFocused && !res)
                                    {
                                        // A call with both sender and e null is treated as a
                                        // programmatic paste and does nothing while a text box has
                                        // focus. Only a real menu or key action pastes into the
                                        // focused box.
                                        if (e == null && sender == null)
                                        {
                                            return;
                                        }
                                        // RichTextBox.Paste inserts the clipboard content at the
                                        // caret in that box, and the method ends without creating
                                        // an element.
                                        rich.Paste();
                                        return;
                                    }
                                }
                                if (!res)
                                {
                                    string resultRtf = "";
                                    // Windows line breaks become <br/> markers for SetWord. Bare
                                    // "\n" breaks are left as they are.
                                    resultRtf = son.ToString().Replace("\r\n", "<br/>");

                                    // A single trailing line break, now one "<br/>" of 5
                                    // characters, is dropped so the pasted text does not end with
                                    // an empty line. Only one is removed.
                                    if (resultRtf.Length >= 5)
                                    {
                                        // Example: "ab\r\n" becomes "ab<br/>", 7 characters. The
                                        // last 5 are "<br/>", so the text passed on is "ab".
                                        string br = resultRtf.Substring(resultRtf.Length - 5, 5);
                                        if ("<br/>".Equals(br))
                                        {
                                            resultRtf = resultRtf.Remove(resultRtf.Length - 5, 5);
                                        }
                                    }
                                    // Each paste of plain text is offset by a further 5 units per
                                    // paste, so repeated pastes do not stack exactly: the third
                                    // paste after a copy lands at 15,15. The last two arguments
                                    // add 20 and subtract maxContrSize from the same step.
                                    SetWord(resultRtf, "", PasteNum * 5, PasteNum * 5, true, 5 * PasteNum + 20 - maxContrSize, 5 * PasteNum + 20 - maxContrSize);
                                }
                                // This is reached after a new text element is made. The early
                                // returns for pasting into a focused box skip it.
                                isNewWord = false;
                            }

                        }

                    }

                    //粘贴图片
                    if (data.GetDataPresent(System.Windows.DataFormats.FileDrop))
                    {
                        // Only the first file of a multi-file drop is pasted. The type check uses
                        // the text after the last dot, case-insensitively, so "a.PNG" passes and a
                        // name with no dot is checked as a whole.
                        string image = ((Array)data.GetData(System.Windows.DataFormats.FileDrop)).GetValue(0).ToString();
                        // The file type check does not confirm that the file exists. That is left
                        // to SetInsertImage.
                        if (!string.IsNullOrEmpty(image))
                        {
                            // Example: "photo.final.jpg" splits into three parts, and the last,
                            // "jpg", becomes "JPG" and is accepted. A ".jpeg" file is not in the
                            // list and is ignored.
                            string[] last = image.Split('.');
                            string path = last[last.Length - 1];
                            if (path.ToUpper().Equals("BMP") || path.ToUpper().Equals("JPG") || path.ToUpper().Equals("TIF") || path.ToUpper().Equals("PNG"))
                            {
                                // The path goes to SetInsertImage in its insert mode. Unlike text,
                                // the pasted image is not given a PasteNum offset here.
                                SetInsertImage(image, "insert");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The message is prefixed with 数据异常 and a line break, then written by
                    // ExceptionClass. Nothing is shown to the user here.
                    string msg = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
                    ExceptionClass.WriteException(msg);
                }
            }
        }
        #endregion
        #endregion



    }
}
