/*
 * A search box that raises the bubbling SearchTextClick routed event when its button is clicked or
 * Enter is pressed in the text box. Handlers read SelectText, which is the text with surrounding
 * whitespace removed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenviRo.UserControlDemo
{
    /// <summary>
    /// UC_SelectTextBox.xaml 的交互逻辑：模板搜索框
    /// </summary>
    public partial class UC_SelectTextBox : UserControl
    {
        /// <summary>
        /// Registered once for the type; because it bubbles, handlers on any ancestor element can
        /// catch it.
        /// </summary>
        public static readonly RoutedEvent SearchTextClickEvent = EventManager.RegisterRoutedEvent("SearchTextClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UC_SelectTextBox));

        /// <summary>
        /// 点击搜索或按回车
        /// </summary>
        public event RoutedEventHandler SearchTextClick
        {
            add { AddHandler(SearchTextClickEvent, value); }
            remove { RemoveHandler(SearchTextClickEvent, value); }
        }

        public UC_SelectTextBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 搜索内容
        /// </summary>
        public string SelectText
        {
            get { return tb_Select.Text.Trim(); }
        }

        private void btn_Search_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(SearchTextClickEvent, this));
        }

        private void tb_Select_KeyDown(object sender, KeyEventArgs e)
        {
            // Other keys fall through to normal typing; the event is raised even when the text is
            // empty.
            if (e.Key == Key.Enter)
            {
                RaiseEvent(new RoutedEventArgs(SearchTextClickEvent, this));
            }
        }
    }
}
