/*
 * Converts between text, binary-digit strings, files, Base64 and images. Encoded and Decode are a
 * pair: text becomes UTF-16 bytes written as eight binary digits each, and is read back the same
 * way. The other methods read a file whole, write decoded Base64 to a file, and decode Base64 or
 * data-URL text into a GDI+ Bitmap or a WPF BitmapImage, returning null when decoding fails.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;

namespace RenviRo.Tools
{
    public class StringAndBinaryHelper
    {

        public string Encoded(string str)
        {
            // UTF-16 little-endian gives two bytes per character, each written as eight digits:
            // "A" is 41 00, giving "0100000100000000".
            byte[] source = Encoding.Unicode.GetBytes(str);
            StringBuilder sb = new StringBuilder(source.Length * 8);
            IntPtr ptr = Marshal.AllocHGlobal(4 * source.Length);

            foreach (byte b in source)
            {
                sb.Append(Convert.ToString(b, 2).PadLeft(8, '0'));
            }

            Marshal.FreeHGlobal(ptr);
            return sb.ToString();
        }

        public string Decode(string str)
        {
            // Only the first run of whole 8-digit groups is used, one capture per byte. Text after
            // a non-binary character, or a trailing group shorter than 8 digits, is ignored, and
            // no match gives an empty string.
            var result = Regex.Match(str, "([01]{8})+");
            CaptureCollection cc = result.Groups[1].Captures;
            byte[] bt = new byte[cc.Count];

            for (int i = 0; i < cc.Count; i++)
            {
                bt[i] = Convert.ToByte(cc[i].Value, 2);
            }

            return Encoding.Unicode.GetString(bt, 0, bt.Length);
        }

        /// <summary>
        /// 读取文件内容到字节数组中
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>字节数组</returns>
        public byte[] File2Bytes(string path)
        {
            //文件不存在就退出
            if (File.Exists(path) == false)
                return new byte[0];

            // A missing file gives an empty array, so callers cannot tell it apart from an empty
            // file. The array is sized from the file length and filled by one Read.
            FileInfo fi = new FileInfo(path);
            //构造字节数组，表示文件大小
            byte[] buff = new Byte[fi.Length];

            //打开文件流
            FileStream fs = fi.OpenRead();
            //循环读取文件内容到字节数组，序号为0到文件长度
            fs.Read(buff, 0, Convert.ToInt32(fs.Length));
            fs.Close();
          
            return buff;
        }

        /// <summary>
        /// 把 Base64 文本(如 Encoded 的结果)还原为字节写入文件；File2Bytes 读出后转 Base64 即得原文本
        /// </summary>
        /// <param name="str">Base64 文本</param>
        /// <param name="path">文件路径</param>
        public void Base64ToFile(string str, string path)
        {
            // FromBase64String throws on text that is not valid Base64, and an existing file at
            // path is overwritten.
            File.WriteAllBytes(path, Convert.FromBase64String(str));
        }

        public Bitmap base64ToImage(string dataURL)
        {
            // Everything after the first comma is kept, which drops a data-URL prefix; with no
            // comma, IndexOf gives −1 and the whole string is used.
            string base64Data = dataURL.Substring(dataURL.IndexOf(",") + 1); // 获取图片base64编码数据
            System.Drawing.Bitmap bitmap = null;
            try
            {
                string str64 = base64Data;
                byte[] t = Convert.FromBase64String(str64);
                MemoryStream ms = new MemoryStream(t);
                Bitmap bmp;
                using (Bitmap decoded = new Bitmap(ms))
                {
                    // The decoded image is copied into a new Bitmap so it no longer depends on the
                    // stream, which is closed next.
                    bmp = new Bitmap(decoded);
                }
                ms.Close();
                bitmap = bmp;
                return bitmap;
            }
            catch (Exception existImage_ex)
            {
                return null;
            }            
        }

        /// <summary>
        /// base64ToBitmapImage
        /// </summary>
        /// <param name="dataURL"></param>
        public BitmapImage base64ToBitmapImage(string dataURL)
        {
            string base64Data = dataURL.Substring(dataURL.IndexOf(",") + 1); // 获取图片base64编码数据
            try
            {
                string str64 = base64Data;
                byte[] t = Convert.FromBase64String(str64);
                BitmapImage binaryImage = null;
                using (MemoryStream ms = new MemoryStream(t))
                {
                    binaryImage = new BitmapImage();
                    binaryImage.BeginInit();
                    // OnLoad makes EndInit read the whole stream, so the image stays usable after
                    // the using block disposes the stream.
                    binaryImage.CacheOption = BitmapCacheOption.OnLoad;
                    binaryImage.StreamSource = ms;
                    binaryImage.EndInit();
                    ms.Close();
                }
                return binaryImage;
            }
            catch (Exception existImage_ex)
            {
                return null;
            }
        }
    }
}
