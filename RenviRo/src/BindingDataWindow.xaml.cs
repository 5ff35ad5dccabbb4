/*
 * A dialog that lets the user tick one or more column names from a comma-separated list, choose
 * the text flag and one of three content types, and hand that choice back to its owner through
 * TransfEvent. The constructor that takes arguments builds one check box per name inside
 * grid_Binding. Every box shares one click handler, which rebuilds the ticked list and turns the
 * submit button on only while at least one box is ticked. Submit joins the ticked names with
 * commas, in the order of the grid's children, raises the event and then closes the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace RenviRo
{
    public class DataItem
    {
        /// <summary>
        /// 绘制的值
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// 列的名称
        /// </summary>
        public string ColName { get; set; }
        /// <summary>
        /// Pairs a drawn value with the name of the column it comes from.
        /// </summary>
        public DataItem(string val, string colName)
        {
            Value = val;
            ColName = colName;
        }
    }
    /// <summary>
    /// 测试数据
    /// </summary>
    public partial class BindingDataWindow : Window
    {
        #region
        private TorveRex.BarCodeModel barModel;
        #endregion

        #region
        /// <summary>
        /// Receives the comma-joined ticked column names, the state of cb_Text and the label of the
        /// chosen type.
        /// </summary>
        public delegate void TransfDelegate(string colNames, bool isText,string type);
        public event TransfDelegate TransfEvent;
        #endregion

        #region
        public BindingDataWindow()
        {
            InitializeComponent();
            SetType();
        }
        /// <summary>
        /// Builds the column boxes before restoring the text flag, so both come from the caller's
        /// earlier choice.
        /// </summary>
        public BindingDataWindow(string colNames,bool isText)
        {
            InitializeComponent();
            SetType();
            SetColCheck(colNames);
            cb_Text.IsChecked = isText;
        }
        #endregion

        #region
        private void SetType()
        {
            // The chosen label string, not its index, is what submit passes on as the type; index
            // 0 ("文本") is the default.
            List<string> l = new List<string>() { "文本", "一维码", "二维码" };
            cb_Type.ItemsSource = l;
            cb_Type.SelectedIndex = 0;
        }   
        private void SetColCheck(string colName)
        {
            // An empty list creates no boxes, so nothing can be ticked and submit stays as the
            // XAML sets it.
            if (colName != "")
            {
                // Split keeps empty entries, so "Name,Age" gives boxes bd_0 and bd_1, while "a,,b"
                // also gives one box with empty content.
                string[] cols = colName.Split(',');
                for (int i = 0; i < cols.Length; i++)
                {
                    System.Windows.Controls.CheckBox cb = new System.Windows.Controls.CheckBox();
                    cb.Name = "bd_" + i;
                    cb.Content = cols[i].ToString();
                    cb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    cb.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    cb.Margin = new Thickness(10, 5, 0, 0);
                    cb.Click += CheckBox_Click;
                    grid_Binding.Children.Add(cb);
                }
            }
        }
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilt from all boxes on each click rather than tracked, so ticking and unticking
            // in any order ends in the same state.
            string nameStr = GetCheckColName();
            if (!string.IsNullOrEmpty(nameStr))
            {
                btn_submit.IsEnabled = true;
            }
            else
            {
                btn_submit.IsEnabled = false;
            }
        }
        /// <summary>
        /// 截去窗口图标
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }
        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            string nameStr = GetCheckColName();
            // Hands the result to the subscriber before Close, while the dialog's controls are
            // still readable.
            TransfEvent(nameStr, cb_Text.IsChecked.Value,cb_Type.SelectedValue.ToString());
            this.Close();
        }
        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Window_Closed(object sender, System.EventArgs e)
        {
            Close();
        }        
        #endregion

        #region
        /// <summary>
        /// 获得选择的列名称
        /// </summary>
        /// <returns></returns>
        private string GetCheckColName()
        {
            string nameStr = "";
            // Only CheckBox children count; other elements in the grid are skipped.
            foreach (System.Windows.UIElement child in grid_Binding.Children)
            {
                if (child is System.Windows.Controls.CheckBox)
                {
                    System.Windows.Controls.CheckBox cb = child as System.Windows.Controls.CheckBox;
                    if (cb.IsChecked == true)
                    {
                        nameStr += cb.Content + ",";
                    }
                }
            }
            if (!string.IsNullOrEmpty(nameStr))
            {
                // Drops the trailing comma, so "Name,Age," becomes "Name,Age"; with nothing ticked
                // the result stays "".
                nameStr = nameStr.Remove(nameStr.Length - 1, 1);
            }
            return nameStr;
        }
        #endregion
    }
}
