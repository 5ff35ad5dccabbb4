/*
 * Empties a folder on disk by deleting every file and subfolder inside it, clearing a read-only
 * flag before each file is removed; the folder itself is kept. DeleteFolder skips any entry that
 * fails and goes on with the rest, while DeleteFolder1 lets the first failure propagate.
 */
using System;
using System.IO;

namespace RenviRo.Tools
{
    public static class DirectoryHelper
    {
        public static void DeleteFolder(string dir)
        {
            foreach (string d in Directory.GetFileSystemEntries(dir))
            {
                try
                {
                    if (File.Exists(d))
                    {
                        FileInfo fi = new FileInfo(d);
                        // Read-only is detected by searching the text form of the flags, such as
                        // "ReadOnly, Archive"; resetting them to Normal lets File.Delete remove
                        // the file.
                        if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                            fi.Attributes = FileAttributes.Normal;
                        File.Delete(d); //直接删除其中的文件
                    }
                    else
                    {
                        DirectoryInfo d1 = new DirectoryInfo(d);
                        // Calls itself recursively when the subfolder holds any entries, files or
                        // folders, so it is emptied before Directory.Delete.
                        if (d1.GetFileSystemInfos().Length != 0)
                        {
                            DeleteFolder(d1.FullName);////递归删除子文件夹
                        }
                        // If the subfolder still holds anything, Directory.Delete fails and the
                        // catch below skips it silently.
                        Directory.Delete(d);
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        public static void DeleteFolder1(string dir)
        {
            foreach (string d in Directory.GetFileSystemEntries(dir))
            {
                if (File.Exists(d))
                {
                    FileInfo fi = new FileInfo(d);
                    if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                        fi.Attributes = FileAttributes.Normal;
                    File.Delete(d); //直接删除其中的文件
                }
                else
                {
                    // Subfolders are emptied with the error-skipping DeleteFolder, so
                    // Directory.Delete throws here if anything inside could not be removed.
                    DeleteFolder(d); //递归删除子文件夹
                    Directory.Delete(d);
                }
            }
        }
    }
}
