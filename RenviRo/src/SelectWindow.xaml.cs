/*
 * A find dialog that raises TransfEvent with the typed text each time the select button is
 * clicked, leaving the window open for further searches. Cancel and closing the window both raise
 * the event with "", so the subscriber receives "" as the signal that searching is over.
 */
using System.Windows;

namespace RenviRo
{
    /// <summary>
    /// 查找替换界面的事件处理
    /// </summary>
    public partial class SelectWindow : Window
    {
        #region
        /// <param name="strSelectText"></param>
        public delegate void TransfDelegate(string strSelectText);
        public event TransfDelegate TransfEvent;
        #endregion

        #region
        public SelectWindow()
        {
            InitializeComponent();
        }
        #endregion

        #region
        /// <summary>
        /// 截去窗口图标
        /// </summary>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }
        /// <summary>
        /// 取消按钮的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // Raised after Close, so the subscriber learns of the cancel even though the window is
            // already closing.
            TransfEvent("");
        }
        /// <summary>
        /// 窗口关闭的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            this.Close();
            TransfEvent("");
        }
        /// <summary>
        /// 选择按钮的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Select_Click(object sender, RoutedEventArgs e)
        {
            string vstr = tb_SelectText.Text;
            // Empty input raises nothing, so "" reaches the subscriber only from cancel or close.
            if (!string.IsNullOrEmpty(vstr))
            {
                TransfEvent(tb_SelectText.Text);
            }
        }
        #endregion
    }
}
