/*
 * Unpacks and packs zip archives with SharpZipLib. unZipFile streams each entry out to disk under
 * the target folder. It creates the entry's folders, skips entries whose path resolves outside
 * that folder, and copies file data in 2048-byte chunks. ZipFile adds a trailing separator to the
 * source folder and calls zip, which walks the folder recursively. zip names each entry by its
 * path relative to that root and sets the entry's size and CRC before writing its bytes.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;

namespace Update
{
    /// <summary>
    /// 解压缩工具类
    /// </summary>
    public class ZipHelper
    {

        #region 解压开始

        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="TargetFile">需要解压的文件</param>
        /// <param name="fileDir">解压文件临时存放目录</param>
        public string unZipFile(string TargetFile, string fileDir)
        {
            // Stays a single space if the archive has no top-level file; otherwise it ends as the
            // name of the last top-level file.
            string rootFile = " ";
            try
            {
                ZipInputStream s = new ZipInputStream(File.OpenRead(TargetFile.Trim()));
                ZipEntry theEntry;
                string path = fileDir;
                string dir = " ";

                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Keeps only the first folder segment with its trailing backslash, so
                    // "a\b\c.txt" gives "a\" while "a\c.txt" gives "a".
                    dir = Path.GetDirectoryName(theEntry.Name);
                    if (dir.IndexOf("\\") >= 0)
                    {
                        dir = dir.Substring(0, dir.IndexOf("\\") + 1);
                    }
                    string directoryName = Path.GetDirectoryName(theEntry.Name);
                    string fileName = Path.GetFileName(theEntry.Name);
                    string fullDir = Path.GetFullPath(fileDir + "\\");
                    // Appending the separator to the base stops a sibling such as "out2" from
                    // passing for "out"; case is ignored as in Windows paths.
                    if (!Path.GetFullPath(fileDir + "\\" + theEntry.Name).StartsWith(fullDir, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    if (directoryName != "")
                    {
                        path = fileDir + "\\" + directoryName;
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                    }
                    else if (directoryName == "" && fileName != "")
                    {
                        path = fileDir;
                        rootFile = fileName;
                    }
                    else if (directoryName != " " && fileName != "")
                    {
                        if (directoryName.IndexOf("\\") > 0)
                        {
                            path = fileDir + "\\" + directoryName;
                        }
                    }

                    // Only true for single-segment folders such as "a", since a deeper dir ends in
                    // a backslash and directoryName never does.
                    if (directoryName == dir)
                    {
                        path = fileDir + "\\" + dir;
                    }
                    // Folder entries have an empty file name, so they only create directories.
                    if (fileName != String.Empty)
                    {
                        // File.Create overwrites any file already at that path.
                        FileStream stream = File.Create(path + "\\" + fileName);
                        int size = 2048;
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            // Read returns 0 at the end of the current entry, which ends the copy
                            // for that file.
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                stream.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }

                        }
                        stream.Close();
                    }
                }
                s.Close();
                return rootFile;
            }
            catch (Exception ex)
            {
                // Failures come back as text starting with "1; " instead of as an exception.
                return "1; " + ex.Message;
            }
        }

        #endregion



        #region 压缩开始

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="strFile">需要压缩的文件绝对路径</param>
        /// <param name="strZip">压缩之后的路径</param>
        public void ZipFile(string strFile, string strZip)
        {

            // An empty strFile throws here. The trailing separator is needed for the relative
            // entry names built in zip.
            if (strFile[strFile.Length - 1] != Path.DirectorySeparatorChar)
                strFile += Path.DirectorySeparatorChar;
            ZipOutputStream s = new ZipOutputStream(File.Create(strZip));
            // SharpZipLib levels run from 0 (store only) to 9 (smallest output).
            s.SetLevel(6);
            zip(strFile, s, strFile);
            s.Finish();
            s.Close();
        }


        /// <summary>
        /// 递归压缩文件夹的内部方法
        /// </summary>
        /// <param name="strFile">压缩文件夹路径</param>
        /// <param name="s">压缩输出流</param>
        /// <param name="staticFile"></param>
        private void zip(string strFile, ZipOutputStream s, string staticFile)
        {
            if (strFile[strFile.Length - 1] != Path.DirectorySeparatorChar)
                strFile += Path.DirectorySeparatorChar;
            Crc32 crc = new Crc32();
            string[] filenames = Directory.GetFileSystemEntries(strFile);
            foreach (string file in filenames)
            {

                if (Directory.Exists(file))
                {
                    zip(file, s, staticFile);
                }
                else
                {
                    // 打开压缩文件
                    FileStream fileStream = File.OpenRead(file);

                    // The whole file is read into memory so its size and CRC are known before
                    // PutNextEntry.
                    byte[] buffer = new byte[fileStream.Length];
                    fileStream.Read(buffer, 0, buffer.Length);
                    // staticFile ends in a separator, so "C:\data\" with "C:\data\sub\a.txt" gives
                    // "sub\a.txt". Empty subfolders produce no entry.
                    string tempfile = file.Substring(staticFile.LastIndexOf("\\") + 1);
                    ZipEntry entry = new ZipEntry(tempfile);

                    // Entries get the time of packing, not the file's own time.
                    entry.DateTime = DateTime.Now;
                    entry.Size = fileStream.Length;

                    fileStream.Close();
                    crc.Reset();
                    crc.Update(buffer);
                    entry.Crc = crc.Value;
                    s.PutNextEntry(entry);

                    s.Write(buffer, 0, buffer.Length);
                }

            }
        }

        #endregion
    }
}
