/*
 * A loading overlay: it becomes visible, runs work on a thread-pool thread, and collapses again
 * when the work ends, faulted or not. Call DoWorkAndShow from the UI thread, whose context the
 * continuation uses; the method returns at once without waiting.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace RenviRo.UserControlDemo
{
    /// <summary>
    /// LoadingWait.xaml 的交互逻辑：加载遮罩
    /// </summary>
    public partial class LoadingWait : UserControl
    {
        public LoadingWait()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示遮罩，在后台线程执行 work，完成后隐藏
        /// </summary>
        public void DoWorkAndShow(Action work)
        {
            Visibility = Visibility.Visible;
            Task.Run(work).ContinueWith(t => Visibility = Visibility.Collapsed, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
