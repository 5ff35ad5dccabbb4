/*
 * Handles the design area's right-click Property command and applies the results of two of the
 * dialogs it opens. cm_Property_Click takes the element the context menu was opened on and picks
 * an editor from its WPF type and from the '_'-separated parts of its name. It fills a model with
 * the element's content, position, size and rotation, plus the shared dBlankPX, PaperMargin and
 * isHorizontal values, and opens that editor as a modal dialog owned by this window. Each dialog
 * reports back through its TransfEvent; the handlers for label properties and inserted images are
 * here. Element names and Tag strings hold the state: the click handler parses them, and
 * InsertImageWindow_TransfEvent writes the image Tag in the 'light_contrast' form that the click
 * handler reads.
 */
using TorveRex;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace RenviRo
{


	/// <summary>
	/// MainWindow.xaml 的交互逻辑
	/// </summary>
	public partial class MainWindow : Window
	{
		#region 1 @@属性菜单触发事件
		//设计区域右键打开设置菜单
		private void cm_Property_Click(object sender, RoutedEventArgs e) 
		{
			// Resets the drag flag before any editor dialog opens.
			isDragDropInEffect = false;
			// Stays 0 unless a RotateTransform is found. Each branch reads the angle from the
			// element that carries the rotation for that kind: the RichTextBox, the barcode Grid,
			// the Image, or the shape or line Grid.
			double angle = 0;
			// The ContextMenu's PlacementTarget is the element that was right-clicked. The cast
			// chain expects the clicked MenuItem to sit directly inside that ContextMenu.
			UIElement uI = (((e.Source as MenuItem).Parent as ContextMenu).PlacementTarget);
			// Every position below is translated into the coordinates of this print grid.
			Grid printGrid = GetPrintGrid();
			// A text item may be hit on the RichTextBox itself or on a DockPanel that holds it as
			// its first child.
			if (uI is RichTextBox || uI is DockPanel)
			{
				RichTextBox richTextBox = null;
				if (uI is RichTextBox)
				{
					richTextBox = uI as RichTextBox;
				}
				else
				{
					DockPanel dockPanel = uI as DockPanel;
					richTextBox = dockPanel.Children[0] as RichTextBox;

				}
				if (richTextBox != null)
				{
					//获取文字框左坐标
					System.Windows.Point P1 = richTextBox.TranslatePoint(new System.Windows.Point(), printGrid);
					// The dialog position comes from the element named by checkControlName,
					// shifted 5 px on each axis below. For example, an offset of (40, 60) gives
					// Hlength 45 and Vlength 65.
					FrameworkElement contentControl = printGrid.FindName(checkControlName) as FrameworkElement;
					System.Windows.Point P2 = contentControl.TranslatePoint(new System.Windows.Point(), printGrid);
					TextPropertyModel textPropertyModel = richTextBox.Tag as TextPropertyModel;
					RotateTransform transform = richTextBox.LayoutTransform as RotateTransform;
					if (transform != null)
					{
						angle = transform.Angle;
					}
					//打开内容编辑窗体
					string[] u0 = richTextBox.Name.Split('_');
					// This test and the one for plain text exclude each other, because one needs
					// u0[1] to be date and the other needs it not to be.
					if (richTextBox.Name.Contains("rtb_date") && u0[1].Equals("date"))
					{
						// The third name part must match yyyyMMddHHmmss exactly, or ParseExact
						// throws. The fourth part becomes the selected format index, the stamp
						// text comes from the host control's Tag, and the format falls back to ""
						// when the RichTextBox Tag holds no TextPropertyModel.
						DateTime dateTime = DateTime.ParseExact(u0[2], "yyyyMMddHHmmss", CultureInfo.CurrentCulture);
						TimeStampModel timeStampModel = new TimeStampModel()
						{
							ControlName = richTextBox.Name,
							DtDateTime = dateTime,
							SelectIndex = Convert.ToInt32(u0[3]),
							IsAgain = true,
							Hlength = P2.X + 5,
							Vlength = P2.Y + 5,
							Wlength = richTextBox.ActualWidth,
							Elength = richTextBox.ActualHeight,
							Rotate = angle,
							dBlank = dBlankPX,
							paperMargin = PaperMargin,
							isHorizontal = isHorizontal,
							TimeStamp = contentControl.Tag.ToString(),
							TimeStampFormat = textPropertyModel != null ? textPropertyModel.TimeStampFormat : ""
						};
						// Every editor is opened the same way: owned by this window, kept off the
						// taskbar, with its TransfEvent wired to the matching handler. ShowDialog
						// then blocks this method until the dialog closes.
						TimeStampWindow timeStampWindow = new TimeStampWindow(timeStampModel);
						timeStampWindow.Owner = this;
						timeStampWindow.ShowInTaskbar = false;
						timeStampWindow.TransfEvent += TimeWindow_TransfEvent;
						timeStampWindow.ShowDialog();
					}
					if (u0[0].Equals("rtb") && !u0[1].Equals("date"))
					{
						// The text editor gets the same offset position as the time stamp, and its
						// TextType is fixed.
						TextModel uu0 = new TextModel()
						{
							TextType = "文本",
							ControlName = richTextBox.Name,
							IsAgain = true,
							Hlength = P2.X + 5,
							Vlength = P2.Y + 5,
							Wlength = richTextBox.ActualWidth,
							Elength = richTextBox.ActualHeight,
							IsSaveSize = true,
							Rotate = angle,
							dBlank = dBlankPX,
							paperMargin = PaperMargin,
							isHorizontal = isHorizontal
						};
						TextWindow textWindow = new TextWindow(uu0);
						textWindow.Owner = this;
						textWindow.ShowInTaskbar = false;
						textWindow.TransfEvent += TextWindow_TransfEvent;
						textWindow.ShowDialog();
					}
				}
			}
			else if ((uI) is Image)
			{
				Image image = (uI) as Image;
				if (image != null)
				{
					string tag = image.Name;
					string[] strs = tag.Split('_');
					if (strs[0] == "bar")
					{
						#region 1 @@条形码
						// A barcode Image sits in a Grid inside a ContentControl. The rotation is
						// read from that Grid, and position and size from the ContentControl.
						Grid gridBarCode = image.Parent as Grid;
						ContentControl control = gridBarCode.Parent as ContentControl;
						RotateTransform transform = gridBarCode.LayoutTransform as RotateTransform;
						if (transform != null)
						{
							angle = transform.Angle;
						}
						System.Windows.Point P1 = control.TranslatePoint(new System.Windows.Point(), printGrid);
						//文本是否显示
						bool displayText = true;
						//文本位置字符串
						string textAlign = "";
						string starCode = "";
						double cpointWidth = 0;
						int multiple = 1;
						//该控件的属性
						BarCodeModel barCodeModelDb = control.Tag as BarCodeModel;
						// Display options come from the BarCodeModel kept in the ContentControl's
						// Tag. Without one, the defaults are: text shown, empty alignment and
						// start code, point width 0 and multiple 1.
						if (barCodeModelDb != null)
						{
							displayText = barCodeModelDb.DisplayText;
							textAlign = barCodeModelDb.textAlign;
							starCode = barCodeModelDb.StarCode;
							cpointWidth = barCodeModelDb.PointWidth;
							multiple = barCodeModelDb.Multiple;
						}
						//文本内容
						string content = "";
						// The content is taken from a TextBlock in the barcode grid. The
						// barCodeText of its TextPropertyModel tag is preferred over the shown
						// text, and with several TextBlocks the last one wins.
						foreach (UIElement item in gridBarCode.Children)
						{
							if (item is TextBlock)
							{
								TextBlock textBlock = item as TextBlock;
								if (textBlock != null)
								{
									content = textBlock.Text;
									if (textBlock.Tag != null)
									{
										TextPropertyModel textPropertyModel = textBlock.Tag as TextPropertyModel;
										if(textPropertyModel != null)
										{
											content = textPropertyModel.barCodeText;
										}
									}

								}
							}
						}
						string tagname = "";
						// The barcode Grid's Tag, when set, is passed on as colName.
						if (gridBarCode.Tag != null)
						{
							tagname = gridBarCode.Tag.ToString();
						}
						// Type and width are parsed from name parts 1 and 2. For example, an image
						// named bar_3_2 gives BarType 3 and BarWidth 2, and the full name goes
						// along as PreImageName.
						BarCodeModel barCodeModel = new BarCodeModel()
						{
							BarType = Convert.ToInt32(strs[1]),
							BarWidth = Convert.ToInt32(strs[2]),
							DisplayText = displayText,
							textAlign = textAlign,
							StarCode = starCode,
							Content = content,
							IsAgain = true,
							PreImageName = tag,
							Hlength = P1.X,
							Vlength = P1.Y,
							Wlength = control.ActualWidth,
							Elength = control.ActualHeight,
							IsSaveSize = true,
							Rotate = angle,
							colName = tagname,
							dBlank = dBlankPX,
							paperMargin = PaperMargin,
							isHorizontal = isHorizontal,
							PointWidth = cpointWidth,
							Multiple = multiple

						};
						BarCodeWindow2 barCodeWindow = new BarCodeWindow2(barCodeModel);
						barCodeWindow.Owner = this;
						barCodeWindow.ShowInTaskbar = false;
						barCodeWindow.TransfEvent += BarCodeWindow_TransfEvent;
						barCodeWindow.ShowDialog();
						#endregion
					}
					else
					{
						// The other image kinds have the ContentControl as their direct parent and
						// carry their rotation on the Image itself.
						ContentControl contentControl = image.Parent as ContentControl;
						RotateTransform transform = image.LayoutTransform as RotateTransform;
						if (transform != null)
						{
							angle = transform.Angle;
						}
						System.Windows.Point P1 = contentControl.TranslatePoint(new System.Windows.Point(), printGrid);

						//自己添加的二维码
						if (strs[0] == "qr")
						{
							// The Image Tag is split on '_' into BarType, CheckType and an
							// optional column name, so it needs at least two parts. The whole Tag
							// is also passed as FilePath, and the ContentControl Tag as the
							// content.
							string[] strena = image.Tag.ToString().Split('_');
							string cName = "";
							if (strena.Length >= 3)
							{
								cName = strena[2];
							}
							QRCodeModel qRCodeModel = new QRCodeModel()
							{
								IsAgain = true,
								PreImageName = tag,
								Content = contentControl.Tag.ToString(),
								FilePath = image.Tag.ToString(),
								Hlength = P1.X,
								Vlength = P1.Y,
								Wlength = contentControl.ActualWidth,
								Elength = contentControl.ActualHeight,
								IsSaveSize = true,
								Rotate = angle,
								dBlank = dBlankPX,
								paperMargin = PaperMargin,
								isHorizontal = isHorizontal,
								BarType = strena[0],
								CheckType = strena[1],
								colName = cName

							};
							QRCodeWindow qRCodeWindow = new QRCodeWindow(qRCodeModel);
							qRCodeWindow.Owner = this;
							qRCodeWindow.ShowInTaskbar = false;
							qRCodeWindow.TransfEvent += QRCodeWindow_TransfEvent;
							qRCodeWindow.ShowDialog();
						}
						else if (strs[0] == "insert")
						{
							#region @1 @@打开插入的图片编辑窗口
							// Brightness and contrast default to 100. They are replaced by the
							// 'light_contrast' pair in the ContentControl Tag; for example,
							// '80_120' gives 80 and 120.
							double light = 100;
							double constrast = 100;
							#region 获得图片数据源
							BitmapSource bitmapSource = null;
							// The direct cast requires the Image's Source to be a BitmapSource.
							// The same source is passed as both ImageBase and ImageSource.
							bitmapSource = (BitmapSource)image.Source;
							#endregion
							if (contentControl.Tag != null)
							{
								string[] str = contentControl.Tag.ToString().Split('_');
								light = double.Parse(str[0]);
								constrast = double.Parse(str[1]);

							}
							InsertImageModel insertImageModel = new InsertImageModel()
							{
								ControlCName = contentControl.Name,
								ControlImageName = image.Name,
								ImagePath = image.Tag.ToString(),
								Light = light,
								ImageBase = bitmapSource,
								ImageSource = bitmapSource,
								Contrast = constrast,
								Hlength = P1.X,
								Vlength = P1.Y,
								Wlength = contentControl.ActualWidth,
								Elength = contentControl.ActualHeight,
								IsSaveSize = true,
								Rotate = angle,
								dBlank = dBlankPX,
								paperMargin = PaperMargin,
								isHorizontal = isHorizontal
							};
							InsertImageWindow insertImageWindow = new InsertImageWindow(insertImageModel);
							insertImageWindow.Owner = this;
							insertImageWindow.ShowInTaskbar = false;
							insertImageWindow.TransfEvent += InsertImageWindow_TransfEvent;
							insertImageWindow.ShowDialog();
							#endregion
						}
						else if (strs[0] == "icon")
						{
							#region 2 @@字体图标
							string icona = "";
							string iconb = "";
							// A Tag of the form '<a>_<b>' longer than three characters yields the
							// two icon class parts; otherwise both stay empty. The Image itself is
							// handed over as ImageBase.
							if (image.Tag != null && image.Tag.ToString().Length > 3)
							{
								string[] str = image.Tag.ToString().Split('_');
								icona = str[0].ToString();
								iconb = str[1].ToString();
							}
							InsertIconModel insertIconModel = new InsertIconModel()
							{
								ControlName = contentControl.Name,
								ImageName = image.Name,
								ImageBase = image,
								ClassA = icona,
								ClassB = iconb,
								isAgin = true,
								Hlength = P1.X,
								Vlength = P1.Y,
								Wlength = contentControl.ActualWidth,
								Elength = contentControl.ActualHeight,
								IsSaveSize = true,
								Rotate = angle,
								dBlank = dBlankPX,
								paperMargin = PaperMargin,
								isHorizontal = isHorizontal
							};
							InsertIconWindow insertIconWindow = new InsertIconWindow(insertIconModel);
							insertIconWindow.Owner = this;
							insertIconWindow.ShowInTaskbar = false;
							insertIconWindow.TransfEvent += insertIconWindow_TransfEvent;
							insertIconWindow.ShowDialog();
							#endregion
						}
						else if (strs[0] == "outer")
						{
							#region 3 @@外部的二维码
							// An outer code keeps only its file path in the Image Tag, and nothing
							// else is read from it.
							OuterModel outerModel = new OuterModel()
							{
								IsAgain = true,
								PreImageName = tag,
								Hlength = P1.X,
								Vlength = P1.Y,
								Wlength = contentControl.ActualWidth,
								Elength = contentControl.ActualHeight,
								IsSaveSize = true,
								Rotate = angle,
								FilePath = image.Tag.ToString(),
								dBlank = dBlankPX,
								paperMargin = PaperMargin,
								isHorizontal = isHorizontal

							};
							OuterWindow outerWindow = new OuterWindow(outerModel);
							outerWindow.Owner = this;
							outerWindow.ShowInTaskbar = false;
							outerWindow.TransfEvent += OuterWindow_TransfEvent;
							outerWindow.ShowDialog();
							#endregion
						}
					}
				}
			}
			else if ((uI) is TextBlock)
			{
				TextBlock textBlock = (uI) as TextBlock;
				if (textBlock != null)
				{
					// Clicking a barcode's caption lands here. Unlike the image branch, type and
					// width come from the stored BarCodeModel (0 when there is none), not from the
					// image name.
					if (textBlock.Name.Contains("txBar"))
					{
						#region 1 @@条形码
						Grid gridBarCode = textBlock.Parent as Grid;
						ContentControl control = gridBarCode.Parent as ContentControl;
						RotateTransform transform = gridBarCode.LayoutTransform as RotateTransform;
						if (transform != null)
						{
							angle = transform.Angle;
						}
						System.Windows.Point P1 = control.TranslatePoint(new System.Windows.Point(), printGrid);
						//文本是否显示
						bool displayText = true;
						//文本位置字符串
						string textAlign = "";
						string starCode = "";
						int barType = 0;
						int barWidth = 0;
						double cpointWidth = 0;
						int multiple = 1;
						BarCodeModel barCodeModelDb = control.Tag as BarCodeModel;
						if (barCodeModelDb != null)
						{
							displayText = barCodeModelDb.DisplayText;
							textAlign = barCodeModelDb.textAlign;
							starCode = barCodeModelDb.StarCode;
							barType = barCodeModelDb.BarType;
							barWidth = barCodeModelDb.BarWidth;
							cpointWidth = barCodeModelDb.PointWidth;
							multiple = barCodeModelDb.Multiple;
						}
						string tagName = "";
						// PreImageName is taken from the barcode's Image sibling; with several
						// Image children, the last one wins.
						foreach (UIElement item in gridBarCode.Children)
						{
							if (item is Image)
							{
								Image image = item as Image;
								if (image != null)
									tagName = image.Name;
							}

						}
						string tagname = "";
						if (gridBarCode.Tag != null)
						{
							tagname = gridBarCode.Tag.ToString();
						}
						//文本内容
						string content = textBlock.Text;
						// The same content rule as the image branch applies: the
						// TextPropertyModel's barCodeText overrides the shown text.
						if (textBlock.Tag != null)
						{
							TextPropertyModel textPropertyModel = textBlock.Tag as TextPropertyModel;
							if (textPropertyModel != null)
							{
								content = textPropertyModel.barCodeText;
							}							
						}
						BarCodeModel barCodeModel = new BarCodeModel()
						{
							BarType = barType,
							BarWidth = barWidth,
							DisplayText = displayText,
							textAlign = textAlign,
							StarCode = starCode,
							Content = content,
							IsAgain = true,
							PreImageName = tagName,
							Hlength = P1.X,
							Vlength = P1.Y,
							Wlength = control.ActualWidth,
							Elength = control.ActualHeight,
							IsSaveSize = true,
							Rotate = angle,
							colName = tagname,
							dBlank = dBlankPX,
							paperMargin = PaperMargin,
							isHorizontal = isHorizontal,
							PointWidth = cpointWidth,
							Multiple = multiple

						};
						BarCodeWindow2 barCodeWindow = new BarCodeWindow2(barCodeModel);
						barCodeWindow.Owner = this;
						barCodeWindow.ShowInTaskbar = false;
						barCodeWindow.TransfEvent += BarCodeWindow_TransfEvent;
						barCodeWindow.ShowDialog();
						#endregion
					}
				}
			}
			else if ((uI) is Grid)
			{
				Grid grid = (uI) as Grid;
				// Grid names are tested in this order, and the first match wins: gridText, the
				// shape name, the line name, gridBorder. Any other Grid opens the label
				// properties.
				if (grid != null && grid.Name.Contains("gridText"))
				{
					// Here the RichTextBox is the grid's first child. The position and the time
					// stamp Tag come from the grid's parent ContentControl rather than from
					// checkControlName, and the name rules match the first branch.
					RichTextBox richTextBox = grid.Children[0] as RichTextBox;
					if (richTextBox != null)
					{
						System.Windows.Point P1 = richTextBox.TranslatePoint(new System.Windows.Point(), printGrid);
						ContentControl con= grid.Parent as ContentControl;
						System.Windows.Point P2 = con.TranslatePoint(new System.Windows.Point(), printGrid);
						TextPropertyModel textPropertyModel = richTextBox.Tag as TextPropertyModel;
						RotateTransform transform = richTextBox.LayoutTransform as RotateTransform;
						if (transform != null)
						{
							angle = transform.Angle;
						}
						
						//打开内容编辑窗体
						string[] u0 = richTextBox.Name.Split('_');
						if (richTextBox.Name.Contains("rtb_date") && u0[1].Equals("date"))
						{
							DateTime dateTime = DateTime.ParseExact(u0[2], "yyyyMMddHHmmss", CultureInfo.CurrentCulture);
							TimeStampModel timeStampModel = new TimeStampModel()
							{
								ControlName = richTextBox.Name,
								DtDateTime = dateTime,
								SelectIndex = Convert.ToInt32(u0[3]),
								IsAgain = true,
								Hlength = P2.X + 5,
								Vlength = P2.Y + 5,
								Wlength = richTextBox.ActualWidth,
								Elength = richTextBox.ActualHeight,
								Rotate = angle,
								dBlank = dBlankPX,
								paperMargin = PaperMargin,
								isHorizontal = isHorizontal,
								TimeStamp = con.Tag.ToString(),
								TimeStampFormat = textPropertyModel != null ? textPropertyModel.TimeStampFormat : ""
							};
							TimeStampWindow timeStampWindow = new TimeStampWindow(timeStampModel);
							timeStampWindow.Owner = this;
							timeStampWindow.ShowInTaskbar = false;
							timeStampWindow.TransfEvent += TimeWindow_TransfEvent;
							timeStampWindow.ShowDialog();
						}
						if (u0[0].Equals("rtb") && !u0[1].Equals("date"))
						{
							TextModel uu0 = new TextModel()
							{
								TextType = "文本",
								ControlName = richTextBox.Name,
								IsAgain = true,
								Hlength = P2.X + 5,
								Vlength = P2.Y + 5,
								Wlength = richTextBox.ActualWidth,
								Elength = richTextBox.ActualHeight,
								IsSaveSize = true,
								Rotate = angle,
								dBlank = dBlankPX,
								paperMargin = PaperMargin,
								isHorizontal = isHorizontal
							};
							TextWindow textWindow = new TextWindow(uu0);
							textWindow.Owner = this;
							textWindow.ShowInTaskbar = false;
							textWindow.TransfEvent += TextWindow_TransfEvent;
							textWindow.ShowDialog();
						}

					}
				}
				else if (grid != null && grid.Name.Contains(ControlNameEnum.shape.ToString()))
				{
					// Returns without a dialog if the shape Grid has no ContentControl parent.
					// Shape type, fill and line width are copied from the ShapeModel in that
					// parent's Tag.
					ContentControl contentControl = grid.Parent as ContentControl;
					if (contentControl == null)
					{
						return;
					}
					ShapeModel shapeModel1 = contentControl.Tag as ShapeModel;
					RotateTransform transform = grid.LayoutTransform as RotateTransform;
					if (transform != null)
					{
						angle = transform.Angle;
					}
					System.Windows.Point P1 = contentControl.TranslatePoint(new System.Windows.Point(), printGrid);
					ShapeModel shapeModel = new ShapeModel()
					{
						StrControlName = contentControl.Name,
						IsAgain = true,
						ShapeType = shapeModel1.ShapeType,
						IsFill = shapeModel1.IsFill,
						LineWidth = shapeModel1.LineWidth,
						Hlength = P1.X,
						Vlength = P1.Y,
						Wlength = contentControl.ActualWidth,
						Elength = contentControl.ActualHeight,
						IsSaveSize = true,
						Rotate = angle,
						dBlank = dBlankPX,
						paperMargin = PaperMargin,
						isHorizontal =isHorizontal
					};
					ShapeWindow shapeWindow = new ShapeWindow(shapeModel);
					shapeWindow.Owner = this;
					shapeWindow.ShowInTaskbar = false;
					shapeWindow.TransfEvent += ShapeWindow_TransfEvent;
					shapeWindow.ShowDialog();
				}
				else if (grid != null && grid.Name.Contains(ControlNameEnum.line.ToString()))
				{
					ContentControl contentControl = grid.Parent as ContentControl;
					if (contentControl == null)
					{
						return;
					}
					// Line type and dot interval are copied from the LineModel in the host's Tag.
					// Position is translated and size is taken from the host, as for shapes.
					LineModel lineModel1 = contentControl.Tag as LineModel;
					RotateTransform transform = grid.LayoutTransform as RotateTransform;
					if (transform != null)
					{
						angle = transform.Angle;
					}
					System.Windows.Point P1 = contentControl.TranslatePoint(new System.Windows.Point(), printGrid);
					LineModel lineModel = new LineModel()
					{
						StrControlName = contentControl.Name,
						IsAgain = true,
						LineType = lineModel1.LineType,
						DotLineInterval = lineModel1.DotLineInterval,
						Hlength = P1.X,
						Vlength = P1.Y,
						Wlength = contentControl.ActualWidth,
						Elength = contentControl.ActualHeight,
						IsSaveSize = true,
						Rotate = angle,
						dBlank = dBlankPX,
						paperMargin = PaperMargin,
						isHorizontal = isHorizontal
					};
					LineWindow lineWindow = new LineWindow(lineModel);
					lineWindow.Owner = this;
					lineWindow.ShowInTaskbar = false;
					lineWindow.TransfEvent += LineWindow_TransfEvent;
					lineWindow.ShowDialog();
				}
				else if (grid != null && grid.Name.Contains("gridBorder"))
				{
					// 整个表格的属性：按表格当前的行列、线型、位置、大小和角度打开表格窗口，确定后由 SetTable 修改
					ContentControl tableControl = grid.Parent as ContentControl;
					// The table grid is gridBorder's first child. Rows and columns are counted as
					// (definitions + 1) / 2, so 5 row definitions report 3 rows, and the raw
					// counts go along as OldRows and OldCol. Unlike the other branches, position
					// comes from the host's Margin and size from its Width and Height.
					Grid tabMainGrid = grid.Children[0] as Grid;
					RotateTransform transform = tableControl.LayoutTransform as RotateTransform;
					InsertTableModel insertTableModel = new InsertTableModel()
					{
						Rows = (tabMainGrid.RowDefinitions.Count + 1) / 2,
						Col = (tabMainGrid.ColumnDefinitions.Count + 1) / 2,
						OldRows = tabMainGrid.RowDefinitions.Count,
						OldCol = tabMainGrid.ColumnDefinitions.Count,
						LineStyle = Convert.ToInt32(tableControl.Tag),
						Hlength = tableControl.Margin.Left,
						Vlength = tableControl.Margin.Top,
						Wlength = tableControl.Width,
						Elength = tableControl.Height,
						IsSaveSize = true,
						Rotate = transform != null ? transform.Angle : 0,
						isAgin = true,
						tabControlName = tabMainGrid.Name,
						ContentControlName = tableControl.Name,
						dBlank = dBlankPX,
						paperMargin = PaperMargin,
						isHorizontal = isHorizontal
					};
					InsertTableWindow insertTableWindow = new InsertTableWindow(insertTableModel);
					insertTableWindow.Owner = this;
					insertTableWindow.ShowInTaskbar = false;
					insertTableWindow.TransfEvent += InsertTableWindow_TransfEvent;
					insertTableWindow.ShowDialog();
				}
				else
				{
					#region 1 @@打开新建标签信息的属性编辑窗口
					// The label dialog is filled from the global printer settings, with
					// heat-sensitive support switched on.
					NewLableModel newLableModel = new NewLableModel()
					{
						SupportHeatSensitive = true,
						LableWidth = Global.printerInfoModel.PaperWidth,
						LableHeigth = Global.printerInfoModel.PaperHeight,
						PrintDirection = Global.printerInfoModel.PrintDirection.ToString(),
						PrintDensity = Global.printerInfoModel.PrintDensity.ToString(),
						PrintSpeed = Global.printerInfoModel.PrintSpeed.ToString(),
						PaperSpacing = Global.printerInfoModel.PaperSpacing.ToString()
					};
					LablePropertyWindow lablePropertyWindow = new LablePropertyWindow(newLableModel);
					lablePropertyWindow.Owner = this;
					lablePropertyWindow.ShowInTaskbar = false;
					lablePropertyWindow.TransfEvent += LablePropertyWindow_TransfEvent;
					lablePropertyWindow.ShowDialog();
					#endregion
				}
			}
			else if ((uI) is Ellipse)
			{
				// An ellipse is drawn inside a Grid hosted in a ContentControl and opens the same
				// ShapeWindow as the shape Grid branch. Nothing opens if either parent is missing.
				Ellipse grid = (uI) as Ellipse;
				if (grid != null)
				{
					Grid grid1 = grid.Parent as Grid;

					if (grid1 != null)
					{
						ContentControl contentControl = grid1.Parent as ContentControl;
						if (contentControl != null)
						{
							ShapeModel shapeModel1 = contentControl.Tag as ShapeModel;
							RotateTransform transform = grid1.LayoutTransform as RotateTransform;
							if (transform != null)
							{
								angle = transform.Angle;
							}
							System.Windows.Point P1 = contentControl.TranslatePoint(new System.Windows.Point(), printGrid);
							ShapeModel shapeModel = new ShapeModel()
							{
								StrControlName = contentControl.Name,
								IsAgain = true,
								ShapeType = shapeModel1.ShapeType,
								IsFill = shapeModel1.IsFill,
								LineWidth = shapeModel1.LineWidth,
								Hlength = P1.X,
								Vlength = P1.Y,
								Wlength = contentControl.ActualWidth,
								Elength = contentControl.ActualHeight,
								IsSaveSize = true,
								Rotate = angle,
								dBlank = dBlankPX,
								paperMargin = PaperMargin,
								isHorizontal =isHorizontal
							};
							ShapeWindow shapeWindow = new ShapeWindow(shapeModel);
							shapeWindow.Owner = this;
							shapeWindow.ShowInTaskbar = false;
							shapeWindow.TransfEvent += ShapeWindow_TransfEvent;
							shapeWindow.ShowDialog();
						}
					}
				}
			}
		}
		#endregion

		#region 2 @@@@窗口触发事件

		/// <summary>
		/// 标签属性窗口触发事件
		/// </summary>
		/// <param name="newLableModel"></param>
		private void LablePropertyWindow_TransfEvent(NewLableModel newLableModel)
		{
			// The new size is read from Global.printerInfoModel, not from newLableModel. Its
			// ImageBase is used only to decide whether to drop the background. Nothing is resized
			// when there is no print grid.
			Grid printGrid = GetPrintGrid();
			if (printGrid != null)
			{
				Grid gridRec = printGrid.Parent as Grid;
				Grid gridPreview = gridRec.Parent as Grid;
				DPI dpi = new DPI();
				// The paper size is converted from millimetres to pixels. The print grid loses
				// PaperMargin at the top and at the bottom; for example, 400 px with a margin of
				// 10 gives 380.
				double height = dpi.GetMmToPx(Global.printerInfoModel.PaperHeight);
				double width = dpi.GetMmToPx(Global.printerInfoModel.PaperWidth);
				// All layout changes run synchronously through the window's Dispatcher.
				this.Dispatcher.Invoke(new Action(() =>
				{
					printGrid.Height = height - PaperMargin * 2;
					printGrid.Width = width;
					printGrid.MinWidth = width;
					Image backImage = null;
					// The first Image child of the print grid is treated as the background. It is
					// sized 2 px smaller than the paper, matching the 1 px margin given to a newly
					// created one.
					foreach (UIElement item in printGrid.Children)
					{
						if (item is Image)
						{
							backImage = item as Image;
							if (backImage != null)
							{
								backImage.Width = width - 2;
								backImage.Height = height - 2;
								break;
							}
						}
					}
					// An image at Global.backGridImagePath is loaded into the existing background,
					// or into a new Image placed at ZIndex -100 beneath the designed items.
					if (!string.IsNullOrWhiteSpace(Global.backGridImagePath))
					{
						try
						{
							BitmapImage bitmapImage = new BitmapImage();
							bitmapImage.BeginInit();
							bitmapImage.UriSource = new Uri(Global.backGridImagePath);
							bitmapImage.EndInit();
							if (backImage != null)
							{
								backImage.Source = bitmapImage;
							}
							else
							{
								backImage = new Image()
								{
									Stretch = Stretch.Fill,
									Source = bitmapImage,
									HorizontalAlignment = HorizontalAlignment.Stretch,
									VerticalAlignment = VerticalAlignment.Stretch,
									Margin = new Thickness(1),
									SnapsToDevicePixels = false
								};
								// A disabled element receives no mouse input, so clicks pass to
								// the designed items.
								backImage.IsEnabled = false;
								printGrid.Children.Add(backImage);
								Panel.SetZIndex(backImage, -100);
							}
						}
						catch (Exception ex)
						{
							// A load failure is logged and ends the update, so gridRec and
							// gridPreview keep their old sizes.
							string strError = ExceptionClass.GetExceptionMsg(ex, "数据异常\r\n");
							ExceptionClass.WriteException(strError);
							return;
						}
					}
					else if (string.IsNullOrEmpty(newLableModel.ImageBase))
					{
						foreach (UIElement item in printGrid.Children)
						{
							if (item is Image)
							{
								backImage = item as Image;
								printGrid.Children.Remove(item);
								break;
							}
						}
					}
					// gridRec gets the same reduced height and gridPreview the full paper height.
					// Both widths are set to NaN so they size automatically.
					gridRec.Height = height - PaperMargin * 2;
					gridRec.Width = double.NaN;
					gridPreview.Height = height;
					gridPreview.Width = double.NaN;
				}));
			}
			// Runs a full collection on every call, including when there is no print grid.
			GC.Collect();
		}

		/// <summary>
		/// 设计窗口插入图片触发事件
		/// </summary>
		/// <param name="insertImageModel"></param>
		private void InsertImageWindow_TransfEvent(InsertImageModel insertImageModel)
		{
			if (insertImageModel != null)
			{
				// Applies the inserted-image dialog's result: the new source, the brightness and
				// contrast Tag, position, size and rotation. It then records one undo entry.
				Grid gridRec = GetPrintGrid();

				// The image is looked up by the name sent to the dialog. Nothing happens if it no
				// longer exists.
				Image image = gridRec.FindName(insertImageModel.ControlImageName) as Image;
				if (image != null)
				{
					#region 1 @@撤销重做需要数据

					// The undo data is the position and size deltas plus the old angle. These stay
					// 0 when the image has no ContentControl parent or no rotation.
					double Hlength = 0, Vlength = 0, Wlength = 0, Elength = 0, Rotate = 0;
					#endregion
					#region 2 显示图片
					image.Source = insertImageModel.ImageBase;
					#endregion
					#region 3 保存大小图片 可能需要改变
					ContentControl contentControl = image.Parent as ContentControl;
					if (contentControl != null)
					{
						//为撤销重做的数据
						Hlength = insertImageModel.Hlength - contentControl.Margin.Left;
						Vlength = insertImageModel.Vlength - contentControl.Margin.Top;
						Wlength = insertImageModel.Wlength - contentControl.Width;
						Elength = insertImageModel.Elength - contentControl.Height;
						// Stored as 'light_contrast', the form cm_Property_Click splits when the
						// dialog is opened again.
						contentControl.Tag = insertImageModel.Light + "_" + insertImageModel.Contrast;
						// Only the left and top margins change; the right and bottom margins are
						// kept.
						contentControl.Margin = new System.Windows.Thickness(insertImageModel.Hlength, insertImageModel.Vlength, contentControl.Margin.Right, contentControl.Margin.Bottom);
						contentControl.Height = insertImageModel.Elength;
						contentControl.Width = insertImageModel.Wlength;
					}
					#endregion
					#region 4 旋转 可能需要改变
					// The old angle is read before the transform is replaced, so the undo entry
					// holds both the old and the new angle.
					RotateTransform transform = image.LayoutTransform as RotateTransform;
					if (transform != null)
					{
						Rotate = transform.Angle;
					}
					RotateTransform newTransForm = new RotateTransform(insertImageModel.Rotate);
					image.LayoutTransform = newTransForm;
					#endregion
					#region 5 撤销重做
					// The undo record is {dH, dV, dW, dE, old angle, new angle}, tied to the image
					// under EditImageProperty.
					CommandStack.AddUndo(image, CommandTypes.EditImageProperty, new object[] { Hlength, Vlength, Wlength, Elength, Rotate, insertImageModel.Rotate });

					#endregion
				}
			}
		}
		#endregion
	}
}
