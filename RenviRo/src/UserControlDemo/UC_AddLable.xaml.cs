/*
 * The content of a layout tab: a scrollable area that holds the label panel. The margin grows when
 * the label is scaled up, and a click on the panel background raises TransfEventClearCheck.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RenviRo.UserControlDemo
{
    /// <summary>
    /// UC_AddLable.xaml 的交互逻辑：布局选项卡的内容，标签面板放在滚动区域中
    /// </summary>
    public partial class UC_AddLable : UserControl
    {
        public delegate void TransfDelegateClearCheck();
        /// <summary>
        /// 点击标签以外的空白处，清除选中
        /// </summary>
        public event TransfDelegateClearCheck TransfEventClearCheck;

        public UC_AddLable()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 标签缩放后按比例扩大滚动区域，放大的标签可以滚动查看
        /// </summary>
        public void SetControl(ScaleTransform scaleTransform)
        {
            // Example: a 200-wide grid at ScaleX 1.5 gets 100 extra on the right; a scale of 1 or
            // less adds nothing.
            double extraWidth = Math.Max(0, grid_Content.ActualWidth * (scaleTransform.ScaleX - 1));
            double extraHeight = Math.Max(0, grid_Content.ActualHeight * (scaleTransform.ScaleY - 1));
            grid_Content.Margin = new Thickness(0, 0, extraWidth, extraHeight);
        }

        private void grid_Panel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TransfEventClearCheck?.Invoke();
        }
    }
}
