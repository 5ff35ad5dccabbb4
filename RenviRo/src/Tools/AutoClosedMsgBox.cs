/*
 * Shows a standard message box that closes itself after a timeout. A one-shot timer looks up a
 * dialog window by its caption and sends it WM_CLOSE, while the calling thread stays blocked in
 * MessageBox.Show.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace RenviRo.Tools
{
    /// <summary>
    /// 到时自动关闭的消息框
    /// </summary>
    public static class AutoClosedMsgBox
    {
        private const uint WM_CLOSE = 0x0010;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// 显示消息框，timeout 毫秒后关闭
        /// </summary>
        public static void Show(string text, string caption, int timeout)
        {
            // Fires once, timeout ms after start, and never repeats; disposing it when the box
            // returns cancels a tick that is not yet due. The callback runs on a thread-pool
            // thread and matches any dialog with this caption.
            using (new Timer(state =>
            {
                // #32770 是系统对话框(消息框)的窗口类
                IntPtr hwnd = FindWindow("#32770", caption);
                if (hwnd != IntPtr.Zero)
                    SendMessage(hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }, null, timeout, Timeout.Infinite))
            {
                MessageBox.Show(text, caption);
            }
        }
    }
}
