/*
 * Renders a WPF element to a bitmap, turns it into printer commands and image bytes, and sends
 * them over a serial port at 115200 baud with 8 data bits, no parity and one stop bit. ComPrinter,
 * ComPrinterByTP and ComPrinterByOpenCV differ in how they capture, scale, rotate, cut or pad the
 * image. The last two also read direction, density, speed and spacing from
 * Global.printerInfoModel. Each print, cancel and update call creates a new port and stores it in
 * the public serialPort field, which serialPort_DataReceived and PrinterJudgeUpdate then use.
 * Status replies raised through TransfEventPrintBack can set Global.isCancel, which ComPrinterByTP
 * checks before starting and between copies. UpdatePrinter sends an update file after two
 * handshakes through PrinterJudgeUpdate, then compares the CRC the printer returns with the one it
 * was given.
 */
using RenviRo.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Windows.Shapes;
using System.IO;
using System.IO.Ports;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Text.RegularExpressions;
using TorveRex;
using System.Threading;
using Point = System.Windows.Point;

namespace RenviRo.Tools
{
    public class SerialPortPrintHelper
    {
        /// <summary>
        /// Replaced by a new port on every print, cancel and update call; the receive handler and
        /// PrinterJudgeUpdate act on whatever port it holds at that moment.
        /// </summary>
        public SerialPort serialPort;

        #region EventHandler

        /// <summary>
        /// Receives a success flag, a message text and the three bytes read from the port; every
        /// status reply raised in serialPort_DataReceived passes false.
        /// </summary>
        public delegate void TransfDelegatePrintBack(bool isResult, string Tile, byte[] readBuffer);
        /// <summary>
        ///  蓝牙打印回调返回值Delegate
        /// </summary>
        public event TransfDelegatePrintBack TransfEventPrintBack;

        #endregion

        /// <summary>
        /// 串口打印
        /// </summary>
        public void ComPrinter(System.Windows.FrameworkElement framework, string comNumber, string lableWidth, Boolean isHorizontal, PrinterModel printerModel = null)
        {
            BitmapSource source = ControlToImageConverter.GetImageOfControl(framework, ImageType.Png); // 有内部截屏

            // Same pixel size as the capture so the copy below fills it exactly; 32bpp ARGB means
            // four bytes per pixel.
            Bitmap grayBitmap = new Bitmap(source.PixelWidth, source.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            PaperMarginsHelper paperMarginsHelper= new PaperMarginsHelper();
            int labelPx = paperMarginsHelper.GetByteLength(lableWidth); // 纸张宽度转px 8* 
            
            int targetWidth = 0, targetHeight = 0;
            // The label width becomes the short side fed across the print head. Example: a 600×300
            // capture with labelPx 384 gives 768×384 when horizontal, which the 90° turn below
            // makes 384×768; vertical gives 384×192. Multiplying before dividing keeps the integer
            // result exact to the pixel.
            if (isHorizontal)
            {
                 // 横向打印 
                      targetWidth = source.PixelWidth * labelPx / source.PixelHeight;
                      targetHeight = labelPx;
            }
            else
            {
                // 竖向打印
                   targetWidth = labelPx;
                   targetHeight = source.PixelHeight * labelPx / source.PixelWidth;
            }
           
            // Lock, copy and unlock must stay in this order: the pixels are written straight into
            // the locked buffer, and the bitmap cannot be read by the resize below until
            // UnlockBits has run.
            System.Drawing.Imaging.BitmapData grayData = grayBitmap.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, grayBitmap.Size),
                                                                System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // Int32Rect.Empty copies the whole source, and the buffer size given is the locked
            // height times its stride.
            source.CopyPixels(System.Windows.Int32Rect.Empty, grayData.Scan0, grayData.Height * grayData.Stride, grayData.Stride);
            grayBitmap.UnlockBits(grayData);
            // Resizes into a new bitmap; the aspect ratio was already kept by the arithmetic
            // above.
            Bitmap targetBitmap = new Bitmap(grayBitmap, targetWidth ,targetHeight);
            // Mirroring happens before the rotation, so the flip runs along the image's original
            // horizontal axis.
            if (printerModel != null && printerModel.isMirrir)
            {
                targetBitmap.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
            }

            if (isHorizontal)
            {
                targetBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
            }

            // The raster header and the image bytes are joined into one buffer so each copy is a
            // single write; unlike the other two print methods, no line feed follows.
            byte[] aa384 = HexStringToByteArray("1D763000");
            byte[] bb384 = ImageHelper.transferToNvH(targetBitmap);

            byte[] open384 = new byte[aa384.Length + bb384.Length];
            aa384.CopyTo(open384, 0);
            bb384.CopyTo(open384, aa384.Length);

            // The reset is sent before every copy, not once per job.
            byte[] printer = new byte[2] { 0x1B, 0x40 };

            serialPort = new SerialPort(comNumber, 115200, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
            serialPort.ReceivedBytesThreshold = 1;
            serialPort.RtsEnable = true;
            serialPort.Open();
            // Copies repeat only when a model is given with AutoPage false, and CopyNumber 0 then
            // sends nothing; in every other case exactly one copy is sent.
            if (printerModel != null && !printerModel.AutoPage)
            {
                for (int i = 0; i < printerModel.CopyNumber; i++)
                {
                    serialPort.Write(printer, 0, printer.Length);
                    serialPort.Write(open384, 0, open384.Length);
                }
            }
            else
            {
                serialPort.Write(printer, 0, printer.Length);
                serialPort.Write(open384, 0, open384.Length);
            }
            // No DataReceived handler is attached here, so status replies are not read during this
            // job.
            serialPort.Close();
        }

        private bool isCancel = false;
        /// <summary>
        /// Returns false when a cancel flag is set or opening or writing the port throws, true
        /// otherwise; MatrixTransform is passed on to the screenshot.
        /// </summary>
        public bool ComPrinterByTP(System.Windows.FrameworkElement framework, string comNumber, double lableWidth, Boolean isHorizontal, PrinterModel printerModel = null, double MatrixTransform = 1.0)
        {
            // A Global.isCancel left set, for example by a cover-open or cancel reply, stops the
            // job before anything is captured; this method does not clear it.
            if (Global.isCancel)
            {
                return false;
            }
            bool result = true;
            DPI dpi = new DPI();
            // The element's size in millimetres is used only for the padding width below.
            double widthmm = dpi.GetPxToMm(framework.ActualWidth); 
            double heightmm =  dpi.GetPxToMm(framework.ActualHeight);

            // Stays 0 unless the selected printer name matches, and with 0 any non-empty capture
            // takes the cut-out branch below.
            double chandu = 0; // 长度
            if (Global.printerInfoModel.checkPrinterName.Equals("PELLANIX-M110")) {
                TorveRex.PrinterM110 printerM110 = new TorveRex.PrinterM110();
                chandu = printerM110.maxWidth;
            }

            // 截屏视图
            Bitmap bitmap = ControlToImageConverter.CreateNotRanderElementScreenshot(framework,true, MatrixTransform);

            // 旋转图像
            if (Global.printerInfoModel.PrintDirection == 1)
            {
                // Direction 1 turns 270°, 2 turns 90° and 3 turns 180°; any other value leaves the
                // capture unturned. Width and height are read after this, so for 1 and 2 they are
                // swapped.
                bitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
            }
            else if (Global.printerInfoModel.PrintDirection == 2)
            {
                bitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
            }
            else if (Global.printerInfoModel.PrintDirection == 3)
            {
                bitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
            }
            int bitmapWidth = bitmap.Width;
            int bitmapHeight = bitmap.Height;

            // When the height is an exact multiple of 384, the new bitmap is one row taller: 768
            // becomes 769, and the padding branch then leaves a white bottom row.
            if (bitmap.Height % 384 == 0)
            {
                bitmapHeight = bitmap.Height + 1;
            }

            Bitmap grayBitmap = null;

            // Wider captures are cut, narrower ones padded, and captures of exactly the maximum
            // width are passed through unchanged.
            if (bitmapWidth > chandu)
            {
                // Cuts a 384-pixel strip starting at width minus the maximum, which drops the left
                // overflow. Example: width 500 with a maximum of 384 starts the strip at x 116.
                grayBitmap = ImageHelper.GetCutOutBitmap(bitmap, bitmapWidth - (int)chandu, 0, 384, bitmapHeight);
                bitmapWidth = (int)chandu;
            }  else if (bitmapWidth < chandu)
            {
                int diffWidth = 0;
                if (Global.printerInfoModel.PrintDirection == 2 || Global.printerInfoModel.PrintDirection == 1)
                {
                    // The padding comes from the element's millimetre size times 8, not from the
                    // captured pixels. Directions 1 and 2 use the height because the image was
                    // turned a quarter. The millimetres are truncated first: 40.7 mm gives 320, so
                    // a maximum of 384 pads 64 pixels.
                    diffWidth = (int)chandu - (int)heightmm * 8;

                }
                else
                {
                    diffWidth = (int)chandu - (int)widthmm * 8;
                }

                grayBitmap = new Bitmap(bitmap.Width + diffWidth, bitmapHeight);
                
                using (System.Drawing.Graphics grap = System.Drawing.Graphics.FromImage(grayBitmap))
                {
                    grap.Clear(System.Drawing.Color.White);
                    // The capture is drawn at x = diffWidth on a white canvas, so the padding sits
                    // on the left and the image ends at the right edge.
                    grap.DrawImage(bitmap, diffWidth, 0);
                }
            }
            else
            {
                grayBitmap = bitmap;
            }
            // Grey conversion runs after rotation and cutting or padding, so it works on the final
            // print width.
            Bitmap targetBitmap = ImageHelper.GetGrayImage(grayBitmap);

            byte[] aa384 = HexStringToByteArray("1D763000");
            byte[] bb384 = ImageHelper.transferToNvH(targetBitmap);
            byte[] cc384 = HexStringToByteArray("0A");
            
            byte[] printer = HexStringToByteArray("1B40");
            
            // One buffer holds a complete copy, so each copy in the loop below is one Write.
            List<byte> printAllByte = new List<byte>();
            Stopwatch watchbyte = new Stopwatch();
            watchbyte.Start();

            printAllByte.AddRange(printer);   // 复位打印机
            printAllByte.AddRange(aa384);    // 光栅位图指令
            printAllByte.AddRange(bb384);    // 打印图片数据
            printAllByte.AddRange(cc384);    // 走纸数据
            byte[] open384 = printAllByte.ToArray();
            watchbyte.Stop();
            
            try
            {
                serialPort = new SerialPort(comNumber, 115200, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
                // The handler can set Global.isCancel from a cover-open or cancel reply while
                // copies are still being sent, and the copy loop checks that flag before each
                // copy.
                serialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);// 返回事件
                serialPort.ReceivedBytesThreshold = 1;
                serialPort.RtsEnable = true;
                serialPort.Open();

                // Settings are sent once per job, before any image data, and only when they are
                // non-zero.
                if (Global.printerInfoModel.PrintDensity != 0) // 设置打印浓度
                {
                    // Written as hex with a leading zero: density 10 becomes "0a", one byte 0x0A.
                    // Only values 1 to 15 form a single byte, since 16 and up give three digits.
                    // The speed below follows the same rule.
                    string printDensity = "0" + Convert.ToString(Global.printerInfoModel.PrintDensity, 16);
                    byte[] byteDensity = HexStringToByteArray("1F1102" + printDensity);
                    serialPort.Write(byteDensity, 0, byteDensity.Length);
                }
                if (Global.printerInfoModel.PrintSpeed != 0) // 设置打印速度
                {
                    string printDensity = "0" + Convert.ToString(Global.printerInfoModel.PrintSpeed, 16);
                    byte[] byteDensity = HexStringToByteArray("1F1123" + printDensity);
                    serialPort.Write(byteDensity, 0, byteDensity.Length);
                }

                byte[] paper = null;
                // PaperSpacing 0 and 1 select the two spacing commands; any other value sends
                // neither.
                if (Global.printerInfoModel.PaperSpacing == 0) // 设置纸张间隔
                {
                    paper = HexStringToByteArray("1F110B");
                }else if(Global.printerInfoModel.PaperSpacing == 1)
                {
                    paper = HexStringToByteArray("1F110A");
                }
                if(paper != null)
                {
                    serialPort.Write(paper, 0, paper.Length);
                }

                // Copies repeat only when a model is given with AutoPage false. A cancel seen
                // between copies closes the port and returns false, and copies already written
                // stay sent.
                if (printerModel != null && !printerModel.AutoPage)
                {
                    for (int i = 0; i < printerModel.CopyNumber; i++)
                    {
                        if (isCancel || Global.isCancel)
                        {
                            serialPort.Close();
                            return false;
                        }
                        serialPort.Write(open384, 0, open384.Length);
                    }
                }
                else
                {
                    // This path checks only this instance's isCancel, not Global.isCancel.
                    if (isCancel)
                    {
                        return false;
                    }
                    serialPort.Write(open384, 0, open384.Length);
                }
            }
            catch (Exception ex)
            {
                // Any exception from opening or writing ends here: the port is closed if the field
                // holds one, the message is shown to the user and false is returned.
                if (serialPort != null)
                {
                    serialPort.Close();
                }
                System.Windows.MessageBox.Show("错误报告：" + ex.Message);
                return false;
            }

            // Leaves 500 ms for status replies to reach serialPort_DataReceived before the port
            // closes.
            Thread.Sleep(500);
            serialPort.Close();
            GC.Collect();
            return result;
        }
        /// <summary>
        /// 保存打印流文件
        /// </summary>
        /// <param name="resArr"></param>
        private void  StreamWriterFile(byte[] resArr)
        {
            // Writes each byte as two upper-case hex digits and a space, so {0x1B, 0x40} gives "1B
            // 40 ". CreateText overwrites an existing file and throws if the temp folder does not
            // exist.
            string path = AppDomain.CurrentDomain.BaseDirectory + @"temp\test3.txt";
            FileInfo fi = new FileInfo(path);
            StreamWriter sw = fi.CreateText();
            foreach (byte item in resArr)
            {
                String b = item.ToString("X");
                if (b.Length < 2)
                {
                    b = "0" + b;
                }
                sw.Write(b + " ");
            }
            sw.Close();
        }

        /// <summary>
        /// Reads two characters per byte in base 16, so "1F1102" gives {0x1F, 0x11, 0x02}. The
        /// input must hold an even number of hex digits; otherwise Substring or Convert.ToByte
        /// throws.
        /// </summary>
        public byte[] HexStringToByteArray(string s)
        {
            s = s.Replace("\u00A0\u00A0\u00A0", "\u00A0");
            byte[] buffer = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 2)
                buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
            return buffer;
        }

        /// <summary>
        /// serial_打印_串口接收事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Runs on the port's receive thread, so TransfEventPrintBack subscribers are called
            // there too. The 100 ms pause lets a three-byte reply arrive in full before the read.
            System.Threading.Thread.Sleep(100);
            try
            {
                byte[] readBuffer = new byte[3];
                if (serialPort.IsOpen)
                {
                    // Read may return fewer than three bytes; the unread positions stay 0 and
                    // match none of the patterns below.
                    int count = serialPort.Read(readBuffer, 0, readBuffer.Length);
                }
                if (readBuffer.Length == 3)
                {
                    // Each known reply raises TransfEventPrintBack with false and a message. The
                    // cover-open and cancel replies also set Global.isCancel, which stops
                    // ComPrinterByTP between copies and at its next start.
                    if (readBuffer[0] == 0x1A && readBuffer[1] == 0x03 && readBuffer[2] == 0xA9)
                    {
                        TransfEventPrintBack(false, "高温异常", readBuffer);
                    }

                    if (readBuffer[0] == 0x1A && readBuffer[1] == 0x05 && readBuffer[2] == 0x99)
                    {
                        TransfEventPrintBack(false, "纸仓盖已打开，请关闭纸仓盖后使用", readBuffer);
                        Global.isCancel = true;
                    }

                    if (readBuffer[0] == 0x1A && readBuffer[1] == 0x0B && readBuffer[2] == 0xB8)
                    {
                        TransfEventPrintBack(false, "取消打印", readBuffer);
                        Global.isCancel = true;
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// OPENCV串口打印
        /// </summary>
        /// <param name="framework"></param>
        /// <param name="comNumber"></param>
        /// <param name="lableWidth"></param>
        /// <param name="isHorizontal"></param>
        public void ComPrinterByOpenCV(System.Windows.FrameworkElement framework, string comNumber, double lableWidth, Boolean isHorizontal, PrinterModel printerModel = null,  double MatrixTransform = 1.0)
        {
            DPI dpi = new DPI();
            double widthmm = dpi.GetPxToMm(framework.ActualWidth);
            double heightmm = dpi.GetPxToMm(framework.ActualHeight);

            double chandu = 0; // 长度
            if (Global.printerInfoModel.checkPrinterName.Equals("PELLANIX-M110"))
            {
                TorveRex.PrinterM110 printerM110 = new TorveRex.PrinterM110();
                chandu = printerM110.maxWidth;
            }

            // 截屏视图
            Bitmap bitmap = ControlToImageConverter.CreateNotRanderElementScreenshot(framework , true , MatrixTransform);
            // Unlike ComPrinterByTP, the capture is scaled to the truncated millimetre size times
            // 8 before turning. Example: 50.9 × 30.2 mm gives 400 × 240 pixels.
            int mmWidth = (int)widthmm * 8;
            int mmHeight = (int)heightmm * 8;

            Bitmap b2 = new Bitmap(bitmap, mmWidth, mmHeight);

            // 旋转图像
            if (Global.printerInfoModel.PrintDirection == 1)
            {
                b2.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
            }
            else if (Global.printerInfoModel.PrintDirection == 2)
            {
                b2.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
            }
            else if (Global.printerInfoModel.PrintDirection == 3)
            {
                b2.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
            }
            Bitmap grayBitmap = null;
            // The comparison uses the width before rotation. A wider image keeps a 384-pixel strip
            // from the left edge, whereas ComPrinterByTP cuts from the right.
            if (mmWidth > chandu)
            {
                mmWidth  = (int)chandu;
                grayBitmap = ImageHelper.GetCutOutBitmap(b2, 0, 0, 384, b2.Height);
            }
            else
            {
                // Pads white on the left by the maximum minus the millimetre width times 8; a
                // width equal to the maximum gives zero padding.
                int diffWidth = (int)chandu - (int)widthmm * 8;

                grayBitmap = new Bitmap(b2.Width + diffWidth, b2.Height);

                using (System.Drawing.Graphics grap = System.Drawing.Graphics.FromImage(grayBitmap))
                {
                    grap.Clear(System.Drawing.Color.White);
                    grap.DrawImage(b2, diffWidth, 0);
                }
            }
            // 灰度转换图片
            Bitmap grayBitmapTo = ImageHelper.GrayImage(grayBitmap,1);

            byte[] aa384 = HexStringToByteArray("1D763000");
            byte[] bb384 = ImageHelper.transferToNvH(grayBitmapTo);
            byte[] cc384 = HexStringToByteArray("0A");
            // Header, image data and line feed are joined so each copy is a single write.
            byte[] open384 = new byte[aa384.Length + bb384.Length + cc384.Length];
            aa384.CopyTo(open384, 0);
            bb384.CopyTo(open384, aa384.Length);
            cc384.CopyTo(open384, aa384.Length + bb384.Length);

            byte[] printer = HexStringToByteArray("1B40");

            serialPort = new SerialPort(comNumber, 115200, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
            serialPort.ReceivedBytesThreshold = 1;
            serialPort.RtsEnable = true;
            serialPort.Open();

            if(Global.printerInfoModel.PrintDensity !=0) // 设置打印浓度
            {
                // Here the density is written as decimal digits that are then read as hex: 5 gives
                // "05", which is 0x05, but 10 gives "10", which is 0x10, unlike in ComPrinterByTP.
                String printDensity =  Global.printerInfoModel.PrintDensity.ToString();
                if (Global.printerInfoModel.PrintDensity < 10)
                {
                    printDensity = "0" + printDensity;
                }

                byte[] byteDensity = HexStringToByteArray("1F1102" + printDensity);
                serialPort.Write(byteDensity, 0, byteDensity.Length);
            }

            // The reset comes before every copy and the copy rule matches ComPrinter. No handler
            // is attached and no cancel flag is checked.
            if (printerModel != null && !printerModel.AutoPage)
            {
                for (int i = 0; i < printerModel.CopyNumber; i++)
                {
                    serialPort.Write(printer, 0, printer.Length);
                    serialPort.Write(open384, 0, open384.Length);
                }
            }
            else
            {
                serialPort.Write(printer, 0, printer.Length);
                serialPort.Write(open384, 0, open384.Length);
            }
            serialPort.Close();
        }
		/// <summary>
        /// 升级
		/// </summary>
		/// <param name="comNumber"></param>
		/// <param name="fileByte"></param>
		/// <param name="crc32"></param>
		/// <returns></returns>
        public bool UpdatePrinter(string comNumber, byte[] fileByte, String crc32)
        {
            bool result = false;

            byte[] updateByte = HexStringToByteArray("1F1114");

            // The length becomes four bytes, least significant first. 70000 is 0x11170, padded to
            // "00011170", split into "00", "01", "11", "70" and an empty piece, then reversed to
            // "70110100", which gives 70 11 01 00. An int needs at most eight hex digits, so this
            // always yields four bytes.
            String fileLenOrder = fileByte.Length.ToString("X2");
            if(fileLenOrder.Length <8)
            {
                fileLenOrder = fileLenOrder.PadLeft(8, '0');
            }

            String str = Regex.Replace(fileLenOrder, ".{2}", "$0,");
            string[] hex2 = str.Split(',');

            String aa = "";
            for (int i = hex2.Length -1; i >= 0; i--)
            {
                aa += hex2[i].ToString();
            }

            byte[] OrderByte = HexStringToByteArray(aa);

            List<byte> printAllByte = new List<byte>();
            Stopwatch watchbyte = new Stopwatch();
            watchbyte.Start();

            printAllByte.AddRange(updateByte);   // 验证升级
            printAllByte.AddRange(OrderByte);   // 升级文件的长度
            byte[] open384 = printAllByte.ToArray();
            watchbyte.Stop();

            try
            {
                serialPort = new SerialPort(comNumber, 115200, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
                serialPort.ReceivedBytesThreshold = 1;
                serialPort.RtsEnable = true;
                // A 10 s write timeout bounds the large file write; a timeout throws and ends in
                // the catch with false.
                serialPort.WriteTimeout = 10000;
                serialPort.Open();

                byte[] updateVerifyMode = new byte[3] { 0x1F, 0x11, 0x12 };
                // Two handshake commands must each pass PrinterJudgeUpdate, in this order, before
                // the length and the file are sent; a rejection closes the port and returns false.
                if(! PrinterJudgeUpdate(updateVerifyMode))
                {
                    serialPort.Close();
                    return false;
                }

                byte[] serialOperation = new byte[3] { 0x1F, 0x11, 0x11 };
                if (!PrinterJudgeUpdate(serialOperation))
                {
                    serialPort.Close();
                    return false;
                }

                // The command with the length goes first, and the 5 s pause gives the printer time
                // before the whole file follows in one write.
                serialPort.Write(open384, 0, open384.Length);
                Thread.Sleep(5000);
                serialPort.Write(fileByte, 0, fileByte.Length);

                int ssa = 0;
                // Polls about once a millisecond, for up to 1000 tries, for the first reply byte,
                // then waits 50 ms for the rest. BytesToRead is read only once, so bytes that
                // arrive later are ignored.
                while (serialPort.BytesToRead == 0)
                {
                    ssa++;
                    System.Threading.Thread.Sleep(1);
                    if (ssa >= 1000)
                        break;
                }
                Thread.Sleep(50);
                ssa = 0;
                byte[] readBuffer = new byte[serialPort.BytesToRead];
                serialPort.Read(readBuffer, 0, readBuffer.Length);
                string strings = Encoding.Default.GetString(readBuffer);
                Console.WriteLine(strings);
                // The reply must be exactly 6 bytes starting 1A 0A, with the CRC in bytes 2 to 5,
                // least significant first. Example: 1A 0A 78 56 34 12 gives "12345678", which is
                // compared with crc32 ignoring case. Any other reply leaves the result false and
                // sends nothing back.
                if (readBuffer.Length == 6)
                {
                    if(readBuffer[0] == 0x1A && readBuffer[1] == 0x0A )
                    {

                        String verify = readBuffer[5].ToString("X2") + readBuffer[4].ToString("X2") + readBuffer[3].ToString("X2") + readBuffer[2].ToString("X2");
                        if (verify.ToUpper().Equals(crc32.ToUpper()))
                        {
                            // The printer is told the outcome: one command when the CRC matches
                            // and the result becomes true, another when it does not.
                            byte[] respOk = HexStringToByteArray("1F1115");
                            serialPort.Write(respOk, 0, respOk.Length);
                            result = true;
                        }
                        else
                        {
                            byte[] respFile = HexStringToByteArray("1F1116");
                            serialPort.Write(respFile, 0, respFile.Length);
                            result = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
            }
            serialPort.Close();
            GC.Collect();

            return result;
        }
        /// <summary>
        /// 打印取消
        /// </summary>
        /// <param name="comNumber"></param>
        /// <returns></returns>
        public void PrinterCancel(String comNumber)
        {
            try
            {
                // Replaces the field with a new port and attaches the receive handler. It sends
                // the same three bytes that serialPort_DataReceived treats as a cancel reply, and
                // closes the port straight after the write. Errors are shown to the user.
                serialPort = new SerialPort(comNumber, 115200, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
                serialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);// 返回事件
                serialPort.ReceivedBytesThreshold = 1;
                serialPort.RtsEnable = true;
                if (!serialPort.IsOpen)
                {
                    serialPort.Open();
                }

                // 取消打印
                byte[] byteCancel = HexStringToByteArray("1A0BB8");
                serialPort.Write(byteCancel, 0, byteCancel.Length);
                serialPort.Close();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("错误报告：" + ex.Message);
                return;
            }
            GC.Collect();
        }
        /// <summary>
        /// 打印机升级过程判断
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool PrinterJudgeUpdate(byte[] data)
        {
            try
            {
                // Uses the port the caller already opened in serialPort. The wait and read work as
                // in UpdatePrinter: up to about 1000 one-millisecond polls, then 50 ms, then one
                // read of whatever has arrived.
                serialPort.Write(data, 0, data.Length);

                int ssa = 0;
                while (serialPort.BytesToRead == 0)
                {
                    ssa++;
                    System.Threading.Thread.Sleep(1);
                    if (ssa >= 1000)
                        break;
                }
                Thread.Sleep(50);
                ssa = 0;
                byte[] readBuffer = new byte[serialPort.BytesToRead];
                serialPort.Read(readBuffer, 0, readBuffer.Length);
                string strings = Encoding.Default.GetString(readBuffer);
                // Only the two three-byte rejection replies return false; the second equals the
                // cover-open reply in serialPort_DataReceived. Any other reply, including no reply
                // within the wait, counts as success.
                if (readBuffer.Length == 3 && readBuffer[0] == 0x1A && readBuffer[1] == 0x06 && readBuffer[2] == 0x88)
                {
                    return false;
                }

                if (readBuffer.Length == 3 && readBuffer[0] == 0x1A && readBuffer[1] == 0x05 && readBuffer[2] == 0x99)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("错误报告：" + ex.Message);
                return false;
            }
        }
    }
}
