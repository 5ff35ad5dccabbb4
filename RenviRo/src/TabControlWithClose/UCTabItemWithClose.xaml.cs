/*
 * A tab item with a close button. When the global edit flag is set, closing asks whether to save.
 * It then raises TransfEvent with the answer so subscribers can save or clean up, and removes the
 * tab from its parent TabControl. Cancel leaves the tab open and raises nothing.
 */
using System.Windows;
using System.Windows.Controls;
using RenviRo;

namespace TabControlWithClose
{
    /// <summary>
    /// UCTabItemWithClose.xaml 的交互逻辑：带关闭按钮的布局选项卡
    /// </summary>
    public partial class UCTabItemWithClose : TabItem
    {
        public delegate void TransfDelegate(bool isSave);
        /// <summary>
        /// 点击关闭：true 先保存，false 不保存
        /// </summary>
        public event TransfDelegate TransfEvent;

        public UCTabItemWithClose()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 关闭选项卡：已编辑时询问是否保存(取消则不关闭)，处理后从选项卡中移除
        /// </summary>
        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // The tab must sit directly in a TabControl, because the selection and removal below
            // go through this parent.
            TabControl tabControl = Parent as TabControl;
            // 保存与清理都作用于当前选中的选项卡
            tabControl.SelectedItem = this;
            bool isSave = false;
            if (Global.isEdit)
            {
                MessageBoxResult result = MessageBox.Show("是否对文件进行保存？", "提示", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
                isSave = result == MessageBoxResult.Yes;
            }
            // Subscribers run before the removal, while this tab is still the selected item.
            TransfEvent?.Invoke(isSave);
            tabControl.Items.Remove(this);
        }
    }
}
