/*
 * Extracts a zip archive into a folder and packs a folder into a zip archive with SharpZipLib.
 * unZipFile reads entries one by one, creates their directories under the target folder and copies
 * each file's bytes. It skips any entry whose resolved path falls outside that folder, as judged
 * by IsInsideFolder. ZipFile opens the output stream and calls zip, which walks the folder
 * recursively and adds each file under a path relative to the top folder, with its size and CRC
 * set.
 */
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;

namespace RenviRo.Tools
{
    public class ZipHelper
    {

        /// <summary>
        /// 解压zip文件
        /// </summary>
        /// <param name="TargetFile">压缩文件地址</param>
        /// <param name="fileDir">解压地址</param>
        /// <returns></returns>
        public string unZipFile(string TargetFile, string fileDir)
        {
            // On success this returns the name of the last file found at the archive root, or a
            // single space if there is none; a failure returns "1; " followed by the exception
            // message.
            String mssage = " ";
            try
            {
                ZipInputStream s = new ZipInputStream(File.OpenRead(TargetFile.Trim()));
                ZipEntry theEntry;
                String rootDir = fileDir;
                String rootDirOld = " ";

                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // For nested entries, rootDirOld keeps the first directory segment with its
                    // trailing backslash: "a\b\c.txt" gives "a\", while "a\c.txt" gives "a".
                    rootDirOld = Path.GetDirectoryName(theEntry.Name);
                    if (rootDirOld.IndexOf("\\") >= 0)
                    {
                        rootDirOld = rootDirOld.Substring(0, rootDirOld.IndexOf("\\") + 1);
                    }
                    String directoryName = Path.GetDirectoryName(theEntry.Name);
                    String fileName = Path.GetFileName(theEntry.Name);
                    //判断是创建新的根目录
                    if (!IsInsideFolder(fileDir, fileDir + "\\" + theEntry.Name))
                    {
                        // Entries whose name resolves outside fileDir, such as "..\x.txt", are
                        // skipped entirely; GetNextEntry moves past their data.
                        continue;
                    }
                    if (directoryName != "")
                    {
                        // A folder is created for every entry with a directory part, including
                        // directory-only entries whose file name is empty.
                        rootDir = fileDir + "\\" + directoryName;
                        if (!Directory.Exists(rootDir))
                        {
                            Directory.CreateDirectory(rootDir);
                        }
                    }
                    else if (directoryName == "" && fileName != "")
                    {
                        rootDir = fileDir;
                        mssage = fileName;
                    }
                    else if (directoryName != " " && fileName != "")
                    {
                        if (directoryName.IndexOf("\\") > 0)
                        {
                            rootDir = fileDir + "\\" + directoryName;
                        }
                    }

                    // For an entry one level deep, directoryName equals rootDirOld, so rootDir is
                    // set to the same folder as above.
                    if (directoryName == rootDirOld)
                    {
                        rootDir = fileDir + "\\" + rootDirOld;
                    }
                    // create file 
                    if (fileName != String.Empty && IsInsideFolder(fileDir, rootDir + "\\" + fileName))
                    {
                        // File.Create overwrites an existing file. The entry's data is copied in
                        // 2048-byte chunks until Read returns 0, which marks the end of the
                        // current entry.
                        FileStream streamWriter = File.Create(rootDir + "\\" + fileName);
                        int size = 2048;
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }

                        streamWriter.Close();
                    }
                }
                s.Close();
                return mssage;
            }
            catch (Exception ex)
            {
                return "1; " + ex.Message;
            }
        }

        private static bool IsInsideFolder(string baseDir, string path)
        {
            // A separator is added before the prefix test so a sibling such as "C:\out2" does not
            // pass for base "C:\out". GetFullPath resolves "..", so "C:\out\..\x.txt" becomes
            // "C:\x.txt" and fails. Case is ignored.
            string root = Path.GetFullPath(baseDir + "\\");
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }


        /// <summary>
        /// 压缩zip文件
        /// </summary>
        /// <param name="strFile">要打包的文件夹</param>
        /// <param name="strZip">打包的结果文件</param>
        public void ZipFile(string strFile, string strZip)
        {
            // The trailing separator is needed by zip, which cuts entry names after the last
            // backslash of this root path.
            if (strFile[strFile.Length - 1] != Path.DirectorySeparatorChar)
                strFile += Path.DirectorySeparatorChar;
            ZipOutputStream s = new ZipOutputStream(File.Create(strZip));
            s.SetLevel(6); // 压缩质量和压缩速度的平衡点
            zip(strFile, s, strFile);
            // Finish writes the archive's closing directory, and Close then releases the file.
            s.Finish();
            s.Close();
        }

        /// <summary>
        /// 递归压缩文件夹的内部方法(压缩zip文件里面具体方法)
        /// </summary>
        /// <param name="strFile"></param>
        /// <param name="s"></param>
        /// <param name="staticFile"></param>
        private void zip(string strFile, ZipOutputStream s, string staticFile)
        {
            if (strFile[strFile.Length - 1] != Path.DirectorySeparatorChar) strFile += Path.DirectorySeparatorChar;
            Crc32 crc = new Crc32();
            string[] filenames = Directory.GetFileSystemEntries(strFile);
            foreach (string file in filenames)//打包结果集里的文件、文件夹
            {

                // Empty folders add no entry, since only files are written.
                if (Directory.Exists(file))          //如果当前是文件夹，递归
                {
                    zip(file, s, staticFile);

                }
                else                                     //如果是文件，开始打包
                {
                    FileStream fileStream = File.OpenRead(file);
                    // Each file is read whole into memory so its CRC and size can be set before
                    // PutNextEntry.
                    byte[] buffer = new byte[fileStream.Length];
                    fileStream.Read(buffer, 0, buffer.Length);
                    // Example: root "C:\data\" and file "C:\data\sub\x.txt" give the entry name
                    // "sub\x.txt"; the root passes through the recursion unchanged.
                    string tempFile = file.Substring(staticFile.LastIndexOf("\\") + 1);
                    ZipEntry entry = new ZipEntry(tempFile);

                    entry.DateTime = DateTime.Now;
                    entry.Size = fileStream.Length;
                    fileStream.Close();

                    // Reset is needed because one Crc32 instance serves every file in this folder.
                    crc.Reset();
                    crc.Update(buffer);
                    entry.Crc = crc.Value;

                    s.PutNextEntry(entry);

                    s.Write(buffer, 0, buffer.Length);

                }

            }
        }
    }
}
