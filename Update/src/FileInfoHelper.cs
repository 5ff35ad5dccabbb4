/*
 * Applies an update by extracting a downloaded zip from a temp folder into the program folder, and
 * copies chosen files and folders of the program into a fresh backup folder. UpDateFile only
 * forwards to ExeAllDeComp, which shows a message and ends the process if the zip is absent or
 * extraction throws. BackUpProgram uses the recursive CopyDir for folders, and the two share no
 * state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Update
{
    public static  class FileInfoHelper
    {
        public static void UpDateFile(string tempPath, string MainCurrentDirectory, string zipFileName)
        {
            //移动新的文件进来
            ExeAllDeComp(MainCurrentDirectory, tempPath, zipFileName);
        }

        #region 解压
        //此方法不运行递归
        private static void ExeAllDeComp(string mainPath, string tempPath, string FileName)
        {
            // The zip path is built as tempPath + "\\" + FileName, so tempPath should not end in a
            // separator; a missing zip ends the process with exit code 0 instead of returning.
            if (!System.IO.File.Exists(tempPath + "\\" + FileName))
            {
                MessageBox.Show("系统文件未下载成功,请重新启动");
                Environment.Exit(0);
            }

            try
            {
                ZipHelper zf = new ZipHelper();
                zf.unZipFile(tempPath + "\\" + FileName, mainPath);
            }
            catch (Exception ex)
            {
                // Any extraction error, even after some files were already written, is shown with
                // its full exception text before the process ends.
                MessageBox.Show("部分文件解压更新失败，请关闭程序重新启动！" + ex);
                Environment.Exit(0);
            }
        }


        #endregion

        public static void BackUpProgram(string mainPath, string desPath, List<string> Files)
        {
            try
            {
                string CopyFailed = "";
                // An existing backup folder is deleted recursively first, so each backup holds
                // only the entries of the current list.
                DirectoryInfo dir1 = new DirectoryInfo(desPath);
                if (dir1.Exists)
                    Directory.Delete(desPath, true);
                Directory.CreateDirectory(desPath);

                foreach (string it in Files)
                {
                    try
                    {
                        // Each entry is a path relative to mainPath; a duplicate entry makes the
                        // second File.Copy throw, which the inner catch swallows.
                        if (File.Exists(mainPath + "/" + it))
                        {
                            File.Copy(mainPath + "/" + it, desPath + "/" + it);
                            continue;
                        }
                        else if (Directory.Exists(mainPath + "/" + it))
                        {
                            CopyDir(mainPath + "/" + it, desPath + "/" + it);
                        }
                        else
                        {
                            CopyFailed += it + ",";
                        }
                    }
                    catch (Exception ex)
                    {

                    }

                }
                if (CopyFailed.Length > 0)
                {
                    // Entries that are neither file nor folder gather as "a,b,", and the trailing
                    // comma is cut to give "a,b备份失败".
                    CopyFailed = CopyFailed.Substring(0, CopyFailed.Length - 1) + "备份失败";
                }
            }
            catch (Exception ex)
            {

            }
        }

        #region 拷贝文件夹

        /// <summary>
        /// 拷贝文件夹
        /// </summary>
        /// <param name="srcPath">源路径</param>
        /// <param name="aimPath">目标路径</param>
        private static void CopyDir(string srcPath, string aimPath)
        {
            // The trailing separator lets names be appended directly, e.g. "bak/lib" becomes
            // "bak/lib\" on Windows.
            if (aimPath[aimPath.Length - 1] != Path.DirectorySeparatorChar)
                aimPath += Path.DirectorySeparatorChar;
            if (!Directory.Exists(aimPath))
            {

                Directory.CreateDirectory(aimPath);
            }

            // Both files and subfolders are returned; subfolders recurse and files overwrite
            // existing copies.
            String[] fileList = Directory.GetFileSystemEntries(srcPath);

            foreach (string file in fileList)
            {
                if (Directory.Exists(file))
                {
                    CopyDir(file, aimPath + Path.GetFileName(file));
                }
                else
                {
                    File.Copy(file, aimPath + Path.GetFileName(file), true);
                }
            }

        }
        #endregion
    }
}
