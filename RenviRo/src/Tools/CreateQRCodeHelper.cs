/*
 * Produces two-dimensional codes with ZXing, either saved as PNG files in a QRCode folder under
 * the application's base directory or returned as frozen WPF BitmapImage objects. GetQRCode makes
 * sure the folder exists, has GeneratorQR write the file, and wraps the path, text and rotation in
 * a QRCodeModel. CreateQRCode and Create2DCode render straight to memory; Create2DCode also crops
 * the matrix to its dark modules through deleteWhite before drawing. Every path first passes the
 * text through GetEncodingString, so each UTF-8 byte reaches the encoder as one character. The
 * version string picks the symbology and the check string picks the QR error-correction level L,
 * M, Q or H.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Media.Imaging;
using ZXing;
using ZXing.Common;
using ZXing.QrCode.Internal;
using TorveRex;

namespace RenviRo.Tools
{
    public class CreateQRCodeHelper
    {
        public QRCodeModel GetQRCode(string text, string version, string check, double rotate)
        {
            string path = "";
            // The folder is created on the first call that finds it missing.
            string xPath = AppDomain.CurrentDomain.BaseDirectory + "QRCode";
            if (!Directory.Exists(xPath))
            {
                Directory.CreateDirectory(xPath);
            }
            // For null or empty text no file is written and FilePath stays the empty string.
            if (!string.IsNullOrEmpty(text))
            {
                path = GeneratorQR(xPath, text, version, check);
            }

            string Id = version + "_" + check + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");

            QRCodeModel model = new QRCodeModel();
            model.FilePath = path;
            model.Content = text;
            model.Rotate = rotate;

            return model;
        }

        private string GeneratorQR(string strBarCodeFilePath, string msg, string version, string check)
        {
            string _code = "utf-8";

            string tu_lab = GetEncodingString(msg, _code);
            var writer = new ZXing.BarcodeWriter();
            // Only version "0" (QR) gets an error-correction hint. "1" is Data Matrix, and other
            // versions leave Format unset.
            if (version.Equals("0"))
            {
                writer.Format = BarcodeFormat.QR_CODE;
                if (check.Equals("0"))
                {
                    writer.Options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.L);
                }
                if (check.Equals("1"))
                {
                    writer.Options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.M);
                }
                if (check.Equals("2"))
                {
                    writer.Options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.Q);
                }
                if (check.Equals("3"))
                {
                    writer.Options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H);
                }
            }
            else if (version.Equals("1"))
            {
                writer.Format = BarcodeFormat.DATA_MATRIX;
            }

            writer.Options.Height = 200;
            writer.Options.Width = 200;
            writer.Options.Margin = 0;
            writer.Options.PureBarcode = true;
            // The file name joins version, check and a timestamp down to ten-thousandths of a
            // second; version "0" with check "1" gives "0_1_" + timestamp + ".png".
            string pictureName = strBarCodeFilePath + "\\" + version + "_" + check + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".png";
            try
            {
                Bitmap bitmaptu = writer.Write(tu_lab);
                bitmaptu.Save(pictureName, System.Drawing.Imaging.ImageFormat.Png);
            }
            catch (Exception err)
            {
                string errStr = ExceptionClass.GetExceptionMsg(err, "数据异常\r\n");
                ExceptionClass.WriteException(errStr);
            }
            // The path is returned whether or not the save succeeded; a failure is only logged.
            return pictureName;
        }

        /// <param name="text"></param>
        /// <param name="version">0-QR 1-DataMatrix 2-Aztec 3-MaxiCode 4-PDF417</param>
        /// <param name="checkCode">0-L 1-M 2-Q 3-H</param>
        /// <returns></returns>
        public BitmapImage CreateQRCode(string text, string version, string checkCode)
        {
            try
            {
                string _code = "utf-8";

                string tu_lab = GetEncodingString(text, _code);
                var writer = new ZXing.BarcodeWriter();
                // Versions "0" to "4" select QR, Data Matrix, Aztec, MaxiCode or PDF417. Only QR
                // takes the checkCode level, and an unmatched version leaves Format unset.
                if (version.Equals("0"))
                {
                    writer.Format = BarcodeFormat.QR_CODE;
                    if (checkCode.Equals("0"))
                    {
                        writer.Options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.L);
                    }
                    if (checkCode.Equals("1"))
                    {
                        writer.Options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.M);
                    }
                    if (checkCode.Equals("2"))
                    {
                        writer.Options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.Q);
                    }
                    if (checkCode.Equals("3"))
                    {
                        writer.Options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H);
                    }
                }
                else if (version.Equals("1"))
                {
                    writer.Format = BarcodeFormat.DATA_MATRIX;
                }
                else if (version.Equals("2"))
                {
                    writer.Format = BarcodeFormat.AZTEC;
                }
                else if (version.Equals("3"))
                {
                    writer.Format = BarcodeFormat.MAXICODE;
                }
                else if (version.Equals("4"))
                {
                    writer.Format = BarcodeFormat.PDF_417;
                }

                // Fixed 200 by 200 with margin 0 and PureBarcode, the same settings as
                // GeneratorQR.
                writer.Options.Height = 200;
                writer.Options.Width = 200;
                writer.Options.Margin = 0;
                writer.Options.PureBarcode = true;

                Bitmap bitmaptu = writer.Write(tu_lab);
                BitmapImage imageSource = BitmapToBitmapImage(bitmaptu);

                return imageSource;
            }
            catch (Exception err)
            {
                // Errors are logged and the caller gets null.
                string errStr = ExceptionClass.GetExceptionMsg(err, "数据异常\r\n");
                ExceptionClass.WriteException(errStr);

                return null;
            }
        }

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
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Png);// Bitmap放入内存流
                ms.Position = 0;

                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                image.Freeze();
                ms.Dispose();
                ms.Close();
                return image;
            }
        }

        /// <summary>
        /// 用ZXing直接输出二维码Image
        /// </summary>
        /// <param name="str"></param>
        /// <param name="version">0-QR 1-DataMatrix 2-Aztec 3-MaxiCode</param>
        /// <param name="checkCode">0-L 1-M 2-Q 3-H</param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public BitmapImage Create2DCode(string str, string version, string checkCode, int width = 200, int height = 200)
        {
            try
            {
                string _code = "utf-8";
                string tu_lab = GetEncodingString(str, _code);

                // An unrecognised checkCode falls back to level H.
                ErrorCorrectionLevel level = ErrorCorrectionLevel.H;
                if (checkCode.Equals("0"))
                {
                    level = ErrorCorrectionLevel.L;
                }
                else if (checkCode.Equals("1"))
                {
                    level = ErrorCorrectionLevel.M;
                }
                else if (checkCode.Equals("2"))
                {
                    level = ErrorCorrectionLevel.Q;
                }
                else if (checkCode.Equals("3"))
                {
                    level = ErrorCorrectionLevel.H;
                }
                //设置编码参数
                Dictionary<EncodeHintType, Object> _hints = new Dictionary<EncodeHintType, Object>();
                //设置二维码的容错性
                if (version.Equals("0"))
                {
                    _hints.Add(EncodeHintType.ERROR_CORRECTION, level);
                }
                // A one-module margin is requested, but deleteWhite then crops to the dark
                // modules. The final size follows the symbol rather than width and height, so a
                // 200-wide request can yield a smaller image.
                _hints.Add(EncodeHintType.MARGIN, 1);
                BitMatrix bm = null;
                switch (version)
                {
                    case "0":
                        bm = new MultiFormatWriter().encode(tu_lab, BarcodeFormat.QR_CODE, width, height, _hints);//生成二维码
                        break;
                    case "1":
                        bm = new MultiFormatWriter().encode(tu_lab, BarcodeFormat.DATA_MATRIX, width, height, _hints);//生成二维码
                        break;
                    case "2":
                        bm = new MultiFormatWriter().encode(tu_lab, BarcodeFormat.AZTEC, width, height, _hints);//生成二维码
                        break;
                    case "3":
                        bm = new MultiFormatWriter().encode(tu_lab, BarcodeFormat.MAXICODE, width, height, _hints);//生成二维码
                        break;
                    default:
                        bm = new MultiFormatWriter().encode(tu_lab, BarcodeFormat.QR_CODE, width, height, _hints);//生成二维码
                        break;
                }
                // 防止出现二维码偏移问题 begin
                bm = deleteWhite(bm);
                width = bm.Width;
                height = bm.Height;
                int[] pixels = new int[width * height];
                // end
                //生成二维码图片
                Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                BitArray rowBitArray;
                // Unlike CreateBarcode's transparent background, clear modules are painted white
                // here.
                for (int y = 0; y < bm.Height; y++)
                {
                    rowBitArray = new BitArray(); //初始化每行数组
                    rowBitArray = bm.getRow(y, rowBitArray);
                    for (int x = 0; x < rowBitArray.Size; x++)
                    {
                        if (rowBitArray[x] == true)
                        {
                            bitmap.SetPixel(x, y, Color.Black); //将有码的部分着色
                        }
                        else
                        {
                            bitmap.SetPixel(x, y, Color.White);
                        }
                    }
                }
                BitmapImage imageSource = BitmapToBitmapImage(bitmap);
                return imageSource;
            }
            catch (Exception)
            {
                // Any failure returns null without logging.
                return null;
            }
        }

        /**
   * 去除空白
   *
   * @param matrix 原始二维码
   * @return 去除空白的二维码
   */
        private static BitMatrix deleteWhite(BitMatrix matrix)
        {
            // getEnclosingRectangle gives the left, top, width and height of the dark modules. The
            // copy starts at that left/top corner and spans one more column and one more row than
            // the rectangle.
            int[] rec = matrix.getEnclosingRectangle();
            int resWidth = rec[2] + 1;
            int resHeight = rec[3] + 1;
            try
            {
                BitMatrix resMatrix = new BitMatrix(resWidth, resHeight);
                resMatrix.clear();
                for (int i = 0; i < resWidth; i++)
                {
                    for (int j = 0; j < resHeight; j++)
                    {
                        if (matrix[i + rec[0], j + rec[1]])
                            resMatrix[i, j] = true;
                    }
                }
                return resMatrix;
            }
            catch (Exception)
            {
                // If reading the source matrix throws, the uncropped matrix is returned instead.
                return matrix;
            }
        }
    }
}
