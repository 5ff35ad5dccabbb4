/*
 * Turns a BarCodeModel into a WPF BitmapImage of a one-dimensional barcode, using BarcodeLib for
 * some type codes and ZXing for the others. CreaterBarCode picks the library by BarType and
 * adjusts the content for Codabar and ITF. It renders at a DPI-derived height and the model's
 * CreaterWidth. CreaterBarCode2 sends every type through ZXing, sizes the image from the symbol's
 * own module count via GetBarWidth, and draws it pixel by pixel in CreateBarcode. Both paths end
 * in BitmapToBitmapImage, which turns a GDI+ Bitmap into a frozen BitmapImage; failures come back
 * as null, some of them logged through ExceptionClass. GetBarCodeWidth separately estimates a
 * pixel width from a type code and a text length.
 */
using BarcodeLib;
using TorveRex;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using ZXing;
using ZXing.Common;
using ZXing.OneD;
using ZXing.QrCode.Internal;

namespace RenviRo.Tools
{
    public class CreateBarCodeHelper
    {
        /// <summary>
        /// Returns null when barCodeModel is null or its BarType is outside 0–7. Otherwise the type
        /// decides both the library and whether the content is changed before encoding.
        /// </summary>
        public BitmapImage CreaterBarCode(BarCodeModel barCodeModel)
        {
            BitmapImage img = null;
            if (barCodeModel != null)
            {
                #region 条码高度

                double xKd = 0;
                DPI dpi = new DPI();
                float dpiCur = dpi.Dpi_y;
                // Converts a 30-point height to pixels at the vertical DPI from DPI.Dpi_y: at 96
                // DPI, 30 * 96 / 72 = 40 pixels, and at 120 DPI it is 50; the int cast drops any
                // fraction.
                xKd = 30 * dpiCur / 72;
                int xSt = (int)xKd;

                #endregion 条码高度

                // Codes 0 (EAN-8), 3 (Code 128), 4 (UPC-A) and 5 (UPC-E) are drawn by BarcodeLib
                // with the content as given.
                if (barCodeModel.BarType == 0 || barCodeModel.BarType == 3 || barCodeModel.BarType == 4 || barCodeModel.BarType == 5)
                {
                    img = GetBarcodeByBarcodeLib(barCodeModel.Content, xSt, barCodeModel.CreaterWidth, barCodeModel.BarType.ToString());
                }
                else if (barCodeModel.BarType == 1 || barCodeModel.BarType == 2 || barCodeModel.BarType == 6 || barCodeModel.BarType == 7)
                {
                    // Codes 1 (EAN-13), 2 (Code 39), 6 (Codabar) and 7 (ITF) go to ZXing, starting
                    // from the raw content.
                    string content = barCodeModel.Content;
                    if (barCodeModel.BarType == 6)
                    {
                        // Codabar frames the data with start and stop characters, so StarCode goes
                        // on both ends: StarCode "A" with content "123" gives "A123A".
                        content = barCodeModel.StarCode + barCodeModel.Content + barCodeModel.StarCode;
                    }
                    else if (barCodeModel.BarType == 7)
                    {
                        // The check digit comes from GetBarCodeCheckBitHelper.GetCheckBit on the
                        // raw content and is always placed last.
                        string bit = GetBarCodeCheckBitHelper.GetCheckBit(barCodeModel.Content);
                        // ITF encodes digits in pairs, so the final text must have even length. An
                        // odd-length content plus one check digit is already even ("12345" gives 6
                        // digits). An even-length content also gets a leading "0" ("1234" becomes
                        // "0" + "1234" + check, 6 digits).
                        if (barCodeModel.Content.Length % 2 == 0)
                        {
                            content = "0" + barCodeModel.Content + bit;
                        }
                        else
                        {
                            content = barCodeModel.Content + bit;
                        }
                    }

                    // The DPI-derived xSt is the height and CreaterWidth the requested width;
                    // BarType goes in as its decimal string to match the "0"–"9" codes in
                    // GetFixedSizeBarCode.
                    img = GetFixedSizeBarCode(content, xSt, barCodeModel.CreaterWidth, barCodeModel.BarType.ToString());
                }
            }
            return img;
        }

        /// <summary>
        /// 2019-07-09 add 带校验位生成新的条码
        /// </summary>
        /// <param name="barCodeModel"></param>
        /// <returns></returns>
        public BitmapImage CreaterBarCode2(BarCodeModel barCodeModel)
        {
            // Unlike CreaterBarCode, the model's CreaterWidth is not used here. The width is the
            // module count that GetBarWidth reports for the final content.
            BitmapImage img = null;
            if (barCodeModel != null)
            {
                #region 条码高度

                double xKd = 0;
                DPI dpi = new DPI();
                float dpiCur = dpi.Dpi_y;
                xKd = 30 * dpiCur / 72;
                int xSt = (int)xKd;

                #endregion

                string content = barCodeModel.Content;

                // For UPC-E (type 5) the content gets a leading "0" and a trailing check digit, so
                // six digits of content become eight characters.
                if (barCodeModel.BarType == 5)
                {
                    string hcheck = GetBarCodeCheckBitHelper.GetCheckBit(barCodeModel.Content);
                    content = "0" + barCodeModel.Content + hcheck;
                }

                if (barCodeModel.BarType == 6)
                {
                    content = barCodeModel.StarCode + barCodeModel.Content + barCodeModel.StarCode;
                }
                // Same even-length rule for ITF as in CreaterBarCode.
                if (barCodeModel.BarType == 7)
                {
                    string bit = GetBarCodeCheckBitHelper.GetCheckBit(barCodeModel.Content);
                    if (barCodeModel.Content.Length % 2 == 0)
                    {
                        content = "0" + barCodeModel.Content + bit;
                    }
                    else
                    {
                        content = barCodeModel.Content + bit;
                    }
                }

                // GetBarWidth returns the symbol width in modules (95 for EAN-13), or -1 when the
                // writer rejects the content. With margin 0, using the module count as the width
                // lets ZXing draw one pixel per module instead of stretching to a wider size.
                int width = GetBarWidth(barCodeModel.BarType, content);

                // The 3 is the ERROR_CORRECTION_LEVEL hint. CreateBarcode returns null when
                // encoding throws WriterException or ArgumentException, and img then stays null.
                var bp = CreateBarcode(content, width, xSt, barCodeModel.BarType, 3);

                if (bp != null)
                {
                    img = BitmapToBitmapImage(bp);
                }
            }
            return img;
        }

        /// <summary>
        /// 获取固定大小的条码图片
        /// </summary>
        /// <param name="text"></param>
        /// <param name="_height"></param>
        /// <param name="_width"></param>
        /// <param name="barCodeType"></param>
        /// <returns></returns>
        private BitmapImage GetFixedSizeBarCode(string text, int _height, int _width, string barCodeType)
        {
            try
            {
                // PureBarcode asks ZXing to draw only the bars, without the human-readable text
                // beneath them.
                EncodingOptions options = new EncodingOptions();
                options.Height = _height;
                options.Width = _width;
                options.PureBarcode = true;
                var writer = new ZXing.BarcodeWriter();
                writer.Options = options;
                // Each type code sets one ZXing format through independent ifs; a code not listed
                // leaves Format unset. Code "9" selects RSS_14 here, though CreaterBarCode only
                // sends codes 1, 2, 6 and 7 to this method.
                if (barCodeType.Equals("0"))
                {
                    //EAN8
                    writer.Format = BarcodeFormat.EAN_8;
                }
                if (barCodeType.Equals("1"))
                {
                    //EAN13
                    writer.Format = BarcodeFormat.EAN_13;
                }
                if (barCodeType.Equals("4"))
                {
                    //UPCA
                    writer.Format = BarcodeFormat.UPC_A;
                }
                if (barCodeType.Equals("5"))
                {
                    //UPCE
                    writer.Format = BarcodeFormat.UPC_E;
                }
                if (barCodeType.Equals("9"))
                {
                    //RSS_14
                    writer.Format = BarcodeFormat.RSS_14;
                }
                if (barCodeType.Equals("2"))
                {
                    //CODE_39
                    writer.Format = BarcodeFormat.CODE_39;
                }
                if (barCodeType.Equals("7"))
                {
                    //ITF
                    writer.Format = BarcodeFormat.ITF;
                }
                if (barCodeType.Equals("6"))
                {
                    //CODABAR
                    writer.Format = BarcodeFormat.CODABAR;
                }
                if (barCodeType.Equals("3"))
                {
                    //Code128
                    writer.Format = BarcodeFormat.CODE_128;
                }
                string code = "utf-8";
                // The text is re-encoded so each UTF-8 byte reaches ZXing as one character; plain
                // ASCII digits pass through unchanged.
                string tu = GetEncodingString(text, code);
                Bitmap bmap = writer.Write(tu);
                BitmapImage imageSource = BitmapToBitmapImage(bmap);
                return imageSource;
            }
            catch (Exception err)
            {
                // Any failure, including content the chosen format rejects, is logged through
                // ExceptionClass and returned to the caller as a null image.
                string errStr = ExceptionClass.GetExceptionMsg(err, "数据异常\r\n");
                ExceptionClass.WriteException(errStr);
                return null;
            }
        }

        /// <summary>
        /// 2019-07-09 创建新的条码
        /// </summary>
        /// <param name="content">值</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="type">条形码类型0-7</param>
        /// <param name="ERROR_CORRECTION_LEVEL">校验范围值0-3</param>
        /// <returns></returns>
        public Bitmap CreateBarcode(String content, int width, int height, int type, int ERROR_CORRECTION_LEVEL)
        {
            // Margin 0 keeps quiet zones out of the matrix, so the bitmap starts at the first bar.
            // The same error-correction hint is passed whatever the format.
            Dictionary<EncodeHintType, Object> hints = new Dictionary<EncodeHintType, Object>();
            hints.Add(EncodeHintType.MARGIN, 0); //是否生成白边
            hints.Add(EncodeHintType.ERROR_CORRECTION, ERROR_CORRECTION_LEVEL); //容错级别 
            try
            {
                BitMatrix bitmatrix = null;

                // Type codes follow the same 0–7 order as GetBarWidth; any other value encodes as
                // UPC-A.
                switch (type)
                {
                    case 0:
                        bitmatrix = new MultiFormatWriter().encode(content, BarcodeFormat.EAN_8, width, height, hints);//生成条形码-8
                        break;
                    case 1:
                        bitmatrix = new MultiFormatWriter().encode(content, BarcodeFormat.EAN_13, width, height, hints);//生成条形码-13
                        break;
                    case 2:
                        bitmatrix = new MultiFormatWriter().encode(content, BarcodeFormat.CODE_39, width, height, hints);//生成条形码39
                        break;
                    case 3:
                        bitmatrix = new MultiFormatWriter().encode(content, BarcodeFormat.CODE_128, width, height, hints);//生成条形码-128
                        break;
                    case 4:
                        bitmatrix = new MultiFormatWriter().encode(content, BarcodeFormat.UPC_A, width, height, hints);//生成条形码-A
                        break;
                    case 5:
                        bitmatrix = new MultiFormatWriter().encode(content, BarcodeFormat.UPC_E, width, height, hints);//生成条形码-E
                        break;
                    case 6:
                        bitmatrix = new MultiFormatWriter().encode(content, BarcodeFormat.CODABAR, width, height, hints);//生成CODABAR
                        break;
                    case 7:
                        bitmatrix = new MultiFormatWriter().encode(content, BarcodeFormat.ITF, width, height, hints);//生成条形码-ITF
                        break;
                    default:
                        bitmatrix = new MultiFormatWriter().encode(content, BarcodeFormat.UPC_A, width, height, hints);//生成条形码-A
                        break;
                }

                // ZXing widens the matrix when the symbol needs more columns than requested, so
                // the bitmap is sized from the matrix, not from the arguments.
                width = bitmatrix.Width;
                height = bitmatrix.Height;
                int[] pixels = new int[width * height];

                //生成条形码图片
                Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                BitArray rowBitArray;
                // Copies the matrix one row at a time. Set bits become opaque black pixels and
                // clear bits fully transparent ones, so the bars sit on whatever background the
                // image is shown over.
                for (int y = 0; y < bitmatrix.Height; y++)
                {
                    rowBitArray = new BitArray(); //初始化每行数组
                    rowBitArray = bitmatrix.getRow(y, rowBitArray);
                    for (int x = 0; x < rowBitArray.Size; x++)
                    {
                        if (rowBitArray[x] == true)
                        {
                            bitmap.SetPixel(x, y, Color.Black);
                        }
                        else
                        {
                            bitmap.SetPixel(x, y, Color.Transparent);
                        }
                    }
                }
                return bitmap;
            }
            catch (ZXing.WriterException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// 获取条形码图片
        /// </summary>
        /// <param name="code"></param>
        /// <param name="height"></param>
        /// <param name="width"></param>
        /// <param name="barCodeType"></param>
        /// <returns></returns>
        public BitmapImage GetBarcodeByBarcodeLib(string code, int height, int width, string barCodeType)
        {
            // BarcodeLib renders the image itself at the given width and height, with black bars
            // on white, centred, and a 10-point 宋体 label font positioned bottom centre.
            try
            {
                System.Drawing.Image origImg = null;
                Barcode mBarCode = new Barcode();
                mBarCode.BackColor = System.Drawing.Color.White;
                mBarCode.ForeColor = System.Drawing.Color.Black;
                mBarCode.Alignment = AlignmentPositions.CENTER;
                mBarCode.LabelPosition = LabelPositions.BOTTOMCENTER;
                mBarCode.ImageFormat = System.Drawing.Imaging.ImageFormat.Png;
                System.Drawing.Font ft = new System.Drawing.Font("宋体", 10);
                mBarCode.LabelFont = ft;
                mBarCode.Height = height;
                mBarCode.Width = width;

                if (barCodeType.Equals("0"))
                {
                    //EAN8
                    origImg = mBarCode.Encode(TYPE.EAN8, code);
                }
                if (barCodeType.Equals("1"))
                {
                    //EAN13
                    origImg = mBarCode.Encode(TYPE.EAN13, code);
                }
                if (barCodeType.Equals("4"))
                {
                    //UPCA
                    origImg = mBarCode.Encode(TYPE.UPCA, code);
                }
                if (barCodeType.Equals("5"))
                {
                    //UPCE
                    origImg = mBarCode.Encode(TYPE.UPCE, code);
                }
                // Here both "9" and "6" encode as Codabar.
                if (barCodeType.Equals("9"))
                {
                    //CODABAR
                    origImg = mBarCode.Encode(TYPE.Codabar, code);
                }
                if (barCodeType.Equals("2"))
                {
                    //CODE_39
                    origImg = mBarCode.Encode(TYPE.CODE39, code);
                }
                if (barCodeType.Equals("7"))
                {
                    //ITF
                    //ZXing指定规则生成条码
                }
                if (barCodeType.Equals("6"))
                {
                    //CODABAR
                    origImg = mBarCode.Encode(TYPE.Codabar, code);
                }
                if (barCodeType.Equals("3"))
                {
                    //Code128
                    origImg = mBarCode.Encode(TYPE.CODE128, code);
                }

                // The Image from BarcodeLib is copied into a new Bitmap before conversion to a
                // BitmapImage.
                Bitmap bmp = new Bitmap(origImg);
                BitmapImage imageSource = BitmapToBitmapImage(bmp);
                return imageSource;
            }
            catch (Exception err)
            {
                // Errors are logged through ExceptionClass and the caller gets null.
                string errStr = ExceptionClass.GetExceptionMsg(err, "数据异常\r\n");
                ExceptionClass.WriteException(errStr);
                return null;
            }
        }

        /// <summary>
        /// Converts srcString to the bytes of sEncode ("utf-8" at every call here), then reads
        /// those bytes back as ISO-8859-1, where each byte maps to exactly one char. For example,
        /// "é" becomes the UTF-8 bytes C3 A9 and so the two chars "Ã©"; characters below 128 come
        /// through unchanged.
        /// </summary>
        private string GetEncodingString(string srcString, string sEncode)
        {
            //定义单字节编码    
            Encoding GB2312 = Encoding.GetEncoding("iso-8859-1"); ;
            //定义Unicode编码    
            Encoding UTF8 = Encoding.Unicode;
            Encoding temp = Encoding.GetEncoding(sEncode);
            //字符串转换成Unicode字节    
            byte[] unicodeBytes = UTF8.GetBytes(srcString);
            //Unicode转换成目标编码    
            byte[] tempBytes = Encoding.Convert(UTF8, temp, unicodeBytes);
            char[] tempStringChars = new char[GB2312.GetCharCount(tempBytes, 0, tempBytes.Length)];
            GB2312.GetChars(tempBytes, 0, tempBytes.Length, tempStringChars, 0);
            string destString = new string(tempStringChars);
            return destString;
        }

        public static BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            // Round-trips the Bitmap through an in-memory PNG so WPF can decode it into a
            // BitmapImage.
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Png);// Bitmap放入内存流
                // Rewinds after Save; otherwise the decoder would start reading at the end of the
                // PNG data.
                ms.Position = 0;

                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad makes EndInit decode the whole image at once, so the image no longer
                // needs the stream once the using block disposes it.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                // Freezing makes the image read-only and usable from threads other than the one
                // that created it.
                image.Freeze();
                ms.Dispose();
                ms.Close();
                return image;
            }
        }

        /// <summary>
        /// 获取条码宽度
        /// </summary>
        /// <param name="barCodeType"></param>
        /// <param name="barText"></param>
        /// <returns></returns>
        public int GetBarCodeWidth(string barCodeType, string barText)
        {
            // Estimates a pixel width from the type code and text length; any code not listed
            // keeps the default of 200.
            int barWidth = 200;
            if (barCodeType.Equals("0"))
            {
                //EAN8
                barWidth = 150;
            }
            else if (barCodeType.Equals("1"))
            {
                //EAN13
                barWidth = 200;
            }
            else if (barCodeType.Equals("2"))
            {
                //CODE_39
                barWidth = barText.Length * 12;
            }
            else if (barCodeType.Equals("3"))
            {
                // Code 128 width grows in bands. Up to 5 characters gives 100 and exactly 6 gives
                // 125. From 7 to 14 it is 18 px each (10 chars → 180), from 15 to 19 it is 12 px
                // each (17 → 204), and 20 or more gives 10 px each (25 → 250).
                int len = barText.Length;
                int xFcodeWidth = 100;
                if (len <= 5)
                {
                    xFcodeWidth = 100;
                }
                else if (len > 5 && len < 7)
                {
                    xFcodeWidth = 125;
                }
                else if (len >= 7 && len < 15)
                {
                    xFcodeWidth = len * 18;
                }
                else if (len >= 15 && len < 20)
                {
                    xFcodeWidth = len * 12;
                }
                else if (len >= 20)
                {
                    xFcodeWidth = len * 10;
                }
                barWidth = xFcodeWidth;
            }
            else if (barCodeType.Equals("4"))
            {
                //UPCA
                barWidth = 200;
            }
            else if (barCodeType.Equals("5"))
            {
                //UPCE
                barWidth = 110;
            }
            else if (barCodeType.Equals("6"))
            {
                //CODABAR
                int len = barText.Length;

                // Codabar uses 12 px per character with a floor of 100: 5 characters give 60,
                // raised to 100, while 12 characters give 144.
                int codeLen = len * 12;
                if (codeLen < 100)
                {
                    codeLen = 100;
                }
                barWidth = codeLen;
            }
            else if (barCodeType.Equals("7"))
            {
                //ITF
                barWidth = barText.Length * 10;
            }

            return barWidth;
        }

        /// <summary>
        /// 获取条码不同规则的长度
        /// </summary>
        /// <param name="type"></param>
        /// <param name="contents"></param>
        /// <returns></returns>
        private int GetBarWidth(int type, string contents)
        {
            // Runs the ZXing one-dimensional writer for the type and returns the length of its
            // module array. That is 67 for EAN-8 and 95 for EAN-13, while Code 39, Code 128,
            // Codabar and ITF grow with the content.
            bool[] code = null;
            try
            {
                switch (type)
                {
                    case 0:
                        code = new EAN8Writer().encode(contents);//生成条形码-8
                        break;
                    case 1:
                        code = new EAN13Writer().encode(contents);//生成条形码-13
                        break;
                    case 2:
                        code = new Code39Writer().encode(contents);//生成条形码39
                        break;
                    case 3:
                        code = new Code128Writer().encode(contents);//生成条形码-128
                        break;
                    case 4:
                        // UPC-A is measured as EAN-13 with a leading "0", which yields the same
                        // 95-module pattern.
                        contents = "0" + contents;
                        code = new EAN13Writer().encode(contents);//生成条形码-A
                        break;
                    case 5:
                        code = new UPCEWriter().encode(contents);//生成条形码-E
                        break;
                    case 6:
                        code = new CodaBarWriter().encode(contents);//生成CODABAR
                        break;
                    case 7:
                        code = new ITFWriter().encode(contents);//生成条形码-ITF
                        break;
                    default:
                        contents = "0" + contents;
                        code = new EAN13Writer().encode(contents);//生成条形码-A
                        break;
                }
            }
            catch (Exception)
            {
                // Any exception from the writer, such as content of the wrong length or with
                // invalid characters, gives -1.
                return -1;
            }
            return code.Length;
        }
    }
}
