using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TorveRex;

namespace RenviRo {

    public partial class MainWindow : Window {

        /// <summary>
        /// Fills the font combos from the focused box, then marks its DockPanel with diagonal
        /// hatching.
        /// </summary>
        private void Rtb_GotFocus(object sender, RoutedEventArgs e) {
            RichTextBox richTextBox = sender as RichTextBox;
            if (richTextBox != null) {
                // The Tag holds the size as entered, so the combo shows that rather than the
                // rendered FontSize.
                TextPropertyModel textProperty = richTextBox.Tag as TextPropertyModel;
                if (textProperty != null) {
                    cb_FontSize.Text = textProperty.FontSize;
                }
                cb_FontFamily.Text = richTextBox.FontFamily.ToString();
                DockPanel dockPanel = richTextBox.Parent as DockPanel;
                if (dockPanel != null) {
                    dockPanel.Background = GenerateRightObliqueLineBrush();
                    // A black background marks a highlighted box and is kept. Any other background
                    // goes white so the box stands out from the hatching. Brushes are compared by
                    // their colour strings because brush instances differ.
                    if (richTextBox.Background.ToString() != Brushes.Black.ToString())
                        richTextBox.Background = Brushes.White;
                }
            }
        }

        /// <summary>
        /// Builds a hatch that rises to the right. One line runs from (0,3) to (5,0) in a 5x3 tile.
        /// The next tile up and to the right begins at that end point, so the tiled segments join
        /// into unbroken diagonals.
        /// </summary>
        private DrawingBrush GenerateRightObliqueLineBrush() {
            Pen pen = new Pen(Brushes.Black, 0.8);
            GeometryGroup geometryGroup = new GeometryGroup();
            LineGeometry line = new LineGeometry(new Point(0d, 3d), new Point(5d, 0d));
            geometryGroup.Children.Add(line);
            GeometryDrawing drawing = new GeometryDrawing(null, pen, geometryGroup);
            DrawingBrush brush = new DrawingBrush(drawing);
            // Absolute units with Stretch None keep the tile at 5x3 device-independent pixels and
            // the 0.8 pen unscaled, whatever the size of the area being filled.
            brush.ViewportUnits = BrushMappingMode.Absolute;
            brush.Viewport = new Rect(0d, 0d, 5d, 3d);
            brush.TileMode = TileMode.Tile;
            brush.Stretch = Stretch.None;
            return brush;
        }

        /// <summary>
        /// Opens the table dialog only while a label tab is selected. The result comes back through
        /// TransfEvent while the modal dialog is open.
        /// </summary>
        private void btn_Table_Click(object sender, RoutedEventArgs e) {
            TabControlWithClose.UCTabItemWithClose tabItem = (TabControlWithClose.UCTabItemWithClose)tabControl_1.SelectedItem;
            if (tabItem != null) {
                InsertTableWindow insertTableWindow = new InsertTableWindow();
                insertTableWindow.Owner = this;
                insertTableWindow.ShowInTaskbar = false;
                insertTableWindow.TransfEvent += new InsertTableWindow.TransfDelegate(InsertTableWindow_TransfEvent);
                insertTableWindow.ShowDialog();
            }
        }

        /// <summary>
        /// A null model means nothing was confirmed, so the label is left unmarked as edited.
        /// </summary>
        private void InsertTableWindow_TransfEvent(InsertTableModel insertTableModel) {
            if (insertTableModel != null) {
                Global.isEdit = true;
                SetTable(insertTableModel);
            }
        }

        /// <summary>
        /// Either edits the table named in the model (isAgin) or adds a new one to the print grid.
        /// Track counts follow the n + (n - 1) layout: cells sit on even indices and 1px splitter
        /// tracks on odd ones. For example, 3 rows give 5 row definitions.
        /// </summary>
        private void SetTable(InsertTableModel insertTableModel) {
            Grid printGrid = GetPrintGrid();
            if (printGrid == null || insertTableModel == null) {
                return;
            }
            if (insertTableModel.isAgin) {
                ContentControl tableControl = printGrid.FindName(insertTableModel.ContentControlName) as ContentControl;
                if (tableControl == null) {
                    return;
                }
                // Undo stores new minus old, e.g. an old left of 10 and a new Hlength of 25 give
                // 15.
                double leftChange = insertTableModel.Hlength - tableControl.Margin.Left;
                double topChange = insertTableModel.Vlength - tableControl.Margin.Top;
                double widthChange = insertTableModel.Wlength - tableControl.Width;
                double heightChange = insertTableModel.Elength - tableControl.Height;
                double oldAngle = 0d;
                RotateTransform oldRotate = tableControl.LayoutTransform as RotateTransform;
                if (oldRotate != null) {
                    oldAngle = oldRotate.Angle;
                }
                tableControl.LayoutTransform = new RotateTransform(insertTableModel.Rotate);
                DPI dpi = new DPI();
                // The width item is read as text up to the first 'm', so "40mm" gives 40. Anything
                // that is not a number makes double.Parse throw.
                double labelWidthMm = double.Parse(cb_lableWidth.SelectedValue.ToString().Split('m')[0]);
                double labelWidthPx = dpi.GetMmToPx(labelWidthMm);
                if (isHorizontal) {
                    // For example, an ActualHeight of 600 with a label of 400px gives a bottom
                    // margin of -100.
                    double bottom = -((tabControl_1.ActualHeight - labelWidthPx) / 2d);
                    tableControl.Margin = new Thickness(insertTableModel.Hlength, insertTableModel.Vlength, 0d, bottom);
                } else {
                    double right = -((tabControl_1.ActualWidth - labelWidthPx) / 2d);
                    tableControl.Margin = new Thickness(insertTableModel.Hlength, insertTableModel.Vlength, right, 0d);
                }
                tableControl.Height = insertTableModel.Elength;
                tableControl.Width = insertTableModel.Wlength;
                // Line style 1 is assumed when the table has no Tag yet.
                int oldLineStyle = 1;
                if (tableControl.Tag != null) {
                    oldLineStyle = Convert.ToInt32(tableControl.Tag.ToString());
                }
                tableControl.Tag = insertTableModel.LineStyle;
                string rowAction = "";
                string colAction = "";
                int rowsBefore = 0;
                int rowsAfter = 0;
                int colsBefore = 0;
                int colsAfter = 0;
                Grid tabMainGrid = printGrid.FindName(insertTableModel.tabControlName) as Grid;
                // (OldRows + 1) / 2 turns the track count back into cells, so 5 tracks means 3
                // rows. Asking for 4 rows grows the grid to 7 tracks.
                if (insertTableModel.Rows > (insertTableModel.OldRows + 1) / 2) {
                    rowAction = "addRow";
                    oldRows = insertTableModel.OldRows;
                    newRow = insertTableModel.Rows + (insertTableModel.Rows - 1);
                    rowsBefore = insertTableModel.OldRows;
                    rowsAfter = newRow;
                    SetAddTableRow(tabMainGrid, oldRows, newRow, 1);
                }
                if (insertTableModel.Col > (insertTableModel.OldCol + 1) / 2) {
                    colAction = "addCol";
                    oldCol = insertTableModel.OldCol;
                    newCol = insertTableModel.Col + (insertTableModel.Col - 1);
                    colsBefore = insertTableModel.OldCol;
                    colsAfter = newCol;
                    SetAddTableCol(tabMainGrid, oldCol, newCol, 1);
                }
                // When shrinking, the target is the track count for the requested rows. For
                // example, going from 7 tracks to 2 rows deletes down to 3 tracks.
                int targetRows = insertTableModel.Rows + (insertTableModel.Rows - 1);
                if (insertTableModel.OldRows > targetRows) {
                    rowAction = "deleteRow";
                    rowsAfter = targetRows;
                    rowsBefore = insertTableModel.OldRows;
                    SetDeleteTableRow(tabMainGrid, targetRows, insertTableModel.OldRows);
                }
                int targetCols = insertTableModel.Col + (insertTableModel.Col - 1);
                if (insertTableModel.OldCol > targetCols) {
                    colAction = "deleteCol";
                    colsAfter = targetCols;
                    colsBefore = insertTableModel.OldCol;
                    SetDeleteTableCol(tabMainGrid, targetCols, insertTableModel.OldCol);
                }
                // This runs after any rows or columns are added, because SetAddTableRow and
                // SetAddTableCol are given style 1 here. This call restyles every splitter, new
                // ones included.
                SetTableLineStyle(tabMainGrid, insertTableModel.LineStyle);
                // The undo payload order is fixed: four position and size deltas, old and new
                // angle, row action with before and after counts, column action with before and
                // after counts, old and new line style.
                CommandStack.AddUndoTable(tableControl, tabMainGrid, CommandTypes.EditTableProperty, new object[] { leftChange, topChange, widthChange, heightChange, oldAngle, insertTableModel.Rotate, rowAction, rowsBefore, rowsAfter, colAction, colsBefore, colsAfter, oldLineStyle, insertTableModel.LineStyle });
            } else {
                GetClearSelect(printGrid);
                // getCerateTable builds from these fields, so they must be zero for a fresh table.
                oldRows = 0;
                oldCol = 0;
                // The names are registered in a name scope and must be unique. The timestamp goes
                // down to ten-thousandths of a second.
                string controlName = "cc_table" + DateTime.Now.ToString("yyyyMMddHHmmssffff");
                // The extra 4 in size, with the -2 left and top margins below, makes the table
                // overhang the print grid by 2px on each side.
                ContentControl tableControl = new ContentControl {
                    Width = printGrid.ActualWidth + 4d,
                    Height = printGrid.ActualHeight + 4d,
                    Name = controlName,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(0d)
                };
                DPI dpi = new DPI();
                double labelWidthMm = double.Parse(cb_lableWidth.SelectedValue.ToString().Split('m')[0]);
                double labelWidthPx = dpi.GetMmToPx(labelWidthMm);
                if (isHorizontal) {
                    double bottom = -((tabControl_1.ActualHeight - labelWidthPx) / 2d);
                    tableControl.Margin = new Thickness(-2d, -2d, -2d, bottom);
                } else {
                    double right = -((tabControl_1.ActualWidth - labelWidthPx) / 2d);
                    tableControl.Margin = new Thickness(-2d, -2d, right, -2d);
                }
                tableControl.Style = (Style)this.FindResource("DesignerItemStyle");
                tableControl.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ContentControl_PreviewMouseLeftButtonDown);
                tableControl.Tag = insertTableModel.LineStyle;
                // The suffix links gridBorder, tabBorder and tabMainGrid. SetTableLineStyle finds
                // the border by swapping "tabMainGrid" for "tabBorder" in the grid's name.
                string suffix = DateTime.Now.ToString("yyyyMMddHHmmssffff");
                Grid gridBorder = new Grid {
                    Name = "gridBorder" + suffix,
                    Margin = new Thickness(0d),
                    Background = Brushes.Transparent,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch
                };
                gridBorder.ContextMenu = (ContextMenu)this.FindResource("TabMenu2");
                Rectangle tabBorder = new Rectangle {
                    Name = "tabBorder" + suffix,
                    Stroke = Brushes.Black,
                    StrokeThickness = 1d,
                    Margin = new Thickness(1d)
                };
                Grid tabMainGrid = new Grid {
                    Name = "tabMainGrid" + suffix,
                    Background = Brushes.White,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Margin = new Thickness(1d)
                };
                // Thermal printers get a 5px inset instead of the overhang.
                if (Global.printerInfoModel.supportHeatSensitive) {
                    tableControl.Width = printGrid.ActualWidth - 10d;
                    tableControl.Height = printGrid.ActualHeight - 10d;
                    tableControl.Margin = new Thickness(5d, 5d, 5d, 5d);
                }
                // Left and Top carry over from above. Right and Bottom stay negative while Left +
                // Width is below maxContrSize. For example, with maxContrSize 1000, Left 5 and
                // Width 300, the right margin is -695.
                tableControl.Margin = new Thickness(tableControl.Margin.Left, tableControl.Margin.Top, -(maxContrSize - tableControl.Margin.Left - tableControl.Width), -(maxContrSize - tableControl.Margin.Top - tableControl.Height));
                gridBorder.Children.Add(tabMainGrid);
                tableControl.Content = gridBorder;
                printGrid.Children.Add(tableControl);
                printGrid.RegisterName(controlName, tableControl);
                tableControl.RegisterName("gridBorder" + suffix, gridBorder);
                gridBorder.RegisterName("tabMainGrid" + suffix, tabMainGrid);
                // The border is added after the cell grid, so it is drawn on top of the cells.
                gridBorder.Children.Add(tabBorder);
                gridBorder.RegisterName("tabBorder" + suffix, tabBorder);
                // Cells and splitters are built before the line style is applied, because
                // SetTableLineStyle only styles splitters that already exist.
                getCerateTable(tabMainGrid, insertTableModel.Rows, insertTableModel.Col);
                SetTableLineStyle(tabMainGrid, insertTableModel.LineStyle);
                checkControlName = tableControl.Name;
                Selector.SetIsSelected(tableControl, true);
                SetAlignIsEnabled();
                CommandStack.AddUndo(tableControl, CommandTypes.Add, new object[0]);
                SetDrag();
            }
        }

        /// <summary>
        /// 0 gives light grey solid lines, 1 black solid, and 2 black with 5/5 dashes. Any other
        /// value leaves the border as it was and clears the splitter style.
        /// </summary>
        private void SetTableLineStyle(Grid tabMainGrid, int LineStyle) {
            if (tabMainGrid == null) {
                return;
            }
            Style splitterStyle = null;
            if (LineStyle == 0) {
                splitterStyle = (Style)this.FindResource("myGridSplitter0");
            } else if (LineStyle == 1) {
                splitterStyle = (Style)this.FindResource("myGridSplitter1");
            } else if (LineStyle == 2) {
                splitterStyle = (Style)this.FindResource("myGridSplitter2");
            }
            string borderName = tabMainGrid.Name.Replace("tabMainGrid", "tabBorder");
            Grid gridBorder = tabMainGrid.Parent as Grid;
            Rectangle tabBorder = gridBorder.FindName(borderName) as Rectangle;
            if (tabBorder != null) {
                if (LineStyle == 0) {
                    tabBorder.Stroke = Brushes.LightGray;
                    tabBorder.StrokeDashArray = null;
                } else if (LineStyle == 2) {
                    tabBorder.Stroke = Brushes.Black;
                    tabBorder.StrokeDashArray = new DoubleCollection { 5d, 5d };
                } else if (LineStyle == 1) {
                    tabBorder.Stroke = Brushes.Black;
                    tabBorder.StrokeDashArray = null;
                }
            }
            for (int i = 0; i < tabMainGrid.Children.Count; i++) {
                GridSplitter splitter = tabMainGrid.Children[i] as GridSplitter;
                if (splitter != null) {
                    splitter.Style = splitterStyle;
                }
            }
        }

        /// <summary>
        /// Builds the table from track index oldRows and oldCol onward. The definition loops count
        /// from 1, so an odd loop index is an even track, which is a star-sized cell. An even loop
        /// index is a 1px splitter track.
        /// </summary>
        private void getCerateTable(Grid tabMainGrid, int row, int col) {
            newRow = row + (row - 1);
            newCol = col + (col - 1);
            for (int rowIndex = oldRows + 1; rowIndex <= newRow; rowIndex++) {
                if (rowIndex % 2 != 0) {
                    tabMainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1d, GridUnitType.Star) });
                } else {
                    tabMainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1d, GridUnitType.Pixel) });
                }
            }
            for (int colIndex = oldCol + 1; colIndex <= newCol; colIndex++) {
                if (colIndex % 2 != 0) {
                    tabMainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
                } else {
                    tabMainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Pixel) });
                }
            }
            for (int colIndex = oldCol; colIndex <= newCol - 1; colIndex++) {
                for (int rowIndex = oldRows; rowIndex <= newRow - 1; rowIndex++) {
                    // Column splitters are created once, in row 0. Their row span of 500 lets the
                    // grid clamp them so each covers every row, including rows added later.
                    if (rowIndex == 0 && colIndex % 2 != 0) {
                        string splitterName = "gs_" + rowIndex + "_" + colIndex + "_" + tabMainGrid.Name;
                        GridSplitter splitter = new GridSplitter {
                            Name = splitterName,
                            Width = 2d,
                            HorizontalAlignment = HorizontalAlignment.Stretch,
                            BorderThickness = new Thickness(0d),
                        };
                        Grid.SetColumn(splitter, colIndex);
                        Grid.SetRow(splitter, rowIndex);
                        Grid.SetRowSpan(splitter, 500);
                        tabMainGrid.Children.Add(splitter);
                        tabMainGrid.RegisterName(splitterName, splitter);
                    } else {
                        // Cells exist only where both indices are even. Their names carry the row
                        // and then the column, which TabDocument_MouseLeftButtonDown parses back
                        // out of the name.
                        if (colIndex % 2 == 0 && rowIndex % 2 == 0) {
                            // The model keeps the unscaled size "18", while the box renders at 18
                            // times FontSizeScale.
                            TextPropertyModel textProperty = new TextPropertyModel { FontSize = "18" };
                            string cellName = "a_" + rowIndex + "_" + colIndex + "_" + tabMainGrid.Name;
                            RichTextBox cell = new RichTextBox {
                                Name = cellName,
                                Margin = new Thickness(0d),
                                HorizontalAlignment = HorizontalAlignment.Stretch,
                                VerticalAlignment = VerticalAlignment.Stretch,
                                BorderBrush = Brushes.Transparent,
                                FontSize = 18d * FontSizeScale,
                                FontFamily = new FontFamily(cb_FontFamily.SelectedValue.ToString()),
                                Tag = textProperty,
                                VerticalContentAlignment = VerticalAlignment.Center
                            };
                            cell.Document = new FlowDocument { LineHeight = 1d, PagePadding = new Thickness(0d) };
                            cell.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(TabDocument_MouseLeftButtonDown);
                            cell.GotFocus += new RoutedEventHandler(TabRichTextBox_GotFocus);
                            cell.TextChanged += new TextChangedEventHandler(TabRichTextBox_TextChanged);
                            cell.ContextMenu = (ContextMenu)this.FindResource("TabMenu");
                            Grid.SetColumn(cell, colIndex);
                            Grid.SetRow(cell, rowIndex);
                            tabMainGrid.Children.Add(cell);
                            tabMainGrid.RegisterName(cellName, cell);
                        }
                        // Row splitters are created once, in column 0, and span every column the
                        // same way.
                        if (rowIndex % 2 != 0 && colIndex == 0) {
                            string splitterName = "gs_" + rowIndex + "_" + colIndex + "_" + tabMainGrid.Name;
                            GridSplitter splitter = new GridSplitter {
                                Name = splitterName,
                                Height = 2d,
                                HorizontalAlignment = HorizontalAlignment.Stretch,
                                BorderThickness = new Thickness(0d),
                            };
                            Grid.SetColumn(splitter, colIndex);
                            Grid.SetRow(splitter, rowIndex);
                            Grid.SetColumnSpan(splitter, 500);
                            tabMainGrid.Children.Add(splitter);
                            tabMainGrid.RegisterName(splitterName, splitter);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An undo step is recorded only when the text really changed, no undo is being replayed,
        /// and isDataGrid is not set. isDataGrid is cleared after every change, so it suppresses
        /// only a single change.
        /// </summary>
        private void TabRichTextBox_TextChanged(object sender, TextChangedEventArgs e) {
            Global.isEdit = true;
            RichTextBox richTextBox = sender as RichTextBox;
            if (richTextBox != null) {
                TextRange range = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                if (rtbLastText != range.Text && !isUndo && !isDataGrid) {
                    CommandStack.AddUndo(richTextBox, CommandTypes.RichTextBoxEdit, rtbLastText, range.Text);
                    rtbLastText = range.Text;
                }
                isDataGrid = false;
            }
        }

        /// <summary>
        /// Focusing a cell deselects the whole table, so typing does not act on the designer item.
        /// </summary>
        private void TabRichTextBox_GotFocus(object sender, RoutedEventArgs e) {
            RichTextBox richTextBox = sender as RichTextBox;
            if (richTextBox == null) {
                return;
            }
            Grid tabMainGrid = richTextBox.Parent as Grid;
            if (tabMainGrid != null) {
                Grid gridBorder = tabMainGrid.Parent as Grid;
                if (gridBorder != null) {
                    ContentControl tableControl = gridBorder.Parent as ContentControl;
                    if (tableControl != null) {
                        Selector.SetIsSelected(tableControl, false);
                    }
                }
            }
            checkRichTextBoxName = richTextBox.Name;
            TextRange range = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            // This is the baseline that TabRichTextBox_TextChanged compares against.
            rtbLastText = range.Text;
            TextPropertyModel textProperty = richTextBox.Tag as TextPropertyModel;
            // An empty cell is sized to its height taken as points (height / 96 * 72). A 40px cell
            // gives 30. With a FontSizeScale of 1.5, "20" is stored as the unscaled size.
            if (string.IsNullOrWhiteSpace(richTextBox.Selection.Text) && string.IsNullOrWhiteSpace(range.Text)) {
                richTextBox.FontSize = Math.Floor(richTextBox.ActualHeight / 96d * 72d);
                textProperty.FontSize = Math.Floor(richTextBox.ActualHeight / 96d * 72d / FontSizeScale).ToString();
                richTextBox.Tag = textProperty;
            }
            if (textProperty != null) {
                cb_FontSize.Text = textProperty.FontSize;
            }
            cb_FontFamily.Text = richTextBox.FontFamily.ToString();
        }

        private void TabDocument_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // 单元格的文档不接收输入(IsDocumentEnabled 未设)，点击在单元格上预览
            RichTextBox clickedCell = sender as RichTextBox;
            Grid tabMainGrid = clickedCell.Parent as Grid;
            // With Shift held, the first click sets the anchor. isFirstPoint stays set, so each
            // later Shift-click re-selects the rectangle from that same anchor.
            if (isShift) {
                if (string.IsNullOrEmpty(isFirstPoint)) {
                    isFirstPoint = clickedCell.Name;
                    // parts[1] is the row index and parts[2] the column index of the track, as in
                    // "a_{row}_{col}_{grid}".
                    string[] parts = clickedCell.Name.Split('_');
                    x1 = Convert.ToInt32(parts[1]);
                    y1 = Convert.ToInt32(parts[2]);
                    px1 = x1;
                    py1 = y1;
                } else {
                    string[] parts = clickedCell.Name.Split('_');
                    x2 = Convert.ToInt32(parts[1]);
                    y2 = Convert.ToInt32(parts[2]);
                    int minX, maxX, minY, maxY;
                    // The order is normalised so the loops run from min to max whichever way the
                    // selection was dragged. px1..py2 keep the resulting rectangle.
                    if (x2 >= x1) {
                        maxX = x2;
                        minX = x1;
                    } else {
                        maxX = x1;
                        minX = x2;
                    }
                    if (y2 >= y1) {
                        maxY = y2;
                        minY = y1;
                    } else {
                        maxY = y1;
                        minY = y2;
                    }
                    px1 = minX;
                    px2 = maxX;
                    py1 = minY;
                    py2 = maxY;
                    foreach (UIElement child in tabMainGrid.Children) {
                        RichTextBox cell = child as RichTextBox;
                        // Earlier highlights are cleared first. Cells with white text are skipped
                        // so their background stays as it is.
                        if (cell != null && cell.Foreground.ToString() != Brushes.White.ToString()) {
                            cell.Background = Brushes.White;
                        }
                    }
                    // Odd indices between cells find no cell and are passed over.
                    for (int rowIndex = minX; rowIndex <= maxX; rowIndex++) {
                        for (int colIndex = minY; colIndex <= maxY; colIndex++) {
                            string cellName = "a_" + rowIndex + "_" + colIndex + "_" + tabMainGrid.Name;
                            RichTextBox cell = tabMainGrid.FindName(cellName) as RichTextBox;
                            if (cell != null) {
                                cell.Background = Brushes.Black;
                            }
                        }
                    }
                }
                clickedCell.Background = Brushes.Black;
            } else {
                // A plain click drops the anchor and clears all highlighting in this table.
                isFirstPoint = "";
                x1 = x2 = y1 = y2 = 0;
                foreach (UIElement child in tabMainGrid.Children) {
                    RichTextBox cell = child as RichTextBox;
                    if (cell != null && cell.Foreground.ToString() != Brushes.White.ToString()) {
                        cell.Background = Brushes.White;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same mapping as SetTableLineStyle. Values other than 0, 1 or 2 return null.
        /// </summary>
        private Style GetTableLineStyle(int LineStyle) {
            Style splitterStyle = null;
            if (LineStyle == 0) {
                splitterStyle = (Style)this.FindResource("myGridSplitter0");
            } else if (LineStyle == 1) {
                splitterStyle = (Style)this.FindResource("myGridSplitter1");
            } else if (LineStyle == 2) {
                splitterStyle = (Style)this.FindResource("myGridSplitter2");
            }
            return splitterStyle;
        }

        private void tab_insert_row_Click(object sender, RoutedEventArgs e) {
            MenuItem menuItem = e.Source as MenuItem;
            // The menu item sits inside a submenu, so its parent's parent is the ContextMenu,
            // whose PlacementTarget is the cell that was right-clicked.
            UIElement target = ((menuItem.Parent as MenuItem).Parent as ContextMenu).PlacementTarget;
            RichTextBox richTextBox = target as RichTextBox;
            if (richTextBox != null) {
                Grid tabMainGrid = richTextBox.Parent as Grid;
                if (tabMainGrid != null) {
                    Grid gridBorder = tabMainGrid.Parent as Grid;
                    ContentControl tableControl = gridBorder.Parent as ContentControl;
                    // 行数取这张表格自己的
                    oldRows = tabMainGrid.RowDefinitions.Count;
                    newRow = oldRows + 2;
                    // The table's Tag holds the line style that SetTable stored.
                    SetAddTableRow(tabMainGrid, oldRows, newRow, Convert.ToInt32(tableControl.Tag.ToString()));
                    // The move, size, angle and line-style slots are zeros and ones, so undo only
                    // reverses the row change.
                    CommandStack.AddUndoTable(tableControl, tabMainGrid, CommandTypes.EditTableProperty, new object[] { 0, 0, 0, 0, 0, 0, "addRow", oldRows, newRow, "", 0, 0, 1, 1 });
                }
            }
        }

        /// <summary>
        /// Appends one splitter track and one cell track to a grid that has oldRows tracks. For
        /// example, 5 tracks become 7: index 5 is 1px and index 6 is star-sized.
        /// </summary>
        private void SetAddTableRow(Grid tabMainGrid, int oldRows, int newRow, int LineStyle) {
            if (tabMainGrid == null) {
                return;
            }
            // An active Shift selection is cleared before the layout changes.
            if (!string.IsNullOrEmpty(isFirstPoint)) {
                ClearCheck(tabMainGrid);
            }
            double rowHeight = 0d;
            // Each cell row is fixed to a star weight equal to its current pixel height, so
            // existing rows keep their proportions. The new row takes the weight of the last cell
            // row. Splitter tracks stay at 1px.
            for (int i = 0; i < tabMainGrid.RowDefinitions.Count; i++) {
                RowDefinition rowDefinition = tabMainGrid.RowDefinitions[i];
                if (i % 2 == 0) {
                    rowDefinition.Height = new GridLength(rowDefinition.ActualHeight, GridUnitType.Star);
                    rowHeight = rowDefinition.ActualHeight;
                }
            }
            for (int rowIndex = oldRows + 1; rowIndex <= newRow; rowIndex++) {
                if (rowIndex % 2 != 0) {
                    tabMainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(rowHeight, GridUnitType.Star) });
                } else {
                    tabMainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1d, GridUnitType.Pixel) });
                }
            }
            // Runs only over the new tracks. Cells go on even columns and the row splitter on
            // column 0, spanning every column.
            for (int rowIndex = newRow - 1; rowIndex > oldRows - 1; rowIndex--) {
                for (int colIndex = 0; colIndex < tabMainGrid.ColumnDefinitions.Count; colIndex++) {
                    if (colIndex % 2 == 0 && rowIndex % 2 == 0) {
                        TextPropertyModel textProperty = new TextPropertyModel { FontSize = "18" };
                        string cellName = "a_" + rowIndex + "_" + colIndex + "_" + tabMainGrid.Name;
                        RichTextBox cell = new RichTextBox {
                            Name = cellName,
                            Margin = new Thickness(0d),
                            HorizontalAlignment = HorizontalAlignment.Stretch,
                            VerticalAlignment = VerticalAlignment.Stretch,
                            BorderBrush = Brushes.Transparent,
                            FontFamily = new FontFamily(cb_FontFamily.SelectedValue.ToString()),
                            Tag = textProperty
                        };
                        cell.Document = new FlowDocument { LineHeight = 1d, PagePadding = new Thickness(0d) };
                        cell.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(TabDocument_MouseLeftButtonDown);
                        cell.ContextMenu = (ContextMenu)this.FindResource("TabMenu");
                        cell.GotFocus += new RoutedEventHandler(TabRichTextBox_GotFocus);
                        cell.TextChanged += new TextChangedEventHandler(TabRichTextBox_TextChanged);
                        Grid.SetColumn(cell, colIndex);
                        Grid.SetRow(cell, rowIndex);
                        tabMainGrid.Children.Add(cell);
                        tabMainGrid.RegisterName(cellName, cell);
                    }
                    if (rowIndex % 2 != 0 && colIndex == 0) {
                        string splitterName = "gs_" + rowIndex + "_" + colIndex + "_" + tabMainGrid.Name;
                        GridSplitter splitter = new GridSplitter {
                            Name = splitterName,
                            Height = 2d,
                            HorizontalAlignment = HorizontalAlignment.Stretch,
                            BorderThickness = new Thickness(0d),
                        };
                        // New splitters take the table's line style directly.
                        splitter.Style = GetTableLineStyle(LineStyle);
                        Grid.SetColumn(splitter, colIndex);
                        Grid.SetRow(splitter, rowIndex);
                        Grid.SetColumnSpan(splitter, 500);
                        tabMainGrid.Children.Add(splitter);
                        tabMainGrid.RegisterName(splitterName, splitter);
                    }
                }
            }
            if (tabMainGrid.RowDefinitions.Count > 1) {
                SetTableContextMenu(tabMainGrid.RowDefinitions.Count, tabMainGrid.ColumnDefinitions.Count);
            }
        }

        private void tab_insert_col_Click(object sender, RoutedEventArgs e) {
            MenuItem menuItem = e.Source as MenuItem;
            UIElement target = ((menuItem.Parent as MenuItem).Parent as ContextMenu).PlacementTarget;
            RichTextBox richTextBox = target as RichTextBox;
            if (richTextBox != null) {
                Grid tabMainGrid = richTextBox.Parent as Grid;
                if (tabMainGrid != null) {
                    Grid gridBorder = tabMainGrid.Parent as Grid;
                    ContentControl tableControl = gridBorder.Parent as ContentControl;
                    // 列数取这张表格自己的
                    oldCol = tabMainGrid.ColumnDefinitions.Count;
                    newCol = oldCol + 2;
                    // The table's Tag holds the line style. Two tracks are added, one splitter
                    // track and one cell track.
                    SetAddTableCol(tabMainGrid, oldCol, newCol, Convert.ToInt32(tableControl.Tag.ToString()));
                    // Only the column slots carry the change; the rest are neutral values.
                    CommandStack.AddUndoTable(tableControl, tabMainGrid, CommandTypes.EditTableProperty, new object[] { 0, 0, 0, 0, 0, 0, "", 0, 0, "addCol", oldCol, newCol, 1, 1 });
                }
            }
        }
    }
}
