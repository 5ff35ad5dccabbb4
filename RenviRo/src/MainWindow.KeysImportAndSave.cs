/*
 * Handles panel lookup, keyboard shortcuts, the update check, text insertion, data import and
 * binding, saving, and rebuilding elements from saved JSON. Element operations go through
 * GetPrintGrid, which walks the selected tab's visual tree by position and returns null without a
 * layout tab. Imported tables live in dsSource and dtSource, and importDic maps element names to
 * column names; selecting a row pushes its values into the mapped elements. Saving turns the print
 * grid's children into millimetre-based JSON and writes it encoded; opening calls the insert
 * routines, which leave the new element's name in checkControlName, then SetElementPlace sizes,
 * positions and rotates it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Newtonsoft.Json.Linq;
using RenviRo.Tools;
using RenviRo.UserControlDemo;
using TabControlWithClose;
using TorveRex;

namespace RenviRo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑：标签面板、保存与打开、数据行
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 标签面板
        /// <summary>
        /// 当前布局选项卡的纸张预览面板(UC_AddLable > Grid > ScrollViewer > Grid > printP > printPreview)，没有选项卡时为 null
        /// </summary>
        private Grid GetPrintPreviewGrid()
        {
            // Returns null when no tab is selected or the tab does not host a UC_AddLable; beyond
            // that the casts assume the fixed layout in the summary.
            UCTabItemWithClose tabItem = tabControl_1.SelectedItem as UCTabItemWithClose;
            UC_AddLable addLable = tabItem == null ? null : tabItem.Content as UC_AddLable;
            if (addLable == null)
            {
                return null;
            }
            // Children are taken by index: the root Grid's first child, then the ScrollViewer that
            // is its first child, so reordering them in the XAML changes what is found.
            Grid gridPanel = (addLable.Content as Grid).Children[0] as Grid;
            Grid gridContent = (gridPanel.Children[0] as ScrollViewer).Content as Grid;
            // Picks the first Grid among the scroll content's children, then that Grid's first
            // Grid child; either one missing gives null.
            Grid gridP = gridContent.Children.OfType<Grid>().FirstOrDefault();
            return gridP == null ? null : gridP.Children.OfType<Grid>().FirstOrDefault();
        }

        /// <summary>
        /// 当前布局选项卡的打印面板(printPreview > gridRec > 打印Grid)，没有选项卡时为 null
        /// </summary>
        private Grid GetPrintGrid()
        {
            Grid preview = GetPrintPreviewGrid();
            // Null from the preview lookup passes through, so callers need only one check on the
            // result.
            Grid gridRec = preview == null ? null : preview.Children.OfType<Grid>().FirstOrDefault();
            return gridRec == null ? null : gridRec.Children.OfType<Grid>().FirstOrDefault();
        }

        /// <summary>
        /// 标尺：两个 WindowsFormsHost 第一次加载时放入 setRulerControl 生成的标尺
        /// </summary>
        private void wfh_Ruler_Loaded(object sender, RoutedEventArgs e)
        {
            // Both hosts raise Loaded, and Loaded can repeat when they re-enter the tree; testing
            // rulerControl1 alone makes the rulers be built and attached once.
            if (rulerControl1 == null)
            {
                setRulerControl();
                wfh_RulerH.Child = rulerControl1;
                wfh_RulerV.Child = rulerControl2;
            }
        }

        /// <summary>
        /// 标尺(WindowsFormsHost)画在 WPF 内容之上：新建标签面板显示时隐藏
        /// </summary>
        private void grid_newLabel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Visibility rulerVisibility = grid_newLabel.IsVisible ? Visibility.Collapsed : Visibility.Visible;
            wfh_RulerH.Visibility = rulerVisibility;
            wfh_RulerV.Visibility = rulerVisibility;
        }
        #endregion

        #region 按键
        /// <summary>
        /// Shift 按住时表格单元格按范围选择；Ctrl+C / Ctrl+X / Ctrl+V 和 Del 走复制、剪切、粘贴、删除的键盘路径
        /// (文本框里选了文字时复制、剪切留给文本框，否则按键标记为已处理)
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 输入框(字号、长度等)里的按键留给输入框
            if (e.OriginalSource is TextBox)
            {
                return;
            }
            // isShift is set here and cleared in Window_PreviewKeyUp; the TextBox check above can
            // skip the press, but the release still clears it.
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                isShift = true;
            }
            else if (e.Key == Key.Delete)
            {
                // Delete is not marked handled, so after the element handler runs, the focused
                // control, such as a RichTextBox being edited, still receives the key.
                btn_Delete_Click(null, null);
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && (e.Key == Key.C || e.Key == Key.X || e.Key == Key.V))
            {
                // 文本框里选了文字时复制、剪切的是文字，由文本框自己处理
                RichTextBox focusedText = e.OriginalSource as RichTextBox;
                // Only copy and cut defer to the text box, and only when its selection has
                // non-whitespace text; paste always goes to cm_Paste_Click.
                if (e.Key != Key.V && focusedText != null && !string.IsNullOrWhiteSpace(focusedText.Selection.Text))
                {
                    return;
                }
                // isKeyboard stays true just while the shared click handlers run, so they can tell
                // a shortcut from a button or menu click; it is cleared right after.
                isKeyboard = true;
                if (e.Key == Key.C)
                {
                    // Copy gets null arguments like the Delete path, while cut and paste receive
                    // the real sender and key event.
                    btn_Copy_Click(null, null);
                }
                else if (e.Key == Key.X)
                {
                    btn_Cut_Click(sender, e);
                }
                else
                {
                    // 剪贴板上是元素时粘贴元素；是文字时粘贴进获得焦点的文本框，否则成为新文本
                    cm_Paste_Click(sender, e);
                }
                isKeyboard = false;
                // 已复制、剪切、粘贴过，文本框自己的复制、剪切、粘贴不再执行
                e.Handled = true;
            }
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                isShift = false;
            }
        }
        #endregion

        #region 版本更新
        /// <summary>
        /// 主窗口显示后检查新版本：有更新时询问，确定后启动更新程序(Update.exe 下载地址 是否强制 新版本号)并退出
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // ContentRendered comes after the first render, so the window is already visible while
            // GetAppInfo runs on the UI thread; a null result or IsUpdate false skips the prompt.
            AppInfoModel appInfo = new ObmetiaBackstageSelectHelper().GetAppInfo();
            if (appInfo != null && appInfo.IsUpdate)
            {
                UpdateWindow updateWindow = new UpdateWindow(appInfo) { Owner = this, ShowInTaskbar = false };
                updateWindow.TransfEvent += isUpdate =>
                {
                    // Only a true answer from UpdateWindow launches the updater; false just lets
                    // the dialog close.
                    if (isUpdate)
                    {
                        // The URL is quoted so it stays one argument even with spaces; IsForce and
                        // NewVersion follow unquoted, and the application shuts down right after
                        // starting the updater.
                        System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "Update.exe", string.Format("\"{0}\" {1} {2}", appInfo.Url, appInfo.IsForce, appInfo.NewVersion));
                        Application.Current.Shutdown();
                    }
                };
                updateWindow.ShowDialog();
            }
        }
        #endregion

        #region 文本框
        /// <summary>
        /// 插入文本：在标签左上角插入一个空文本框(同打开文件的文本)，获得焦点后直接输入；
        /// 非热敏的文本随输入变宽，热敏的文本宽同标签
        /// </summary>
        private void btn_InsertText_Click(object sender, RoutedEventArgs e)
        {
            // Without a layout tab there is no print grid to add to, so nothing happens.
            Grid printGrid = GetPrintGrid();
            if (printGrid == null)
            {
                return;
            }
            GetClearSelect(printGrid);
            JsonDemoModel model = new JsonDemoModel { TextContent = "", FontSize = Convert.ToDouble(cb_FontSize.Text), FontName = cb_FontFamily.SelectedValue.ToString(), Left = dBlankPX + 15, Top = PaperMargin + 10, Rotate = isHorizontal ? 0 : 90 };
            // For example a 400 px grid gives a 370 px text on a heat-sensitive printer, while
            // other printers get 0.
            model.Width = Global.printerInfoModel.supportHeatSensitive ? printGrid.ActualWidth - 30 : 0;
            SetWord(model, "text", false, PaperMargin);
            // 新文本即当前选中的文本
            ContentControl text = printGrid.Children.OfType<ContentControl>().Last();
            // Last() takes SetWord's new element only if it was appended after every other
            // ContentControl; its Grid content must hold a RichTextBox or First() throws.
            Selector.SetIsSelected(text, true);
            checkControlName = text.Name;
            checkRichTextBoxName = ((Grid)text.Content).Children.OfType<RichTextBox>().First().Name;
            // isNewWord is consumed by Rtb_Loaded, which focuses the new box once and clears the
            // flag.
            isNewWord = true;
            Global.isEdit = true;
        }

        /// <summary>
        /// 点击文本框：记为当前文本框，DockPanel 中的文本框同时选中其面板
        /// </summary>
        private void Rtb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RichTextBox richTextBox = sender as RichTextBox;
            if (richTextBox != null)
            {
                // checkRichTextBoxName and rtbLastText are shared with the rest of MainWindow;
                // both are refreshed on every click, before selection and alignment state change.
                checkRichTextBoxName = richTextBox.Name;
                rtbLastText = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Text;
                if (richTextBox.Parent is DockPanel)
                {
                    // Passes the DockPanel as sender so its handler selects the panel rather than
                    // the text box, with the same mouse event.
                    GridWords_MouseLeftButtonDown(richTextBox.Parent, e);
                }
                SetAlignIsEnabled();
            }
        }

        /// <summary>
        /// 文本框加载后记录原文；新插入的文本框获得焦点以便直接输入
        /// </summary>
        private void Rtb_Loaded(object sender, RoutedEventArgs e)
        {
            RichTextBox richTextBox = sender as RichTextBox;
            if (richTextBox != null)
            {
                rtbLastText = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Text;
                // Only the first text box loaded after btn_InsertText_Click takes focus; later
                // loads just refresh rtbLastText.
                if (isNewWord)
                {
                    isNewWord = false;
                    richTextBox.Focus();
                }
            }
        }

        /// <summary>
        /// 点击直线、形状、日期的内容：记下其中的文本框，双击打开属性窗口
        /// </summary>
        private void GridText_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid grid = sender as Grid;
            if (grid != null)
            {
                // Only the first RichTextBox in the grid is recorded; a grid with none leaves the
                // previous name in place.
                RichTextBox richTextBox = grid.Children.OfType<RichTextBox>().FirstOrDefault();
                if (richTextBox != null)
                {
                    checkRichTextBoxName = richTextBox.Name;
                }
                // Double-click opens properties only when the grid has a context menu; grids
                // without one ignore it.
                if (e.ClickCount == 2 && grid.ContextMenu != null)
                {
                    // The menu was never opened, so PlacementTarget is pointed at this grid before
                    // the property handler runs; First throws if no item is named cm_Property.
                    grid.ContextMenu.PlacementTarget = grid;
                    MenuItem property = grid.ContextMenu.Items.OfType<MenuItem>().First(m => m.Name == "cm_Property");
                    cm_Property_Click(property, new RoutedEventArgs(MenuItem.ClickEvent, property));
                }
            }
        }

        /// <summary>
        /// 文本属性窗口返回：按新位置和角度放置文本
        /// </summary>
        private void TextWindow_TransfEvent(TextModel textModel)
        {
            Grid printGrid = GetPrintGrid();
            // A null model, a missing print grid or a name that no longer resolves to a
            // RichTextBox makes the whole update a no-op.
            RichTextBox richTextBox = textModel == null || printGrid == null ? null : printGrid.FindName(textModel.ControlName) as RichTextBox;
            if (richTextBox != null)
            {
                Global.isEdit = true;
                // 文本在 ContentControl > Grid 或 DockPanel 中，外边距 5
                FrameworkElement container = richTextBox.Parent is Grid ? (FrameworkElement)((Grid)richTextBox.Parent).Parent : (FrameworkElement)richTextBox.Parent;
                // The undo deltas are new minus old container margins, with the same 5 px offset
                // used for the margin: Hlength 50 over an old left margin of 30 gives distanceH 15
                // and a new left of 45.
                double distanceH = textModel.Hlength - 5 - container.Margin.Left;
                double distanceV = textModel.Vlength - 5 - container.Margin.Top;
                container.Margin = new Thickness(textModel.Hlength - 5, textModel.Vlength - 5, container.Margin.Right, container.Margin.Bottom);
                RotateTransform rotate = richTextBox.LayoutTransform as RotateTransform;
                // A missing or non-rotate layout transform counts as 0 degrees for the undo entry.
                double preRotate = rotate != null ? rotate.Angle : 0;
                richTextBox.LayoutTransform = new RotateTransform(textModel.Rotate);
                // Margins and rotation change before the undo entry is pushed, so the entry
                // carries deltas and both angles that are already applied.
                CommandStack.AddUndo(richTextBox, CommandTypes.EditRtbProperty, distanceH, distanceV, preRotate, textModel.Rotate, false);
            }
        }
        #endregion

        #region 数据表
        /// <summary>
        /// 显示导入的数据表，选中第一行
        /// </summary>
        private void SetDataGridBinding(DataTable dt)
        {
            // Clearing ItemsSource first makes the grid rebuild its rows and columns even when the
            // same view is assigned again.
            dataGrid1.ItemsSource = null;
            dataGrid1.ItemsSource = dt.DefaultView;
            // LayoutRoot is narrowed to one row while the data table and its splitter gs_2 are
            // shown.
            Grid.SetRowSpan(LayoutRoot, 1);
            grid_Table.Visibility = Visibility.Visible;
            gs_2.Visibility = Visibility.Visible;
            // An empty table gets no selection, so no bound element is updated.
            if (dt.Rows.Count > 0)
            {
                dataGrid1.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 选中数据行：绑定的控件显示该行对应列的值
        /// </summary>
        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = dataGrid1.SelectedIndex;
            Grid printGrid = GetPrintGrid();
            // The arguments are not used, so code can call this with nulls to refresh bound
            // elements; out-of-range indexes and a missing grid or table stop here.
            if (dtSource == null || index < 0 || index >= dtSource.Rows.Count || printGrid == null)
            {
                return;
            }
            dgSelectIndex = index;
            SetRowBtnEnabled(index);
            if (importDic != null)
            {
                // Iterates a copy of the bindings, so entries changed while elements are rebuilt
                // do not break enumeration.
                foreach (KeyValuePair<string, string> bind in importDic.ToList())
                {
                    FrameworkElement element = printGrid.FindName(bind.Key) as FrameworkElement;
                    // Bindings whose element was deleted or whose column is absent in the current
                    // sheet are skipped silently.
                    if (element != null && dtSource.Columns.Contains(bind.Value))
                    {
                        // A DBNull cell becomes an empty string through ToString.
                        UpdateControl(element, bind.Key, bind.Value, dtSource.Rows[index][bind.Value].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 导入数据：CSV(首行为列名)或 Excel(每个工作表一张表，多于一张时可切换)，显示在数据表中供绑定和批量打印
        /// </summary>
        private void btn_Import_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "数据文件(*.xlsx;*.xls;*.csv)|*.xlsx;*.xls;*.csv";
            // No layout tab means the file dialog is never shown.
            if (GetPrintGrid() == null || dialog.ShowDialog() != true)
            {
                return;
            }
            SetImportLayout();
            List<string> sheets = null;
            // Only the .csv extension, in any case, selects the CSV reader; every other chosen
            // file goes to the Excel reader.
            if (dialog.FileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
            {
                // 导入的数据都放在 dsSource 中(批量导入的标志)，dtSource 为显示的那张表
                dsSource = new DataSet();
                // The single CSV table is still wrapped in a DataSet, so dsSource is set for both
                // file kinds.
                dsSource.Tables.Add(ReadFileHelper.OpenCSV(dialog.FileName, true));
            }
            else
            {
                sheets = ReadFileHelper.ExcelToDataSet(dialog.FileName, out dsSource);
            }
            // A file yielding no tables leaves dtSource null, and the grid is not rebound below.
            dtSource = dsSource.Tables.Count > 0 ? dsSource.Tables[0] : null;
            // Each import starts with empty bindings, discarding those from any previous file.
            importDic = new Dictionary<string, string>();
            // sheets is null only for CSV, so the sheet picker shows for every Excel file, even
            // one with a single sheet.
            Visibility sheetVisibility = sheets != null ? Visibility.Visible : Visibility.Collapsed;
            txt_CheckTab.Visibility = sheetVisibility;
            cb_CheckSheet.Visibility = sheetVisibility;
            cb_CheckSheet.ItemsSource = sheets;
            btn_Bind.Visibility = Visibility.Visible;
            btn_Find.Visibility = Visibility.Visible;
            // A table with no columns still shows the Bind and Find buttons but skips the grid and
            // the binding window.
            if (dtSource != null && dtSource.Columns.Count > 0)
            {
                SetDataGridBinding(dtSource);
                OpenBindingDataWindow();
            }
        }

        /// <summary>
        /// 标签上已有文本、条码、二维码时，导入数据后为它们绑定列(BindingDataOpenWindow)：结果写入 importDic，并显示当前行
        /// </summary>
        private void OpenBindingDataWindow()
        {
            Grid printGrid = GetPrintGrid();
            // Keys are element names and values the element's current content; a later element
            // with the same name overwrites the earlier entry.
            Dictionary<string, string> controlDic = new Dictionary<string, string>();
            foreach (FrameworkElement item in printGrid.Children.OfType<FrameworkElement>())
            {
                RichTextBox richTextBox = GetTextBox(item);
                // Date text boxes, whose names contain rtb_date, are left out, so dates are never
                // offered for binding.
                if (richTextBox != null && !richTextBox.Name.Contains("rtb_date"))
                {
                    // TextRange.Text ends with the paragraph break, which is trimmed: "ABC\r\n" is
                    // offered as "ABC".
                    controlDic[richTextBox.Name] = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Text.TrimEnd('\r', '\n');
                }
                else if (item.Name.StartsWith("cc_qr"))
                {
                    // For QR codes the key is the inner content's name and the value is the
                    // ContentControl's Tag, which must not be null.
                    controlDic[((FrameworkElement)((ContentControl)item).Content).Name] = item.Tag.ToString();
                }
                else if (item.Name.StartsWith("cc_bar"))
                {
                    Image barImage = ((Grid)((ContentControl)item).Content).Children.OfType<Image>().First();
                    // A barcode whose Tag is not a BarCodeModel is offered with empty content.
                    controlDic[barImage.Name] = (item.Tag as BarCodeModel)?.Content ?? "";
                }
            }
            // Nothing bindable on the label means no window opens and importDic stays empty.
            if (controlDic.Count == 0)
            {
                return;
            }
            BindingDataOpenWindow bindingWindow = new BindingDataOpenWindow(new BindingDataModel { controlDic = controlDic, dtSource = dtSource, json = SetControlSaveJson() });
            bindingWindow.Owner = this;
            bindingWindow.ShowInTaskbar = false;
            bindingWindow.TransfEvent += bindingDataModel =>
            {
                // Returned bindings are merged into importDic, replacing entries with the same
                // element name; the refresh then shows the current row in the newly bound
                // elements.
                foreach (KeyValuePair<string, string> bind in bindingDataModel.bindingDic)
                {
                    importDic[bind.Key] = bind.Value;
                }
                dataGrid1_SelectionChanged(null, null);
            };
            bindingWindow.ShowDialog();
        }

        /// <summary>
        /// 切换导入的 Excel 工作表
        /// </summary>
        private void cb_CheckSheet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index check covers a cleared list (SelectedIndex -1) and an index past the
            // loaded tables.
            if (dsSource != null && cb_CheckSheet.SelectedIndex >= 0 && cb_CheckSheet.SelectedIndex < dsSource.Tables.Count)
            {
                dtSource = dsSource.Tables[cb_CheckSheet.SelectedIndex];
                SetDataGridBinding(dtSource);
            }
        }

        private void btn_FirstRow_Click(object sender, RoutedEventArgs e)
        {
            dataGrid1.SelectedIndex = 0;
        }

        private void btn_PreRow_Click(object sender, RoutedEventArgs e)
        {
            // Clamped at the first row; from no selection (-1) it also lands on row 0.
            dataGrid1.SelectedIndex = Math.Max(0, dataGrid1.SelectedIndex - 1);
        }

        private void btn_NextRow_Click(object sender, RoutedEventArgs e)
        {
            // Clamped at the last item: with 5 items index 4 stays 4; with no items it becomes -1,
            // clearing the selection.
            dataGrid1.SelectedIndex = Math.Min(dataGrid1.Items.Count - 1, dataGrid1.SelectedIndex + 1);
        }

        private void btn_LastRow_Click(object sender, RoutedEventArgs e)
        {
            // With no items this sets -1, which clears the selection instead of selecting a row.
            dataGrid1.SelectedIndex = dataGrid1.Items.Count - 1;
        }

        /// <summary>
        /// 绑定列的控件显示数据：文本框替换文字，条码、二维码按新内容重新生成
        /// </summary>
        private void UpdateControl(FrameworkElement element, string name, string colName, string data)
        {
            // Marks the label edited for every value shown, even one equal to what was already
            // there.
            Global.isEdit = true;
            if (element is RichTextBox)
            {
                // isDataGrid is raised before UpdateTb and not lowered in this method.
                isDataGrid = true;
                UpdateTb((RichTextBox)element, data);
            }
            else if (element is Image && name.Contains("bar"))
            {
                Grid grid = element.Parent as Grid;
                ContentControl cc = grid.Parent as ContentControl;
                // A barcode without a stored model is rebuilt with these defaults: text shown,
                // align "1", no start code, growth 1 and count 1.
                BarCodeModel barModel = cc.Tag as BarCodeModel ?? new BarCodeModel { DisplayText = true, textAlign = "1", StarCode = "", SelfGrowth = 1, SelfGrowthCount = 1 };
                RotateTransform rotate = grid.LayoutTransform as RotateTransform;
                // Rebuilds the barcode with its stored type, width and display settings but the
                // new data, at the container's current size and angle, passing the current image
                // name as PreImageName with IsAgain set.
                SetImportBarCode(new BarCodeModel
                {
                    BarType = barModel.BarType,
                    BarWidth = barModel.BarWidth,
                    Content = data,
                    colName = colName,
                    IsAgain = true,
                    PreImageName = name,
                    Wlength = cc.ActualWidth,
                    Elength = cc.ActualHeight,
                    DisplayText = barModel.DisplayText,
                    textAlign = barModel.textAlign,
                    StarCode = barModel.StarCode,
                    Rotate = rotate != null ? rotate.Angle : 0,
                    SelfGrowth = barModel.SelfGrowth,
                    SelfGrowthCount = barModel.SelfGrowthCount
                });
            }
            else if (element is Image && name.Contains("qr"))
            {
                ContentControl cc = element.Parent as ContentControl;
                RotateTransform rotate = element.LayoutTransform as RotateTransform;
                // Two code settings are read from the second and third '_'-separated parts of the
                // image name, so a name with fewer than three parts throws here.
                string[] parts = name.Split('_');
                // The new QR code keeps the current rotation and the container's current width and
                // height.
                SetQRCode(data, parts[1], parts[2], rotate != null ? rotate.Angle : 0, false, colName, true, name, 0, 0, cc.ActualWidth, cc.ActualHeight);
            }
        }
        #endregion

        #region 保存
        /// <summary>
        /// 写入标签文件：Encoded 的文本按 Base64 写入，打开时读取字节转 Base64 再 Decode
        /// </summary>
        private void SaveFile(string str, string path)
        {
            new StringAndBinaryHelper().Base64ToFile(str, path);
        }

        /// <summary>
        /// 另存为：选择路径保存当前标签
        /// </summary>
        private void SaveAs()
        {
            // Save As needs a selected tab; its header becomes the suggested file name.
            UCTabItemWithClose utiwc = tabControl_1.SelectedItem as UCTabItemWithClose;
            if (utiwc == null)
            {
                return;
            }
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.FileName = utiwc.Header.ToString();
            dialog.DefaultExt = ".lbl";
            dialog.Filter = "RenviRo File (.lbl)|*.lbl";
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            if (dialog.ShowDialog() == true)
            {
                try
                {
                    // Tab path, header and the edited flag change only after the write succeeds;
                    // on failure the error is logged, nothing is shown, and isEdit keeps its
                    // value.
                    SaveFile(new StringAndBinaryHelper().Encoded(SetControlSaveJson()), dialog.FileName);
                    utiwc.Tag = dialog.FileName;
                    utiwc.Header = Path.GetFileNameWithoutExtension(dialog.FileName);
                    Global.isEdit = false;
                    MessageBox.Show("文件保存成功");
                }
                catch (Exception ex)
                {
                    ExceptionClass.WriteException(ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n"));
                }
            }
        }

        /// <summary>
        /// 删除打开、保存时生成的临时文件(程序目录下 temp)
        /// </summary>
        private void DeleteTempFile()
        {
            // Only files directly inside temp are deleted; subfolders and the folder itself stay.
            string tempPath = AppDomain.CurrentDomain.BaseDirectory + "temp";
            if (Directory.Exists(tempPath))
            {
                foreach (string file in Directory.GetFiles(tempPath))
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// 当前标签转为 json：纸张(毫米)与各元素(位置毫米，相对纸张)，与 ControlToJsonHelper.SetJsonToControl 读取的格式一致
        /// </summary>
        private string SetControlSaveJson()
        {
            // preview is the paper, and positions are measured relative to it; printGrid supplies
            // the elements.
            Grid preview = GetPrintPreviewGrid();
            Grid printGrid = GetPrintGrid();
            DPI dpi = new DPI();
            JArray content = new JArray();
            // Only ContentControl, DockPanel and RichTextBox children are saved; the background
            // Image is written separately into bgImage below.
            foreach (FrameworkElement item in printGrid.Children.OfType<FrameworkElement>().Where(c => c is ContentControl || c is DockPanel || c is RichTextBox))
            {
                Point point = item.TranslatePoint(new Point(), preview);
                JObject element;
                if (item.Name.Contains("cc_table"))
                {
                    // Tables are built by GetTableJson with dpi.GetPxToMm, so they skip the shared
                    // conversion loop below.
                    element = GetTableJson((ContentControl)item, point, dpi.GetPxToMm);
                }
                else
                {
                    // style holds bold, italic, underline and white-on-black as "true"/"false"
                    // strings in that order.
                    string[] style = GetTextStyle(item);
                    double angle = GetElementAngle(item);
                    element = JObject.Parse(ControlToJsonHelper.GetControlToJson(item, Panel.GetZIndex(item), point, angle, style[0], style[1], style[2], style[3]));
                    JObject location = (JObject)element["location"];
                    JObject metaData = (JObject)element["metaData"];
                    RichTextBox richTextBox = GetTextBox(item);
                    if (richTextBox != null)
                    {
                        // SetTextSaveJson rewrites x, y and width in pixels, so it must run before
                        // the loop that converts location to millimetres.
                        SetTextSaveJson(item, richTextBox, angle, location, metaData);
                        // Assumes GetControlToJson emitted a textInfo object for text elements;
                        // without it this indexer chain fails.
                        metaData["textInfo"]["isWhiteOnBlack"] = style[3];
                        // 绑定数据窗口(BindingDataOpenWindow)按主窗口的名称重建文本、二维码和图片
                        metaData["controlName"] = richTextBox.Name;
                    }
                    else if (item.Name.StartsWith("cc_outer"))
                    {
                        // 边框按 frameId 保存，打开时 SetAllImage 按边框还原
                        metaData["frameId"] = Path.GetFileNameWithoutExtension(((Image)((ContentControl)item).Content).Tag.ToString());
                    }
                    else if (item.Name.StartsWith("cc_icon"))
                    {
                        // 图标的类别(Tag：类别A_类别B)按 facialId 保存，打开时还原为 Tag
                        metaData["facialId"] = ((Image)((ContentControl)item).Content).Tag.ToString();
                    }
                    // Any ContentControl whose content is an Image saves that image's name as
                    // controlName, the same name used as the QR key when bindings are offered.
                    if ((item as ContentControl)?.Content is Image image)
                    {
                        metaData["controlName"] = image.Name;
                    }
                    // Converts the four location fields from pixels to millimetres: at 96 DPI, x =
                    // 96 px is saved as 25.4.
                    foreach (string key in new[] { "x", "y", "width", "height" })
                    {
                        location[key] = dpi.GetPxToMm((double)location[key]);
                    }
                }
                content.Add(element);
            }
            // 背景取标签上的背景图片(新建时插入的，或打开文件时还原的)
            string background = "";
            // The first Image child of the print grid is treated as the background; a source that
            // is not a BitmapSource leaves bgImage empty.
            Image backImage = printGrid.Children.OfType<Image>().FirstOrDefault();
            if (backImage != null && backImage.Source is BitmapSource)
            {
                background = "data:image/png;base64," + Convert.ToBase64String(GetPngBytes((BitmapSource)backImage.Source));
            }
            // Horizontal labels put the paper margin on top and bottom and the blank on left and
            // right; vertical labels swap them.
            double blank = dpi.GetPxToMm(dBlankPX);
            double margin = dpi.GetPxToMm(PaperMargin);
            // The screenshot is a PNG rendering of the whole print grid, stored as a data URL like
            // the background.
            JObject page = new JObject
            {
                ["timestamp"] = DateTime.Now.ToString("yyyyMMddHHmmss"),
                ["screenshot"] = "data:image/png;base64," + Convert.ToBase64String(GetPngBytes(ControlToImageConverter.GetImageOfControl(printGrid, ImageType.Png))),
                ["screenshotUrl"] = "",
                ["textInfo"] = new JObject
                {
                    ["textContent"] = "", ["fontSize"] = cb_FontSize.Text, ["fontId"] = "", ["fontName"] = cb_FontFamily.Text, ["fontUrl"] = "",
                    ["fontAli"] = "Left", ["isBold"] = "false", ["isItalic"] = "false", ["isUnderLine"] = "false", ["fontSpacing"] = "0",
                    ["lineSpacing"] = "1", ["autoWrap"] = "true", ["textControl"] = "", ["deleteLine"] = "false"
                },
                ["bgImage"] = new JObject { ["imageCoding"] = background, ["imgUrl"] = "" },
                ["pageStyle"] = new JObject
                {
                    ["height"] = dpi.GetPxToMm(preview.ActualHeight),
                    ["width"] = dpi.GetPxToMm(preview.ActualWidth),
                    ["padding_top"] = isHorizontal ? margin : blank,
                    ["padding_bottom"] = isHorizontal ? margin : blank,
                    ["padding_left"] = isHorizontal ? blank : margin,
                    ["padding_right"] = isHorizontal ? blank : margin,
                    ["printDirection"] = Global.printerInfoModel.PrintDirection.ToString(),
                    ["lableDirection"] = isHorizontal ? "horizontal" : "vertical",
                    ["supportHeatSensitive"] = Global.printerInfoModel.supportHeatSensitive ? "true" : "false",
                    ["paperType"] = Global.printerInfoModel.PaperSpacing.ToString()
                },
                ["content"] = content
            };
            // The page is wrapped under a data key and serialized on one line without indentation.
            return new JObject { ["data"] = page }.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// 文本元素(ContentControl 或 DockPanel)中的文本框，不是文本时为 null
        /// </summary>
        private RichTextBox GetTextBox(FrameworkElement item)
        {
            // The first child of a DockPanel is expected to be the text box; anything else yields
            // null.
            if (item is DockPanel)
            {
                return ((DockPanel)item).Children[0] as RichTextBox;
            }
            // Only ContentControls whose name contains dp and whose content is a Grid count as
            // text; a bare RichTextBox returns null here, which GetTextStyle handles itself.
            if (item is ContentControl && item.Name.Contains("dp") && ((ContentControl)item).Content is Grid)
            {
                return ((Grid)((ContentControl)item).Content).Children[0] as RichTextBox;
            }
            return null;
        }

        /// <summary>
        /// 文本的保存：位置、宽度是 SetWord(JsonDemoModel) 读取时所减偏移的逆运算(空白 dBlankPX、纸边距 PaperMargin、按角度和热敏的偏移，
        /// 宽度减去读取时加上的 20)；日期保存 timeStamp 的文字、格式序号和格式，递变文本保存 gradient
        /// </summary>
        private void SetTextSaveJson(FrameworkElement item, RichTextBox richTextBox, double angle, JObject location, JObject metaData)
        {
            // Unlike the caller, this measures from the print grid, not the paper, and then adds
            // dBlankPX and PaperMargin back.
            Point point = item.TranslatePoint(new Point(), GetPrintGrid());
            // large is used only at 180 and 270 degrees: 10 px for heat-sensitive printers, 21 px
            // otherwise.
            double large = Global.printerInfoModel.supportHeatSensitive ? 10 : 21;
            // 0 and any angle other than 90, 180 or 270 use {10, 5}: at 0 degrees, point (20, 30),
            // dBlankPX 10 and PaperMargin 8 give x 40 and y 43.
            double[] offset = angle == 90 ? new[] { 5d, 10d } : angle == 180 ? new[] { large, 5d } : angle == 270 ? new[] { 5d, large } : new[] { 10d, 5d };
            location["x"] = point.X + dBlankPX + offset[0];
            location["y"] = point.Y + PaperMargin + offset[1];
            location["width"] = item.ActualWidth - 20;
            TextPropertyModel property = richTextBox.Tag as TextPropertyModel;
            if (richTextBox.Name.Contains("rtb_date"))
            {
                metaData["type"] = "timeStamp";
                metaData["timestampText"] = item.Tag != null ? item.Tag.ToString() : "";
                // The format index is the fourth '_'-separated part of the date box's name; a
                // shorter name throws.
                metaData["timestampSelectIndex"] = richTextBox.Name.Split('_')[3];
                metaData["timestampFormat"] = property != null ? property.TimeStampFormat : "";
            }
            else if (richTextBox.IsReadOnly && property != null && property.SourceText != null)
            {
                metaData["gradient"] = new JObject { ["direction"] = "", ["position"] = 0, ["initValue"] = property.SourceText, ["step"] = property.SelfGrowth.ToString(), ["count"] = property.SelfGrowthCount };
            }
        }

        /// <summary>
        /// 图片按 PNG 编码
        /// </summary>
        private byte[] GetPngBytes(BitmapSource source)
        {
            // ToArray copies the encoded bytes, so the array stays valid after the stream is
            // disposed.
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 文本的加粗、斜体、下划线、反白("true"/"false")；不是文本时都为 "false"
        /// </summary>
        private string[] GetTextStyle(FrameworkElement item)
        {
            // Accepts a bare RichTextBox, as table cells are, or a text container resolved through
            // GetTextBox.
            RichTextBox richTextBox = item as RichTextBox ?? GetTextBox(item);
            if (richTextBox == null)
            {
                return new[] { "false", "false", "false", "false" };
            }
            TextRange range = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            // GetPropertyValue returns UnsetValue when the range mixes values, so partly bold or
            // partly italic text is saved as "false".
            object weight = range.GetPropertyValue(TextElement.FontWeightProperty);
            object style = range.GetPropertyValue(TextElement.FontStyleProperty);
            // Underline compares by reference with TextDecorations.Underline, so mixed or other
            // decorations give "false"; white-on-black compares brush text, so a black background
            // with any other foreground is "false".
            return new[]
            {
                (weight != DependencyProperty.UnsetValue && (FontWeight)weight == FontWeights.Bold).ToString().ToLower(),
                (style != DependencyProperty.UnsetValue && (FontStyle)style == FontStyles.Italic).ToString().ToLower(),
                (range.GetPropertyValue(Inline.TextDecorationsProperty) == TextDecorations.Underline).ToString().ToLower(),
                // 反白是黑底白字；单元格选中时只有黑底
                (richTextBox.Background.ToString() == Brushes.Black.ToString() && richTextBox.Foreground.ToString() == Brushes.White.ToString()).ToString().ToLower()
            };
        }

        /// <summary>
        /// 元素的旋转角度：取其内容(Grid、Image、文本框)的 LayoutTransform
        /// </summary>
        private double GetElementAngle(FrameworkElement item)
        {
            FrameworkElement inner = item;
            // For a ContentControl the transform is read from its content, and for dp text from
            // the text box inside that Grid.
            if (item is ContentControl)
            {
                inner = ((ContentControl)item).Content as FrameworkElement;
                if (inner is Grid && item.Name.Contains("dp"))
                {
                    inner = ((Grid)inner).Children[0] as FrameworkElement;
                }
            }
            else if (item is DockPanel)
            {
                inner = ((DockPanel)item).Children[0] as FrameworkElement;
            }
            // Content that is not a FrameworkElement falls back to the item's own transform; any
            // non-rotate transform counts as 0 degrees.
            RotateTransform rotate = (inner != null ? inner.LayoutTransform : item.LayoutTransform) as RotateTransform;
            return rotate != null ? rotate.Angle : 0;
        }

        /// <summary>
        /// 表格转 json：行列数、线型和每个单元格(行、列、大小、合并、文字)；unit 把像素换算为保存的单位
        /// </summary>
        private JObject GetTableJson(ContentControl tableControl, Point point, Func<double, double> unit)
        {
            // The table's cell grid is the first Grid inside the container's content Grid.
            Grid tabMainGrid = ((Grid)tableControl.Content).Children.OfType<Grid>().First();
            JArray cells = new JArray();
            foreach (RichTextBox cell in tabMainGrid.Children.OfType<RichTextBox>())
            {
                // Cells sit on even grid rows and columns, with separator lines between them, so
                // indexes are halved: grid row 4 is table row 2.
                int row = Grid.GetRow(cell);
                int col = Grid.GetColumn(cell);
                TextRange range = new TextRange(cell.Document.ContentStart, cell.Document.ContentEnd);
                TextPropertyModel property = cell.Tag as TextPropertyModel;
                string[] style = GetTextStyle(cell);
                // Height and width come from the cell's own row and column only; rowSpan and
                // colSpan are saved as raw grid spans, which SetTableByJson restores unchanged,
                // and fontSize falls back to "18" without a TextPropertyModel.
                cells.Add(new JObject
                {
                    ["row"] = row / 2,
                    ["col"] = col / 2,
                    ["height"] = unit(tabMainGrid.RowDefinitions[row].ActualHeight),
                    ["width"] = unit(tabMainGrid.ColumnDefinitions[col].ActualWidth),
                    ["rowSpan"] = Grid.GetRowSpan(cell),
                    ["colSpan"] = Grid.GetColumnSpan(cell),
                    ["textInfo"] = new JObject
                    {
                        ["textContent"] = range.Text.TrimEnd('\r', '\n'),
                        ["fontSize"] = property != null ? property.FontSize : "18",
                        ["fontId"] = "", ["fontName"] = cell.FontFamily.ToString(), ["fontUrl"] = "",
                        ["fontAli"] = cell.Document.TextAlignment.ToString(),
                        ["isBold"] = style[0], ["isItalic"] = style[1], ["isUnderLine"] = style[2], ["isWhiteOnBlack"] = style[3],
                        ["fontSpacing"] = "0", ["lineSpacing"] = "1", ["autoWrap"] = "true"
                    }
                });
            }
            // Tables rotate the container itself, so its own LayoutTransform gives the angle.
            RotateTransform rotate = tableControl.LayoutTransform as RotateTransform;
            // A table without a Tag saves line style "1", used for both inner lines and the outer
            // frame.
            string lineStyle = tableControl.Tag != null ? tableControl.Tag.ToString() : "1";
            // rowCount counts cell rows only: 5 row definitions, three rows and two lines, give (5
            // + 1) / 2 = 3.
            return new JObject
            {
                ["location"] = new JObject
                {
                    ["x"] = unit(point.X), ["height"] = unit(tableControl.ActualHeight), ["centerY"] = 0, ["alpha"] = 1, ["width"] = unit(tableControl.ActualWidth),
                    ["scale"] = 0, ["centerX"] = 0, ["rotate"] = rotate != null ? rotate.Angle : 0, ["y"] = unit(point.Y)
                },
                ["metaData"] = new JObject
                {
                    ["type"] = "table",
                    ["rowCount"] = (tabMainGrid.RowDefinitions.Count + 1) / 2,
                    ["colCount"] = (tabMainGrid.ColumnDefinitions.Count + 1) / 2,
                    ["style"] = new JObject { ["wireStyle"] = lineStyle, ["wireThickness"] = "1", ["formFrameStyle"] = lineStyle, ["formFrameThickness"] = "1" },
                    ["table"] = cells
                },
                ["index"] = Panel.GetZIndex(tableControl)
            };
        }

        /// <summary>
        /// 复制表格：表格 json(像素，相对打印面板)放入剪贴板，粘贴时重建
        /// </summary>
        private void GetTableCopy(UIElement obj)
        {
            ContentControl tableControl = obj as ContentControl;
            // The copy keeps pixel positions from the container's margins, relative to the print
            // grid, by passing an identity unit.
            Point point = new Point(tableControl.Margin.Left, tableControl.Margin.Top);
            // copy true leaves the text on the clipboard after exit; the call retries up to 5
            // times, 20 ms apart, if the clipboard is busy.
            System.Windows.Forms.Clipboard.SetDataObject(GetTableJson(tableControl, point, px => px).ToString(), true, 5, 20);
        }
        #endregion

        #region 打开：按 json 模型放置元素
        /// <summary>
        /// 按模型放置刚生成的元素(checkControlName，ShowDemo 在生成前清空，没有生成时不放置)：粘贴时位置为像素，打开文件时位置相对纸张；并设置大小和角度(转其内容，表格转自身)
        /// </summary>
        private void SetElementPlace(JsonDemoModel model, bool isParse, bool rotateContainer)
        {
            Grid printGrid = GetPrintGrid();
            // The element is found by checkControlName, so the insert routine must have set it to
            // the new element's name first.
            ContentControl cc = printGrid.FindName(checkControlName) as ContentControl;
            if (cc == null)
            {
                return;
            }
            Thickness gridRec = ((FrameworkElement)printGrid.Parent).Margin;
            // Pasting shifts by 5 px per PasteNum, so PasteNum 2 lands 10 px right and down;
            // opening a file subtracts the print grid holder's margin to turn paper positions into
            // print-grid ones.
            double left = isParse ? model.Left + 5 * PasteNum : model.Left - gridRec.Left;
            double top = isParse ? model.Top + 5 * PasteNum : model.Top - gridRec.Top;
            cc.Width = model.Width;
            cc.Height = model.Height;
            // Right and bottom margins are negative, sized from maxContrSize: with maxContrSize
            // 2000, left 100 and width 50 the right margin is -1850.
            cc.Margin = new Thickness(left, top, -(maxContrSize - left - model.Width), -(maxContrSize - top - model.Height));
            (rotateContainer ? cc : (FrameworkElement)cc.Content).LayoutTransform = new RotateTransform(model.Rotate);
        }

        /// <summary>
        /// 图片、图标、二维码
        /// </summary>
        private void SetAllImage(JsonDemoModel model, bool isParse, double pageMargins)
        {
            if (model.Type.Equals("QRCode"))
            {
                // QR codes pass missing type and check values as "0" and are created at the saved
                // width and height.
                SetQRCode(model.QrcodeInfo, model.QCodeType ?? "0", model.CheckType ?? "0", model.Rotate, true, "", false, "", 0, 0, model.Width, model.Height);
            }
            else
            {
                // 图片先写入临时文件(DeleteTempFile 删除)，再按插入图片生成
                string coding = !string.IsNullOrEmpty(model.OriginImg) ? model.OriginImg : model.ImgCoding;
                string tempPath = AppDomain.CurrentDomain.BaseDirectory + "temp";
                Directory.CreateDirectory(tempPath);
                string file = Path.Combine(tempPath, "img" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".png");
                // OriginImg wins over ImgCoding; everything up to the first comma is dropped, and
                // a string with no comma is decoded whole, since IndexOf returns -1.
                File.WriteAllBytes(file, Convert.FromBase64String(coding.Substring(coding.IndexOf(",") + 1)));
                // 图标、边框(frameId)、图片各按其插入方式生成
                SetInsertImage(file, model.Type.Equals("facial") ? "icon" : !string.IsNullOrEmpty(model.FrameId) ? "outer" : "insert");
                // If checkControlName does not resolve to a ContentControl holding an Image, the
                // tag step below is skipped.
                Image icon = (GetPrintGrid().FindName(checkControlName) as ContentControl)?.Content as Image;
                if (model.Type.Equals("facial") && icon != null)
                {
                    // 图标的类别(插入图标时的 Tag：类别A_类别B)；没有类别的旧文件为空类别
                    icon.Tag = model.FacialId != null && model.FacialId.Contains("_") ? model.FacialId : "_";
                }
            }
            // Images keep rotation on their content, so SetElementPlace is called with
            // rotateContainer false.
            SetElementPlace(model, isParse, false);
        }

        /// <summary>
        /// 条形码
        /// </summary>
        private void SetNewBarCode(JsonDemoModel model, bool isParse, double pageMargins)
        {
            // Convert.ToInt32 of a null string gives 0, so a missing type or width becomes 0; the
            // text is shown unless IsShowCharacter is "false" in any case.
            GetBarCode(new BarCodeModel
            {
                BarType = Convert.ToInt32(model.QCodeType),
                BarWidth = Convert.ToInt32(model.BarSize),
                Content = model.QrcodeInfo,
                isColName = true,
                DisplayText = !"false".Equals(model.IsShowCharacter, StringComparison.OrdinalIgnoreCase),
                textAlign = string.IsNullOrEmpty(model.QCodeTextAlign) ? "1" : model.QCodeTextAlign,
                StarCode = model.BarCodeStarOrEndCode ?? "",
                Rotate = model.Rotate,
                SelfGrowth = 1,
                SelfGrowthCount = 1
            });
            SetElementPlace(model, isParse, false);
        }

        /// <summary>
        /// 直线
        /// </summary>
        private void SetLine(JsonDemoModel model, bool isParse, double pageMargins)
        {
            // Goes through the same handler as the line dialog, with a missing style or interval
            // read as "0".
            LineWindow_TransfEvent(new LineModel { LineType = model.LineStyle ?? "0", DotLineInterval = Convert.ToInt32(model.DotLineInterval ?? "0") });
            SetElementPlace(model, isParse, false);
        }

        /// <summary>
        /// 形状
        /// </summary>
        private void SetShape(JsonDemoModel model, bool isParse, double pageMargins)
        {
            // Only "true", in any case, fills the shape; a missing line width becomes 0.
            ShapeWindow_TransfEvent(new ShapeModel { ShapeType = model.ShapeType ?? "0", IsFill = "true".Equals(model.IsFull, StringComparison.OrdinalIgnoreCase), LineWidth = Convert.ToDouble(model.LineWidth ?? "0") });
            SetElementPlace(model, isParse, false);
        }

        /// <summary>
        /// 表格：按行列数生成，再填入单元格的大小、合并和文字
        /// </summary>
        private void SetTableByJson(JsonDemoModel model, List<JsonTableModel> jtList, bool isParse, int pasteNum)
        {
            // Counts below 1 become 1 and the line style defaults to 1; tables rotate the
            // container, so rotateContainer is true.
            SetTable(new InsertTableModel { Rows = Math.Max(1, model.RowCount), Col = Math.Max(1, model.ColCount), LineStyle = Convert.ToInt32(model.WireStyle ?? "1") });
            SetElementPlace(model, isParse, true);
            // The table is found by checkControlName as in SetElementPlace, and its cell grid is
            // located the same way as in GetTableJson.
            ContentControl tableControl = GetPrintGrid().FindName(checkControlName) as ContentControl;
            Grid tabMainGrid = ((Grid)tableControl.Content).Children.OfType<Grid>().First();
            // Cells belong to this table when TableId matches; a model with no TableId takes every
            // cell in the list.
            foreach (JsonTableModel cellModel in jtList.Where(c => c.TableId == model.TableId || string.IsNullOrEmpty(model.TableId)))
            {
                // Cell names double the saved row and column: row 1, column 2 in grid g is
                // a_2_4_g; a cell not found is skipped.
                RichTextBox cell = tabMainGrid.FindName("a_" + cellModel.Row * 2 + "_" + cellModel.Col * 2 + "_" + tabMainGrid.Name) as RichTextBox;
                if (cell == null)
                {
                    continue;
                }
                // Sizes become star weights, so only proportions matter: widths 20 and 40 give a
                // 1:2 split; when several cells share a row, the last one processed sets it.
                tabMainGrid.RowDefinitions[cellModel.Row * 2].Height = new GridLength(cellModel.Height, GridUnitType.Star);
                tabMainGrid.ColumnDefinitions[cellModel.Col * 2].Width = new GridLength(cellModel.Width, GridUnitType.Star);
                // Spans below 1 become 1.
                Grid.SetRowSpan(cell, Math.Max(1, cellModel.RowSpan));
                Grid.SetColumnSpan(cell, Math.Max(1, cellModel.ColSpan));
                if (cellModel.RowSpan > 1 || cellModel.ColSpan > 1)
                {
                    // 合并的单元格盖住其下的单元格和分隔线，同 tab_mergr_Click
                    cell.Margin = new Thickness(-1);
                    Panel.SetZIndex(cell, 100);
                }
                if (cellModel.FontSize > 0)
                {
                    // The Tag keeps the unscaled size that GetTableJson saves, while the displayed
                    // size is multiplied by FontSizeScale.
                    cell.Tag = new TextPropertyModel { FontSize = cellModel.FontSize.ToString() };
                    cell.FontSize = cellModel.FontSize * FontSizeScale;
                }
                if (!string.IsNullOrEmpty(cellModel.FontName))
                {
                    cell.FontFamily = new FontFamily(cellModel.FontName);
                }
                // Replacing the document drops earlier formatting, so alignment and underline are
                // applied after it.
                cell.Document = new FlowDocument(new Paragraph(new Run(cellModel.TextContent ?? ""))) { LineHeight = 1, PagePadding = new Thickness(0) };
                TextAlignment alignment;
                // Alignment names such as Center parse into TextAlignment; null or unknown text
                // keeps the document default.
                if (Enum.TryParse(cellModel.FontAlign, out alignment))
                {
                    cell.Document.TextAlignment = alignment;
                }
                // Bold and italic need exactly "true", case-sensitive, unlike the barcode and
                // shape flags.
                cell.FontWeight = cellModel.IsBold == "true" ? FontWeights.Bold : FontWeights.Normal;
                cell.FontStyle = cellModel.IsItalic == "true" ? FontStyles.Italic : FontStyles.Normal;
                if (cellModel.IsUnderLine == "true")
                {
                    new TextRange(cell.Document.ContentStart, cell.Document.ContentEnd).ApplyPropertyValue(Inline.TextDecorationsProperty, TextDecorations.Underline);
                }
                if (cellModel.IsWhiteOnBlack == "true")
                {
                    cell.Background = Brushes.Black;
                    cell.Foreground = Brushes.White;
                }
            }
        }
        #endregion
    }
}
