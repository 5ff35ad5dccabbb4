/*
 * Handles application start-up and exceptions left unhandled on the UI dispatcher. OnStartup
 * attaches App_DispatcherUnhandledException, which logs and shows any exception not yet marked
 * handled and then marks it handled. Application_DispatcherUnhandledException marks only a
 * COMException with one particular error code as handled. Application_Startup stores the full path
 * of a single existing file argument in Global.lblFilePath.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;

namespace RenviRo
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            this.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
        }
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // The clipboard error that Application_DispatcherUnhandledException has already
            // handled stays silent; any other error is logged and shown.
            if (!e.Handled)
            {
                System.Diagnostics.Trace.TraceError(e.Exception.ToString());
                MessageBox.Show(e.Exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Marking every exception handled lets the dispatcher keep running instead of ending
            // the process.
            e.Handled = true;
        }
        /// <summary>
        /// 处理进程外组件的异常信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            //直接设置为已经处理
            if (e.Exception is COMException)
            {
                COMException comException = e.Exception as COMException;
                // Any other COMException, or another error code, is left unhandled.
                if (comException.ErrorCode == -2147221040)
                    e.Handled = true;
            }


        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Zero or several arguments leave Global.lblFilePath unchanged.
            if (e.Args.Length == 1)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(e.Args[0]);
                if (fi.Exists)
                {
                    Global.lblFilePath = fi.FullName;                   
                }
            }
        }
    }
}
