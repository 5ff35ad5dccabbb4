/*
 * Runs the download-and-install step of an update for the main program, then starts that program
 * again. Window_Loaded ends any running copy of the program, checks the update URL's host and
 * starts an asynchronous download into a Temp_Update folder beside this executable. When the
 * download finishes, FileInfoHelper.UpDateFile is handed the temp folder, the install folder and
 * the zip name, the window switches to its finished view, and the uninstall registry entry gets
 * the new version. The Submit button, the Cancel button and closing the window each delete the
 * temp folder and either relaunch the program or just end the process. The path fields are filled
 * in Window_Loaded and read by every later step.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Net;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
namespace Update
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set to true only after the files are updated, so that Window_Closing no longer asks for
        /// confirmation.
        /// </summary>
        private bool isUpdateState = false;
        string FileExe = "标签大师";
        string FileExeName = "标签大师.exe";
        string CurrentDirectory = "";
        string TmpPath = "";
        string MainCurrentDirectory = "";
        string ZipFileName = "";
        public MainWindow()
        {
            InitializeComponent();
            // In a forced update the user gets no button that skips installing the update.
            if (StaticClass.IsForce)
            {
                this.btn_Cancel.Visibility = Visibility.Hidden;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Ends the running program before any of its files are replaced.
            CloseOtherProcess();
            // 程序所在的文件夹(同设计器的)，不随启动时的工作目录
            CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
            // Holds the downloaded package. The folder is deleted and made again before each
            // download, and deleted before the program is relaunched.
            TmpPath = CurrentDirectory + "\\Temp_Update";
            MainCurrentDirectory = CurrentDirectory;
            if (!string.IsNullOrWhiteSpace(StaticClass.UpdateURL))
            {
                Uri updateUri;
                // Only absolute URLs whose host passes IsVendorHost are downloaded; anything else
                // closes the window without touching the temp folder.
                if (!Uri.TryCreate(StaticClass.UpdateURL, UriKind.Absolute, out updateUri) || !IsVendorHost(updateUri))
                {
                    MessageBox.Show("更新路径有误，请联系系统维护人员");
                    this.Close();
                    return;
                }
                // Path.GetFileName splits the URL on '/', so a URL ending in /pkg/update.zip gives
                // "update.zip". This name is used for the downloaded file and the label.
                ZipFileName = Path.GetFileName(StaticClass.UpdateURL);
                DownLoading(StaticClass.UpdateURL);
            }
            else
            {
                MessageBox.Show("更新路径有误，请联系系统维护人员");
                Application.Current.Shutdown();
                Environment.Exit(0);
            }
        }
        /// <summary>
        /// The exact host passes, and so does any subdomain, because the suffix check needs the
        /// leading dot. A host such as "myvendor-downloads.example" fails both tests.
        /// </summary>
        private static bool IsVendorHost(Uri uri)
        {
            string host = uri.Host;
            return host.Equals("vendor-downloads.example", StringComparison.OrdinalIgnoreCase)
                || host.EndsWith(".vendor-downloads.example", StringComparison.OrdinalIgnoreCase);
        }

        #region 关闭和当前程序同名的进程
        private void CloseOtherProcess()
        {
            // Compares each process name in upper case with FileExe and kills only the first
            // process that matches.
            Process[] Processes = Process.GetProcesses();
            foreach (Process p in Processes)
            {

                if (p.ProcessName.ToUpper() != FileExe)
                {
                    continue;
                }
                p.Kill();
                break;
            }
        }
        #endregion

        #region 下载更新包
        /// <summary>
        /// Any old temp folder is removed first, so no files from an earlier package stay in it.
        /// </summary>
        private void DownLoading(string url)
        {
            try
            {
                if (Directory.Exists(TmpPath))
                {
                    Directory.Delete(TmpPath, true);
                    Directory.CreateDirectory(TmpPath);//创建临时文件夹
                }
                else
                {
                    Directory.CreateDirectory(TmpPath);//创建临时文件夹
                }
                try
                {
                    WebClient webclient = new WebClient();
                    webclient.DownloadFileCompleted += client_DownloadFileCompleted;//绑定文件下载完毕事件
                    webclient.DownloadProgressChanged += client_DownloadProgressChanged;//绑定文件下载进度改变事件
                    // DownloadFileAsync returns at once, so transfer failures reach
                    // client_DownloadFileCompleted and not the catch below. The third argument is
                    // the user token that comes back as e.UserState.
                    webclient.DownloadFileAsync(new System.Uri(url), TmpPath + "\\" + ZipFileName, ZipFileName);
                }
                catch
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("请关闭程序并重新启动或联系系统维护人员！");
                Application.Current.Shutdown();
                Environment.Exit(0);
            }
        }
        #endregion

        #region 文件下载完成
        /// <summary>
        /// Runs the install steps in order: unpack and update, set isUpdateState, then update the
        /// registry. An exception from any of them shows the failure message and exits.
        /// </summary>
        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                if (e.Cancelled || e.Error != null)
                {
                    // A cancelled download usually has no Error, so an OperationCanceledException
                    // stands in to reach the same failure path.
                    throw e.Error ?? new OperationCanceledException();
                }
                if (e.UserState != null)
                {
                    this.lab_pro.Content = e.UserState.ToString() + ",下载完成";
                }
                // Processes pending window messages so the label change can be handled before the
                // blocking update step.
                System.Windows.Forms.Application.DoEvents();
                UpdateCompter();

                isUpdateState = true;


                // Runs after isUpdateState is set, so if the registry write throws, the files are
                // already updated but the process still exits through the catch.
                UpdateHKEY();


            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    this.lab_pro.Content = "更新失败，请联系系统维护人员，更新!";
                }));

                MessageBox.Show("请关闭程序并重新启动或联系系统维护人员！");

                Application.Current.Shutdown();
                Environment.Exit(0);

            }
        }
        #endregion

        #region 文件下载进度改变
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            this.pro2.Minimum = 0;
            // The byte counts are cast to int to fit the ProgressBar range. For example, 512 of
            // 2048 bytes sets Value 512, Maximum 2048 and shows 25%.
            this.pro2.Maximum = (int)e.TotalBytesToReceive;
            this.pro2.Value = (int)e.BytesReceived;
            this.lab_pro.Content = "下载更新中 . . .(" + e.ProgressPercentage + "%)";
        }
        #endregion

        private void UpdateCompter()
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                this.lab_pro.Content = "请等待更新包开始解压缩更新过程！";
            }));

            System.Windows.Forms.Application.DoEvents();

            // Works synchronously, so the finished view below appears only after this call
            // returns.
            FileInfoHelper.UpDateFile(TmpPath, MainCurrentDirectory, ZipFileName);

            this.Dispatcher.Invoke((Action)(() =>
            {
                this.grid_end.Visibility = Visibility.Visible;
                this.grid_pre.Visibility = Visibility.Hidden;
                this.btn_Cancel.Visibility = Visibility.Hidden;
                this.btn_Submit.Visibility = Visibility.Visible;
            }));
        }


        /// <summary>
        /// Called from the Submit button after a finished update. The finally block ends the
        /// process whether or not the launch succeeded.
        /// </summary>
        private void UpdateApplication()
        {
            try
            {
                #region 删除更新包
                if (Directory.Exists(TmpPath))
                    System.IO.Directory.Delete(TmpPath, true);
                #endregion

                #region 启动应用程序

                // The program is started from the install folder with that folder as its working
                // directory.
                ProcessStartInfo prs = new ProcessStartInfo(MainCurrentDirectory + "\\" + FileExeName);
                prs.UseShellExecute = false;
                prs.CreateNoWindow = true;
                prs.WorkingDirectory = MainCurrentDirectory;
                prs.WindowStyle = ProcessWindowStyle.Normal;

                Process process = Process.Start(prs);
                #endregion


            }
            catch (Exception)
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    this.lab_pro.Content = "程序启动失败，请更新！或联系系统维护人员";
                }));
                System.Windows.Forms.Application.DoEvents();
                MessageBox.Show("请关闭程序重新启动更新，或联系系统维护人员！");
            }
            finally
            {
                Application.Current.Shutdown();
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// After a finished update the window closes with no prompt.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!isUpdateState)
            {
                MessageBoxResult mbr =  MessageBox.Show("程序正在更新中，确认取消？", "提示", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (mbr == MessageBoxResult.OK)
                {

                    // In a forced update, confirming closes the window without relaunching the
                    // program.
                    if (StaticClass.IsForce)
                    {
                        // 强制更新：窗口照常关闭，不重启设计器
                        return;
                    }
                    else
                    {
                        // Confirming a normal update throws away the package and relaunches the
                        // program as it is, without the update.
                        try
                        {

                            {
                                #region 删除更新包
                                if (Directory.Exists(TmpPath))
                                    System.IO.Directory.Delete(TmpPath, true);
                                #endregion


                                #region 启动应用程序



                                ProcessStartInfo prs = new ProcessStartInfo(
                                    MainCurrentDirectory + "\\" + FileExeName
                                    );
                                prs.UseShellExecute = false;
                                prs.CreateNoWindow = true;
                                prs.WorkingDirectory = MainCurrentDirectory;
                                prs.WindowStyle = ProcessWindowStyle.Normal;

                                Process process = Process.Start(prs);
                                #endregion

                            }
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("程序重新启动异常，请手动重启或联系系统维护人员！");
                        }
                        finally
                        {

                            Application.Current.Shutdown();
                            Environment.Exit(0);
                        }
                    }
                }
                else
                {
                    // 取消：窗口不关，继续下载更新
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Same path as cancelling in Window_Closing: delete the package, relaunch the unchanged
        /// program, then end the process.
        /// </summary>
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                {
                    #region 删除更新包
                    if (Directory.Exists(TmpPath))
                        System.IO.Directory.Delete(TmpPath, true);
                    #endregion


                    #region 启动应用程序



                    ProcessStartInfo prs = new ProcessStartInfo(MainCurrentDirectory + "\\" + FileExeName);
                    prs.UseShellExecute = false;
                    prs.CreateNoWindow = true;
                    prs.WorkingDirectory = MainCurrentDirectory;
                    prs.WindowStyle = ProcessWindowStyle.Normal;

                    Process process = Process.Start(prs);
                    #endregion

                }
            }
            catch (Exception)
            {
                MessageBox.Show("程序重新启动异常，请手动重启或联系系统维护人员！");
            }
            finally
            {

                Application.Current.Shutdown();
                Environment.Exit(0);
            }
        }

        private void btn_Submit_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Application.DoEvents();

            UpdateApplication();
        }

        /// <summary>
        /// Rewrites DisplayName and DisplayVersion in the program's uninstall key under HKLM, a key
        /// named MyAppId followed by "_is1". On a 64-bit system it tries the WOW6432Node path first
        /// and then the native path. Writing needs the key opened as writable.
        /// </summary>
        private void UpdateHKEY()
        {
            string strviewAppKey = "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + StaticClass.MyAppId + "_is1";
            string strKeyNameValue = "DisplayName";
            var strKeyValue = "DisplayVersion";
            if (System.Environment.Is64BitOperatingSystem)
            {
                strviewAppKey = "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + StaticClass.MyAppId + "_is1";
            }
            else
            {
                strviewAppKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + StaticClass.MyAppId + "_is1";
            }
            var LocalMachine = Microsoft.Win32.Registry.LocalMachine;
            var openSubKey = LocalMachine.OpenSubKey(strviewAppKey, true);
            if (openSubKey == null)
            {
                if (System.Environment.Is64BitOperatingSystem)
                {
                    strviewAppKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + StaticClass.MyAppId + "_is1";
                }
                openSubKey = LocalMachine.OpenSubKey(strviewAppKey, true);
            }
            if (openSubKey != null)
            {
                var valueNames = openSubKey.GetSubKeyNames();
                var DisplayNameResult = LocalMachine.GetValueNames();
                var oldValueName = openSubKey.GetValue(strKeyNameValue).ToString();
                if (!string.IsNullOrWhiteSpace(oldValueName))
                {
                    // Only replaced when a non-blank DisplayName already exists, so empty values
                    // stay empty.
                    openSubKey.SetValue(strKeyNameValue, "标签大师 v" + StaticClass.NewVersion, Microsoft.Win32.RegistryValueKind.String);
                }
                var oldValue = openSubKey.GetValue(strKeyValue).ToString();
                if (!string.IsNullOrWhiteSpace(oldValue))
                {
                    openSubKey.SetValue(strKeyValue, StaticClass.NewVersion, Microsoft.Win32.RegistryValueKind.String);
                }
                LocalMachine.Close();
                openSubKey.Close();
            }
        }
    }
}
