/*
 * Dialog that either sets up an auto-incrementing text sequence or shows a text item's size,
 * position and rotation. With a sequence model, SetFillBack shows the stored goal text or derives
 * it: GetAutoText finds the last run of letters and digits, and GetStr2 picks the part that will
 * count. GetStr2 stores that part as GoalText and GoalTextLocation and keeps its leading digits in
 * strPre. On submit, GetVariableData rebuilds the source around the goal and steps it with
 * GetResult (letters) or GetNumber (digits), one table row per value. TransfEvent then hands the
 * model back and the window closes.
 */
using TorveRex;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

namespace RenviRo
{
    /// <summary>
    /// AutoTextWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AutoTextWindow : Window
    {
        /// <summary>
        /// Raised once from btn_submit_Click with the edited model, just before the window closes.
        /// </summary>
        public delegate void TransfDelegate(SequenceTextModel sequenceTextModel);
        public event TransfDelegate TransfEvent;
        /// <summary>
        /// Stays null with the parameterless constructor; btn_submit_Click then creates a fresh
        /// model.
        /// </summary>
        SequenceTextModel sequenceTextModel = null;
        public AutoTextWindow()
        {
            InitializeComponent();
        }
        public AutoTextWindow(SequenceTextModel _sequenceTextModel)
        {
            InitializeComponent();
            sequenceTextModel = _sequenceTextModel;
            // Must follow InitializeComponent because SetFillBack writes to the named controls.
            SetFillBack();
        }
        /// <summary>
        /// A model with IsSet is handled as a sequence: the point tab is hidden and the goal text
        /// is shown or derived. Otherwise only the layout boxes are filled, with pixel lengths
        /// converted to millimetres.
        /// </summary>
        private void SetFillBack()
        {
            if (sequenceTextModel != null)
            {
                if (sequenceTextModel.IsSet)
                {
                    tab_point.Visibility = Visibility.Hidden;
                    if (string.IsNullOrEmpty(sequenceTextModel.GoalText))
                    {
                        GetAutoText(sequenceTextModel.SourceText);
                    }
                    else
                    {
                        tb_source.Text = sequenceTextModel.SourceText;
                        tb_goal.Text = sequenceTextModel.GoalText;
                    }
                    // Step and count fall back to 1 when the model holds zero or a negative value,
                    // so a new sequence starts with a usable step.
                    num_SelfGrowth.Value = sequenceTextModel.SelfGrowth <= 0 ? 1 : sequenceTextModel.SelfGrowth;
                    num_SelfGrowthCount.Value = sequenceTextModel.SelfGrowthCount <= 0 ? 1 : sequenceTextModel.SelfGrowthCount;
                }
                else
                {
                    DPI dpi = new DPI();
                    wz_height.Value = dpi.GetPxToMm(sequenceTextModel.Elength);
                    wz_width.Value = dpi.GetPxToMm(sequenceTextModel.Wlength);
                    wz_horizontal.Value = dpi.GetPxToMm(sequenceTextModel.Hlength);
                    wz_Vertical.Value = dpi.GetPxToMm(sequenceTextModel.Vlength);

                    // Rotate is truncated to int, and only 0, 90, 180 and 270 select a button; any
                    // other angle leaves all four as the XAML sets them.
                    int rotate = (int)sequenceTextModel.Rotate;
                    if (rotate == 0)
                        rb_0.IsChecked = true;
                    else if (rotate == 90)
                        rb_90.IsChecked = true;
                    else if (rotate == 180)
                        rb_180.IsChecked = true;
                    else if (rotate == 270)
                        rb_270.IsChecked = true;
                }
            }
        }
        /// <summary>
        /// Scans from the end for the last run of ASCII letters and digits, skipping trailing
        /// symbols. Example: 'AB-12C3#' gives str1 'AB-', str2 '12C3', str3 '#'. When the whole
        /// text is letters and digits, the loop ends without break, so str1 and str3 stay empty and
        /// str2 is the whole text.
        /// </summary>
        private void GetAutoText(string SourceText)
        {
            string str1 = "";
            string str2 = "";
            string str3 = "";
            for (int i = SourceText.Length - 1; i >= 0; i--)
            {
                if ((SourceText[i] >= 'A' && SourceText[i] <= 'Z') || (SourceText[i] >= 'a' && SourceText[i] <= 'z') || (SourceText[i] >= '0' && SourceText[i] <= '9'))
                {
                    str2 = SourceText[i] + str2;
                }
                else
                {
                    if (!string.IsNullOrEmpty(str2))
                    {
                        str1 = SourceText.Substring(0, i + 1);
                        str3 = SourceText.Substring(str1.Length + str2.Length, SourceText.Length - str1.Length - str2.Length);
                        break;
                    }
                }
            }
            // With no letter or digit there is nothing to increment, so only the source is shown
            // and the model's goal stays empty.
            if (string.IsNullOrEmpty(str2))
            {
                tb_source.Text = sequenceTextModel.SourceText;
                return;
            }
            GetStr2(str1, str2, str3);
        }
        /// <summary>
        /// Returns the last run of ASCII letters and digits, ignoring trailing symbols, or empty
        /// when there is none; e.g. 'x-7b!' gives '7b'.
        /// </summary>
        private string GetLetterAndNumber(string str)
        {
            string result = "";
            string pre = "";
            for (int i = str.Length - 1; i >= 0; i--)
            {
                if ((str[i] >= 'A' && str[i] <= 'Z') || (str[i] >= 'a' && str[i] <= 'z') || (str[i] >= '0' && str[i] <= '9'))
                {
                    result = str[i] + result;
                    pre = result;
                }
                else
                {
                    if (!string.IsNullOrEmpty(result))
                    {
                        break;
                    }
                    result = "";
                }
            }
            return pre;
        }
        /// <summary>
        /// Digits just before trailing letters in the goal, set by GetStr2 and rewritten by
        /// GetResult when a carry reaches them; empty for a digit goal.
        /// </summary>
        string strPre = "";
        /// <summary>
        /// Narrows the run to the part that counts. A run ending in a digit yields its trailing
        /// digits ('12C3' gives '3'). A run ending in letters yields those letters plus the digits
        /// just before them ('A12BC' gives '12BC', with strPre '12').
        /// </summary>
        private void GetStr2(string str1, string str2, string str3)
        {
            bool _isChar = false;
            string Pre = "";
            string Suf = ""; //结尾数字或字母
            string Suf2 = "";
            if ((str2[str2.Length - 1] >= 'A' && str2[str2.Length - 1] <= 'Z') || (str2[str2.Length - 1] >= 'a' && str2[str2.Length - 1] <= 'z'))
            {
                _isChar = true;
            }
            for (int i = str2.Length - 1; i >= 0; i--)
            {
                if ((str2[i] >= 'A' && str2[i] <= 'Z') || (str2[i] >= 'a' && str2[i] <= 'z'))
                {
                    if (!string.IsNullOrEmpty(Suf))
                    {
                        break;
                    }
                    else
                    {
                        Suf2 = str2[i] + Suf2;
                    }
                }
                else
                {
                    Suf = str2[i] + Suf;
                }
            }
            if (_isChar)
            {
                Pre = Suf;
                Suf = Suf2;
            }
            else
            {
                Pre = Suf2;
                Suf = Suf;
            }
            // What remains of the run in front of the goal; appending it to str1 makes str1 the
            // full text before the goal.
            string str21 = str2.Substring(0, str2.Length - Pre.Length - Suf.Length);
            strPre = Pre;
            str1 = str1 + str21;
            str3 = Pre + Suf;
            tb_goal.Text = str3;
            tb_source.Text = sequenceTextModel.SourceText;

            sequenceTextModel.GoalText = str3;
            // Index of the last character before the goal, or -1 when the goal starts the text;
            // GetVariableData cuts the source with Substring(0, location + 1). For 'AB-12C3#' this
            // is 5.
            sequenceTextModel.GoalTextLocation = str1.Length - 1;
        }
        /// <summary>
        /// Lets the sending radio button pick the goal directly: its Content becomes the goal text
        /// and its Tag, which must parse as an integer, becomes the location.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                string content = rb.Content.ToString();

                tb_goal.Text = content;
                sequenceTextModel.GoalText = content;
                sequenceTextModel.GoalTextLocation = Convert.ToInt32(rb.Tag.ToString());
            }
        }
        /// <summary>
        /// 去除菜单栏
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            //去掉窗口菜单图标
            IconHelper.RemoveIcon(this);
        }
        /// <summary>
        /// Reads .Value.Value on both number boxes, so they must hold a value. The table is built
        /// only for sequence models, and before TransfEvent, so subscribers see DtSource filled.
        /// </summary>
        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            if (sequenceTextModel == null)
            {
                sequenceTextModel = new SequenceTextModel();
            }
            sequenceTextModel.SelfGrowth = num_SelfGrowth.Value.Value;
            sequenceTextModel.SelfGrowthCount = num_SelfGrowthCount.Value.Value;
            if (sequenceTextModel.IsSet)
            {
                sequenceTextModel.DtSource = GetVariableData();
            }
            TransfEvent(sequenceTextModel);

            this.Close();
        }

        /// <summary>
        /// Builds a table with a label column 'L' and a column named after the control, where
        /// 'cc_bar' becomes 'bar'. Row L1 holds the unchanged source, and each of the count minus
        /// one further rows steps the previous value. Example: source 'AB-12C3#', goal '3', step 2,
        /// count 3 gives 'AB-12C3#', 'AB-12C5#', 'AB-12C7#'. A count of 1 yields only L1.
        /// </summary>
        private DataTable GetVariableData()
        {
            DataTable dtSource = new DataTable();
            dtSource.Columns.Add("L");
            if (sequenceTextModel.ControlName.Contains("cc_bar"))
            {
                dtSource.Columns.Add(sequenceTextModel.ControlName.Replace("cc_bar", "bar"));
            }
            else
            {
                dtSource.Columns.Add(sequenceTextModel.ControlName);
            }
            string str1 = sequenceTextModel.SourceText;
            string str2 = str1.Substring(0, sequenceTextModel.GoalTextLocation + 1);//标志前半段
            string str21 = sequenceTextModel.GoalText;
            string str3 = str1.Substring(str2.Length + str21.Length, str1.Length - str2.Length - str21.Length);//标志后半段

            int selfCount = num_SelfGrowthCount.Value.Value;
            int selfGrouth = num_SelfGrowth.Value.Value;
            dtSource.Rows.Add("L" + 1, str1);
            bool _isChar = false;
            // Letter versus digit stepping depends only on the goal's final character, matching
            // the split GetStr2 made.
            if ((str21[str21.Length - 1] >= 'A' && str21[str21.Length - 1] <= 'Z') || (str21[str21.Length - 1] >= 'a' && str21[str21.Length - 1] <= 'z'))
            {
                _isChar = true;
            }
            if (_isChar)
            {
                for (int i = 0; i < selfCount - 1; i++)
                {
                    // str21 is fed back on each pass, so the step accumulates; GetResult can also
                    // change strPre when a carry reaches the digits.
                    str21 = GetResult(strPre, str21, selfGrouth);
                    dtSource.Rows.Add("L" + (i + 2), str2 + str21 + str3);
                }
            }
            else
            {
                for (int i = 0; i < selfCount - 1; i++)
                {
                    str21 = GetNumber(strPre, str21, selfGrouth);
                    dtSource.Rows.Add("L" + (i + 2), str2 + str21 + str3);
                }
            }
            return dtSource;
        }
        bool isUpper = false;
        /// <summary>
        /// Adds autoNum to the last letter and carries into the characters before it,
        /// spreadsheet-column style: 'Z' plus 1 gives 'AA', and '12BZ' plus 1 gives '12CA'. On
        /// overflow, the carry is (overflow)/26 + 1 and the last letter comes from the remainder.
        /// For 'Z' plus 1 that is overflow 1, carry 1, letter 'A'. The rest of the string is then
        /// stepped by recursion.
        /// </summary>
        public string GetResult(string strPrefix, string str, int autoNum)
        {
            string res = str;


            int temp = str[str.Length - 1];
            // isUpper is an instance field; this method sets it when the last character is A–Z and
            // never clears it.
            if (temp >= 65 && temp <= 90)
            {
                isUpper = true;
            }
            int result = temp + autoNum;
            if (isUpper)
            {
                if (result > 90)
                {
                    int int1 = (result - 90) / 26 + 1;
                    result = 64 + (result - 90) % 26;
                    string temp1 = res.Substring(0, res.Length - 1);
                    // An empty remainder means the carry needs a new leading letter. With no digit
                    // prefix, the remainder becomes 'AA', so recursion returns two letters whose
                    // last one the final line overwrites. With a digit prefix, it becomes 'A' and
                    // the prefix number rises by one.
                    if (string.IsNullOrEmpty(temp1) && string.IsNullOrEmpty(strPrefix))
                    {
                        temp1 = "AA";
                    }
                    else if (string.IsNullOrEmpty(temp1) && !string.IsNullOrEmpty(strPrefix))
                    {
                        temp1 = "A";
                        // Convert.ToInt32 needs strPrefix to be a decimal number, which holds for
                        // the digits GetStr2 stores.
                        int pre = Convert.ToInt32(strPrefix);
                        pre++;
                        strPrefix = pre.ToString();
                    }
                    strPre = strPrefix;
                    res = GetResult(strPre, temp1, int1);
                    // The bound is re-read on each pass, so letters are appended until res is as
                    // long as str; the last one is replaced again below.
                    for (int i = 0; i < str.Length - res.Length; i++)
                    {
                        res += Convert.ToChar(result);
                    }
                }
            }
            else
            {
                if (result > 122)
                {
                    int int1 = (result - 122) / 26 + 1;
                    result = 96 + (result - 122) % 26;
                    string temp1 = res.Substring(0, res.Length - 1);
                    if (string.IsNullOrEmpty(temp1) && string.IsNullOrEmpty(strPrefix))
                    {
                        temp1 = "aa";
                    }
                    else if (string.IsNullOrEmpty(temp1) && !string.IsNullOrEmpty(strPrefix))
                    {
                        temp1 = "a";
                        int pre = Convert.ToInt32(strPrefix);
                        pre++;
                        strPrefix = pre.ToString();
                    }
                    strPre = strPrefix;
                    res = GetResult(strPre, temp1, int1);
                    for (int i = 0; i < str.Length - res.Length; i++)
                    {
                        res += Convert.ToChar(result);
                    }
                }
            }
            // Sets the final letter; with no carry, this alone is the whole increment.
            res = res.Substring(0, res.Length - 1) + Convert.ToChar(result);
            return res;
        }
        /// <summary>
        /// Keeps the goal's zero padding by formatting with 'D' and the original length: '009' plus
        /// 2 gives '011'. When the sum has more digits, the width drops to the difference, below
        /// the sum's length, so no padding is added: '99' plus 1 gives '100'. long.Parse throws on
        /// a goal that is not all digits.
        /// </summary>
        public string GetNumber(string strPrefix, string strContent, int autoNum)
        {
            long num = long.Parse(strContent);
            string sFormatString = "D" + strContent.Length;
            long tmpInt = num + autoNum;
            if (tmpInt.ToString().Length > strContent.Length)
            {
                sFormatString = "D" + (tmpInt.ToString().Length - strContent.Length);
            }
            string str = (num + autoNum).ToString(sFormatString);
            return str;
        }
        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        // 关闭窗口
        private void Window_Closed(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Puts the previous value back when a box is cleared, so the .Value.Value reads on submit
        /// find a number.
        /// </summary>
        private void DoubleUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            DoubleUpDown du = sender as DoubleUpDown;
            if (du != null)
            {
                if (!du.Value.HasValue)
                {
                    du.Value = (double)e.OldValue;
                }
            }
        }
    }
}
