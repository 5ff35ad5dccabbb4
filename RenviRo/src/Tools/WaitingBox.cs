/*
 * Runs work on a thread-pool thread while a modal message window blocks the caller. When the work
 * ends, the window closes and any exception from the work is rethrown on the calling thread.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace RenviRo.Tools
{
    /// <summary>
    /// 等待框：后台执行任务期间显示提示，完成后关闭
    /// </summary>
    public static class WaitingBox
    {
        /// <summary>
        /// 在后台线程执行 work，期间以模态框显示 message；work 的异常在返回时抛出
        /// </summary>
        public static void Show(Action work, string message)
        {
            Window box = new Window
            {
                Content = new TextBlock { Text = message, Margin = new Thickness(30, 20, 30, 20) },
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            Exception error = null;
            // The work starts only once the window has loaded. The continuation runs on the UI
            // thread, so closing the window there ends ShowDialog. Only the first inner exception
            // is kept.
            box.Loaded += (s, e) => Task.Run(work).ContinueWith(t =>
            {
                error = t.Exception == null ? null : t.Exception.InnerException;
                box.Close();
            }, TaskScheduler.FromCurrentSynchronizationContext());
            box.ShowDialog();
            if (error != null)
                throw error;
        }
    }
}
