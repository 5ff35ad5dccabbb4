/*
 * Handles the results of the dialogs that insert or edit images, lines and incrementing text
 * sequences on the print grid that GetPrintGrid returns. Each result handler receives a model
 * through a child window's TransfEvent. It creates or updates a ContentControl registered by name
 * in that grid, marks it selected and records an undo entry through CommandStack. The sequence
 * handlers merge the dialog's DataTable into the shared dtSource, rename its data columns to C1,
 * C2 and so on, keep importDic mapping control names to those column names, and rebind the data
 * grid. The button handlers read checkRichTextBoxName or checkControlName, so the target control
 * must be chosen before the click, and they refuse to open while dsSource holds tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TorveRex;

namespace RenviRo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 图片处理
        /// </summary>
        /// <param name="insertIconModel"></param>
        private void insertIconWindow_TransfEvent(InsertIconModel insertIconModel)
        {
            // This is set before the null check, so the edited flag is raised even when the dialog
            // passes no model.
            Global.isEdit = true;
            if (insertIconModel != null)
            {
                // If the chosen source is not a BitmapSource, bi is null and the new-image branch
                // falls back to a width of Size − 4.
                BitmapSource bi = insertIconModel.ImageBase.Source as BitmapSource;
                Grid grid = GetPrintGrid();
                if (grid != null)
                {
                    //去掉所有选中---多控件选的会
                    GetClearSelect(grid);
                    //修改图片
                    if (insertIconModel.isAgin)
                    {
                        // Edit path: the image is looked up by the name it got when it was added.
                        // If it is not found, nothing changes and no undo entry is recorded.
                        Image imgss = grid.FindName(insertIconModel.ImageName) as Image;
                        if (imgss != null)
                        {
                            // These hold deltas (new minus old) for left, top, width and height,
                            // plus the old angle, which is the form the EditImageProperty undo
                            // entry takes.
                            double Hlength = 0;
                            double Vlength = 0;
                            double Wlength = 0;
                            double Elength = 0;
                            double Rotate = 0;

                            imgss.Source = bi;
                          
                            ContentControl cc4 = imgss.Parent as ContentControl;
                            if (cc4 != null)
                            {
                                // Each delta is taken from the wrapper before its margin and size
                                // are replaced. For example, an old left margin of 10 and a new
                                // Hlength of 25 give 15. The right and bottom margins are kept as
                                // they were, not recomputed as in the add path.
                                Hlength = insertIconModel.Hlength - cc4.Margin.Left;
                                Vlength = insertIconModel.Vlength - cc4.Margin.Top;
                                Wlength = insertIconModel.Wlength - cc4.Width;
                                Elength = insertIconModel.Elength - cc4.Height;
                                cc4.Margin = new Thickness(insertIconModel.Hlength, insertIconModel.Vlength, cc4.Margin.Right, cc4.Margin.Bottom);
                                cc4.Height = insertIconModel.Elength;
                                cc4.Width = insertIconModel.Wlength;
                            }
                            // The old angle must be read before LayoutTransform is replaced below,
                            // otherwise the undo entry would hold the new angle twice.
                            RotateTransform rt2 = imgss.LayoutTransform as RotateTransform;
                            if (rt2 != null)
                            {
                                Rotate = rt2.Angle;
                            }
                            // The two classes are joined with an underscore, for example "3" and
                            // "7" give "3_7".
                            imgss.Tag = insertIconModel.ClassA + "_" + insertIconModel.ClassB;
                            RotateTransform rotateTransform = new RotateTransform(insertIconModel.Rotate);
                            imgss.LayoutTransform = rotateTransform;
                            // The undo entry is recorded after the change and carries the deltas
                            // plus both the old and the new angle.
                            CommandStack.AddUndo(imgss, CommandTypes.EditImageProperty, Hlength, Vlength, Wlength, Elength, Rotate, insertIconModel.Rotate);

                        }

                    }
                    else
                    {
                        // e is the left and right margin in pixels; top and bottom also use 2.
                        int e = 2;
                        double Size = 0;
                        // In horizontal mode the icon is sized to the grid's height, otherwise to
                        // its width.
                        if (isHorizontal)
                        {
                            Size = grid.ActualHeight;
                        }
                        else
                        {
                            Size = grid.ActualWidth;
                        }
                        // This default width is used only when there is no bitmap to take an
                        // aspect ratio from.
                        double width = Size - 4;
                        if (bi != null)
                        {
                            // The scale factor keeps the bitmap's aspect ratio against Size. For
                            // example, Size 200 and a 100×50-pixel bitmap give a factor of 4 and a
                            // width of 400. The height is set to Size − 4 below, so 196.
                            double height2 = Size / bi.PixelHeight;
                            width = height2 * bi.PixelWidth;
                        }
                        // The timestamp is unique only to the second. RegisterName below does not
                        // accept a name that is already registered in the same scope.
                        string ImageName = "icon_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                        string cName = "cc_" + ImageName;
                        ContentControl contentControl = new ContentControl()
                        {
                            Width = width,
                            Height = Size - 4,
                            Name = cName,
                            Margin = new Thickness(e, 2, e, 2),
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                            VerticalAlignment = System.Windows.VerticalAlignment.Top,
                        };
                        // FindResource throws ResourceNotFoundException if the window's resources
                        // lack this key.
                        Style style = (Style)this.FindResource("DesignerItemStyle");
                        contentControl.Style = style;
                        // The preview handler on the wrapper sees the mouse press before the
                        // image's own MouseLeftButtonDown.
                        contentControl.PreviewMouseLeftButtonDown += ContentControl_PreviewMouseLeftButtonDown;

                        // For heat-sensitive printers the computed size is replaced by a fixed
                        // 60×60.
                        if (Global.printerInfoModel.supportHeatSensitive)
                        {
                            contentControl.Height = 60;
                            contentControl.Width = 60;
                        }

                        // This must follow the size override, because it reads the final Width and
                        // Height. With maxContrSize 1000, Left 2 and Width 60, Right becomes −938.
                        // Bottom follows the same formula with Top and Height.
                        contentControl.Margin = new Thickness
                        {
                            Left = contentControl.Margin.Left,
                            Top = contentControl.Margin.Top,
                            Right = (-maxContrSize) + contentControl.Margin.Left + contentControl.Width,
                            Bottom = (-maxContrSize) + contentControl.Margin.Top + contentControl.Height
                        };

                        // Stretch.Fill makes the bitmap follow the wrapper's size exactly, so
                        // resizing the wrapper stretches the picture rather than letterboxing it.
                        Image image3 = new Image();
                        image3.Name = ImageName;
                        image3.Stretch = Stretch.Fill;
                        image3.Source = bi;
                        image3.Tag = insertIconModel.ClassA + "_" + insertIconModel.ClassB;
                        image3.MouseLeftButtonDown += Image_MouseLeftButtonDown;
                        image3.ContextMenu = (ContextMenu)this.FindResource("ContextMenu");
                        contentControl.Content = image3;
                        // The wrapper is added to the grid before any names are registered, and
                        // grid.RegisterName lets grid.FindName find it later by cName.
                        grid.Children.Add(contentControl);
                        grid.RegisterName(cName, contentControl);
                        contentControl.RegisterName(ImageName, image3);
                        //在下面设置可交互属性
                        //图片处置
                        checkControlName = contentControl.Name;
                        // After GetClearSelect this makes the new wrapper the only selected
                        // control.
                        contentControl.SetValue(Selector.IsSelectedProperty, true);
                        SetAlignIsEnabled();//对齐是否可用
                        // The Add undo entry is made only once the control is fully built and in
                        // the grid.
                        CommandStack.AddUndo(contentControl, CommandTypes.Add);//保存撤销对象
                        //每次新添加控件重新设置可拖动
                        SetDrag();
                    }

                }
            }
        }

        private void btn_Scene_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btn_Line_Click(object sender, RoutedEventArgs e)
        {
            // The dialog opens only while a tab is selected. The cast expects the selected item to
            // be a UCTabItemWithClose.
            TabControlWithClose.UCTabItemWithClose tab = (TabControlWithClose.UCTabItemWithClose)tabControl_1.SelectedItem;
            if (tab == null)
                return;
            // The dialog is modal, and its result comes back through TransfEvent to
            // LineWindow_TransfEvent.
            LineWindow sw = new LineWindow();
            sw.Owner = this;
            sw.ShowInTaskbar = false;
            sw.TransfEvent += LineWindow_TransfEvent;
            sw.ShowDialog();
        }

        /// <summary>
        /// 添加线条
        /// </summary>
        /// <param name="lineModel"></param>
        private void LineWindow_TransfEvent(LineModel lineModel)
        {
            if (lineModel != null)
            {
                Global.isEdit = true;
                Grid grid = GetPrintGrid();
                if (grid != null)
                {

                    // The suffix runs to ten-thousandths of a second and is shared by the wrapper,
                    // the inner grid and the line control, so their names match up.
                    string StrcName = DateTime.Now.ToString("yyyyMMddHHmmssffff");
                    // DotLineInterval is taken as millimetres and h is its pixel value. It is
                    // passed to UC_Line, and on heat-sensitive printers it also becomes the
                    // wrapper's height.
                    DPI dpi = new DPI();
                    //高度mm转像素
                    double h = dpi.GetMmToPx(lineModel.DotLineInterval);
                    // When IsAgain is false a new line is added. Otherwise the existing wrapper
                    // named StrControlName is rebuilt, and that path does not clear other
                    // selections.
                    if (!lineModel.IsAgain)
                    {
                        //去掉所有选中---多控件选的会
                        GetClearSelect(grid);

                        string cName2 = "cc_" + ControlNameEnum.line + "_" + StrcName;
                        // A new line starts as a 100×100-pixel wrapper at the grid's top-left
                        // corner.
                        ContentControl contentControl2 = new ContentControl()
                        {
                            Width = 100,
                            Height = 100,
                            Name = cName2,
                            Margin = new Thickness(0, 0, 0, 0),
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                            VerticalAlignment = System.Windows.VerticalAlignment.Top,
                        };
                        Style style2 = (Style)this.FindResource("DesignerItemStyle");
                        contentControl2.Style = style2;
                        contentControl2.PreviewMouseLeftButtonDown += ContentControl_PreviewMouseLeftButtonDown;

                        // On heat-sensitive printers the wrapper becomes 60 wide and h high.
                        if (Global.printerInfoModel.supportHeatSensitive)
                        {
                            contentControl2.Height = h;
                            contentControl2.Width = 60;
                        }
                        // The LineModel rides along in Tag, and the edit path replaces it with the
                        // new model.
                        contentControl2.Tag = lineModel;
                        // This uses the same negative right and bottom margin formula as the icon
                        // path, computed after the final size is known.
                        contentControl2.Margin = new Thickness
                        {
                            Left = contentControl2.Margin.Left,
                            Top = contentControl2.Margin.Top,
                            Right = (-maxContrSize) + contentControl2.Margin.Left + contentControl2.Width,
                            Bottom = (-maxContrSize) + contentControl2.Margin.Top + contentControl2.Height
                        };

                        grid.Children.Add(contentControl2);
                        grid.RegisterName(cName2, contentControl2);

                        //显示控件
                        Grid grid2 = new Grid
                        {
                            Margin = new Thickness(0),
                            Name = "grid_" + ControlNameEnum.line + "_" + StrcName,
                            Background = Brushes.Transparent
                        };

                        // The inner grid holds the UC_Line and carries the context menu and the
                        // preview mouse handler.
                        contentControl2.Content = grid2;
                        grid2.ContextMenu = (ContextMenu)this.FindResource("ContextMenu");
                        //绑定事件修改路径
                        grid2.PreviewMouseLeftButtonDown += GridText_PreviewMouseLeftButtonDown;
                        contentControl2.Content = grid2;

                        contentControl2.RegisterName(grid2.Name, grid2);

                        // LineType "0" gives false and "1" gives true; any other string also
                        // leaves vt false.
                        bool vt = false;
                        if (lineModel.LineType.Equals("0"))
                        {
                            vt = false;
                        }
                        else if (lineModel.LineType.Equals("1"))
                        {
                            vt = true;
                        }
                        // The line control gets the pixel interval, the wrapper's current height
                        // and the vt flag, and stretches to fill the inner grid.
                        UserControlDemo.UC_Line uc_Line = new UserControlDemo.UC_Line(h, contentControl2.Height, vt)
                        {
                            Name = "ucline_" + ControlNameEnum.line + "_" + StrcName,
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                            VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                        };

                        grid2.Children.Add(uc_Line);
                        grid2.RegisterName(uc_Line.Name, uc_Line);


                        //在下面设置可交互属性
                        checkControlName = contentControl2.Name;
                        // Only the new line is selected, because GetClearSelect ran first.
                        contentControl2.SetValue(Selector.IsSelectedProperty, true);
                        SetAlignIsEnabled();//对齐是否可用
                        // The undo entry is recorded after the wrapper, the inner grid and the
                        // line are all in place.
                        CommandStack.AddUndo(contentControl2, CommandTypes.Add);//保存撤销对象
                        //每次新添加控件重新设置可拖动
                        SetDrag();
                    }
                    else
                    {
                        // If no wrapper has that name, the edit does nothing and records no undo
                        // entry.
                        ContentControl cc = grid.FindName(lineModel.StrControlName) as ContentControl;
                        if (cc != null)
                        {
                            // The new model replaces the old one in Tag before anything else
                            // changes.
                            cc.Tag = lineModel;

                            double Hlength = 0;
                            double Vlength = 0;
                            double Wlength = 0;
                            double Elength = 0;
                            double Rotate = 0;

                            // The edit goes ahead only when the wrapper's content is a Grid, as
                            // built by the add path.
                            Grid grid2 = cc.Content as Grid;
                            if (grid2 != null)
                            {
                                // The old angle is read here, before LayoutTransform is replaced,
                                // because the swap rules below compare old and new angles.
                                RotateTransform rt2 = grid2.LayoutTransform as RotateTransform;
                                if (rt2 != null)
                                {
                                    Rotate = rt2.Angle;
                                }
                                // The old line control is removed and a fresh one is built from
                                // the new model rather than updated in place.
                                grid2.Children.Clear();

                                bool vt = false;
                                if (lineModel.LineType.Equals("0"))
                                {
                                    vt = false;
                                }
                                else if (lineModel.LineType.Equals("1"))
                                {
                                    vt = true;
                                }
                                // The line is built with the wrapper's height as it is before the
                                // resize further down.
                                UserControlDemo.UC_Line uc_Line = new UserControlDemo.UC_Line(h, cc.Height, vt)
                                {
                                    Name = "ucline_" + ControlNameEnum.line + "_" + StrcName,
                                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                                    VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                                };

                                grid2.Children.Add(uc_Line);
                                grid2.RegisterName(uc_Line.Name, uc_Line);

                                //显示控件
                                Hlength = (lineModel.Hlength - cc.Margin.Left);
                                // Both position deltas are measured against the old margin, so
                                // they must be taken before the margin is replaced.
                                Vlength = (lineModel.Vlength - cc.Margin.Top);
                                if (isHorizontal)
                                {
                                    cc.Margin = new Thickness(lineModel.Hlength, lineModel.Vlength, cc.Margin.Right, cc.Margin.Bottom);
                                }
                                else
                                {
                                    cc.Margin = new Thickness(lineModel.Hlength, lineModel.Vlength, cc.Margin.Right, cc.Margin.Bottom);
                                }
                                // Size deltas start as the negated old size, and the final size is
                                // added after any swap. For example, an old 100×20 wrapper with
                                // model Wlength 100 and Elength 20, turned from 0 to 90, becomes
                                // 20 wide and 100 high, so the deltas are −80 and +80.
                                Wlength = -cc.Width;
                                Elength = -cc.Height;
                                cc.Height = lineModel.Elength;
                                cc.Width = lineModel.Wlength;
                                RotateTransform rotateTransform = new RotateTransform(lineModel.Rotate);
                                grid2.LayoutTransform = rotateTransform;
                                // Width and height swap only when the angle moves between upright
                                // (0 or 180) and sideways (90 or 270). That makes the wrapper take
                                // the rotated grid's footprint. Any other angle, or no change of
                                // orientation, keeps the model's Wlength × Elength.
                                if (lineModel.Rotate == 0 || lineModel.Rotate == 180)
                                {
                                    if (Rotate == 90 || Rotate == 270)
                                    {
                                        cc.Height = lineModel.Wlength;
                                        cc.Width = lineModel.Elength;
                                    }
                                }
                                else if (lineModel.Rotate == 90 || lineModel.Rotate == 270)
                                {
                                    if (Rotate == 0 || Rotate == 180)
                                    {
                                        cc.Height = lineModel.Wlength;
                                        cc.Width = lineModel.Elength;
                                    }
                                }

                                // 大小的变化量按交换宽高之后的大小计
                                Wlength += cc.Width;
                                Elength += cc.Height;
                                // This undo entry targets the inner grid, whereas the icon edit
                                // targets the Image.
                                CommandStack.AddUndo(grid2, CommandTypes.EditImageProperty, Hlength, Vlength, Wlength, Elength, Rotate, lineModel.Rotate);
                            }
                        }
                    }
                }
            }
        }


        //批量文本
        private void btn_SetText_Click(object sender, RoutedEventArgs e)
        {
            // While import data is loaded (dsSource has any table) the sequence dialog is refused
            // with a message and nothing else happens.
            if (dsSource != null)
            {
                if (dsSource.Tables.Count > 0)
                {
                    System.Windows.MessageBox.Show("批量导入与设置递变数据不能同时并存");
                    return;
                }
            }

            Grid grid = GetPrintGrid();
            if (grid != null)
            {
                // The target is the rich text box named by checkRichTextBoxName; an unknown name
                // makes the click do nothing.
                RichTextBox rtb = grid.FindName(checkRichTextBoxName) as RichTextBox;
                if (rtb != null)//富文本 
                {
                    // Date boxes are recognised by the "rtb_date" substring in their name and
                    // cannot become sequences.
                    if (rtb.Name.Contains("rtb_date"))
                        return;//如果是日期不能执行顺变
                    string strContent = "";
                    // The range covers the whole document, so the text includes the break that
                    // ends its last paragraph.
                    TextRange textRange = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
                    strContent = textRange.Text.ToString();
                    // The trailing "\r\n" is stripped only from texts of at least 3 characters.
                    // For example, "A1\r\n" becomes "A1". A text that is just "\r\n" is left as it
                    // is and then fails the check below.
                    if (strContent.Length >= 3)
                    {
                        string strCode = strContent.Substring(strContent.Length - 2, 2);
                        if (("\r\n").Equals(strCode))//如果存在这个就去好
                        {
                            strContent = strContent.Remove(strContent.Length - 2, 2);
                        }
                    }
                    // The text needs at least one ASCII letter, digit or underscore somewhere.
                    // "No.5" passes, while text made only of Chinese characters or punctuation
                    // gets the message instead.
                    Regex regex = new Regex(@"[a-z0-9A-Z_]+");
                    if (regex.Matches(strContent).Count > 0)
                    {
                        SequenceTextModel sequenceTextModel = new SequenceTextModel()
                        {
                            ControlName = checkRichTextBoxName,
                            SourceText = strContent,
                            IsSet = true,
                        };
                        //设置文本
                        if (rtb.IsReadOnly)
                        {
                            // A read-only box has already been made a sequence (see
                            // SequenceTextWindow_TransfEvent), so the dialog reopens with the
                            // saved start text and growth settings instead of the displayed text.
                            TextPropertyModel textPropertyModel = rtb.Tag as TextPropertyModel;
                            if (textPropertyModel != null)
                            {
                                sequenceTextModel.SelfGrowth = textPropertyModel.SelfGrowth;//自增加量
                                sequenceTextModel.SelfGrowthCount = textPropertyModel.SelfGrowthCount;//自定量增加次数
                                sequenceTextModel.SourceText = textPropertyModel.SourceText;//自增起始数
                            }
                        }
                        // The dialog is modal, and its result arrives through TransfEvent at
                        // SequenceTextWindow_TransfEvent.
                        AutoTextWindow sequenceTextWindow = new AutoTextWindow(sequenceTextModel);
                        sequenceTextWindow.Owner = this;

                        sequenceTextWindow.ShowInTaskbar = false;
                        //窗体传值监听
                        sequenceTextWindow.TransfEvent += SequenceTextWindow_TransfEvent;
                        sequenceTextWindow.ShowDialog();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("请输入带字母或数字的文本");
                    }
                }
            }
        }
        //递增文本
        private void SequenceTextWindow_TransfEvent(SequenceTextModel sequenceTextModel)
        {
            // A null model leaves dtSource, importDic and the controls unchanged.
            if (sequenceTextModel != null)
            {
                //递变文本
                if (importDic == null)
                {
                    // importDic is created on first use. It maps a control name to the dtSource
                    // column that holds its values.
                    importDic = new Dictionary<string, string>();
                }
                // A control's first entry maps to its own name; the column renaming loop below
                // later rewrites that value to "Cn".
                if (!importDic.ContainsKey(sequenceTextModel.ControlName))
                {
                    importDic.Add(sequenceTextModel.ControlName, sequenceTextModel.ControlName);
                }
                Grid grid = GetPrintGrid();
                RichTextBox rtb = grid.FindName(sequenceTextModel.ControlName) as RichTextBox;
                DataTable newDt;
                if (rtb != null)
                {
                    // Boxes whose names contain "tabMainGrid" keep their context menu, while
                    // others switch to ContextMenu2.
                    if (!rtb.Name.Contains("tabMainGrid"))
                    {
                        ContextMenu contextMenu2 = (ContextMenu)this.FindResource("ContextMenu2");
                        rtb.ContextMenu = contextMenu2;
                    }
                    // The chosen start text and growth settings are saved in the box's Tag, which
                    // btn_SetText_Click reads back when the box is read-only.
                    TextPropertyModel textPropertyModel = rtb.Tag as TextPropertyModel;
                    if (textPropertyModel != null)
                    {
                        textPropertyModel.SourceText = sequenceTextModel.SourceText;
                        textPropertyModel.SelfGrowth = sequenceTextModel.SelfGrowth;
                        textPropertyModel.SelfGrowthCount = sequenceTextModel.SelfGrowthCount;
                    }
                    rtb.Tag = textPropertyModel;
                    // Read-only status is what marks the box as a sequence for the button
                    // handlers.
                    rtb.IsReadOnly = true;//自定义文本删除后为失效
                }
                // newDt will hold a copy of dtSource as it was before the merge, for undo. It
                // stays null when this is the first table.
                newDt = null;
                // For the first sequence, the dialog's table becomes dtSource as it is and the
                // merge is skipped.
                if (dtSource == null)
                {
                    newDt = null;
                    dtSource = sequenceTextModel.DtSource;
                }
                else
                {
                    // The dialog's table is copied, and the pre-merge dtSource is copied into
                    // newDt, so the changes below touch neither.
                    DataTable newDt2 = sequenceTextModel.DtSource.Copy();
                    newDt = dtSource.Copy();
                    string str_new_column_name = "";
                    // The column is looked up by checkRichTextBoxName, which btn_SetText_Click
                    // also put into ControlName. For a box that already had a sequence this yields
                    // its current "Cn" column, which is then dropped and rebuilt. For a new box
                    // the value is its own name, which is not yet a column.
                    if (importDic.ContainsKey(checkRichTextBoxName))
                    {
                        str_new_column_name = importDic[checkRichTextBoxName];
                    }
                    //如果存在
                    if (dtSource.Columns.Contains(str_new_column_name))
                    {
                        dtSource.Columns.Remove(str_new_column_name);
                    }
                    // The new values go into a column named after the box and appended at the end;
                    // the renaming loop gives it its "Cn" name.
                    dtSource.Columns.Add(checkRichTextBoxName);
                    //赋值
                    if (dtSource.Rows.Count >= newDt2.Rows.Count)//原行数大于等于导入行数
                    {
                        for (int i = 0; i < newDt2.Rows.Count; i++)
                        {
                            dtSource.Rows[i][checkRichTextBoxName] = newDt2.Rows[i][1].ToString();
                        }
                    }
                    else if (dtSource.Rows.Count < newDt2.Rows.Count)//原行数小于导入行数 
                    {
                        // When the dialog's table is longer, existing rows are filled first and
                        // then the remainder is appended.
                        for (int i = 0; i < dtSource.Rows.Count; i++)
                        {
                            dtSource.Rows[i][checkRichTextBoxName] = newDt2.Rows[i][1].ToString();
                        }
                        for (int i = dtSource.Rows.Count; i < newDt2.Rows.Count; i++)
                        {
                            // Each appended row takes column 0 from the dialog's table, and its
                            // other earlier columns stay empty.
                            DataRow row = dtSource.NewRow();
                            row[0] = newDt2.Rows[i][0];
                            row[checkRichTextBoxName] = newDt2.Rows[i][checkRichTextBoxName];
                            dtSource.Rows.Add(row.ItemArray);
                        }
                    }
                    //删除空数据
                    List<DataRow> drList2 = new List<DataRow>();
                    // A row counts as empty when every column from index 1 on is blank after
                    // trimming; column 0 is ignored. DBNull prints as "", so missing cells count
                    // as blank. For example, ["1", "", " "] is removed and ["1", "", "A"] is kept.
                    for (int k = 0; k < dtSource.Rows.Count; k++)
                    {
                        bool isSort = true;
                        for (int j = 1; j < dtSource.Columns.Count; j++)
                        {
                            if (dtSource.Rows[k][j].ToString().Trim() != "")
                            {
                                isSort = false;//数据不为空不差入排序
                            }
                        }
                        // Rows are collected first and removed after the scan, so the index loop
                        // is not disturbed.
                        if (isSort)
                        {
                            drList2.Add(dtSource.Rows[k]);
                        }
                    }
                    //把不能排序的数据删除
                    for (int j = 0; j < drList2.Count; j++)
                    {
                        dtSource.Rows.Remove(drList2[j]);
                    }
                }
                //设置自定义列名
                for (int i = 1; i < dtSource.Columns.Count; i++)
                {
                    // Every data column is renamed to "C" plus its index, and importDic values are
                    // rewritten to follow. Example: columns [X, C2, rtb1] with importDic {rtb1:
                    // C1, rtb2: C2}. At i=1, "C2" is found under rtb2, which becomes C1. At i=2,
                    // "rtb1" is not a value and "C2" is now free, so rtb1 maps to C2. The result
                    // is rtb1→C2 and rtb2→C1.
                    string old_cloum_name = "C" + i;
                    //原来列是否被赋值过名字
                    if (importDic.ContainsValue(dtSource.Columns[i].ColumnName))
                    {
                        // This finds the control whose mapping names this column and points it to
                        // the column's new index.
                        string key = importDic.FirstOrDefault(q => q.Value.Equals(dtSource.Columns[i].ColumnName)).Key;
                        importDic[key] = "C" + i;
                    }
                    // If no control maps to the new name yet, the column's current name is taken
                    // as the control name. That is the case for a column just added under a box's
                    // name.
                    if (!importDic.ContainsValue(old_cloum_name))
                    {
                        importDic[dtSource.Columns[i].ColumnName] = "C" + i;
                    }
                    dtSource.Columns[i].ColumnName = "C" + i;
                }
                // The data grid is rebound to the merged table. Then txt_CheckTab, cb_CheckSheet,
                // btn_Bind and btn_Find are hidden.
                SetDataGridBinding(dtSource);
                txt_CheckTab.Visibility = System.Windows.Visibility.Collapsed;
                cb_CheckSheet.Visibility = System.Windows.Visibility.Collapsed;
                btn_Bind.Visibility = System.Windows.Visibility.Collapsed;
                btn_Find.Visibility = System.Windows.Visibility.Collapsed;

                // importExcelColumn is the "Cn" column the box maps to after the renaming.
                string importExcelColumn = "";
                if (importDic != null)
                {
                    if (importDic.ContainsKey(rtb.Name))
                    {
                        importExcelColumn = importDic[rtb.Name];
                    }
                }
                // The undo entry gets the table before the merge (null for the first one), the
                // table after it, the box name and its column.
                CommandStack.AddSerializeUndo(rtb, CommandTypes.AddSerialize, newDt, dtSource, rtb.Name, importExcelColumn);
            }
        }

        //批量文本
        private void btn_SetAutoText_Click(object sender, RoutedEventArgs e)
        {
            // Same rule as btn_SetText_Click: no sequence while dsSource holds any table.
            if (dsSource != null)
            {
                if (dsSource.Tables.Count > 0)
                {
                    System.Windows.MessageBox.Show("批量导入与设置递变数据不能同时并存");
                    return;
                }
            }

            Grid grid = GetPrintGrid();
            if (grid != null)
            {
                // The selected wrapper is found by checkControlName. Names containing "dp" lead to
                // the text path, and names containing "cc_bar" lead to the barcode path.
                ContentControl contentControl = grid.FindName(checkControlName) as ContentControl;
                if (contentControl != null)
                {
                    if (contentControl.Name.Contains("dp"))
                    {
                        Grid grid2 = contentControl.Content as Grid;
                        if (grid2 != null)
                        {
                            // Only the first child of the wrapper's inner grid is checked for a
                            // rich text box.
                            RichTextBox rtb = grid2.Children[0] as RichTextBox;
                            if (rtb != null)//富文本 
                            {
                                if (rtb.Name.Contains("rtb_date"))
                                    return;//如果是日期不能执行顺变
                                // checkRichTextBoxName is set here, so the merge in
                                // AutoTextWindow_TransfEvent uses this box's name for its column.
                                checkRichTextBoxName = rtb.Name;
                                string strContent = "";
                                TextRange textRange = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
                                strContent = textRange.Text.ToString();

                                // The same trailing-break trimming and letter-or-digit check as
                                // btn_SetText_Click apply here.
                                if (strContent.Length >= 3)
                                {
                                    string strCode = strContent.Substring(strContent.Length - 2, 2);
                                    if (("\r\n").Equals(strCode))//如果存在这个就去好
                                    {
                                        strContent = strContent.Remove(strContent.Length - 2, 2);
                                    }
                                }
                                Regex regex = new Regex(@"[a-z0-9A-Z_]+");
                                if (regex.Matches(strContent).Count > 0)
                                {
                                    SequenceTextModel sequenceTextModel = new SequenceTextModel()
                                    {
                                        ControlName = checkRichTextBoxName,
                                        SourceText = strContent,
                                        IsSet = true,
                                    };
                                    //设置文本
                                    if (rtb.IsReadOnly)
                                    {
                                        // A box that is already a sequence reopens the dialog with
                                        // its saved start text and growth settings.
                                        TextPropertyModel textPropertyModel = rtb.Tag as TextPropertyModel;
                                        if (textPropertyModel != null)
                                        {
                                            sequenceTextModel.SelfGrowth = textPropertyModel.SelfGrowth;//自增加量
                                            sequenceTextModel.SelfGrowthCount = textPropertyModel.SelfGrowthCount;//自定量增加次数
                                            sequenceTextModel.SourceText = textPropertyModel.SourceText;//自增起始数
                                        }
                                    }
                                    AutoTextWindow sequenceTextWindow = new AutoTextWindow(sequenceTextModel);
                                    sequenceTextWindow.Owner = this;

                                    sequenceTextWindow.ShowInTaskbar = false;
                                    //窗体传值监听
                                    sequenceTextWindow.TransfEvent += AutoTextWindow_TransfEvent;
                                    // Unlike btn_SetText_Click, this dialog reports to
                                    // AutoTextWindow_TransfEvent, which also handles barcodes.
                                    sequenceTextWindow.ShowDialog();
                                }
                                else
                                {
                                    System.Windows.MessageBox.Show("请输入带字母或数字的文本");
                                }
                            }
                        }
                    }
                    else if (contentControl != null && contentControl.Name.Contains("cc_bar"))
                    {
                        // The barcode path reads its text from the BarCodeModel in Tag; any other
                        // Tag makes the click do nothing.
                        BarCodeModel bcm = contentControl.Tag as BarCodeModel;
                        if (bcm != null)
                        {
                            Regex regex = new Regex(@"[a-z0-9A-Z_]+");
                            if (regex.Matches(bcm.Content).Count > 0)
                            {
                                // ControlName is the wrapper's "cc_bar" name. A stored growth or
                                // count of 0 is shown as 1.
                                SequenceTextModel sequenceTextModel = new SequenceTextModel()
                                {
                                    ControlName = checkControlName,
                                    SourceText = bcm.Content,
                                    IsSet = true,
                                    SelfGrowth = bcm.SelfGrowth == 0 ? 1 : bcm.SelfGrowth,
                                    SelfGrowthCount = bcm.SelfGrowthCount == 0 ? 1 : bcm.SelfGrowthCount,
                                };

                                //设置文本
                                AutoTextWindow sequenceTextWindow = new AutoTextWindow(sequenceTextModel);
                                sequenceTextWindow.Owner = this;
                                sequenceTextWindow.ShowInTaskbar = false;
                                //窗体传值监听
                                sequenceTextWindow.TransfEvent += AutoTextWindow_TransfEvent;
                                sequenceTextWindow.ShowDialog();
                            }
                            else
                            {
                                System.Windows.MessageBox.Show("请输入带字母或数字的文本");
                            }


                        }
                    }
                }
            }
        }
        //批量文本 递增
        private void AutoTextWindow_TransfEvent(SequenceTextModel sequenceTextModel)
        {
            // A null model leaves all state unchanged.
            if (sequenceTextModel != null)
            {
                //递变文本
                if (importDic == null)
                {
                    importDic = new Dictionary<string, string>();
                }
                // Keys store "cc_bar" replaced by "bar", so "cc_bar_123" is stored as "bar_123".
                // Names without "cc_bar" pass through unchanged.
                if (!importDic.ContainsKey(sequenceTextModel.ControlName.Replace("cc_bar", "bar")))
                {
                    importDic.Add(sequenceTextModel.ControlName.Replace("cc_bar", "bar"), sequenceTextModel.ControlName.Replace("cc_bar", "bar"));
                }
                Grid grid = GetPrintGrid();
                // If the name belongs to a rich text box, that box gets the same treatment as in
                // SequenceTextWindow_TransfEvent; otherwise the name is tried as a barcode
                // wrapper.
                RichTextBox rtb = grid.FindName(sequenceTextModel.ControlName) as RichTextBox;
                DataTable newDt;
                if (rtb != null)
                {
                    // Boxes whose names contain "tabMainGrid" keep their context menu, while
                    // others switch to ContextMenu2.
                    if (!rtb.Name.Contains("tabMainGrid"))
                    {
                        ContextMenu contextMenu2 = (ContextMenu)this.FindResource("ContextMenu2");
                        rtb.ContextMenu = contextMenu2;
                    }
                    // The box's Tag keeps the new start text and growth settings for the next time
                    // the dialog opens.
                    TextPropertyModel textPropertyModel = rtb.Tag as TextPropertyModel;
                    if (textPropertyModel != null)
                    {
                        textPropertyModel.SourceText = sequenceTextModel.SourceText;
                        textPropertyModel.SelfGrowth = sequenceTextModel.SelfGrowth;
                        textPropertyModel.SelfGrowthCount = sequenceTextModel.SelfGrowthCount;
                    }
                    rtb.Tag = textPropertyModel;
                    // Read-only status marks the box as a sequence for the button handlers.
                    rtb.IsReadOnly = true;//自定义文本删除后为失效
                }
                else
                {
                    ContentControl contentControl = grid.FindName(sequenceTextModel.ControlName) as ContentControl;
                    // A barcode wrapper stores the growth settings in its BarCodeModel, which
                    // btn_SetAutoText_Click reads back.
                    if (contentControl != null && contentControl.Name.Contains("bar"))
                    {
                        BarCodeModel bcm = contentControl.Tag as BarCodeModel;
                        bcm.SelfGrowth = sequenceTextModel.SelfGrowth;
                        bcm.SelfGrowthCount = sequenceTextModel.SelfGrowthCount;
                        contentControl.Tag = bcm;

                        // Each TextBlock and Image directly inside the inner grid switches to
                        // ContextMenu2.
                        Grid grid2 = contentControl.Content as Grid;
                        if (grid2 != null)
                        {
                            foreach (object xx in grid2.Children)
                            {
                                if (xx is TextBlock)
                                {
                                    TextBlock f1 = xx as TextBlock;
                                    ContextMenu contextMenu2 = (ContextMenu)this.FindResource("ContextMenu2");
                                    f1.ContextMenu = contextMenu2;
                                }
                                if (xx is Image)
                                {
                                    Image f1 = xx as Image;
                                    ContextMenu contextMenu2 = (ContextMenu)this.FindResource("ContextMenu2");
                                    f1.ContextMenu = contextMenu2;
                                }
                            }
                        }
                    }
                    // checkRichTextBoxName becomes the "bar" form of the name, so the merge below
                    // works on a column keyed by the barcode.
                    checkRichTextBoxName = sequenceTextModel.ControlName.Replace("cc_bar", "bar");
                }
                // newDt will hold the pre-merge copy of dtSource for undo, and stays null on the
                // first table.
                newDt = null;
                if (dtSource == null)
                {
                    newDt = null;
                    // For the first sequence, the dialog's table becomes dtSource unchanged.
                    dtSource = sequenceTextModel.DtSource;
                }
                else
                {
                    // The merge below matches SequenceTextWindow_TransfEvent: drop the control's
                    // old column, append one under its name and fill it from column 1 of the
                    // dialog's table.
                    DataTable newDt2 = sequenceTextModel.DtSource.Copy();
                    newDt = dtSource.Copy();
                    string str_new_column_name = "";
                    if (importDic.ContainsKey(checkRichTextBoxName))
                    {
                        str_new_column_name = importDic[checkRichTextBoxName];
                    }
                    //如果存在
                    if (dtSource.Columns.Contains(str_new_column_name))
                    {
                        dtSource.Columns.Remove(str_new_column_name);
                    }
                    dtSource.Columns.Add(checkRichTextBoxName);
                    //赋值
                    if (dtSource.Rows.Count >= newDt2.Rows.Count)//原行数大于等于导入行数
                    {
                        for (int i = 0; i < newDt2.Rows.Count; i++)
                        {
                            dtSource.Rows[i][checkRichTextBoxName] = newDt2.Rows[i][1].ToString();
                        }
                    }
                    else if (dtSource.Rows.Count < newDt2.Rows.Count)//原行数小于导入行数 
                    {
                        for (int i = 0; i < dtSource.Rows.Count; i++)
                        {
                            dtSource.Rows[i][checkRichTextBoxName] = newDt2.Rows[i][1].ToString();
                        }
                        for (int i = dtSource.Rows.Count; i < newDt2.Rows.Count; i++)
                        {
                            DataRow row = dtSource.NewRow();
                            row[0] = newDt2.Rows[i][0];
                            row[checkRichTextBoxName] = newDt2.Rows[i][checkRichTextBoxName];
                            dtSource.Rows.Add(row.ItemArray);
                        }
                    }
                    //删除空数据
                    List<DataRow> drList2 = new List<DataRow>();
                    // Rows whose columns from index 1 on are all blank are collected, then removed
                    // after the scan.
                    for (int k = 0; k < dtSource.Rows.Count; k++)
                    {
                        bool isSort = true;
                        for (int j = 1; j < dtSource.Columns.Count; j++)
                        {
                            if (dtSource.Rows[k][j].ToString().Trim() != "")
                            {
                                isSort = false;//数据不为空不差入排序
                            }
                        }
                        if (isSort)
                        {
                            drList2.Add(dtSource.Rows[k]);
                        }
                    }
                    //把不能排序的数据删除
                    for (int j = 0; j < drList2.Count; j++)
                    {
                        dtSource.Rows.Remove(drList2[j]);
                    }
                }
                //设置自定义列名
                for (int i = 1; i < dtSource.Columns.Count; i++)
                {
                    string old_cloum_name = "C" + i;
                    //原来列是否被赋值过名字
                    if (importDic.ContainsValue(dtSource.Columns[i].ColumnName.Replace("cc_bar", "bar")))
                    {
                        string key = importDic.FirstOrDefault(q => q.Value.Equals(dtSource.Columns[i].ColumnName.Replace("cc_bar", "bar"))).Key;
                        importDic[key] = "C" + i;
                    }
                    // If nothing maps to "Ci" yet, the column's current name in "bar" form becomes
                    // the control's key.
                    if (!importDic.ContainsValue(old_cloum_name))
                    {
                        importDic[dtSource.Columns[i].ColumnName.Replace("cc_bar", "bar")] = "C" + i;
                    }
                    // All data columns end up named "C" plus their index.
                    dtSource.Columns[i].ColumnName = "C" + i;
                }
                // The data grid is rebound to the merged table and the same four controls are
                // hidden.
                SetDataGridBinding(dtSource);
                txt_CheckTab.Visibility = System.Windows.Visibility.Collapsed;
                cb_CheckSheet.Visibility = System.Windows.Visibility.Collapsed;
                btn_Bind.Visibility = System.Windows.Visibility.Collapsed;
                btn_Find.Visibility = System.Windows.Visibility.Collapsed;

                string importExcelColumn = "";
                if (importDic != null)
                {
                    // For a text box the column is looked up by its name, and for a barcode by the
                    // "bar" name set above.
                    if (rtb != null)
                    {
                        if (importDic.ContainsKey(rtb.Name))
                        {
                            importExcelColumn = importDic[rtb.Name];
                        }
                    }
                    else
                    {
                        if (importDic.ContainsKey(checkRichTextBoxName))
                        {
                            importExcelColumn = importDic[checkRichTextBoxName];
                        }
                    }
                }
                // Only a text-box target gets an undo entry; for a barcode target the merged table
                // and importDic changes stand without one.
                if (rtb != null)
                {
                    CommandStack.AddSerializeUndo(rtb, CommandTypes.AddSerialize, newDt, dtSource, rtb.Name, importExcelColumn);
                }
            }
        }
    }
}
