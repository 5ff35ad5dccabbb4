/*
 * Downloads a firmware package, checks it and sends it to the printer over a serial port, stepping
 * the dialog through its progress and end panels. Submit checks that the URL is absolute and on
 * the update domain, recreates a temp folder under the current directory and starts an
 * asynchronous WebClient download. Progress events drive the bar. The completion handler compares
 * the file's MD5 with the model's, runs the unpack step, and then UpdatePrinter reads the info and
 * bin files and sends the image with its CRC32. The path fields are set in submit and read by
 * every later step. Closing the window reports isCompleted through TransfEvent.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using System.Net;
using System.ComponentModel;

using System.Security.Cryptography;
using System.IO;

using TorveRex;
using RenviRo.Tools;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Win32;

namespace RenviRo
{
    public partial class UpdateFirmwareWindow : Window
    {

        /// <summary>
        /// Supplies Url, Md5 and IsForce; it is set only by the second constructor, and submit and
        /// the completion handler read it directly.
        /// </summary>
        FirmwareVersionModel firmwareVersionModel = null;
        /// <summary>
        /// Set to true only by the Complete button; Window_Closed reports it, so closing any other
        /// way reports false.
        /// </summary>
        bool isCompleted = false;

        public delegate void TransfDelegate(bool isUpdate);
        public event TransfDelegate TransfEvent;

        public UpdateFirmwareWindow()
        {
            InitializeComponent();
        }
        public UpdateFirmwareWindow(FirmwareVersionModel _firmwareVersionModel)
        {
            InitializeComponent();
            firmwareVersionModel = _firmwareVersionModel;
            // A forced update hides submit and cancel and shows only the update-now button, so the
            // user has no way to decline from this dialog.
            if (firmwareVersionModel.IsForce == true)
            {
                btn_submit.Visibility = Visibility.Collapsed;
                btn_cancel.Visibility = Visibility.Collapsed;
                btn_UpdateNow.Visibility = Visibility.Visible;
            }
            else
            {
                btn_submit.Visibility = Visibility.Visible;
                btn_cancel.Visibility = Visibility.Visible;
                btn_UpdateNow.Visibility = Visibility.Collapsed;
            }
        }



        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            grid_layout.Visibility = Visibility.Collapsed;
            grid_pre.Visibility = Visibility.Visible;
            // After a failure the catch in the completion handler relabels submit as retry and
            // shows it again, so the buttons are hidden here before each new download.
            if (firmwareVersionModel.IsForce == true)
            {
                btn_cancel.Visibility = Visibility.Collapsed;
                btn_submit.Visibility = Visibility.Collapsed;
            }
            else
            {
                btn_submit.Visibility = Visibility.Collapsed;
            }

            CurrentDirectory = Directory.GetCurrentDirectory();
            // The temp folder sits under the process's current directory, not necessarily the
            // executable's folder; the download, MD5 check, unpack step and UpdatePrinter all
            // build their paths from it.
            TmpPath = Directory.GetCurrentDirectory() + @"\Temp_UpdateFirmware";
            MainCurrentDirectory = CurrentDirectory;
            if (!string.IsNullOrWhiteSpace(firmwareVersionModel.Url))
            {
                Uri _updateUri;
                // Rejects relative URLs and any host outside the update domain before anything is
                // downloaded, with the same message and close as an empty URL.
                if (!Uri.TryCreate(firmwareVersionModel.Url, UriKind.Absolute, out _updateUri) || !IsUpdateHost(_updateUri.Host))
                {
                    MessageBox.Show("更新路径有误，请联系系统维护人员");
                    this.Close();
                    return;
                }

                // The last URL segment becomes the local file name, which the download, the MD5
                // check and the unpack step all join onto TmpPath.
                ZipFileName = System.IO.Path.GetFileName(firmwareVersionModel.Url);
                DownLoading(firmwareVersionModel.Url);
            }
            else
            {
                MessageBox.Show("更新路径有误，请联系系统维护人员");
                this.Close();
            }
        }

        /// <summary>
        /// Accepts the domain itself or any subdomain, ignoring case. The leading dot in the suffix
        /// check means a host that only ends with the same letters, with no dot in front of them,
        /// does not pass.
        /// </summary>
        private static bool IsUpdateHost(string host)
        {
            const string updateDomain = "labelprinter-updates.example";
            return host.Equals(updateDomain, StringComparison.OrdinalIgnoreCase)
                || host.EndsWith("." + updateDomain, StringComparison.OrdinalIgnoreCase);
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Raised on every close, including the ones from submit's error paths and the Complete
            // button, so subscribers get exactly the outcome held in isCompleted.
            TransfEvent(isCompleted);
            Close();
        }

        #region 应用程序自动更新
        string CurrentDirectory = "";
        string TmpPath = "";
        string MainCurrentDirectory = "";
        string ZipFileName = "";
        void DownLoading(string url)
        {


            try
            {
                // Deleting and recreating leaves the folder empty, so UpdatePrinter later scans
                // only files written from this point on.
                if (Directory.Exists(TmpPath))
                {
                    Directory.Delete(TmpPath, true);
                    Directory.CreateDirectory(TmpPath);
                }
                else
                {
                    Directory.CreateDirectory(TmpPath);
                }
                try
                {
                    WebClient client = new WebClient();

                    client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(client_DownloadFileCompleted);
                    client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                    // Returns at once; the file name is passed as user state for the completion
                    // message. If starting throws, both catches do nothing and the progress panel
                    // stays as it is.
                    client.DownloadFileAsync(new System.Uri(url), TmpPath + @"\" + ZipFileName, ZipFileName);
                }
                catch
                {
                }


            }
            catch (Exception)
            {
            }




        }

        void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            try
            {
                if (e.UserState != null)
                {
                    lab_pro.Content = e.UserState.ToString() + ",下载完成";
                }

                string _md5 = GetMD5HashFromFile(TmpPath + @"\" + ZipFileName);
                // The computed hash is lowercase hex, so uppercasing both sides makes the match
                // case-insensitive; a mismatch ends on the failure panel without touching the
                // printer.
                if (!_md5.ToUpper().Equals(firmwareVersionModel.Md5.ToUpper()))
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        btn_cancel.Content = "关闭";
                        grid_pre.Visibility = Visibility.Collapsed;
                        grid_end.Visibility = Visibility.Visible;
                        tb_end_title.Text = "更新失败";
                        btn_cancel.Visibility = Visibility.Visible;
                    }));
                    return;
                }


                Thread.Sleep(1000);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    lab_pro.Content = "打印机程序更新中，请等待...";
                }));
                // DoEvents pumps pending window messages so the new status text can show before
                // the blocking unpack and printer steps run.
                System.Windows.Forms.Application.DoEvents();



                // Order matters: the unpack step runs first, and UpdatePrinter then scans TmpPath
                // for the info and bin files.
                UpdateCompter();

                UpdatePrinter(TmpPath);

            }
            catch (Exception ex)
            {
                // Any exception in these steps, such as a missing download file in the MD5 step or
                // a missing info file in UpdatePrinter, turns submit into a retry button; cancel
                // reappears only for optional updates.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    lab_pro.Content = "更新失败，请重试。";
                    btn_Complete.Visibility = Visibility.Collapsed;
                    btn_submit.Content = "重试";
                    btn_submit.Visibility = Visibility.Visible;
                    if (firmwareVersionModel.IsForce == false)
                    {
                        btn_cancel.Visibility = Visibility.Visible;
                    }

                }));
            }


        }

        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {

            this.pro2.Minimum = 0;
            this.pro2.Maximum = (int)e.TotalBytesToReceive;
            this.pro2.Value = (int)e.BytesReceived;
            this.lab_pro.Content = "下载更新中 . . .(" + e.ProgressPercentage + "%)";
        }

        void UpdateCompter()
        {

            this.Dispatcher.Invoke(new Action(() =>
            {
                lab_pro.Content = "请等待更新包开始解压缩更新过程！";
            }));

            System.Windows.Forms.Application.DoEvents();


            // The end panel with the Complete button is shown here, before the printer step;
            // UpdatePrinter's failure paths then hide Complete and retitle the same panel.
            Tools.FileInfoHelper.UpDateFile(TmpPath, MainCurrentDirectory, ZipFileName);

            this.Dispatcher.Invoke(new Action(() =>
            {
                grid_end.Visibility = Visibility.Visible;
                grid_pre.Visibility = Visibility.Collapsed;
                btn_cancel.Visibility = Visibility.Collapsed;
                btn_submit.Visibility = Visibility.Collapsed;
                btn_Complete.Visibility = Visibility.Visible;
            }));


        }

        private void btn_Complete_Click(object sender, RoutedEventArgs e)
        {
            isCompleted = true;
            Close();
        }

        /// <summary>
        /// Streams the file through MD5 and writes each of the 16 hash bytes as two lowercase hex
        /// digits, giving a 32-character string. Any failure, such as a missing file, is rethrown
        /// as a new exception that carries the original message.
        /// </summary>
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                FileStream file = new FileStream(fileName, FileMode.Open);
                System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
        }
        private void UpdatePrinter(string filePath)
        {
            if (Directory.Exists(filePath))
            {
                string binFile = "";
                string infoFile = "";
                DirectoryInfo theFolder = new DirectoryInfo(filePath);
                //遍历文件
                foreach (FileInfo NextFile in theFolder.GetFiles())
                {
                    if (NextFile.FullName.Contains(".log"))
                    {
                        infoFile = NextFile.FullName;
                    }
                    else if (NextFile.FullName.Contains(".bin"))
                    {
                        binFile = NextFile.FullName;
                    }
                }
                StreamReader sr = File.OpenText(infoFile);
                string sline;
                bool isSame = false;
                // The info file must contain the expected printer line exactly (whole line,
                // case-sensitive); otherwise nothing is sent and the failure panel is shown.
                while ((sline = sr.ReadLine()) != null)
                {
                    if (sline.Equals("Printer=M110"))
                    {
                        isSame = true;
                        break;
                    }
                }
                bool flag = false;
                if (isSame)
                {
                    StringAndBinaryHelper _sandb = new StringAndBinaryHelper();
                    byte[] byteArr = _sandb.File2Bytes(binFile);
                    // The image length must be a multiple of 4 bytes; e.g. 1026 bytes leaves
                    // remainder 2 and stops before anything is sent.
                    if (byteArr.Length % 4 != 0)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            btn_cancel.Content = "关闭";
                            btn_Complete.Visibility = Visibility.Collapsed;
                            grid_pre.Visibility = Visibility.Collapsed;
                            grid_end.Visibility = Visibility.Visible;
                            tb_end_title.Text = "更新失败";
                            btn_cancel.Visibility = Visibility.Visible;
                        }));
                        return;
                    }
                    // The CRC32 comes from the same bin file that was just read, and both go to
                    // the COM port named in the global printer settings.
                    string crc = FileToCRC32Helper.GetFileCRC32(binFile);
                    SerialPortPrintHelper _sphelper = new SerialPortPrintHelper();
                    flag = _sphelper.UpdatePrinter(Global.printerInfoModel.comNumber, byteArr, crc);
                    if (!flag)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            btn_cancel.Content = "关闭";
                            btn_Complete.Visibility = Visibility.Collapsed;
                            grid_pre.Visibility = Visibility.Collapsed;
                            grid_end.Visibility = Visibility.Visible;
                            tb_end_title.Text = "更新失败";
                            btn_cancel.Visibility = Visibility.Visible;
                        }));
                        return;
                    }

                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        btn_cancel.Content = "关闭";
                        btn_Complete.Visibility = Visibility.Collapsed;
                        grid_pre.Visibility = Visibility.Collapsed;
                        grid_end.Visibility = Visibility.Visible;
                        tb_end_title.Text = "更新失败";
                        btn_cancel.Visibility = Visibility.Visible;
                    }));
                }
                sr.Close();

                // The temp folder is removed only after a successful transfer, so every failure
                // path leaves the downloaded files in place.
                if (flag)
                    DeleteFolder(filePath);

            }
        }

        //递归删除文件夹目录及文件
        public static void DeleteFolder(string directoryPath)
        {
            // Read-only flags are cleared first because File.Delete refuses read-only files;
            // subfolders are emptied recursively, so each Directory.Delete call only meets an
            // empty folder.
            foreach (string d in Directory.GetFileSystemEntries(directoryPath))
            {
                if (File.Exists(d))
                {
                    FileInfo fi = new FileInfo(d);
                    if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                        fi.Attributes = FileAttributes.Normal;
                    File.Delete(d);//直接删除其中的文件
                }
                else
                    DeleteFolder(d);//递归删除子文件夹
            }
            Directory.Delete(directoryPath);//删除已空文件夹
        }
        #endregion
    }
}
