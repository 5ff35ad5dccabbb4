/*
 * A print-settings dialog that fills density and speed choices, restores the saved printer name,
 * density and speed, and shows the range and auto-page controls only for bulk printing. The range
 * radio buttons record "all" or "current" in the PrinterModel as soon as they are ticked, and they
 * switch the begin/end fields between read-only and editable. The print button writes the range,
 * copy count and auto-page flag into the model and stores density and speed back in
 * Global.printerInfoModel. It then raises TransfEventPrint with the model and closes. The two
 * begin/end handlers keep the start of the range at or below its end.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Xceed.Wpf.Toolkit;

namespace RenviRo
{
    /// <summary>
    /// 打印界面事件处理
    /// </summary>
    public partial class PrinterPTWindow : Window
    {
        #region
        /// <summary>
        /// 从打印界面传回所需要的信息（包括打印范围、是否固定值打印、是否外部数据打印、是否选择打印方向）
        /// </summary>
        public delegate void TransfDelegate(TorveRex.PrinterModel printerModel);
        public event TransfDelegate TransfEvent;

        public delegate void TransfDelegatePrint(TorveRex.PrinterModel printerModel);
        /// <summary>
        /// Raised once, by the print button, with the filled model.
        /// </summary>
        public event TransfDelegatePrint TransfEventPrint;
        #endregion
        #region
        /// <summary>
        /// Stays null when the parameterless constructor is used; every handler that needs the
        /// model creates an empty one on demand.
        /// </summary>
        private TorveRex.PrinterModel  printerModel= null;
        /// <summary>
        /// 滑块存储
        /// </summary>
        private Dictionary<int, int> sliderDic = null;
        #endregion

        #region
        /// <summary>
        /// Leaves the density and speed lists empty and the model null.
        /// </summary>
        public PrinterPTWindow()
        {
            InitializeComponent();
        }
        public PrinterPTWindow(TorveRex.PrinterModel _printerModel)
        {
            InitializeComponent();
            // The lists must be filled before SetBackFill, because it selects saved indices within
            // them, and printerModel must be set first, because SetBackFill reads IsBulkPrint from
            // it.
            SetPrintDensity();
            SetPrintSpeed();
            this.printerModel = _printerModel;
            SetBackFill();
        }
        #endregion

        #region
        /// <summary>
        /// 截去窗口图标
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }
        /// <summary>
        ///  回显方法
        /// </summary>
        private void SetBackFill()
        {
            // 回显打印机名称
            tb_PrinterName.Text = Global.printerInfoModel.checkPrinterName;
            // The saved values are list positions, not labels; index 0 is "随打印机" in both lists.
            com_PrintDensity.SelectedIndex = Global.printerInfoModel.PrintDensity;
            com_PrintSpeed.SelectedIndex = Global.printerInfoModel.PrintSpeed;
            // 如果不是批量打印
            if (!printerModel.IsBulkPrint)
            {
                // 将打印范围的 RadioButton按钮的View设为不可见
                grid_PrintRange.Visibility = Visibility.Hidden;
                // 将标签数量的提示信息下移
                tb_Tools.Margin = new Thickness(10, 30, 0, 0);
                grid_AutoPage.Visibility = Visibility.Hidden;
            }
            else
            {
                // 将记录数的名称改为当前总行数
                tb_Tools.Text = "当前外部数据共有" + printerModel.RowsCount + "条记录";
                grid_AutoPage.Visibility = Visibility.Visible;
            }
        }       
        /// <summary>
        /// 窗口关闭事件
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            this.Close();            
        }
        /// <summary>
        /// 取消打印
        /// </summary>
        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 进行打印
        /// </summary>
        private void btn_print_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 判断打印份数是否合法
                if (!num_CopyNum.Value.HasValue)
                {
                    System.Windows.MessageBox.Show("请正确输入打印份数");
                    return;
                }
                if (printerModel == null)
                {
                    printerModel = new TorveRex.PrinterModel();
                }
                if (rb_Scope.IsChecked.Value)
                {
                    // Encodes a range as "begin_end", so begin 3 and end 10 give "3_10". If no
                    // radio button is ticked, the range already in the model is kept.
                    printerModel.PrinterRange = txt_begin.Text + "_" + txt_end.Text;
                }else if(rb_CheckAll.IsChecked.Value){
                    printerModel.PrinterRange = "all";
                }else if(rb_Current.IsChecked.Value){
                    printerModel.PrinterRange = "current";
                }
                printerModel.CopyNumber = num_CopyNum.Value.Value;
                // Auto page is never set for a job that is not a bulk print, even if the box is
                // ticked.
                printerModel.AutoPage = printerModel.IsBulkPrint && cb_AutoPage.IsChecked.Value;
                // Written back to the shared settings so that the next dialog shows the same
                // density and speed.
                Global.printerInfoModel.PrintDensity = com_PrintDensity.SelectedIndex;
                Global.printerInfoModel.PrintSpeed = com_PrintSpeed.SelectedIndex;
                TransfEventPrint(printerModel);
                this.Close();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                string exStr = ExceptionClass.GetExceptionMsg(ex, "程序异常\r\n");
                ExceptionClass.WriteException(exStr);
                this.Close();
            }
        }
        /// <summary>
        /// rb_CheckAll 点击的事件  全部记录的 RadioButton
        /// </summary>
        private void rb_CheckAll_Checked(object sender, RoutedEventArgs e)
        {
            // 判断打印模板不为空
            if (printerModel == null)
            {
                printerModel = new TorveRex.PrinterModel();
            }
            printerModel.PrinterRange = "all";
            // The radio handlers can run while the range fields are still unassigned, so the
            // fields are touched only once both exist.
            if (txt_begin != null && txt_end != null)
            {
                // 将自定义控件设为只读
                txt_begin.IsReadOnly = true;
                txt_end.IsReadOnly = true;
            }
        }
        /// <summary>
        /// 当前记录的 RadioButton
        /// </summary>
        private void rb_Current_Checked(object sender, RoutedEventArgs e)
        {
            // 判断打印模板不为空
            if (printerModel == null)
            {
                printerModel = new TorveRex.PrinterModel();
            }
            printerModel.PrinterRange = "current";
            if (txt_begin != null && txt_end != null)
            {
                // 将自定义控件设为只读
                txt_begin.IsReadOnly = true;
                txt_end.IsReadOnly = true;
            }
        }
        /// <summary>
        /// 范围的 RadioButton
        /// </summary>
        private void rb_Scope_Checked(object sender, RoutedEventArgs e)
        {
            // 判断打印模板不为空
            if (printerModel == null)
            {
                printerModel = new TorveRex.PrinterModel();
            }
                // Unlocks the range and caps both ends at RowsCount; with 50 rows the end defaults
                // to 50 and neither field can go higher.
                if (rb_Scope.IsChecked.Value)
                {
                    this.txt_begin.IsReadOnly = false;
                    this.txt_end.IsReadOnly = false;
                    this.txt_end.Maximum = printerModel.RowsCount;
                    this.txt_begin.Maximum = printerModel.RowsCount;
                    this.txt_end.Value = printerModel.RowsCount;
                }
        }
        private void txt_begin_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (txt_end != null)
            {
                // 比较两个值如果前面大于后面则赋值相同的值
                if (txt_begin.Value > txt_end.Value)
                {
                    txt_begin.Value = txt_end.Value;
                }
            }
        }
        private void txt_end_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (txt_begin != null)
            {
                // 比较两个值如果前面大于后面则赋值相同的值
                if (txt_end.Value < txt_begin.Value)
                {
                    txt_end.Value = txt_begin.Value;
                }
            }
        }
        private void DoubleUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            DoubleUpDown dud = sender as DoubleUpDown;
            if (dud != null)
            {
                // A cleared numeric box gets its previous value back, so it never stays empty; the
                // cast expects that value to be a double.
                if (dud.Value == null)
                {
                    dud.Value = (double)e.OldValue;
                }
            }
        }
        private void cb_AutoPage_Checked(object sender, RoutedEventArgs e)
        {
            if (cb_AutoPage != null)
            {
                // 表示自动出纸  未选中  表示不自动出纸
                if (cb_AutoPage.IsChecked.Value)
                {
                    // Swaps the preview picture, loaded from the application's pack resources, so
                    // that it matches the checked state.
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.UriSource = new Uri("pack://application:,,,/Image/NewImage/AutoPage.png");
                    bitmapImage.EndInit();
                    img_AutoPage.Source = bitmapImage;
                }
            }
        }
        private void cb_AutoPage_Unchecked(object sender, RoutedEventArgs e)
        {
            if (cb_AutoPage != null)
            {
                // 表示自动出纸  未选中  表示不自动出纸
                if (!cb_AutoPage.IsChecked.Value)
                {
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.UriSource = new Uri("pack://application:,,,/Image/NewImage/nonAutoPage.png");
                    bitmapImage.EndInit();
                    img_AutoPage.Source = bitmapImage;
                }
            }
        }
        #endregion

        #region
        /// <summary>
        /// 设置打印浓度
        /// </summary>
        private void SetPrintDensity()
        {
            List<string> persityList = null;
            // The QY-M210 gets a shorter three-step density list; every other printer gets "随打印机"
            // plus levels 1 to 15.
            if ("QY-M210".Equals(Global.printerInfoModel.checkPrinterName))
            {
                persityList = new List<string>() { "随打印机", "正常", "淡" };
            }
            else
            {
                persityList = new List<string>() { "随打印机", "1（最淡）", "2", "3", "4（较淡）", "5", "6（正常）", "7", "8", "9", "10（较浓）", "11", "12", "13", "14", "15（最浓）" };                
            }
            com_PrintDensity.ItemsSource = persityList;
            com_PrintDensity.SelectedIndex = 0;
        }
        /// <summary>
        /// 设置打印速度
        /// </summary>
        private void SetPrintSpeed()
        {
            List<string> speedList = null;
            if ("QY-M210".Equals(Global.printerInfoModel.checkPrinterName))
            {
                // The QY-M210 offers speeds 0 to 8; the others offer 1 to 5, each after "随打印机".
                speedList = new List<string>() { "随打印机", "0", "1", "2", "3", "4", "5", "6", "7", "8" };
            }
            else
            {
                speedList = new List<string>() { "随打印机", "1", "2", "3", "4", "5" };
            }
            com_PrintSpeed.ItemsSource = speedList;
            com_PrintSpeed.SelectedIndex = 0;
        }
        #endregion

    }
}
