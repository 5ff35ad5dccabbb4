/*
 * A WPF dialog for print settings. It copies its control values into a PrinterModel and passes
 * that model on through two events. The confirm button raises TransfEvent and leaves the window
 * open; the print button raises TransfEventPrint and then closes the window. The constructor that
 * takes a model fills the controls from it and, based on the printer name, shows the matching
 * option checkboxes and limits the output list. The option, output and slider dictionaries are
 * built in the constructors before any code reads them. Change handlers keep the page range
 * consistent, so the begin row never ends up after the end row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;
using TorveRex;

namespace RenviRo
{
    /// <summary>
    /// PrinterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PrinterWindow : Window
    {
        /// <summary>
        /// Signature of the confirm-button event; subscribers receive the same model instance the
        /// window keeps editing.
        /// </summary>
        public delegate void TransfDelegate(PrinterModel printerModel);
        /// <summary>
        /// Raised by btn_submit_Click; the window stays open afterwards.
        /// </summary>
        public event TransfDelegate TransfEvent;

        public delegate void TransfDelegatePrint(PrinterModel printerModel);
        /// <summary>
        /// Raised by btn_print_Click just before the window closes.
        /// </summary>
        public event TransfDelegatePrint TransfEventPrint;

        /// <summary>
        /// Stays null when the parameterless constructor is used; the confirm, print and range
        /// radio handlers create it on demand.
        /// </summary>
        private PrinterModel printerModel = null;//打印机参数对象
        /// <summary>
        /// Maps a slider position (0–4) to the brightness or contrast offset written to the text
        /// boxes.
        /// </summary>
        private Dictionary<int, int> sliderDic = null;
        /// <summary>
        /// Keys 1–5 match the cases in SetPrinterProperty that make each option checkbox visible.
        /// </summary>
        private Dictionary<int, string> poDic = null;//打印机选项字典
        /// <summary>
        /// Keys 0–2; SetPrinterProperty looks printer output codes up here, so a code outside 0–2
        /// throws KeyNotFoundException.
        /// </summary>
        private Dictionary<int, string> outputDic = null;//打印机输出方式字典

        //构造函数
        public PrinterWindow()
        {
            InitializeComponent();
            GetPrintOption();
            GetPrinterOutput();
            // Hidden keeps the tab's layout space, whereas the model constructor collapses it.
            tab_More.Visibility = Visibility.Hidden;
            setSliderDic();
        }

        //构造函数
        public PrinterWindow(PrinterModel _printerModel)
        {
            InitializeComponent();
            // Both dictionaries must exist before SetBackFill, because SetPrinterProperty reads
            // outputDic.
            GetPrintOption();
            GetPrinterOutput();
            tab_More.Visibility = Visibility.Collapsed;
            // Assigned before SetBackFill, which dereferences printerModel throughout.
            printerModel = _printerModel;
            setSliderDic();
            SetBackFill();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);    // 去掉标题栏左上角图标
        }

        /// <summary>
        /// 设置打印机选项字典
        /// </summary>
        private void GetPrintOption()
        {
            poDic = new Dictionary<int, string>();
            poDic.Add(1, "自动裁剪");
            poDic.Add(2, "半裁剪");
            poDic.Add(3, "链式打印");
            poDic.Add(4, "镜像打印");
            poDic.Add(5, "无剪切打印（金属较硬材质）");
        }

        /// <summary>
        /// 初始化打印输出选项字典
        /// </summary>
        private void GetPrinterOutput()
        {
            outputDic = new Dictionary<int, string>();
            outputDic.Add(0, "标准");
            outputDic.Add(1, "高速");
            outputDic.Add(2, "高分辨率");
        }

        /// <summary>
        /// 赋值打印机输出选项comboBox
        /// </summary>
        private void SetPrinterOutput()
        {
            // Same labels as outputDic's values; selecting index 0 makes the first entry ("标准")
            // the default.
            List<String> pageSizeList = new List<String> { "标准", "高速", "高分辨率" };
            cb_Output.ItemsSource = pageSizeList;
            if (cb_Output.Items.Count > 0)
            {
                cb_Output.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 点击打印设置确认按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            // Creates the model lazily, so submitting works even when the window was opened
            // without one.
            if (printerModel == null)
            {
                printerModel = new PrinterModel();
            }

            printerModel.PrinterName = tb_PrintName.Text;
            // Stores the selected display text, whereas btn_print_Click stores the selected index
            // as a string.
            printerModel.OutputType = cb_Output.SelectedValue.ToString();
            printerModel.CopyNumber = num_CopyNum.Value;
            printerModel.PageSize = cb_pageSize.SelectedValue.ToString();
            // Reads the underlying double of the nullable up-down value.
            printerModel.LableLength = num_labelLength.Value.Value;
            printerModel.PageMargins = num_pageMargin.Value.Value;
            printerModel.IsAutoLenth = cb_AutoLength.IsChecked == true ? true : false;
            printerModel.PageMargins = num_pageMargin.Value.Value;
            printerModel.LabelHorizontal = rb_Horizontal.IsChecked == true ? true : false;
            printerModel.ImageLight = tb_light.Text;
            printerModel.ImageTrans = tb_contrast.Text;
            // PrinterRange is only rewritten for a custom scope; otherwise it keeps the "all" or
            // "current" set by the radio handlers. Example: begin 2, end 5 gives "2_5".
            if (rb_Scope.IsChecked.Value)
            {
                printerModel.PrinterRange = txt_begin.Text + "_" + txt_end.Text;
            }



            // After raising the event, the window returns to the state btn_MoreCancel_Click also
            // produces: extra tab collapsed, first tab selected, More button shown.
            TransfEvent(printerModel);
            tab_More.Visibility = Visibility.Collapsed;
            tab_1.SelectedIndex = 0;
            btn_More.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 取消按钮-仅关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 点击输出打印-调用打印并关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_print_Click(object sender, RoutedEventArgs e)
        {
            //返回参数并执行打印
            if (printerModel == null)
            {
                printerModel = new PrinterModel();
            }

            printerModel.PrinterName = tb_PrintName.Text;
            // The index refers to the current ItemsSource. After SetPrinterProperty filters the
            // list, it can differ from the outputDic key. Example: outputs [0, 2] put "高分辨率" at
            // index 1, so "1" is stored.
            printerModel.OutputType = cb_Output.SelectedIndex.ToString();
            // The option flags are read whether or not SetPrinterProperty made their checkboxes
            // visible.
            printerModel.isMirrir = cb_Mirrir.IsChecked == true ? true : false;
            printerModel.isAutoCut = cb_AutoCut.IsChecked == true ? true : false;
            printerModel.isChainPrint = cb_ChainPrint.IsChecked == true ? true : false;
            printerModel.isHalfCut = cb_HalfCut.IsChecked == true ? true : false;
            printerModel.isNonCutPrint = cb_NonCutPrint.IsChecked == true ? true : false;
            printerModel.CopyNumber = num_CopyNum.Value;
            printerModel.PageSize = cb_pageSize.SelectedValue.ToString();
            printerModel.LableLength = num_labelLength.Value.Value;
            printerModel.PageMargins = num_pageMargin.Value.Value;
            printerModel.IsAutoLenth = cb_AutoLength.IsChecked == true ? true : false;
            printerModel.PageMargins = num_pageMargin.Value.Value;
            printerModel.LabelHorizontal = rb_Horizontal.IsChecked == true ? true : false;
            printerModel.ImageLight = tb_light.Text;
            printerModel.ImageTrans = tb_contrast.Text;
            // Checks scope first, then all, then current; if none is checked, the earlier
            // PrinterRange value is kept.
            if (rb_Scope.IsChecked.Value)
            {
                printerModel.PrinterRange = txt_begin.Text + "_" + txt_end.Text;
            }
            else if (rb_CheckAll.IsChecked.Value)
            {
                printerModel.PrinterRange = "all";
            }
            else if (rb_Current.IsChecked.Value)
            {
                printerModel.PrinterRange = "current";
            }

            // Subscribers run before Close, so they still see a fully populated model while the
            // window exists.
            TransfEventPrint(printerModel);
            Close();

        }

        /// <summary>
        /// 设置回填数据
        /// </summary>
        private void SetBackFill()
        {

            tb_PrintName.Text = printerModel.PrinterName;
            // SetLableWidth selects the model's PageSize, which fires
            // cb_pageSize_SelectionChanged; the next line then overwrites the label with the raw
            // PageSize.
            SetLableWidth();
            lbl_lableWidth.Content = printerModel.PageSize;
            num_labelLength.Value = printerModel.LableLength;
            // Only the auto case is applied; otherwise the checkbox and length control keep their
            // XAML state.
            if (printerModel.IsAutoLenth)
            {
                cb_AutoLength.IsChecked = true;
                num_labelLength.IsEnabled = false;
            }
            num_pageMargin.Value = printerModel.PageMargins;
            if (printerModel.LabelHorizontal)
            {
                rb_Horizontal.IsChecked = true;
            }
            else
            {
                rb_Vertical.IsChecked = true;
            }

            //隐藏批量打印选项
            if (!printerModel.IsBulkPrint)
            {
                grid_1.Visibility = Visibility.Hidden;
                grid_PrintRange.Visibility = Visibility.Hidden;
            }

            if (!String.IsNullOrWhiteSpace(printerModel.PrinterName))
            {
                //根据分配到的打印机，加载选项和选型
                List<int> _printerOption = null;//打印机选项列表
                List<int> _printerOutput = null;//打印机输出种类列表

                // Only the single printer name in this switch supplies lists; any other name
                // leaves both lists null, and SetPrinterProperty then changes nothing.
                switch (printerModel.PrinterName)
                {

                    case "QY-P3100":
                        PrinterP3100 printerP3100 = new PrinterP3100();
                        _printerOption = printerP3100.PrinterOption;
                        _printerOutput = printerP3100.PrinterOutput;
                        break;
                }

                //设置打印机选项和输出菜单栏
                SetPrinterProperty(_printerOption, _printerOutput);
            }
        }

        /// <summary>
        /// 设置打印机属性
        /// </summary>
        /// <param name="printerOptionList">打印机选项</param>
        /// <param name="printerOutputList">打印机输出字典</param>
        private void SetPrinterProperty(List<int> printerOptionList, List<int> printerOutputList)
        {

            // Only makes matching checkboxes visible and never hides any; codes outside 1–5 are
            // ignored.
            if (printerOptionList != null)
            {
                for (int i = 0; i < printerOptionList.Count; i++)
                {

                    switch (printerOptionList[i])
                    {
                        case 1:
                            this.cb_AutoCut.Visibility = Visibility.Visible;
                            break;
                        case 2:
                            this.cb_HalfCut.Visibility = Visibility.Visible;
                            break;
                        case 3:
                            this.cb_ChainPrint.Visibility = Visibility.Visible;
                            break;
                        case 4:
                            this.cb_Mirrir.Visibility = Visibility.Visible;
                            break;
                        case 5:
                            this.cb_NonCutPrint.Visibility = Visibility.Visible;
                            break;
                    }
                }
            }

            if (printerOutputList != null)
            {
               // Builds a subset of outputDic in list order; a duplicate code throws
               // ArgumentException, and an unknown code throws KeyNotFoundException.
               Dictionary<int, string> _outputDic = new Dictionary<int, string>();
               for (int i = 0; i < printerOutputList.Count; i++)
                {
                    int key = printerOutputList[i];
                    _outputDic.Add(key, outputDic[key]);
                }
                // Example: outputs [0, 2] give the items "标准" and "高分辨率".
                this.cb_Output.ItemsSource = _outputDic.Values;
                this.cb_Output.SelectedValue = _outputDic.Values;
                this.cb_Output.SelectedItem = _outputDic.Keys;
                // Set last, so this index decides the selection: the first output in the printer's
                // list.
                this.cb_Output.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 设置标签长度
        /// </summary>
        private void SetLableWidth()
        {
            // Tape-width choices; the selected text is what PageSize is set to on submit or print.
            List<String> pageSizeList = new List<string>() { "3.5mm", "6mm", "9mm", "12mm", "18mm", "24mm", "24mm(线缆用)", "18mm(索引用)", "24mm(索引用)" };
            cb_pageSize.ItemsSource = pageSizeList;
            // Selects the entry whose text equals PageSize; if there is no match, nothing is
            // selected.
            cb_pageSize.SelectedValue = printerModel.PageSize;
           
        }

        private void cb_pageSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cb_pageSize.SelectedValue != null)
            {
                String pSize = cb_pageSize.SelectedValue.ToString();
                if (!String.IsNullOrEmpty(pSize) && pSize.Contains("m"))
                {
                    // Keeps the text before the first 'm' and adds "mm" back. Example: "24mm(线缆用)"
                    // splits to "24" and shows "24mm"; "3.5mm" shows "3.5mm".
                    String[] _lableWidth = pSize.Split('m');
                    this.lbl_lableWidth.Content = _lableWidth[0] + "mm";
                }
            }

        }

        private void cb_AutoLength_Click(object sender, RoutedEventArgs e)
        {
            // While auto length is on, the manual length cannot be edited; its value is still
            // copied into LableLength on submit or print.
            if (this.cb_AutoLength.IsChecked == true)
            {
                this.num_labelLength.IsEnabled = false;
            }
            else
            {
                this.num_labelLength.IsEnabled = true;
            }
        }

        /// <summary>
        /// 初始化sliderDic
        /// </summary>
        private void setSliderDic()
        {
            // Positions 0 to 4 map to -20, -10, 0, 10, 20; for example, position 3 fills the text
            // box with "10".
            sliderDic = new Dictionary<int, int>();
            sliderDic.Add(0, -20);
            sliderDic.Add(1, -10);
            sliderDic.Add(2, 0);
            sliderDic.Add(3, 10);
            sliderDic.Add(4, 20);
        }

        /// <summary>
        /// 调节slider时，自动填充数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void slider_1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double value = slider_1.Value;
            // ValueChanged can fire while the XAML loads, before setSliderDic runs, so a null
            // dictionary skips the update.
            if (sliderDic != null)
            {
                // Convert.ToInt32 rounds to nearest, sending halves to even (2.5 becomes 2); a
                // position outside 0–4 throws KeyNotFoundException.
                int data = sliderDic[Convert.ToInt32(value)];
                this.tb_light.Text = data.ToString();
            }
        }

        /// <summary>
        /// 调节slider时，自动填充数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void slider_2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double value = slider_2.Value;
            if (sliderDic != null)
            {
                // Same mapping as slider_1, written to the contrast text box, which becomes
                // ImageTrans.
                int data = sliderDic[Convert.ToInt32(value)];
                this.tb_contrast.Text = data.ToString();
            }
        }

        private void btn_MoreCancel_Click(object sender, RoutedEventArgs e)
        {
            // Switches back to the first tab and shows the More button again.
            tab_More.Visibility = Visibility.Collapsed;
            tab_1.SelectedIndex = 0;
            btn_More.Visibility = Visibility.Visible;
        }

        private void btn_More_Click(object sender, RoutedEventArgs e)
        {
            // Reveals the extra tab, selects it, and hides the button that opened it.
            tab_More.Visibility = Visibility.Visible;
            tab_1.SelectedIndex = 1;
            btn_More.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 选择全部打印，范围文本框设为只读
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rb_CheckAll_Checked(object sender, RoutedEventArgs e)
        {
            // Creates the model so the range choice is kept until confirm or print reads the
            // model.
            if (printerModel == null)
            {
                printerModel = new PrinterModel();
            }
            printerModel.PrinterRange = "all";

            // Checked can fire during InitializeComponent before the range up-downs exist, hence
            // the null check.
            if (txt_begin != null && txt_end != null)
            {
                txt_begin.IsReadOnly = true;
                txt_end.IsReadOnly = true;
            }
        }

        /// <summary>
        /// 选择当前打印，范围文本框设为只读
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rb_Current_Checked(object sender, RoutedEventArgs e)
        {
            if (printerModel == null)
            {
                printerModel = new PrinterModel();
            }
            printerModel.PrinterRange = "current";
            if (txt_begin != null && txt_end != null)
            {
                txt_begin.IsReadOnly = true;
                txt_end.IsReadOnly = true;
            }
        }

        private void rb_Scope_Checked(object sender, RoutedEventArgs e)
        {
            if (printerModel == null)
            {
                printerModel = new PrinterModel();
            }

            // Opens the range for editing, caps both ends at RowsCount and starts the end at the
            // last row.
            if (rb_Scope.IsChecked.Value)
            {
                txt_begin.IsReadOnly = false;
                txt_end.IsReadOnly = false;
                txt_end.Maximum = printerModel.RowsCount;
                txt_begin.Maximum = printerModel.RowsCount;
                txt_end.Value = printerModel.RowsCount;
            }
        }

        //返回数据检查-开始行
        private void txt_begin_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            //判断开始行是否大于结束行
            if (txt_end != null)
            {
                // Pulls begin down to end when it passes it; for example, begin 7 with end 5
                // becomes 5. Each change re-enters this handler once with an equal value, which
                // stops the loop.
                if (txt_begin.Value > txt_end.Value && txt_begin.Value != null && txt_end.Value != null)
                {
                    txt_begin.Value = txt_end.Value;
                }
            }
        }

        //返回数据检查-结束行
        private void txt_end_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            //判断开始行是否大于结束行
            if (txt_begin != null)
            {
                // Mirrors the begin check: end 3 with begin 5 sets end to 5.
                if (txt_end.Value < txt_begin.Value && txt_end.Value != null && txt_begin.Value != null)
                {
                    txt_end.Value = txt_begin.Value;
                }
            }
        }

        private void DoubleUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Shared handler for DoubleUpDown controls; it does nothing for any other sender.
            Xceed.Wpf.Toolkit.DoubleUpDown dropValue = sender as Xceed.Wpf.Toolkit.DoubleUpDown;
            if (dropValue != null)
            {
                if (!dropValue.Value.HasValue)
                {
                    // Restores the previous number when the field is cleared, so a wired control
                    // does not stay empty for the .Value.Value reads.
                    dropValue.Value = (double)e.OldValue;
                }
            }
        }
    }


}
