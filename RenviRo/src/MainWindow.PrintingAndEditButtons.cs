/*
 * Prints the label designed on the main window's grid and handles the select, copy, cut, paste and
 * delete menu buttons. The print button checks for a printer, fills a PrinterModel from the page
 * settings, looks up the serial port, serial number and MAC for serial models, and opens one of
 * two print dialogs. The dialogs call back either to save their settings into the page controls or
 * to start printing. Printing scales the grid by the ratio of printer dots to grid pixels, checks
 * that the printer can be reached, then prints once or starts a background task. That task fills
 * the bound controls from each imported row and prints each row. The code shares
 * Global.printerInfoModel, Global.MatrixTransform, myPrinterModel, dtSource, importDic and the
 * selected-control name fields.
 */
using System;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Printing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using RenviRo.Tools;
using TorveRex;

namespace RenviRo
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		private void btn_Print_Click(object sender, RoutedEventArgs e)
		{
			// SetAlterPrintGrid checks this flag before every row, so it is reset here before a
			// new job can start.
			Global.isCancel = false;
			Grid printGrid = GetPrintGrid();
			if (printGrid != null)
			{
				//判断打印机名称
				if (string.IsNullOrWhiteSpace(Global.printerInfoModel.checkPrinterName))
				{
					MessageBox.Show("没有找到可用打印机");
					return;
				}
				// The selection and the remembered control names are cleared, so the grid goes
				// into the print path with no element marked as selected.
				GetClearSelect(printGrid);

				checkControlName = "";
				checkRichTextBoxName = "";

				// The page is in fixed length mode when the length box is enabled, which is how
				// PrinterWindow_TransfEvent sets it. Otherwise automatic length is assumed.
				bool isAutoLenth = true;
				//判断纸张易召
				if (LableLenth.IsEnabled)
				{
					isAutoLenth = false;
				}
				// This needs a selected label width and non-empty length and margin boxes, because
				// each value is read directly.
				var printerModel = new PrinterModel
				{
					PrinterName = Global.printerInfoModel.checkPrinterName,
					OutputType = "标准",
					PageSize = cb_lableWidth.SelectedValue.ToString(),
					LableLength = LableLenth.Value.Value,
					PageMargins = num_Blank.Value.Value,
					LabelHorizontal = isHorizontal,
					IsAutoLenth = isAutoLenth
				};
				//判断是否用分批打印
				if (dtSource != null)
				{
					printerModel.IsBulkPrint = true;
					printerModel.RowsCount = dtSource.Rows.Count;
				}
				else
				{
					printerModel.IsBulkPrint = false;
				}


				// The probe runs before the dialog opens, so comNumber and the serial number are
				// ready for the dialog and for the print handler.
				CheckSerialPrinterPort();

				// Heat-sensitive printers get a dialog that only raises the print event. The other
				// dialog can also send back settings through TransfEvent.
				if (Global.printerInfoModel.supportHeatSensitive)
				{
					var winow = new PrinterPTWindow(printerModel);
					winow.Owner = this;
					winow.ShowInTaskbar = false;
					winow.TransfEventPrint += PrinterWindow_TransfEventPrint;
					winow.ShowDialog();
				}
				else
				{
					var winow = new PrinterWindow(printerModel);
					winow.Owner = this;
					winow.ShowInTaskbar = false;
					winow.TransfEvent += PrinterWindow_TransfEvent;
					winow.TransfEventPrint += PrinterWindow_TransfEventPrint;
					winow.ShowDialog();
				}
			}
		}

		/// <summary>
		/// 串口打印机(驱动打印机 QY-M3、QY-D68、QY-M210 以外)按型号编号找到其串口、序列号和 MAC
		/// </summary>
		private void CheckSerialPrinterPort()
		{
			string checkPrinterName = Global.printerInfoModel.checkPrinterName;
			// The three driver models are reached through their own helpers. Every other model is
			// found over a serial port by its model number.
			if (!checkPrinterName.Equals("QY-M3") && !checkPrinterName.Equals("QY-D68") && !checkPrinterName.Equals("QY-M210"))
			{
				var helper = new SerialPortHelper();
				//检查打印机序列号
				var printSn = helper.CheckSerialPort(Global.printerInfoModel.checkPrinterNum);
				Global.printerInfoModel.checkPrinterSN = printSn[0];
				Global.printerInfoModel.comNumber = printSn[1];
				// A serial reply of 17 or more characters is cut to 15 characters starting at
				// index 2. For example, a 20-character reply keeps characters 2 to 16. Shorter
				// replies are kept whole.
				if (printSn[0].Length < 17)
				{
					Global.printerInfoModel.checkPrinterSN = printSn[0];
				}
				else
				{
					Global.printerInfoModel.checkPrinterSN = printSn[0].Substring(2, 15);
				}

				// The MAC is asked for only when a port was found. A reply of 14 or more
				// characters gives the 12 characters from index 2. A shorter reply leaves the
				// stored MAC unchanged.
				if (!string.IsNullOrEmpty(Global.printerInfoModel.comNumber))
				{
					var printMac = helper.GetPrinterMac(Global.printerInfoModel.comNumber);
					if (!string.IsNullOrWhiteSpace(printMac))
					{
						if (printMac.Length >= 14)
						{
							Global.printerInfoModel.printerMac = printMac.Substring(2, 12);
						}
					}
				}
			}
		}

		public int getStatus(string printer_name)
		{
			// Backslashes and single quotes are escaped so the name fits inside the quoted WMI
			// object path, and null becomes an empty name. For example, Lab's becomes Lab\'s. The
			// numeric PrinterStatus property is returned.
			var escapedName = (printer_name ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
			string query = "win32_printer.DeviceId='" + escapedName + "'";
			System.Management.ManagementObject printer = new System.Management.ManagementObject(query);
			printer.Get();
			return Convert.ToInt32(printer.Properties["PrinterStatus"].Value);
		}


		/// <summary>
		/// 设置控件大小
		/// </summary>
		/// <param name="Multiple">倍数</param>
		private void SetMatrix(double Multiple)
		{
			// The grid is scaled uniformly about its top-left corner. When it is enlarged, the
			// last Image child found, which serves as the background, is hidden. It is shown again
			// at a factor of 1 or less. The transform is applied through Dispatcher.Invoke so
			// callers on other threads can use it.
			var grid = GetPrintGrid();
			Image backgroundImage = null;
			foreach (var item in grid.Children)
			{
				if (item is Image)
				{
					backgroundImage = item as Image;
				}
			}
			Dispatcher.Invoke(new Action(() =>
			{
				if (backgroundImage != null)
				{
					if (Multiple > 1)
					{
						backgroundImage.Visibility = System.Windows.Visibility.Hidden;
					}
					else
					{
						backgroundImage.Visibility = System.Windows.Visibility.Visible;
					}
				}

				MatrixTransform transform = new MatrixTransform();
				Matrix matrix = new System.Windows.Media.Matrix(Multiple, 0, 0, Multiple, 0, 0);
				transform.Matrix = matrix;
				grid.RenderTransform = transform;
			}));
		}

		/// <summary>
		///     打印事件
		/// </summary>
		/// <param name="printerModel"></param>
		private void PrinterWindow_TransfEventPrint(PrinterModel printerModel)
		{
			// A null model keeps the settings from the previous print.
			if (printerModel != null)
			{
				myPrinterModel = printerModel;
			}
			var printGrid = GetPrintGrid();

			//分页这里开始处理
			if (printGrid != null)
			{
				//这里处理图形放大问题
				var dpi = new DPI();
				var lengthXC = dpi.GetPxToMm(printGrid.ActualWidth);
				var height = Convert.ToInt32(Math.Round(printGrid.ActualWidth, 0));
				// Scale factor = printer dots per line ÷ grid size in pixels. For example,
				// PaperWidth 48 gives 384 dots, and a grid 192 px wide gives a factor of 2.0.
				var byte_width = 384.0;
				
				if (Global.printerInfoModel.supportHeatSensitive)
				{
					byte_width = Global.printerInfoModel.PaperWidth * 8;
				}
				else
				{
					//每一行所需的字节
					var paperMarginsHelper = new PaperMarginsHelper();
					// For serial label printers, the byte width comes from the selected label
					// width. The grid's height is used when printing horizontally and its width
					// otherwise.
					byte_width = paperMarginsHelper.GetByteLength(cb_lableWidth.SelectedValue.ToString());
					if (isHorizontal)
					{
						height = Convert.ToInt32(Math.Round(printGrid.ActualHeight, 0));
					}
					else
					{
						height = Convert.ToInt32(Math.Round(printGrid.ActualWidth, 0));
					}
				}
				var Pixel = Convert.ToDouble(height);
				// The factor is stored globally because GetBatchPrint and the model helpers read
				// it again for every printed row.
				Global.MatrixTransform = byte_width / Pixel;
				//这里给一个缩放转换，去掉锯齿问题
				SetMatrix(Global.MatrixTransform);
			}


			Thread.Sleep(100);
			var pageOrientation = PageOrientation.Landscape;
			if (!isHorizontal)
			{
				pageOrientation = PageOrientation.Portrait;
			}
			var printerName = "";

			// Two models are mapped to fixed driver printer names. printerName stays empty for the
			// rest.
			if (Global.printerInfoModel.checkPrinterName.Equals("QY-M02"))
			{
				printerName = "POS-58";
			}
			else if (Global.printerInfoModel.checkPrinterName.Equals("QY-M210"))
			{
				printerName = "TSC TTP-245";
			}
			else if (Global.printerInfoModel.checkPrinterName.Equals("QY-M3"))
			{
				// Every early return below first resets the scale to 1, so the designer is not
				// left enlarged after an offline or missing printer.
				var m3Helper = new M3Helper();
				var isCheck = m3Helper.GetCheckOnline();
				if (!isCheck)
				{
					SetMatrix(1);
					MessageBox.Show("打印机脱机!");
					return;
				}
			}
			else if (Global.printerInfoModel.checkPrinterName.Equals("QY-D68"))
			{
				var orderHelper = new D68Helper();
				var isCheck = orderHelper.GetCheckOnline();
				if (!isCheck)
				{
					SetMatrix(1);
					MessageBox.Show("打印机脱机!");
					return;
				}
			}
			else if (string.IsNullOrWhiteSpace(Global.printerInfoModel.comNumber) && !Global.printerInfoModel.checkPrinterName.Equals("QY-M3") && !Global.printerInfoModel.checkPrinterName.Equals("QY-D68"))
			{
				SetMatrix(1);
				MessageBox.Show("没有找到打印机，请确认是否正确连接。");
				return;
			}

			//使用中
			var helper = new ObmetiaBackstageSelectHelper();
			var result = helper.UploadDeviceInfo("true");

			if (dtSource != null && dtSource.Rows.Count > 0)
			{
				// "all" and "current" both cover rows 0 up to Rows.Count. A range such as "3_5" is
				// one-based and inclusive: it becomes start 2 and end 5 (exclusive), so rows 2, 3
				// and 4 print. A value without "_" keeps the earlier bounds.
				if (printerModel.PrinterRange.Equals("all"))
				{
					myPrinterModel.PrinterStarRow = 0;
					myPrinterModel.PrinterEndRow = dtSource.Rows.Count;
				}
				else if (printerModel.PrinterRange.Equals("current"))
				{
					myPrinterModel.PrinterStarRow = 0;
					myPrinterModel.PrinterEndRow = dtSource.Rows.Count;
				}
				else
				{
					//对区间进行处理
					if (printerModel.PrinterRange.Contains("_"))
					{

						var arr = printerModel.PrinterRange.Split('_');
						myPrinterModel.PrinterStarRow = Convert.ToInt32(arr[0]) - 1;
						myPrinterModel.PrinterEndRow = Convert.ToInt32(arr[1]);
					}
				}

				// "current" prints the grid once as it is shown. Every other range is sent to the
				// row-by-row batch.
				if (printerModel.PrinterRange.Equals("current"))
				{
					// 只打当前记录：没有分批任务重复份数，按份数打印
					printerModel.AutoPage = false;
					GetPrinterMethod(printGrid, printerName, pageOrientation, myPrinterModel);
				}
				else
				{
					//进行分批打印
					Task.Factory.StartNew(SchedulerWork);
				}
			}
			else
			{
				GetPrinterMethod(printGrid, printerName, pageOrientation, myPrinterModel);
			}
			SetMatrix(1);


			var resultBool = helper.UploadDeviceInfo("false");
		}

		/// <summary>
		/// 判断不同打印机，走不同逻辑
		/// </summary>
		/// <param name="printGrid"></param>
		/// <param name="printerName"></param>
		/// <param name="pageOrientation"></param>
		/// <param name="printerModel"></param>
		private void GetPrinterMethod(Grid printGrid, string printerName, PageOrientation pageOrientation, PrinterModel printerModel)
		{
			// Driver models print from myPrinterModel through their helpers. Serial models use the
			// passed model: heat-sensitive printers go through ComPrinterByTP with width 58 and
			// the final flag set, and the others go through P3100Helper with the label width.
			if (Global.printerInfoModel.checkPrinterName.Equals("QY-M3"))
			{
				var m3Helper = new M3Helper();
				m3Helper.PrintByM3(printGrid, myPrinterModel, Global.MatrixTransform);
			}
			else if (Global.printerInfoModel.checkPrinterName.Equals("QY-D68"))
			{
				var m3Helper = new D68Helper();
				m3Helper.PrintByD68(printGrid, myPrinterModel, Global.MatrixTransform);
			}
			else if (Global.printerInfoModel.checkPrinterName.Equals("QY-M210"))
			{
				var m210Helper = new M210Helper();
				m210Helper.PrintByM210(printGrid, myPrinterModel, Global.MatrixTransform);
			}
			else
			{
				if (Global.printerInfoModel.supportHeatSensitive)
				{
					ComPrinterByTP(printGrid, Global.printerInfoModel.comNumber, 58, isHorizontal, printerModel, Global.MatrixTransform, true);
				}
				else
				{
					var printHelper = new P3100Helper();
					printHelper.ComPrinter(printGrid, Global.printerInfoModel.comNumber, cb_lableWidth.SelectedValue.ToString(), isHorizontal, printerModel);
				}
			}
		}

		private void SerialPortPrintHelper_TransfEventPrintBack(bool isResult, string Tile, byte[] readBuffer)
		{
			// Only failed replies of exactly three bytes are acted on. One code shows the
			// temperature notice and another shows the paper-cover message. All other replies are
			// ignored.
			if (!isResult)
			{
				if (readBuffer.Length == 3)
				{
					if (readBuffer[0] == 26 && readBuffer[1] == 3 && readBuffer[2] == 169)
					{
						// The auto-closing notice runs on its own thread, so its 3000 ms display
						// does not block the caller.
						Thread thread = new Thread(AutoMsg);
						thread.Start();
					}
					if (readBuffer[0] == 26 && readBuffer[1] == 5 && readBuffer[2] == 153)
					{
						MessageBox.Show("纸仓盖已打开，请关闭纸仓盖后使用");
					}
				}
			}
		}

		private void AutoMsg()
		{
			AutoClosedMsgBox.Show("打印机温度过高，请等待......", "提示", 3000);

		}

		/// <summary>
		/// 进行处理，判断不同的方法
		/// </summary>
		private void SchedulerWork()
		{
			Image backgroundImage = null;
			//这里分批打印的时候，需要运行一次
			if (myPrinterModel.AutoPage)
			{
				for (var odNum = 0; odNum < myPrinterModel.CopyNumber; odNum++)
				{
					Grid printGrid1 = null;
					if (printGrid1 == null)
					{
						Dispatcher.Invoke(new Action(() =>
						{
							printGrid1 = GetPrintGrid();
							foreach (var item in printGrid1.Children)
							{
								if (item is Image)
								{
									backgroundImage = item as Image;
								}
							}
							if (backgroundImage != null)
							{
								backgroundImage.Visibility = System.Windows.Visibility.Hidden;
							}
						}));

					}
					//开始批量打印
					SetAlterPrintGrid(printGrid1);
				}

			}
			else
			{
				Grid printGrid1 = null;
				if (printGrid1 == null)
				{
					Dispatcher.Invoke(new Action(() =>
					{
						printGrid1 = GetPrintGrid();
					}));
				}
				//开始批量打印
				SetAlterPrintGrid(printGrid1);

			}
		}

		/// <summary>
		/// This runs on the background thread. For each row, every column is matched to the control
		/// names in importDic whose value is that column. Each matched control is filled on the UI
		/// thread, then the row is printed with the background image hidden, and the image is shown
		/// again.
		/// </summary>
		private void SetAlterPrintGrid(Grid printGrid)
		{
			Image backgroundImage = null;

			//打印范围按勾选区域打印
			for (var odNum = myPrinterModel.PrinterStarRow; odNum < myPrinterModel.PrinterEndRow; odNum++)
			{
				// Cancelling releases the serial port and stops before the next row.
				if (Global.isCancel)
				{
					serialPort.Dispose();
					serialPort.Close();
					return;
				}
				//初始化每行对比
				//循环打印
				//开始对控件赋值
				for (var i = 0; i < dtSource.Columns.Count; i++)
				{
					//获取表结构列名
					var colName = dtSource.Columns[i].ColumnName;
					if (importDic == null)
					{
						continue;
					}
					if (importDic.Count <= 0)
					{
						continue;
					}
					//获取类中控件名实例
					var modelName = importDic.Where(q => q.Value == colName).Select(q => q.Key).ToList();
					if (modelName == null)
					{
						continue;
					}
					foreach (var key in modelName)
					{
						if (string.IsNullOrEmpty(key))
						{
							continue;
						}
						//获取对应的行数据
						var text = dtSource.Rows[odNum][i].ToString();
						//找到控件，赋值
						RichTextBox richTextBox = null;
						Image image = null;
						ContentControl contentControl = null;
						var iRotate = 0.0;
						Dispatcher.Invoke(new Action(() =>
						{
							// The key's text chooses the control kind, checked in this order. A
							// key containing both "rtb" and "bar" is treated as text.
							if (key.Contains("rtb") || key.Contains("tabMainGrid"))
							{
								richTextBox = printGrid.FindName(key) as RichTextBox;
								UpdateTb(richTextBox, text);
							}
							else if (key.Contains("bar") || key.Contains("qr"))
							{
								image = printGrid.FindName(key) as Image;
								contentControl = image.Parent as ContentControl;

								if (contentControl != null)
								{
									// The rotation starts from the ContentControl's transform.
									// Barcodes then take the grid's rotation and QR codes the
									// image's rotation, whenever those are present.
									var rotate = contentControl.LayoutTransform as RotateTransform;
									if (rotate != null)
									{
										iRotate = rotate.Angle;
									}
								}

								if (key.Contains("bar"))
								{
									//找到grid，从grid中获取vierbox
									var grid = image.Parent as Grid;
									var cc = grid.Parent as ContentControl;
									var rotate = grid.LayoutTransform as RotateTransform;
									if (rotate != null)
									{
										iRotate = rotate.Angle;
									}
									// Barcode settings come from the template stored in the
									// ContentControl's Tag. Without a Tag, the defaults are type
									// 0, width 0, text shown, alignment "0", an empty start code
									// and growth 1. The size is the control's current rendered
									// size.
									var barModel = cc.Tag as BarCodeModel;
									var barModel1 = new BarCodeModel
									{
										BarType = barModel != null ? barModel.BarType : 0,
										BarWidth = barModel != null ? barModel.BarWidth : 0,
										Content = text,
										isColName = false,
										colName = colName,
										IsAgain = true,
										PreImageName = key,
										left = 0,
										top = 0,
										Wlength = cc.ActualWidth,
										Elength = cc.ActualHeight,
										DisplayText = barModel != null ? barModel.DisplayText : true,
										textAlign = barModel != null ? barModel.textAlign : "0",
										StarCode = barModel != null ? barModel.StarCode : "",
										Rotate = iRotate,
										SelfGrowth = barModel != null ? barModel.SelfGrowth : 1,
										SelfGrowthCount = barModel != null ? barModel.SelfGrowthCount : 1
									};
									SetImportBarCode(barModel1);
								}
								else if (key.Contains("qr"))
								{
									var rotate1 = image.LayoutTransform as RotateTransform;
									if (rotate1 != null)
									{
										iRotate = rotate1.Angle;
									}
									SetQRCode(dtSource.Rows[odNum][colName].ToString(), "0", "0", iRotate, false, colName, true, key, 0, 0, contentControl.ActualWidth, contentControl.ActualHeight);
								}
							}
						}));
					}
				}
				// Each row waits 500 ms after its controls are filled and again after printing.
				Thread.Sleep(500);
				Dispatcher.Invoke(new Action(() =>
				{
					foreach (var item in printGrid.Children)
					{
						if (item is Image)
						{
							backgroundImage = item as Image;
						}
					}
					if (backgroundImage != null)
					{
						backgroundImage.Visibility = System.Windows.Visibility.Hidden;
					}
				}));
				//进行打印
				var b = GetBatchPrint(printGrid, odNum);
				Dispatcher.Invoke(new Action(() =>
				{
					foreach (var item in printGrid.Children)
					{
						if (item is Image)
						{
							backgroundImage = item as Image;
						}
					}
					if (backgroundImage != null)
					{
						backgroundImage.Visibility = System.Windows.Visibility.Visible;
					}
				}));
				Thread.Sleep(500);
				//判断退出
				if (!b) return;//这里退出打印任务
			}
		}

		/// <summary>
		/// 批量打印最后一行，因此添加参数
		/// </summary>
		/// <param name="printGrid"></param>
		/// <param name="printRows"></param>
		/// <returns></returns>
		private bool GetBatchPrint(Grid printGrid, int printRows = 0)
		{
			//指定打印
			var isResult = true;
			var pageOrientation = PageOrientation.Landscape;
			if (!isHorizontal)
			{
				pageOrientation = PageOrientation.Portrait;
			}
			// Printing renders UI elements, so it runs on the UI thread. The row's scale is
			// applied first and the identity transform is restored afterwards.
			Dispatcher.Invoke(new Action(() =>
			{
				MatrixTransform transform = new MatrixTransform();
				Matrix matrix = new System.Windows.Media.Matrix(Global.MatrixTransform, 0, 0, Global.MatrixTransform, 0, 0);
				transform.Matrix = matrix;
				printGrid.RenderTransform = transform;
				if (Global.printerInfoModel.checkPrinterName.Equals("QY-M3"))
				{
					var m3Helper = new M3Helper();
					m3Helper.PrintByM3(printGrid, myPrinterModel, Global.MatrixTransform);
				}
				else if (Global.printerInfoModel.checkPrinterName.Equals("QY-D68"))
				{
					var m3Helper = new D68Helper();
					m3Helper.PrintByD68(printGrid, myPrinterModel, Global.MatrixTransform);
				}
				else if (Global.printerInfoModel.checkPrinterName.Equals("QY-M210"))
				{
					var m210Helper = new M210Helper();
					m210Helper.PrintByM210(printGrid, myPrinterModel, Global.MatrixTransform);
				}
				else
				{
					if (Global.printerInfoModel.supportHeatSensitive)
					{
						var isCut = false;
						// Only the last row of the range asks for a cut. For example, with rows 0
						// to 5 (exclusive), the cut comes after row 4.
						if (printRows == myPrinterModel.PrinterEndRow - 1)
						{
							isCut = true;
						}
						isResult = ComPrinterByTP(printGrid, Global.printerInfoModel.comNumber, 58, isHorizontal, myPrinterModel, Global.MatrixTransform, isCut);
					}
					else
					{
						var printHelper = new P3100Helper();
						printHelper.ComPrinter(printGrid, Global.printerInfoModel.comNumber, cb_lableWidth.SelectedValue.ToString(), isHorizontal, myPrinterModel);
					}
				}
				MatrixTransform resetTransform = new MatrixTransform();
				Matrix resetMatrix = new System.Windows.Media.Matrix(1, 0, 0, 1, 0, 0);
				resetTransform.Matrix = resetMatrix;
				printGrid.RenderTransform = resetTransform;
			}));

			return isResult;
		}

		private void UpdateTb(RichTextBox richTextBox, string text)
		{
			// Bold, italic and underline are read from the whole current content, and then the
			// document is replaced by one run of the new text, with "<br/>" turned into a line
			// break. Mixed formatting reads as UnsetValue and is not carried over. Bold and italic
			// are set on the box itself, and underline is reapplied to the new text.
			if (richTextBox != null)
			{
				richTextBox.SelectAll();
				var propertyValue = richTextBox.Selection.GetPropertyValue(FontWeightProperty);
				if (propertyValue != DependencyProperty.UnsetValue && FontWeights.Bold == (FontWeight) propertyValue)
				{
					richTextBox.FontWeight = FontWeights.Bold;
				}
				var fontStyle = richTextBox.Selection.GetPropertyValue(FontStyleProperty);
				if (fontStyle != DependencyProperty.UnsetValue && (FontStyle) fontStyle == FontStyles.Italic)
				{
					richTextBox.FontStyle = FontStyles.Italic;
				}

				//下划线工具
				var isUnderline = false;
				if (richTextBox.Selection.GetPropertyValue(Inline.TextDecorationsProperty) == TextDecorations.Underline)
				{
					isUnderline = true;
				}

				richTextBox.Document = new FlowDocument(new Paragraph(new Run(text.Replace("<br/>", "\r\n"))));

				if (isUnderline)
				{
					richTextBox.SelectAll();
					richTextBox.Selection.ApplyPropertyValue(TextBlock.TextDecorationsProperty, TextDecorations.Underline);
				}
			}
		}

		/// <summary>
		///     打印参数保存
		/// </summary>
		/// <param name="printerModel"></param>
		private void PrinterWindow_TransfEvent(PrinterModel printerModel)
		{
			// Saves the dialog's settings into the page: the page size selects the width and
			// resizes the grid. The length mode sets the checkboxes and enables the length box,
			// which btn_Print_Click reads. The orientation is reapplied through the button
			// handlers.
			if (printerModel != null)
			{
				if (!string.IsNullOrEmpty(printerModel.PageSize))
				{
					cb_lableWidth.SelectedValue = printerModel.PageSize;
					SetPrintGridSize(printerModel.PageSize);
				}
				num_Blank.Value = printerModel.PageMargins;
				LableLenth.Value = printerModel.LableLength;
				if (printerModel.IsAutoLenth)
				{
					LableLenth.IsEnabled = false;
					cb_Auto.IsChecked = true;
					cb_FixedLength.IsChecked = false;
				}
				else
				{
					LableLenth.IsEnabled = true;
					cb_Auto.IsChecked = false;
					cb_FixedLength.IsChecked = true;
				}
				if (printerModel.LabelHorizontal)
				{
					btn_Horizontal_Click(null, null);
				}
				else
				{
					btn_Vertical_Click(null, null);
				}
			}
		}

		#region 菜单栏部分

		private void btn_Select_Click(object sender, RoutedEventArgs e)
		{
			// Clears the current selection and moves focus to the button.
			var printGrid = GetPrintGrid();
			if (printGrid != null)
			{
				GetClearSelect(printGrid);
				btn_Select.Focus();
			}
		}

		private void btn_Copy_Click(object sender, RoutedEventArgs e)
		{
			// A table is copied through GetTableCopy and any other control through GetCopy. The
			// copy is flagged as a cut when the sender is the button named btn_Cut. Nothing
			// happens when checkControlName matches no control.
			PasteNum = 0;
			var printGrid = GetPrintGrid();
			if (printGrid != null)
			{
				var obj = printGrid.FindName(checkControlName) as UIElement;
				if (obj != null)
				{
					if (checkControlName.Contains("cc_table"))
					{
						GetTableCopy(obj);
					}
					else
					{
						var isCut = false;
						if (sender is Button)
						{
							var btn = sender as Button;
							if (btn != null && btn.Name.Equals("btn_Cut")) isCut = true;
						}
						GetCopy(obj, isCut);
					}
				}
			}
		}

		private void btn_Parse_Click(object sender, RoutedEventArgs e)
		{
			// The paste button reuses the context menu's paste handler.
			cm_Paste_Click(sender, e);
		}

		/// <summary>
		/// Copy runs before delete. Copy sees the "btn_Cut" sender name and marks the copy as a
		/// cut. When only the selected text of a text box was cut, the element stays.
		/// </summary>
		private void btn_Cut_Click(object sender, RoutedEventArgs e)
		{
			PasteNum = 0;
			// The flag is reset before the copy, so only this copy can set it.
			isTextCut = false;
			btn_Copy_Click(sender, e);
			if (!isTextCut)
				btn_Delete_Click(sender, e);
		}

		private void btn_Delete_Click(object sender, RoutedEventArgs e)
		{
			var printGrid = GetPrintGrid();
			if (printGrid != null)
			{
				// With no multi-selection, only the one selected control is removed. When both
				// arguments are null and the selected rich text box is focused, nothing is
				// deleted. Date boxes are not covered by this check. Each deletion is pushed onto
				// the undo stack.
				if (checkAllList == null && checkControlName != "")
				{
					if (checkRichTextBoxName != "" && !checkRichTextBoxName.Contains("rtb_date"))
					{
						var rtb = printGrid.FindName(checkRichTextBoxName) as RichTextBox;
						if (rtb != null)
						{
							if (e == null && sender == null)
							{
								if (rtb.IsFocused)
								{
									return;
								}
							}
						}
					}
					var obj = printGrid.FindName(checkControlName) as UIElement;
					SetDeleteControl(printGrid, obj);
					CommandStack.AddUndo(obj as FrameworkElement, CommandTypes.Delete);
				}
				else if (checkAllList != null)
				{
					// With a multi-selection, checkControlName points to each name in turn before
					// it is deleted. The list is then emptied and set to null, which returns to
					// single-selection mode.
					foreach (string s in checkAllList)
					{
						var obj = printGrid.FindName(s) as UIElement;
						checkControlName = s;
						SetDeleteControl(printGrid, obj);
						CommandStack.AddUndo(obj as FrameworkElement, CommandTypes.Delete);
					}
					checkAllList.Clear();
					checkAllList = null;
				}
			}
		}
		#endregion
	}
}
