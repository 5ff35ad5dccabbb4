/*
 * Saves and loads the whole content of a WPF RichTextBox to and from a file, choosing the data
 * format from the extension. It also writes a stream's or byte array's contents to a file.
 * SaveFile and LoadFile share one extension rule; the other two methods stand alone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;

namespace RenviRo.Tools
{
    public class RichTextBoxHelper
    {
        public static void SaveFile(string filename, RichTextBox richTextBox)
        {
            // A null or empty name throws ArgumentNullException before any file is touched.
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException();
            }
            // File.Create replaces an existing file of that name.
            using (FileStream fs = File.Create(filename))
            {
                TextRange tr = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                string dataFormat = DataFormats.Text;
                string ext = Path.GetExtension(filename);
                // The comparison ignores case: "Notes.RTF" gives Rtf, ".xaml" gives Xaml, and any
                // other extension or none keeps plain Text.
                if (string.Compare(ext, ".xaml", true) == 0)
                {
                    dataFormat = DataFormats.Xaml;
                }
                else if (string.Compare(ext, ".rtf", true) == 0)
                {
                    dataFormat = DataFormats.Rtf;
                }
                tr.Save(fs, dataFormat);
                fs.Close();
            }
        }

        public static void LoadFile(string filename, RichTextBox richTextBox)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException();
            }
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException();
            }
            using (FileStream fs = File.OpenRead(filename))
            {
                // The range spans the whole document, so Load replaces everything the box held.
                TextRange tr = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                string dataFormat = DataFormats.Text;
                string ext = Path.GetExtension(filename);
                if (string.Compare(ext, ".xaml", true) == 0)
                {
                    dataFormat = DataFormats.Xaml;
                }
                else if (string.Compare(ext, ".rtf", true) == 0)
                {
                    dataFormat = DataFormats.Rtf;
                }
                tr.Load(fs, dataFormat);
            }
        }


        #region 比流文件 转为 文件
        /// <summary>
        /// 比流文件 转为 文件
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="fileName"></param>
        public static void StreamToFile(Stream stream, string fileName)
        {
            //把 Stream 转换成 byte[]
            stream.Seek(0, SeekOrigin.Begin);
            byte[] bytes = new byte[stream.Length];
            // The stream must support Length and Seek. It is read from its start until every byte
            // has arrived, and rewound afterwards so the caller can read it again.
            int offset = 0;
            int read;
            while (offset < bytes.Length && (read = stream.Read(bytes, offset, bytes.Length - offset)) > 0)
            {
                offset += read;
            }
            // 设置当前流的位置为流的开始
            stream.Seek(0, SeekOrigin.Begin);

            // 把 byte[] 写入文件
            FileStream fs = new FileStream(fileName, FileMode.Create);
            // FileMode.Create replaces any existing file with the bytes read above.
            BinaryWriter bw = new BinaryWriter(fs);
            bw.Write(bytes);
            bw.Close();
            fs.Close();
        }
        #endregion
        #region 字节数组 转为 文件
        /// <summary>
        /// 字节数组 转为 文件
        /// </summary>
        /// <param name="bt"></param>
        /// <param name="fileName"></param>
        public static void ByteToFile(byte[] bt, string fileName)
        {
            // Writes the whole array to a new or replaced file. A null array makes the
            // MemoryStream constructor throw before the file is created.
            MemoryStream ms = new MemoryStream(bt);
            FileStream fs = new FileStream(fileName, FileMode.Create);
            ms.WriteTo(fs);
            ms.Close();
            fs.Close();
            ms = null;
            fs = null;
        }
        #endregion
    }
}
