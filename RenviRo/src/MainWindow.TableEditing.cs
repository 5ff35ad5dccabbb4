/*
 * Edits the tables that the document builds as WPF Grids: it adds and deletes columns and rows,
 * merges and splits cells, and resizes one row or column through a dialog. Each table keeps a
 * fixed layout: content cells sit at even row and column indices, and the odd indices between them
 * are gaps that hold GridSplitters. Every cell is a RichTextBox named "a_row_col_gridName" and
 * every splitter "gs_row_col_gridName", and each is registered in the grid's name scope. The
 * handlers split these names on '_' to get the indices back, so a name must always match the
 * control's Grid.Row and Grid.Column. Deleting moves every later child back by two indices,
 * renames and re-registers it, and rekeys importDic to match. The handlers share window fields:
 * isFirstPoint is the selection mark that ClearCheck empties, newRow and newCol hold definition
 * counts, and px1, py1, px2, py2 and isShift hold the merge selection.
 */
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HPSF;
using NPOI.HSSF.Util;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using TorveRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace RenviRo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 表格点击事件
        /// <summary>
        /// 新增表格列
        /// </summary>
        /// <param name="tabMainGrid"></param>
        /// <param name="oldCol"></param>
        /// <param name="newCol"></param>
        /// <param name="LineStyle"></param>
        private void SetAddTableCol(Grid tabMainGrid, int oldCol, int newCol, int LineStyle)
        {
            // Grows the grid from oldCol to newCol column definitions. Both counts include gap
            // columns. Each new column is filled with a splitter or with cells, and the context
            // menu is refreshed afterwards. A null grid is ignored.
            if (tabMainGrid != null)
            {
                // When a selection mark is set, cell backgrounds are reset before the layout
                // changes; ClearCheck also empties isFirstPoint.
                if (!string.IsNullOrEmpty(isFirstPoint))
                {
                    ClearCheck(tabMainGrid);

                }                             
                // After the loop below, ColWidth holds the rendered width of the last even
                // (content) column. Every new content column gets that width as its star weight,
                // so new columns start as wide as the current rightmost column.
                double ColWidth = 0;
                #region 计算单个列宽度
                for (int col = 0; col < tabMainGrid.ColumnDefinitions.Count; col++)
                {
                    ColumnDefinition colDef = tabMainGrid.ColumnDefinitions[col];
                    if (col % 2 == 0)
                    {
                        // Turns each content column's rendered pixel width into a star weight of
                        // the same value. Existing columns therefore keep their proportions when
                        // the new star columns are added. Odd gap columns are left unchanged.
                        colDef.Width = new GridLength(tabMainGrid.ColumnDefinitions[col].ActualWidth, GridUnitType.Star);
                        ColWidth = tabMainGrid.ColumnDefinitions[col].ActualWidth;
                    }
                }
                #endregion
                //增加列
                for (int col = oldCol + 1; col <= newCol; col++)
                {
                    // When oldCol equals the current count, the definition added for col lands at
                    // index col - 1. Example: oldCol 3, newCol 5. col 4 adds index 3 as a 1-pixel
                    // gap, and col 5 adds index 4 as a star content column. Content columns so
                    // stay at even indices.
                    if (col % 2 != 0)
                        tabMainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(ColWidth, GridUnitType.Star) });
                    else
                        tabMainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Pixel) });
                }
                // A new RichTextBox is created and assigned for every cell; this variable is only
                // reused.
                RichTextBox rtb_Context;

                //生成列
                for (int j = newCol - 1; j > oldCol - 1; j--)
                {
                    //生成行
                    for (int i = 0; i < tabMainGrid.RowDefinitions.Count; i++)
                    {
                        // j runs from newCol - 1 down to oldCol, which are exactly the new
                        // indices, and i runs over every row definition. Only row 0 of an odd
                        // column gets a splitter. Only pairs where both the row and column are
                        // even get a cell, so odd rows stay empty in the new columns.
                        if (i == 0 && j % 2 != 0)
                        {
                            string name = "gs_" + i + "_" + j + "_" + tabMainGrid.Name;
                            GridSplitter spliter = new GridSplitter
                            {
                                Name = name,
                                Width = 2,
                                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                                BorderThickness = new Thickness(0),
                            };

                            // The splitter's look comes from the line style number passed in.
                            spliter.Style = GetTableLineStyle(LineStyle);
                            Grid.SetColumn(spliter, j);
                            Grid.SetRow(spliter, i);
                            // A row span of 500 lets the one splitter placed in row 0 reach down
                            // through every row. The Grid clamps a span that runs past its last
                            // row.
                            Grid.SetRowSpan(spliter, 500);
                            tabMainGrid.Children.Add(spliter);
                            // Registering the name in the grid's scope lets FindName and the
                            // delete code find the splitter. RegisterName throws if the same name
                            // is already registered in that scope.
                            tabMainGrid.RegisterName(name, spliter);
                        }
                        else if (i % 2 == 0 && j % 2 == 0)
                        {
                            // Each cell keeps its own TextPropertyModel in Tag, starting at font
                            // size "18". SetTableRowHeight later reads and rewrites this model.
                            TextPropertyModel mainProp = new TextPropertyModel
                            {
                                FontSize = "18",
                            };
                            // The name holds row i, column j and the grid's name. The delete,
                            // merge and resize handlers split it on '_' and read index 1 as the
                            // row and index 2 as the column.
                            string rtbName = "a_" + i + "_" + j + "_" + tabMainGrid.Name;
                            // The font family is taken from the currently selected value of
                            // cb_FontFamily, so a font must be selected when the cell is created.
                            rtb_Context = new RichTextBox()
                            {
                                Name = rtbName,
                                Margin = new Thickness(0),
                                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                                VerticalAlignment = VerticalAlignment.Stretch,
                                BorderBrush = Brushes.Transparent,
                                FontFamily = new FontFamily(cb_FontFamily.SelectedValue.ToString()),
                                Tag = mainProp,
                            };
                            // A line height of 1 and zero page padding place the text against the
                            // cell edges.
                            rtb_Context.Document = new FlowDocument()
                            {
                                LineHeight = 1,
                                PagePadding = new Thickness(0),//去掉文本边距
                            };
                            
                            // A preview handler sees left clicks before the RichTextBox handles
                            // them itself.
                            rtb_Context.PreviewMouseLeftButtonDown += TabDocument_MouseLeftButtonDown;

                            // Each cell uses the TabMenu resource. Its menu handlers read
                            // PlacementTarget to find out which cell was right-clicked.
                            rtb_Context.ContextMenu = (ContextMenu)this.FindResource("TabMenu");

                            rtb_Context.GotFocus += TabRichTextBox_GotFocus;

                            rtb_Context.TextChanged += TabRichTextBox_TextChanged;

                            Grid.SetColumn(rtb_Context, j);

                            Grid.SetRow(rtb_Context, i);
                            tabMainGrid.Children.Add(rtb_Context);
                            // The name is registered on the grid, which is the scope that the
                            // later FindName, UnregisterName and RegisterName calls work against.
                            tabMainGrid.RegisterName(rtbName, rtb_Context);
                        }
                    }
                }
                // The menu state is refreshed only when more than one column definition exists.
                if (tabMainGrid.ColumnDefinitions.Count > 1)
                {
                    SetTableContextMenu(tabMainGrid.RowDefinitions.Count, tabMainGrid.ColumnDefinitions.Count);
                }
            }
        }

        /// <summary>
        /// 删除表格行
        /// </summary>
        private void tab_delete_row_Click(object sender, RoutedEventArgs e)
        {
            // The delete-row item sits in a submenu, so two Parent steps are needed to reach the
            // ContextMenu. Its PlacementTarget is the control that was right-clicked, and the
            // handler goes on only if that control is a RichTextBox.
            UIElement parent = ((((e.Source as MenuItem).Parent as MenuItem).Parent as ContextMenu).PlacementTarget);

            if (parent is RichTextBox)
            {
                //命名规则a_行_列
                //gs_行_列
                RichTextBox item = parent as RichTextBox;
                if (item != null)
                {
                    //获取当前表格
                    Grid currentGrid = item.Parent as Grid;
                    if (currentGrid != null)
                    {
                        // A table with one row definition has nothing left to delete.
                        if (currentGrid.RowDefinitions.Count <= 1)
                        {
                            return;
                        }
                        if (!string.IsNullOrEmpty(isFirstPoint))
                        {
                            ClearCheck(currentGrid);
                        }
                        // The clicked cell's name gives its row at index 1 and its column at index
                        // 2.
                        string[] rtbName = item.Name.Split('_');
                        //当前行
                        int Rows = Convert.ToInt32(rtbName[1]);
                        //当前列
                        int Col = Convert.ToInt32(rtbName[2]);

                        //删除行
                        for (int i = 0; i <= currentGrid.RowDefinitions.Count; i++)
                        {
                            // Removes the cell row and one gap next to it. Example with 5
                            // definitions (cells 0, 2, 4 and gaps 1, 3): deleting row 2 removes
                            // index 2, then at i = 3 removes index 2 again, which is the former
                            // gap 3. Deleting row 4 removes index 4; Rows then equals the count of
                            // 4, so gap 3 is removed instead. Either way 3 definitions remain.
                            if (i == Rows)
                            {
                                currentGrid.RowDefinitions.RemoveAt(Rows);
                                if (Rows == currentGrid.RowDefinitions.Count)
                                {
                                    currentGrid.RowDefinitions.RemoveAt(Rows - 1);
                                }
                            }
                            if (i == Rows + 1)
                            {
                                currentGrid.RowDefinitions.RemoveAt(Rows);
                            }
                        }
                        #region 删除行
                        // newRow counts row definitions, cells and gaps together: the table's own,
                        // now one table row (2) fewer.
                        newRow = currentGrid.RowDefinitions.Count;
                        // newRow + 1 is the old index of the last row. In the 5-to-3 example,
                        // newRow is 3, so Rows 2 takes the first branch and Rows 4 takes the
                        // second. This matches which gap was removed from the definitions.
                        for (int i = 0; i < currentGrid.Children.Count; i++)
                        {
                            int currentRow = Grid.GetRow(currentGrid.Children[i]);
                            // An inner or first row was deleted: its cells and the splitters in
                            // the gap below it are removed.
                            if (Rows >= 0 && Rows < newRow + 2 - 1)
                            {
                                if (currentRow == Rows)
                                {
                                    // Only RichTextBoxes are removed from the deleted row itself.
                                    // GridSplitters placed in that row stay, so the column
                                    // splitters in row 0 survive when row 0 is deleted.
                                    if (currentGrid.Children[i] is RichTextBox)
                                    {
                                        RichTextBox richTextBox = currentGrid.Children[i] as RichTextBox;
                                        if (richTextBox != null)
                                        {
                                            // SetAlterText is called on each removed cell before
                                            // its name is unregistered.
                                            SetAlterText(richTextBox);
                                            richTextBox.UnregisterName(richTextBox.Name);
                                        }
                                        currentGrid.Children.Remove(currentGrid.Children[i]);
                                        // Removing a child shifts the next one into index i, so i
                                        // is stepped back to read it.
                                        i--;
                                    }
                                }
                                else if (currentRow == Rows + 1)
                                {
                                    // These are the splitters in the gap row that followed the
                                    // deleted row.
                                    if (currentGrid.Children[i] is GridSplitter)
                                    {
                                        GridSplitter gSplitter = currentGrid.Children[i] as GridSplitter;
                                        if (gSplitter != null)
                                        {
                                            gSplitter.UnregisterName(gSplitter.Name);
                                        }
                                        currentGrid.Children.Remove(currentGrid.Children[i]);
                                        i--;
                                    }
                                }
                            }
                            else if (Rows >= newRow + 2 - 1)
                            {
                                // The last row was deleted: its cells and the splitters in the gap
                                // above it are removed.
                                if (currentRow == Rows)
                                {
                                    if (currentGrid.Children[i] is RichTextBox)
                                    {
                                        RichTextBox richTextBox = currentGrid.Children[i] as RichTextBox;
                                        if (richTextBox != null)
                                        {
                                            SetAlterText(richTextBox);
                                            richTextBox.UnregisterName(richTextBox.Name);
                                        }
                                        currentGrid.Children.Remove(currentGrid.Children[i]);
                                        i--;
                                    }
                                }
                                else if (currentRow == Rows - 1)
                                {
                                    if (currentGrid.Children[i] is GridSplitter)
                                    {
                                        GridSplitter gSplitter = currentGrid.Children[i] as GridSplitter;
                                        if (gSplitter != null)
                                        {
                                            gSplitter.UnregisterName(gSplitter.Name);
                                        }
                                        currentGrid.Children.Remove(currentGrid.Children[i]);
                                        i--;
                                    }
                                }
                            }
                        }

                        // Every child below the deleted row moves up two indices, one cell row and
                        // one gap row. The row in its name is rewritten to match, while the column
                        // and grid name are kept. The control is re-registered under the new name
                        // so lookups by name keep working.
                        for (int i = 0; i < currentGrid.Children.Count; i++)
                        {
                            int rw = Grid.GetRow(currentGrid.Children[i]);
                            if (rw > Rows)
                            {
                                int rowNo = rw - 2;
                                if (currentGrid.Children[i] is RichTextBox)
                                {
                                    RichTextBox reachGetObj = currentGrid.Children[i] as RichTextBox;
                                    string reachObjName = reachGetObj.Name;
                                    // The old name is unregistered before the new one is
                                    // registered, so the scope never holds a name for a position
                                    // that is gone.
                                    reachGetObj.UnregisterName(reachObjName);
                                    string[] oldName = reachObjName.Split('_');
                                    string newName = oldName[0] + "_" + rowNo.ToString() + "_" + oldName[2] + "_" + oldName[3];
                                    Grid.SetRow(reachGetObj, rowNo);
                                    reachGetObj.Name = newName;
                                    currentGrid.RegisterName(newName, reachGetObj);
                                    //修改导入模版字段对应关系
                                    if (importDic != null && importDic.ContainsKey(reachObjName))
                                    {
                                        // importDic is rebuilt with the old key replaced by the
                                        // new name and every value kept. This way the import field
                                        // mapping follows the cell to its new position.
                                        importDic = importDic.ToDictionary(k => k.Key == reachObjName ? newName : k.Key, k => k.Value);
                                    }
                                }
                                if (currentGrid.Children[i] is GridSplitter)
                                {
                                    GridSplitter reachGetObj = currentGrid.Children[i] as GridSplitter;
                                    string reachObjName = reachGetObj.Name;
                                    reachGetObj.UnregisterName(reachObjName);
                                    string[] oldName = reachObjName.Split('_');
                                    string newName = oldName[0] + "_" + rowNo.ToString() + "_" + oldName[2] + "_" + oldName[3];
                                    Grid.SetRow(reachGetObj, rowNo);
                                    reachGetObj.Name = newName;
                                    currentGrid.RegisterName(newName, reachGetObj);
                                }
                            }
                        }
                        #endregion
                        // Once only one row definition is left, the menu refresh disables
                        // delete-row.
                        if (currentGrid.RowDefinitions.Count == 1)
                        {
                            SetTableContextMenu(currentGrid.RowDefinitions.Count, currentGrid.ColumnDefinitions.Count);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 删除表格行
        /// </summary>
        /// <param name="tabMainGrid"></param>
        /// <param name="newRows"></param>
        /// <param name="oldRows"></param>
        private void SetDeleteTableRow(Grid tabMainGrid, int newRows, int oldRows)
        {
            // Cuts the grid down to newRows row definitions and removes every splitter and cell
            // whose name gives a row index of newRows or more. It also stores newRows in newRow. A
            // null grid is ignored.
            if (tabMainGrid != null)
            {
                newRow = newRows;
                #region 
                // RemoveAt(i) followed by i-- keeps removing at index newRows until the count
                // equals newRows. Example: with 7 definitions and newRows 3, four are removed.
                for (int i = newRows; i < tabMainGrid.RowDefinitions.Count; i++)
                {
                    tabMainGrid.RowDefinitions.RemoveAt(i);
                    i--;
                }
                for (int i = 0; i < tabMainGrid.Children.Count; i++)
                {
                    if (tabMainGrid.Children[i] is GridSplitter)
                    {
                        GridSplitter reachObj = tabMainGrid.Children[i] as GridSplitter;
                        string[] reachObjName = reachObj.Name.Split('_');
                        // The row is read from the control's name, not from Grid.GetRow, so it
                        // relies on the name and the position being kept in step.
                        if (Convert.ToInt32(reachObjName[1]) >= newRows)
                        {
                            tabMainGrid.UnregisterName(reachObj.Name);
                            tabMainGrid.Children.Remove(tabMainGrid.Children[i]);
                            i--;
                        }
                    }
                    // This check is skipped when the child at this index was a splitter, so a
                    // child that moved into this index is read on the next pass.
                    else if (tabMainGrid.Children[i] is RichTextBox)
                    {
                        RichTextBox reachObj = tabMainGrid.Children[i] as RichTextBox;
                        string[] reachObjName = reachObj.Name.Split('_');
                        if (Convert.ToInt32(reachObjName[1]) >= newRows)
                        {
                            tabMainGrid.UnregisterName(reachObj.Name);
                            tabMainGrid.Children.Remove(tabMainGrid.Children[i]);
                            i--;
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// 删除表格列
        /// </summary>
        private void tab_delete_col_Click(object sender, RoutedEventArgs e)
        {
            // The delete-column item sits in the same submenu as delete-row, so it takes the same
            // two Parent steps to reach the ContextMenu and its right-clicked cell.
            UIElement parent = ((((e.Source as MenuItem).Parent as MenuItem).Parent as ContextMenu).PlacementTarget);

            if (parent is RichTextBox)
            {
                //命名规则a_行_列
                //gs_行_列
                RichTextBox item = parent as RichTextBox;
                if (item != null)
                {
                    //获取当前表格
                    Grid currentGrid = item.Parent as Grid;
                    if (currentGrid != null)
                    {
                        // A table with one column definition has nothing left to delete.
                        if (currentGrid.ColumnDefinitions.Count <= 1)
                        {
                            return;
                        }
                        if (!string.IsNullOrEmpty(isFirstPoint))
                        {
                            ClearCheck(currentGrid);
                        }
                        // The column index at position 2 of the clicked cell's name decides which
                        // definitions and children are removed.
                        string[] rtbName = item.Name.Split('_');
                        //当前行
                        int Rows = Convert.ToInt32(rtbName[1]);
                        //当前列
                        int Col = Convert.ToInt32(rtbName[2]);

                        //删除列
                        for (int i = 0; i <= currentGrid.ColumnDefinitions.Count; i++)
                        {
                            // Removes the content column and one gap next to it, the same way rows
                            // are removed. Example with 5 columns: deleting column 0 removes index
                            // 0 and then the former gap 1. Deleting column 4 removes index 4 and
                            // then gap 3. Either way 3 columns remain.
                            if (i == Col)
                            {
                                currentGrid.ColumnDefinitions.RemoveAt(Col);
                                if (Col == currentGrid.ColumnDefinitions.Count)
                                {
                                    currentGrid.ColumnDefinitions.RemoveAt(Col - 1);
                                }
                            }
                            if (i == Col + 1)
                            {
                                currentGrid.ColumnDefinitions.RemoveAt(Col);
                            }
                        }
                        #region 删除列
                        // newCol counts content columns and gap columns together: the table's own,
                        // now one table column (2) fewer.
                        newCol = currentGrid.ColumnDefinitions.Count;
                        for (int i = 0; i < currentGrid.Children.Count; i++)
                        {
                            int currentCol = Grid.GetColumn(currentGrid.Children[i]);
                            // Col below newCol + 1 means the deleted column was not the last one,
                            // so its cells go along with the splitters in the gap to its right.
                            if (Col >= 0 && Col < newCol + 2 - 1)
                            {
                                // Only RichTextBoxes are taken out of the deleted column; other
                                // children placed there stay.
                                if (currentCol == Col)
                                {
                                    if (currentGrid.Children[i] is RichTextBox)
                                    {
                                        RichTextBox richTextBox = currentGrid.Children[i] as RichTextBox;
                                        if (richTextBox != null)
                                        {
                                            SetAlterText(richTextBox);
                                            richTextBox.UnregisterName(richTextBox.Name);
                                        }
                                        currentGrid.Children.Remove(currentGrid.Children[i]);
                                        i--;
                                    }
                                }
                                else if (currentCol == Col + 1)
                                {
                                    if (currentGrid.Children[i] is GridSplitter)
                                    {
                                        GridSplitter gSplitter = currentGrid.Children[i] as GridSplitter;
                                        if (gSplitter != null)
                                        {
                                            gSplitter.UnregisterName(gSplitter.Name);
                                        }
                                        currentGrid.Children.Remove(currentGrid.Children[i]);
                                        i--;
                                    }
                                }
                            }
                            else if (Col >= newCol + 2 - 1)
                            {
                                // The last column was deleted: its cells and the splitters in the
                                // gap to its left are removed.
                                if (currentCol == Col)
                                {
                                    if (currentGrid.Children[i] is RichTextBox)
                                    {
                                        RichTextBox richTextBox = currentGrid.Children[i] as RichTextBox;
                                        if (richTextBox != null)
                                        {
                                            SetAlterText(richTextBox);
                                            richTextBox.UnregisterName(richTextBox.Name);
                                        }
                                        currentGrid.Children.Remove(currentGrid.Children[i]);
                                        i--;
                                    }
                                }
                                else if (currentCol == Col - 1)
                                {
                                    if (currentGrid.Children[i] is GridSplitter)
                                    {
                                        GridSplitter gSplitter = currentGrid.Children[i] as GridSplitter;
                                        if (gSplitter != null)
                                        {
                                            gSplitter.UnregisterName(gSplitter.Name);
                                        }
                                        currentGrid.Children.Remove(currentGrid.Children[i]);
                                        i--;
                                    }
                                }
                            }
                        }

                        // Children right of the deleted column move left by two indices. Index 2
                        // of their name is rewritten to match before they are re-registered, and
                        // importDic is rekeyed for moved cells.
                        for (int i = 0; i < currentGrid.Children.Count; i++)
                        {
                            int cl = Grid.GetColumn(currentGrid.Children[i]);
                            if (cl > Col)
                            {
                                int rowNo = cl - 2;
                                if (currentGrid.Children[i] is RichTextBox)
                                {
                                    RichTextBox reachGetObj = currentGrid.Children[i] as RichTextBox;
                                    string reachObjName = reachGetObj.Name;
                                    // The old name is dropped from the scope before the control
                                    // gets its new column-based name.
                                    reachGetObj.UnregisterName(reachObjName);
                                    string[] oldName = reachObjName.Split('_');
                                    string newName = oldName[0] + "_" + oldName[1] + "_" + rowNo.ToString() + "_" + oldName[3];
                                    Grid.SetColumn(reachGetObj, rowNo);
                                    reachGetObj.Name = newName;
                                    currentGrid.RegisterName(newName, reachGetObj);
                                    //修改导入模版字段对应关系
                                    if (importDic != null && importDic.ContainsKey(reachObjName))
                                    {
                                        // The import mapping entry moves to the renamed cell and
                                        // keeps its value.
                                        importDic = importDic.ToDictionary(k => k.Key == reachObjName ? newName : k.Key, k => k.Value);
                                    }
                                }
                                if (currentGrid.Children[i] is GridSplitter)
                                {
                                    GridSplitter reachGetObj = currentGrid.Children[i] as GridSplitter;
                                    string reachObjName = reachGetObj.Name;
                                    reachGetObj.UnregisterName(reachObjName);
                                    string[] oldName = reachObjName.Split('_');
                                    string newName = oldName[0] + "_" + oldName[1] + "_" + rowNo.ToString() + "_" + oldName[3];
                                    Grid.SetColumn(reachGetObj, rowNo);
                                    reachGetObj.Name = newName;
                                    currentGrid.RegisterName(newName, reachGetObj);
                                }
                            }
                        }
                        #endregion
                        if (currentGrid.RowDefinitions.Count == 1)
                        {
                            SetTableContextMenu(currentGrid.RowDefinitions.Count, currentGrid.ColumnDefinitions.Count);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 删除表格列
        /// </summary>
        /// <param name="tabMainGrid"></param>
        /// <param name="newCols"></param>
        /// <param name="oldCols"></param>
        private void SetDeleteTableCol(Grid tabMainGrid, int newCols, int oldCols)
        {
            // Cuts the grid down to newCols column definitions and removes children whose name
            // gives a column index of newCols or more. It stores newCols in newCol, which
            // SetTableRowHeight uses as its column bound.
            if (tabMainGrid != null)
            {
                newCol = newCols;
                #region 
                // Keeps removing at index newCols until exactly newCols definitions remain.
                for (int i = newCols; i < tabMainGrid.ColumnDefinitions.Count; i++)
                {
                    tabMainGrid.ColumnDefinitions.RemoveAt(i);
                    i--;
                }
                for (int i = 0; i < tabMainGrid.Children.Count; i++)
                {
                    if (tabMainGrid.Children[i] is GridSplitter)
                    {
                        GridSplitter reachObj = tabMainGrid.Children[i] as GridSplitter;
                        string[] reachObjName = reachObj.Name.Split('_');
                        // Index 2 of the name is the column, so this works only while names match
                        // positions.
                        if (Convert.ToInt32(reachObjName[2]) >= newCols)
                        {
                            tabMainGrid.UnregisterName(reachObj.Name);
                            tabMainGrid.Children.Remove(tabMainGrid.Children[i]);
                            i--;
                        }
                    }
                    else if (tabMainGrid.Children[i] is RichTextBox)
                    {
                        RichTextBox reachObj = tabMainGrid.Children[i] as RichTextBox;
                        string[] reachObjName = reachObj.Name.Split('_');
                        if (Convert.ToInt32(reachObjName[2]) >= newCols)
                        {
                            tabMainGrid.UnregisterName(reachObj.Name);
                            tabMainGrid.Children.Remove(tabMainGrid.Children[i]);
                            i--;
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// 合并表格列
        /// </summary>
        private void tab_mergr_Click(object sender, RoutedEventArgs e)
        {
            // Merge is a top-level item of the context menu, so one Parent step reaches the
            // ContextMenu.
            UIElement parent = (((e.Source as MenuItem).Parent as ContextMenu).PlacementTarget);

            if (parent is RichTextBox)
            {
                //命名规则a_行_列
                RichTextBox item = parent as RichTextBox;
                if (item != null)
                {
                    //获取当前表格
                    Grid currentGrid = item.Parent as Grid;
                    if (currentGrid != null)
                    {
                        // The merged cell is found from the selection corner (px1, py1), not from
                        // the right-clicked box. Names list the row first, so px1 is a row index
                        // and py1 is a column index.
                        string rtbName = "a_" + px1 + "_" + py1 + "_" + currentGrid.Name;
                        if (!string.IsNullOrEmpty(isFirstPoint))
                        {
                            ClearCheck(currentGrid);
                        }
                        foreach (object currentObj in currentGrid.Children)
                        {
                            if (currentObj is RichTextBox)
                            {
                                RichTextBox rtb = currentObj as RichTextBox;
                                if (rtb.Name == rtbName)
                                {
                                    // A margin of -1 draws the cell over the surrounding grid
                                    // lines. The row span comes from px and the column span from
                                    // py. Example: px1 0, px2 2, py1 0, py2 4 gives a row span of
                                    // 3 (row 0, gap 1, row 2) and a column span of 5. Z-index 100
                                    // places it above the covered cells, which stay in the grid.
                                    rtb.Margin = new Thickness(-1);
                                    int RowsCount = (py2 - py1) + 1;
                                    int ColsCount = (px2 - px1) + 1;
                                    Grid.SetRowSpan(rtb, ColsCount);
                                    Grid.SetColumnSpan(rtb, RowsCount);
                                    Panel.SetZIndex(rtb, 100);
                                }
                            }
                        }
                        // The selection is cleared whether or not a cell matched, so every merge
                        // needs a new selection.
                        isShift = false;
                        px1 = px2 = py1 = py2 = 0;
                    }
                }
            }
        }


        /// <summary>
        /// 拆分表格列
        /// </summary>
        private void tab_split_Click(object sender, RoutedEventArgs e)
        {
            UIElement parent = (((e.Source as MenuItem).Parent as ContextMenu).PlacementTarget);

            if (parent is RichTextBox)
            {
                //命名规则a_行_列
                RichTextBox item = parent as RichTextBox;
                if (item != null)
                {
                    //获取当前表格
                    Grid currentGrid = item.Parent as Grid;
                    if (currentGrid != null)
                    {
                        // Split resets only the right-clicked cell's span, margin and z-index. Cells that
                        // were covered are still in the grid and show again.
                        string rtbName = item.Name;
                        if (!string.IsNullOrEmpty(isFirstPoint))
                        {
                            ClearCheck(currentGrid);
                        }
                        foreach (object currentObj in currentGrid.Children)
                        {
                            if (currentObj is RichTextBox)
                            {
                                RichTextBox rtb = currentObj as RichTextBox;
                                if (rtb.Name == rtbName)
                                {
                                    // Margin and spans go back to the values given at creation.
                                    // The z-index becomes 1, which is still below a merged cell's
                                    // 100.
                                    rtb.Margin = new Thickness(0);
                                    Grid.SetRowSpan(rtb, 1);
                                    Grid.SetColumnSpan(rtb, 1);
                                    Panel.SetZIndex(rtb, 1);
                                }
                            }
                        }
                        // Split also ends any pending shift selection and zeroes the corners.
                        isShift = false;
                        px1 = px2 = py1 = py2 = 0;
                    }
                }
            }
        }
        /// <summary>
        /// 设置表格列高
        /// </summary>
        private void tab_setHeight_Click(object sender, RoutedEventArgs e)
        {
            // The height item is also a top-level menu entry, so it reads PlacementTarget the same
            // way merge does.
            UIElement parent = (((e.Source as MenuItem).Parent as ContextMenu).PlacementTarget);

            if (parent is RichTextBox)
            {
                //命名规则a_行_列
                RichTextBox item = parent as RichTextBox;
                if (item != null)
                {
                    //获取当前表格
                    Grid currentGrid = item.Parent as Grid;
                    if (currentGrid != null)
                    {
                        // The dialog receives the kind of change "高度", the cell's current rendered
                        // height and its name. It returns its result through TransfEvent.
                        SetTableCellSizeModel setTCSizeModel = new SetTableCellSizeModel
                        {
                            SetCellType = "高度",
                            CellSize = item.ActualHeight,
                            RichTextBoxName = item.Name
                        };
                        SetTableCellSizeWindow setTCSizeWindow = new SetTableCellSizeWindow(setTCSizeModel);
                        setTCSizeWindow.Owner = this;
                        setTCSizeWindow.ShowInTaskbar = false;
                        // A new window is created each time, so each dialog has exactly one
                        // subscription.
                        setTCSizeWindow.TransfEvent += new SetTableCellSizeWindow.TransfDelegate(SetTableCellSizeWindow_TransfEvent);
                        // ShowDialog blocks until the dialog closes. Any TransfEvent it raises is
                        // handled by SetTableCellSizeWindow_TransfEvent before this call returns.
                        setTCSizeWindow.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// 设置表格单元地高或宽后返回值
        /// </summary>
        /// <param name="setTableCellSizeModel"></param>
        private void SetTableCellSizeWindow_TransfEvent(SetTableCellSizeModel setTableCellSizeModel)
        {
            // The cell is found again by name in the print grid; if the print grid or the cell is
            // missing, nothing changes.
            Grid printGrid = GetPrintGrid();
            if (printGrid != null)
            {
                RichTextBox currentRTB = printGrid.FindName(setTableCellSizeModel.RichTextBoxName) as RichTextBox;
                if (currentRTB != null)
                {
                    // The row and column indices come from the name carried in the returned model.
                    string[] rtbName = setTableCellSizeModel.RichTextBoxName.Split('_');
                    //当前行
                    int Rows = Convert.ToInt32(rtbName[1]);
                    //当前列
                    int Cols = Convert.ToInt32(rtbName[2]);
                    Grid currentGrid = currentRTB.Parent as Grid;
                    if (currentGrid != null)
                    {
                        // The cell's grid is expected to sit inside another Grid, which sits
                        // inside a ContentControl. That ContentControl's size is adjusted together
                        // with the row or column.
                        Grid tabMainGrid = currentGrid.Parent as Grid;
                        //新加入字段滚动条解决办法
                        ContentControl parentObj = tabMainGrid.Parent as ContentControl;

                        if (setTableCellSizeModel.SetCellType.Equals("高度"))
                        {
                            #region 重新设定比例
                            // Sets every content row's star weight to its current pixel height, so
                            // the other rows keep their sizes once one weight changes.
                            for (int row = 0; row < currentGrid.RowDefinitions.Count; row++)
                            {
                                RowDefinition rowDef = currentGrid.RowDefinitions[row];
                                if (row % 2 == 0)
                                    rowDef.Height = new GridLength(currentGrid.RowDefinitions[row].ActualHeight, GridUnitType.Star);
                            }
                            #endregion
                            RowDefinition rd = currentGrid.RowDefinitions[Rows];
                            // Example: a row renders at 40 and the user asks for 60. Its weight
                            // becomes 60 and the container grows by 20. If the grid's star space
                            // grows by that same 20, every weight again equals pixels and the row
                            // renders at 60. ActualHeight still holds the old 40 here because
                            // layout has not yet run.
                            rd.Height = new GridLength(setTableCellSizeModel.CellSize, GridUnitType.Star);
                            parentObj.Height += setTableCellSizeModel.CellSize - currentGrid.RowDefinitions[Rows].ActualHeight;
                        }
                        else if (setTableCellSizeModel.SetCellType.Equals("宽度"))
                        {
                            #region 重新设定比例
                            // Sets every content column's star weight to its current pixel width
                            // before one of them is changed.
                            for (int col = 0; col < currentGrid.ColumnDefinitions.Count; col++)
                            {
                                ColumnDefinition colDef = currentGrid.ColumnDefinitions[col];
                                if (col % 2 == 0)
                                {
                                    colDef.Width = new GridLength(currentGrid.ColumnDefinitions[col].ActualWidth, GridUnitType.Star);
                                }
                            }
                            #endregion
                            ColumnDefinition cd = currentGrid.ColumnDefinitions[Cols];
                            // The column gets the requested size as its weight, and the container
                            // grows by the difference from the old rendered width. It works the
                            // same way as the height case.
                            cd.Width = new GridLength(setTableCellSizeModel.CellSize, GridUnitType.Star);
                            parentObj.Width += setTableCellSizeModel.CellSize - currentGrid.ColumnDefinitions[Cols].ActualWidth;
                        }
                        // Runs for both height and width changes and passes CellSize as given.
                        SetTableRowHeight(printGrid, setTableCellSizeModel);
                    }
                }
            }
        }

        /// <summary>
        /// 设置表格行的全部行高
        /// </summary>
        /// <param name="printGrid">纸质化文档</param>
        /// <param name="setTableCellSizeModel">表格单元值</param>
        private void SetTableRowHeight(Grid printGrid, SetTableCellSizeModel setTableCellSizeModel)
        {
            // Goes through each even column index below newCol in the edited cell's row and caps
            // the font of each cell found. This relies on newCol holding the current column count.
            string[] rtbName = setTableCellSizeModel.RichTextBoxName.Split('_');
            for (int i = 0; i < newCol; i++)
            {
                // i & 1 is zero for even indices, which are the content columns.
                if (!Convert.ToBoolean(i & 1))
                {
                    string name = rtbName[0] + "_" + rtbName[1] + "_" + i + "_" + rtbName[3];
                    RichTextBox currentRTB = printGrid.FindName(name) as RichTextBox;
                    if (currentRTB != null)
                    {
                        TextPropertyModel mainProp = currentRTB.Tag as TextPropertyModel;
                        #region 修改
                        //去掉小数点
                        double d = Math.Round(setTableCellSizeModel.CellSize / 96 * 72, 0);
                        #endregion
                        // The font is only made smaller, never larger. With d = 30, a font of 36
                        // drops to 30, while a font of 24 stays as it is.
                        if (currentRTB.FontSize > d)
                        {
                            currentRTB.FontSize = d;
                            // The stored model's FontSize is taken from the box's rendered height
                            // converted to points and divided by FontSizeScale, then rounded down
                            // and saved as text.
                            mainProp.FontSize = Math.Floor((currentRTB.ActualHeight / 96 * 72) / FontSizeScale).ToString(); ;
                            currentRTB.Tag = mainProp;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 设置表格列宽
        /// </summary>
        private void tab_setWidth_Click(object sender, RoutedEventArgs e)
        {
            // Width uses the same dialog with "宽度" and the cell's rendered width. The result comes
            // back through the same handler as height.
            UIElement parent = (((e.Source as MenuItem).Parent as ContextMenu).PlacementTarget);

            if (parent is RichTextBox)
            {
                //命名规则a_行_列
                RichTextBox item = parent as RichTextBox;
                if (item != null)
                {
                    SetTableCellSizeModel setTCSizeModel = new SetTableCellSizeModel
                    {
                        SetCellType = "宽度",
                        CellSize = item.ActualWidth,
                        RichTextBoxName = item.Name
                    };
                    SetTableCellSizeWindow setTCSizeWindow = new SetTableCellSizeWindow(setTCSizeModel);
                    setTCSizeWindow.Owner = this;
                    setTCSizeWindow.ShowInTaskbar = false;
                    setTCSizeWindow.TransfEvent += new SetTableCellSizeWindow.TransfDelegate(SetTableCellSizeWindow_TransfEvent);
                    setTCSizeWindow.ShowDialog();
                }
            }
        }
        /// <summary>
        /// 清除选中标记
        /// </summary>
        /// <param name="tabMainGrid"></param>
        private void ClearCheck(Grid tabMainGrid)
        {
            // Sets the background to white on every cell whose foreground color is not white.
            // Brushes are compared by their string form, which for a solid brush is its color.
            // Afterwards isFirstPoint is emptied, which is the mark the table handlers check
            // before calling here.
            if (tabMainGrid != null)
            {
                foreach (var names in tabMainGrid.Children)
                {
                    if (names is RichTextBox)
                    {
                        RichTextBox reachgetobj = names as RichTextBox;
                        if (reachgetobj.Foreground.ToString() != Brushes.White.ToString())
                            reachgetobj.Background = Brushes.White;
                    }
                }
                isFirstPoint = "";
            }
        }
        /// <summary>
        /// 设置表格列右键事件是否可用
        /// </summary>
        /// <param name="rowCount"></param>
        /// <param name="colCount"></param>
        private void SetTableContextMenu(int rowCount, int colCount)
        {
            // Changes the items of the TabMenu resource that every cell uses. The submenu whose
            // header text is "删除" holds the delete-row and delete-column items.
            ContextMenu contextMenu = (ContextMenu)this.FindResource("TabMenu");
            foreach (object tabMenuHeader in contextMenu.Items)
            {
                if (tabMenuHeader is MenuItem)
                {
                    MenuItem mi = tabMenuHeader as MenuItem;
                    if (mi.Header.ToString() == "删除")
                    {
                        foreach (MenuItem mitem in mi.Items)
                        {
                            if (mitem.Name == "tab_delete_row")
                            {
                                // Delete-row is disabled at exactly one row definition and enabled
                                // otherwise.
                                if (rowCount == 1)
                                {
                                    mitem.IsEnabled = false;
                                }
                                else
                                {
                                    mitem.IsEnabled = true;
                                }
                            }
                            if (mitem.Name == "tab_delete_col")
                            {
                                // Delete-column is disabled at exactly one column definition and
                                // enabled otherwise.
                                if (colCount == 1)
                                {
                                    mitem.IsEnabled = false;
                                }
                                else
                                {
                                    mitem.IsEnabled = true;
                                }
                            }
                        }
                    }
                    if (mi.Name.ToString() == "tab_mergr" || mi.Name.ToString() == "tab_split")
                    {
                        // Merge and split are disabled only when the table is down to one row
                        // definition and one column definition.
                        if (rowCount == 1 && colCount == 1)
                        {
                            mi.IsEnabled = false;
                        }
                        else
                        {
                            mi.IsEnabled = true;
                        }
                    }
                }
            }
        }
        #endregion

        #region RichTextBox新特性
        /// <summary>
        /// 生成带侧栏边框
        /// </summary>
        private void btn_Outer_Click(object sender, RoutedEventArgs e)
        {
            // The button does nothing unless a tab is selected.
            TabControlWithClose.UCTabItemWithClose aa = (TabControlWithClose.UCTabItemWithClose)tabControl_1.SelectedItem;
            if (aa == null)
            {
                return;
            }

            OuterWindow outerWindow = new OuterWindow();
            outerWindow.Owner = this;
            outerWindow.ShowInTaskbar = false;
            // Results from the bordered-frame dialog arrive in OuterWindow_TransfEvent while the
            // modal dialog is open.
            outerWindow.TransfEvent += new OuterWindow.TransfDelegate(OuterWindow_TransfEvent);
            outerWindow.ShowDialog();
        }
        #endregion
    }
}
