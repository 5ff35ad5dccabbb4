/*
 * Supports a program update. UpDateFile extracts a downloaded zip into the temporary folder that
 * holds it. BackUpProgram copies a list of files and folders from the program folder into a fresh
 * backup folder. Extraction problems are shown in message boxes, while backup errors are caught
 * and dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace RenviRo.Tools
{
    public static class FileInfoHelper
    {
        public static void UpDateFile(string tempPath, string MainCurrentDirectory, string zipFileName)
        {
            ExeAllDeComp(MainCurrentDirectory, tempPath, zipFileName);
        }

        private static void ExeAllDeComp(string mainPath, string tempPath, string FileName)
        {
            // A missing zip only shows a message; execution still continues to the extraction
            // step.
            if (!File.Exists(tempPath + "\\" + FileName))
            {
                MessageBox.Show("系统文件未下载成功,请重新启动");
            }

            try
            {
                var ZipHelper = new ZipHelper();
                // The archive is extracted into the same folder it sits in. Any exception is shown
                // to the user with its details rather than rethrown.
                ZipHelper.unZipFile(tempPath + "\\" + FileName, tempPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show("部分文件解压更新失败，请关闭程序重新启动！" + ex);
            }
        }

        public static void BackUpProgram(string mainPath, string desPath, List<string> Files)
        {
            try
            {
                string err = "";
                // The backup folder is deleted recursively first, so afterwards it holds only the
                // entries copied in this run.
                if (Directory.Exists(desPath)) Directory.Delete(desPath, true);//备份开始前, 清空备份文件夹
                Directory.CreateDirectory(desPath);
                foreach (string m in Files)
                {
                    // A failure on one entry is dropped so the remaining entries are still copied.
                    try
                    {
                        // Each name is relative to mainPath and keeps the same relative path under
                        // desPath. Files are copied directly and folders recursively with CopyDir;
                        // names that exist as neither are gathered into a comma-separated list.
                        if (File.Exists(mainPath + "/" + m))
                        {
                            File.Copy(mainPath + "/" + m, desPath + "/" + m);
                        }
                        else if (Directory.Exists(mainPath + "/" + m))
                        {
                            CopyDir(mainPath + "/" + m, desPath + "/" + m);
                        }
                        else
                        {
                            err += m + ",";
                        }
                    }
                    catch (Exception)
                    {
                        //文件替换过程中有可能出现小问题或发现不兼容这些并不影响主程序的升级，故不作处理
                    }
                }
                if (err.Length > 0)
                {
                    err = err.Substring(0, err.Length - 1) + "备份失败";
                }
            }
            catch (Exception)
            {
                //程序备份失败也不影响程序的升级，主要是一旦系统文件备份失败，用户无法返回
            }
        }

        /// <summary>
        /// Copies srcPath into aimPath recursively, overwriting files already there. A source with
        /// a.txt and subfolder img yields aimPath/a.txt and aimPath/img with its contents.
        /// </summary>
        private static void CopyDir(string srcPath, string aimPath)
        {
            // 检查目标目录是否以目录分割字符结束如果不是则添加之
            if (aimPath[aimPath.Length - 1] != Path.DirectorySeparatorChar)
                aimPath += Path.DirectorySeparatorChar;
            // 判断目标目录是否存在如果不存在则新建之
            if (!Directory.Exists(aimPath))
                Directory.CreateDirectory(aimPath);
            // 得到源目录的文件列表，该里面是包含文件以及目录路径的一个数组
            string[] fileList = Directory.GetFileSystemEntries(srcPath);
            //遍历所有的文件和目录
            foreach (string file in fileList)
            {
                //先当作目录处理如果存在这个目录就递归Copy该目录下面的文件
                if (Directory.Exists(file))
                    CopyDir(file, aimPath + Path.GetFileName(file));
                //否则直接Copy文件
                else
                    File.Copy(file, aimPath + Path.GetFileName(file), true);
            }
        }
    }
}
