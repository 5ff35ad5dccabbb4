/*
 * Shows a dialog where the user picks a date, hour and minute, one of 28 display formats, a
 * rotation, and a size and position for a timestamp, then hands the result back as a
 * TimeStampModel. The parameterless constructor starts from the current time. The other
 * constructor restores an existing model and converts its pixel lengths to millimetres for the
 * fields. The date fields and the format list both feed GetDate and GetPreview, which rebuild the
 * preview text after each change. On submit, the selected index also picks a format string from
 * timeDic, the lengths are converted back to pixels, and the model is raised through TransfEvent
 * before the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TorveRex;

namespace RenviRo
{
    /// <summary>
    /// TimeStampWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TimeStampWindow : Window
    {
        /// <summary>
        /// One flag per date field: year, month, day, hour and minute, in that order. Each
        /// ValueChanged handler clears its own flag on its first call, so that first call does not
        /// recompute the preview.
        /// </summary>
        private bool isLoading = true;
        private bool isLoading2 = true;
        private bool isLoading3 = true;
        private bool isLoading4 = true;
        private bool isLoading5 = true;
        /// <summary>
        /// Starting date and time used to fill the numeric fields and the sample texts in the
        /// format list. After construction the fields, not this value, are the source of the date.
        /// </summary>
        DateTime dtNow;
        /// <summary>
        /// Stays null when the window is opened for a new timestamp. When a model is passed in, it
        /// is edited in place on submit and that same instance is raised through TransfEvent.
        /// </summary>
        TimeStampModel timeStampModel;
        /// <summary>
        /// 下拉列表
        /// </summary>
        List<ListBoxModel> lbList = null;
        /// <summary>
        /// Maps a format-list index to the format string stored in TimeStampModel.TimeStampFormat.
        /// Keys 0 to 27 must stay aligned with the list keys in SetDateFormat and the cases in
        /// GetPreview.
        /// </summary>
        Dictionary<int, string> timeDic = null;
        public delegate void TransfDelegate(TorveRex.TimeStampModel timeStampModel);
        /// <summary>
        /// Raised by btn_submit_Click with the filled model, just before the window closes.
        /// </summary>
        public event TransfDelegate TransfEvent;

        public TimeStampWindow()
        {
            InitializeComponent();
            dtNow = DateTime.Now;
            // tab_point is hidden for a new timestamp and shown only by the constructor that edits
            // an existing model.
            tab_point.Visibility = Visibility.Hidden;
            // SetDateTime runs before SetDateFormat. Setting SelectedIndex inside SetDateFormat
            // triggers a preview, and that preview reads the date fields through GetDate.
            SetDateTime();
            SetDateFormat();
            SetTimeList();
        }
        public TimeStampWindow(TimeStampModel _timeStampModel)
        {
            InitializeComponent();
            tab_point.Visibility = Visibility.Visible;
            timeStampModel = _timeStampModel;
            // DtDateTime is only the fallback. If TimeStamp parses as a number, it is read as
            // seconds since 1970-01-01 and takes priority. A TimeStamp of "90", for example, gives
            // 00:01:30 on that day.
            dtNow = timeStampModel.DtDateTime;
            double resOut = 0;
            bool rs = double.TryParse(timeStampModel.TimeStamp, out resOut);
            if(rs)
            {
                dtNow = ConvertTimestamp(double.Parse(timeStampModel.TimeStamp));
            }
            SetDateTime();
            SetDateFormat();
            SetTimeList();
            // Restores the saved format. Changing the selection raises SelectionChanged, which
            // rewrites tb_preview for the restored date and format.
            lb_dateTime.SelectedIndex = timeStampModel.SelectIndex;

            // The model stores lengths in pixels, and the wz_ fields show millimetres, so each
            // value goes through DPI.GetPxToMm here and back through GetMmToPx on submit.
            DPI dpi = new DPI();
            wz_height.Value = dpi.GetPxToMm(timeStampModel.Elength);
            wz_width.Value = dpi.GetPxToMm(timeStampModel.Wlength); 
            // In horizontal mode, dBlank is added to the horizontal offset and paperMargin to the
            // vertical one; otherwise the two are swapped. btn_submit_Click subtracts the same
            // amounts, so an unchanged field gives back the original Hlength and Vlength.
            if(timeStampModel.isHorizontal)//如果水平
            {
                wz_horizontal.Value = dpi.GetPxToMm(timeStampModel.Hlength+ timeStampModel.dBlank);
                wz_Vertical.Value = dpi.GetPxToMm(timeStampModel.Vlength+ timeStampModel.paperMargin);
            }
            else
            {
                wz_horizontal.Value = dpi.GetPxToMm(timeStampModel.Hlength+timeStampModel.paperMargin);
                wz_Vertical.Value = dpi.GetPxToMm(timeStampModel.Vlength+ timeStampModel.dBlank);
            }
      
            // Rotate is cast to int and matched only against 0, 90, 180 and 270. Any other value
            // leaves the radio buttons as the XAML sets them.
            switch ((int)timeStampModel.Rotate)
            {
                case 0:
                    rb_0.IsChecked = true;break;
                case 90:
                    rb_90.IsChecked = true; break;
                case 180:
                    rb_180.IsChecked = true; break;
                case 270:
                    rb_270.IsChecked = true; break;
            }
            // Runs after SelectedIndex was restored, so StrOldPreview holds the preview text for
            // the saved date and format, taken before the user edits anything.
            if(timeStampModel.IsAgain)
            {
                timeStampModel.StrOldPreview = tb_preview.Text;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }
        /// <summary>
        /// 转换时间戳为datetime
        /// </summary>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        private DateTime ConvertTimestamp(double timestamp)
        {
            // The DateTime here has Kind Unspecified, and the seconds are added with no time-zone
            // conversion. This matches GetTimeStamp, so the two functions round-trip a value.
            DateTime startTimeStamp = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            DateTime g = startTimeStamp.AddSeconds(timestamp);
            return g;
        }
        /// <summary>
        /// 初始化时间格式
        /// </summary>
        /// <returns></returns>
        private void SetTimeList()
        {
            // The same index is reused by lb_dateTime.SelectedIndex, by GetPreview and by the Key
            // strings in SetDateFormat. Adding a format means adding it at the same position in
            // all three places.
            timeDic = new Dictionary<int, string>();
            timeDic.Add(0, "yyyy/MM/dd");
            timeDic.Add(1, "yyyy年MM月dd日");
            timeDic.Add(2, "yyyy年MM月dd日");
            timeDic.Add(3, "yy/MM/dd");
            timeDic.Add(4, "yyyy年MM月");
            timeDic.Add(5, "HH时mm分ss秒");
            timeDic.Add(6, "HH时mm分");
            timeDic.Add(7, "hh:mm");
            timeDic.Add(8, "yyyy年MM月dd日");
            timeDic.Add(9, "yyyy年MM月dd日");
            timeDic.Add(10, "yyyy年MM月");
            timeDic.Add(11, "MM/dd/yyyy");
            timeDic.Add(12, "MM/dd/yyyy");
            timeDic.Add(13, "MM/dd/yyyy");
            timeDic.Add(14, "MM/dd/yy");
            timeDic.Add(15, "yyyy/MM/dd");
            timeDic.Add(16, "dd/MM/yyyy");
            timeDic.Add(17, "MM/dd/yyyy");
            timeDic.Add(18, "MM/dd/yy");
            timeDic.Add(19, "dd/MM/yyyy");
            timeDic.Add(20, "MM/yy");
            timeDic.Add(21, "MM-yy");
            timeDic.Add(22, "MM/dd/yyyy HH:mm");
            timeDic.Add(23, "MM/dd/yyyy HH:mm:ss");
            timeDic.Add(24, "HH:mm");
            timeDic.Add(25, "HH:mm:ss");
            timeDic.Add(26, "HH:mm");
            timeDic.Add(27, "HH:mm:ss");
        }

        #region Method
        private void SetDateTime()
        {
            num_year.Value = dtNow.Year;
            num_month.Value = dtNow.Month;
            num_day.Value = dtNow.Day;
            num_hour.Value = dtNow.Hour;
            num_Minute.Value = dtNow.Minute;
        }
        /// <summary>
        /// Builds 28 entries, keys "0" to "27", whose display text is dtNow rendered in each
        /// format. GetPreview repeats the same formatting for any later date. Formats "d", "D",
        /// "dddd" and "tt" follow the current culture; the en-GB ones give English month and day
        /// names.
        /// </summary>
        private void SetDateFormat()
        {
            lbList = new List<ListBoxModel>();
            // Replacing "-" with "/" gives slash-separated dates when the current culture's short
            // date uses dashes.
            string date1 = dtNow.ToString("d").Replace("-", "/");
            lbList.Add(new ListBoxModel() { Key = "0", Value = date1 });
            string date2 = dtNow.ToString("D");
            lbList.Add(new ListBoxModel() { Key = "1", Value = date2 });
            string date3 = dtNow.ToString("D") + dtNow.ToString("dddd");
            lbList.Add(new ListBoxModel() { Key = "2", Value = date3 });
            string date4 = dtNow.ToString("yy.M.dd");
            lbList.Add(new ListBoxModel() { Key = "3", Value = date4 });
            // Takes the first pattern GetDateTimeFormats returns for the 'y' (year-month)
            // specifier in the current culture.
            string date5 = dtNow.GetDateTimeFormats('y')[0].ToString();
            lbList.Add(new ListBoxModel() { Key = "4", Value = date5 });
            string date6 = dtNow.Hour.ToString() + "时" + dtNow.Minute.ToString() + "分" + dtNow.Second.ToString() + "秒";
            lbList.Add(new ListBoxModel() { Key = "5", Value = date6 });
            string date7 = dtNow.Hour.ToString() + "时" + dtNow.Minute.ToString() + "分";
            lbList.Add(new ListBoxModel() { Key = "6", Value = date7 });
            string date8 = String.Format("{0:hh:mm tt}", dtNow);
            lbList.Add(new ListBoxModel() { Key = "7", Value = date8 });
            // Entries 8 to 10 are built from DateTimeHelper.dateToUpper. Entry 10 keeps the text
            // up to the first '月' and adds that character back.
            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            string date9 = dateTimeHelper.dateToUpper(dtNow);
            lbList.Add(new ListBoxModel() { Key = "8", Value = date9 });
            lbList.Add(new ListBoxModel() { Key = "9", Value = date9 + dtNow.ToString("dddd") });
            string[] str = date9.Split('月');
            lbList.Add(new ListBoxModel() { Key = "10", Value = str[0] + "月" });
            string date11 = dtNow.ToString("M/d/yyyy").Replace("-", "/");
            lbList.Add(new ListBoxModel() { Key = "11", Value = date11 });
            string date12 = dtNow.ToString("dddd, MMMM dd, yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
            lbList.Add(new ListBoxModel() { Key = "12", Value = date12 });
            string date13 = dtNow.ToString("MMMM dd, yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
            lbList.Add(new ListBoxModel() { Key = "13", Value = date13 });
            string date14 = dtNow.ToString("M/d/yy").Replace("-", "/");
            lbList.Add(new ListBoxModel() { Key = "14", Value = date14 });
            string date15 = dtNow.ToShortDateString().ToString();
            lbList.Add(new ListBoxModel() { Key = "15", Value = date15 });
            string date16 = dtNow.ToString("dd-MMMM-yy", System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
            lbList.Add(new ListBoxModel() { Key = "16", Value = date16 });
            string date17 = dtNow.ToString("M.d.yyyy");
            lbList.Add(new ListBoxModel() { Key = "17", Value = date17 });
            string date18 = dtNow.ToString("MMMM. dd, yy", System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
            lbList.Add(new ListBoxModel() { Key = "18", Value = date18 });
            string date19 = dtNow.ToString("dd MMMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
            lbList.Add(new ListBoxModel() { Key = "19", Value = date19 });
            string date20 = dtNow.ToString("MMMM yy", System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
            lbList.Add(new ListBoxModel() { Key = "20", Value = date20 });
            string date21 = dtNow.ToString("MMM-yy", System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
            lbList.Add(new ListBoxModel() { Key = "21", Value = date21 });
            string date22 = String.Format("{0:M/d/yyyy hh:mm tt}", dtNow).Replace("-", "/");
            // When the current culture renders "tt" as 上午 or 下午, these replacements turn it into
            // AM or PM. Otherwise the text is left as it is.
            date22 = date22.Replace("上午", "AM").Replace("下午", "PM");
            lbList.Add(new ListBoxModel() { Key = "22", Value = date22 });
            string date23 = String.Format("{0:M/d/yyyy hh:mm:ss tt}", dtNow).Replace("-", "/");
            date23 = date23.Replace("上午", "AM").Replace("下午", "PM");
            lbList.Add(new ListBoxModel() { Key = "23", Value = date23 });
            string date24 = String.Format("{0:hh:mm tt}", dtNow).Replace("-", "/");
            date24 = date24.Replace("上午", "AM").Replace("下午", "PM");
            lbList.Add(new ListBoxModel() { Key = "24", Value = date24 });
            string date25 = String.Format("{0:hh:mm:ss tt}", dtNow).Replace("-", "/");
            date25 = date25.Replace("上午", "AM").Replace("下午", "PM");
            lbList.Add(new ListBoxModel() { Key = "25", Value = date25 });
            string date26 = dtNow.ToString("HH:mm");
            lbList.Add(new ListBoxModel() { Key = "26", Value = date26 });
            string date27 = dtNow.ToString("HH:mm:ss");
            lbList.Add(new ListBoxModel() { Key = "27", Value = date27 });

            this.lb_dateTime.ItemsSource = lbList;
            // SelectedValuePath and DisplayMemberPath bind each row to ListBoxModel.Key and
            // ListBoxModel.Value, so the list shows the sample text while the key stays the index
            // as a string.
            this.lb_dateTime.SelectedValuePath = "Key";
            this.lb_dateTime.DisplayMemberPath = "Value";
            //默认选中第一行
            this.lb_dateTime.SelectedIndex = 0;
        }
        /// <summary>
        /// Gregorian rule: 2000 is a leap year (divisible by 400), 1900 is not (divisible by 100
        /// but not by 400), and 2024 is (divisible by 4 but not by 100).
        /// </summary>
        private bool CheckLeapYear(int year)
        {
            if (year % 4 == 0 && year % 100 != 0 || year % 400 == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        private void lb_dateTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Regenerates the preview for the new format from the current field values, not from
            // dtNow.
            DateTime dateTime = GetDate();
            tb_preview.Text = GetPreview(lb_dateTime.SelectedIndex, dateTime);
        }

        //转换为DateTime
        private DateTime GetDate()
        {
            // Builds a fixed-width string and parses it with "yyyyMMddHHmmss". For this reason the
            // year is padded to four digits and every other part to two. A year of 987, for
            // example, becomes "0987" and a month of 3 becomes "03".
            string strYear, strMonth, strDay, strHour, stMinute, strSecond;
            strYear = num_year.Value.ToString();
            if (strYear.Length < 4)
            {
                strYear = strYear.PadLeft(4, '0');
            }
            strMonth = num_month.Value < 10 ? "0" + num_month.Value.ToString() : num_month.Value.ToString();
            strDay = num_day.Value < 10 ? "0" + num_day.Value.ToString() : num_day.Value.ToString();
            strHour = num_hour.Value < 10 ? "0" + num_hour.Value.ToString() : num_hour.Value.ToString();
            stMinute = num_Minute.Value < 10 ? "0" + num_Minute.Value.ToString() : num_Minute.Value.ToString();
            // The form has no seconds field, so seconds come from the system clock at the moment
            // of the call. Two calls with the same field values can therefore give different
            // seconds.
            strSecond = DateTime.Now.Second >= 10 ? DateTime.Now.Second.ToString() : "0" + DateTime.Now.Second;

            string time = strYear + strMonth + strDay + strHour + stMinute + strSecond;
            // ParseExact throws if the fields form a date that does not exist. The month, year and
            // day handlers keep num_day at or below the month's length to avoid this.
            DateTime dt = DateTime.ParseExact(time, "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture);
            return dt;
        }
        /// <summary>
        /// Every case must produce the same text that SetDateFormat built for the same key, so the
        /// preview matches the list entry. Any index outside 0 to 27, including -1 when nothing is
        /// selected, returns an empty string.
        /// </summary>
        private string GetPreview(int index, DateTime dateTime)
        {
            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            string result = "";
            switch (index)
            {
                case 0:
                    result = dateTime.ToString("d").Replace("-", "/");
                    break;
                case 1:
                    result = dateTime.ToString("D");
                    break;
                case 2:
                    result = dateTime.ToString("D") + dateTime.ToString("dddd");
                    break;
                case 3:
                    result = dateTime.ToString("yy.M.dd");
                    break;
                case 4:
                    result = dateTime.GetDateTimeFormats('y')[0].ToString();
                    break;
                case 5:
                    result = dateTime.Hour.ToString() + "时" + dateTime.Minute.ToString() + "分" + dateTime.Second.ToString() + "秒";
                    break;
                case 6:
                    result = dateTime.Hour.ToString() + "时" + dateTime.Minute.ToString() + "分";
                    break;
                case 7:
                    result = String.Format("{0:hh:mm tt}", dateTime);
                    break;
                case 8:
                    result = dateTimeHelper.dateToUpper(dateTime);
                    break;
                case 9:
                    result = dateTimeHelper.dateToUpper(dateTime) + dateTime.ToString("dddd");
                    break;
                case 10:
                    // Splits the dateToUpper text on '月' and keeps only the year and month part,
                    // with '月' added back.
                    string[] str = dateTimeHelper.dateToUpper(dateTime).Split('月');
                    result = str[0] + "月";
                    break;
                case 11:
                    result = dateTime.ToString("M/d/yyyy").Replace("-", "/");
                    break;
                case 12:
                    result = dateTime.ToString("dddd, MMMM dd, yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
                    break;
                case 13:
                    result = dateTime.ToString("MMMM dd, yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
                    break;
                case 14:
                    result = dateTime.ToString("M/d/yy").Replace("-", "/");
                    break;
                case 15:
                    result = dateTime.ToShortDateString().ToString();
                    break;
                case 16:
                    result = dateTime.ToString("dd-MMMM-yy", System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
                    break;
                case 17:
                    result = dateTime.ToString("M.d.yyyy");
                    break;
                case 18:
                    result = dateTime.ToString("MMMM. dd, yy", System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
                    break;
                case 19:
                    result = dateTime.ToString("dd MMMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
                    break;
                case 20:
                    result = dateTime.ToString("MMMM yy", System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
                    break;
                case 21:
                    result = dateTime.ToString("MMM-yy", System.Globalization.CultureInfo.CreateSpecificCulture("en-GB"));
                    break;
                case 22:
                    result = String.Format("{0:M/d/yyyy hh:mm tt}", dateTime).Replace("-", "/");
                    result = result.Replace("上午", "AM").Replace("下午", "PM");
                    break;
                case 23:
                    result = String.Format("{0:M/d/yyyy hh:mm:ss tt}", dateTime).Replace("-", "/");
                    result = result.Replace("上午", "AM").Replace("下午", "PM");
                    break;
                case 24:
                    result = String.Format("{0:hh:mm tt}", dateTime).Replace("-", "/");
                    result = result.Replace("上午", "AM").Replace("下午", "PM");
                    break;
                case 25:
                    result = String.Format("{0:hh:mm:ss tt}", dateTime).Replace("-", "/");
                    result = result.Replace("上午", "AM").Replace("下午", "PM");
                    break;
                case 26:
                    result = dateTime.ToString("HH:mm");
                    break;
                case 27:
                    result = dateTime.ToString("HH:mm:ss");
                    break;

            }
            return result;
        }
        #endregion

        #region Event
        private void num_month_ValueChanged(object sender, RoutedEventArgs e)
        {

            // The first ValueChanged, the one raised by SetDateTime during construction, only
            // sets the day limit for the starting month. Later changes also refresh the preview.
            if (isLoading2)
            {
                isLoading2 = false;
                // For the starting values, DaysInMonth gives the day limit, including February in
                // leap years.
                this.num_day.Maximum = DateTime.DaysInMonth(this.num_year.Value.Value, this.num_month.Value.Value);
            }
            else
            {
                // Later changes compute the limit month by month, with CheckLeapYear handling
                // February. In a non-leap year, going from 1 to 2 lowers the limit from 31 to 28.
                if (this.num_month.Value == 2)
                {
                    if (CheckLeapYear(this.num_year.Value.Value))
                        this.num_day.Maximum = 29;
                    else
                        this.num_day.Maximum = 28;
                }
                else if (this.num_month.Value == 1 || this.num_month.Value == 3 || this.num_month.Value == 5 || this.num_month.Value == 7 || this.num_month.Value == 8 || this.num_month.Value == 10 || this.num_month.Value == 12)
                    this.num_day.Maximum = 31;
                else if (this.num_month.Value == 4 || this.num_month.Value == 6 || this.num_month.Value == 9 || this.num_month.Value == 11)
                    this.num_day.Maximum = 30;
                // Clamps the day when the new month is shorter, such as 31 becoming 30 on a move
                // to April. This change raises num_day's own ValueChanged as well.
                if (this.num_day.Value > this.num_day.Maximum)
                    this.num_day.Value = num_day.Maximum;
                //执行预览
                DateTime dateTime = GetDate();
                tb_preview.Text = GetPreview(lb_dateTime.SelectedIndex, dateTime);
            }

        }
        private void num_year_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (isLoading)
            {
                isLoading = false;
            }
            else
            {
                // A new year can change only February's length, so the limit is touched only when
                // the month is 2. Going from 2024 to 2023 with day 29 clamps the day to 28.
                if (CheckLeapYear(this.num_year.Value.Value) == true && this.num_month.Value == 2)
                {
                    this.num_day.Maximum = 29;
                }
                else if (!CheckLeapYear(this.num_year.Value.Value) && this.num_month.Value == 2)
                {
                    this.num_day.Maximum = 28;
                }
                if (this.num_day.Value > this.num_day.Maximum)
                    this.num_day.Value = num_day.Maximum;
                //执行预览
                DateTime dateTime = GetDate();
                tb_preview.Text = GetPreview(lb_dateTime.SelectedIndex, dateTime);
            }
        }


        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {

            DateTime dateTime = GetDate();
            if (timeStampModel == null)
            {
                timeStampModel = new TimeStampModel();
            }
            // The preview text, the date, the format index, the seconds-based TimeStamp and the
            // timeDic format string are all taken from the same selection, so they describe one
            // choice.
            timeStampModel.StrPreview = tb_preview.Text;
            timeStampModel.DtDateTime = dateTime;
            timeStampModel.SelectIndex = lb_dateTime.SelectedIndex;
            timeStampModel.TimeStamp= GetTimeStamp(dateTime);
            // timeDic is indexed by SelectedIndex, which must be between 0 and 27 here, or the
            // dictionary lookup throws KeyNotFoundException.
            timeStampModel.TimeStampFormat = timeDic[lb_dateTime.SelectedIndex];
            // Only a checked radio button sets Rotate. If none is checked, the model keeps its
            // previous Rotate value.
            if (rb_0.IsChecked == true)
                timeStampModel.Rotate = 0;
            else if (rb_90.IsChecked == true)
                timeStampModel.Rotate = 90;
            else if (rb_180.IsChecked == true)
                timeStampModel.Rotate = 180;
            else if (rb_270.IsChecked == true)
                timeStampModel.Rotate = 270;

            DPI dpi = new DPI();
            // Reverses the constructor's conversion: millimetres go back to pixels, and whichever
            // of dBlank and paperMargin was added for this orientation is subtracted.
            if (timeStampModel.isHorizontal) //如果水平
            {
                timeStampModel.Hlength = dpi.GetMmToPx(wz_horizontal.Value.Value) - timeStampModel.dBlank;
                timeStampModel.Vlength = dpi.GetMmToPx(wz_Vertical.Value.Value) - timeStampModel.paperMargin;
            }
            else
            {
                timeStampModel.Hlength = dpi.GetMmToPx(wz_horizontal.Value.Value) - timeStampModel.paperMargin;
                timeStampModel.Vlength = dpi.GetMmToPx(wz_Vertical.Value.Value) - timeStampModel.dBlank;
            }
            // Subscribers receive the model before the window closes, so they can read every field
            // set above.
            TransfEvent(timeStampModel);
            this.Close();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 时间戳的是从 格林威治时间 GMT (Greenwich Mean Time) 1970-01-01 00:00:00 到现在时间的秒数.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static string GetTimeStamp(DateTime dateTime)
        {
            // The difference is taken with no time-zone conversion, and Convert.ToInt64 rounds
            // TotalSeconds to the nearest whole second. A dateTime 90 seconds after 1970-01-01
            // 00:00:00 gives "90", which ConvertTimestamp turns back into the same instant.
            TimeSpan ts = dateTime - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return Convert.ToInt64(ts.TotalSeconds).ToString();
        }
        #endregion

        /// <summary>
        /// Day, hour and minute have no dependent limits, so after their first call these handlers
        /// only refresh the preview.
        /// </summary>
        private void num_day_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (isLoading3)
            {
                isLoading3 = false;
            }
            else
            {
                DateTime dateTime = GetDate();
                tb_preview.Text = GetPreview(lb_dateTime.SelectedIndex, dateTime);
            }
        }
        private void num_hour_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (isLoading4)
            {
                isLoading4 = false;
            }
            else
            {
                DateTime dateTime = GetDate();
                tb_preview.Text = GetPreview(lb_dateTime.SelectedIndex, dateTime);
            }
        }
        private void num_Minute_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (isLoading5)
            {
                isLoading5 = false;
            }
            else
            {
                DateTime dateTime = GetDate();
                tb_preview.Text = GetPreview(lb_dateTime.SelectedIndex, dateTime);
            }
        }

        /// <summary>
        /// When a DoubleUpDown is cleared, its previous value is put back. This keeps the wz_
        /// fields non-null, because btn_submit_Click reads them with .Value.Value.
        /// </summary>
        private void DoubleUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if(sender is Xceed.Wpf.Toolkit.DoubleUpDown doubleUpDown)
            {
                if(!doubleUpDown.Value.HasValue)
                {
                    doubleUpDown.Value = (double)e.OldValue;
                }
            }
        }

        /// <summary>
        /// Row type for lb_dateTime. Key is the index as a string, and Value is the sample text
        /// shown to the user.
        /// </summary>
        public class ListBoxModel
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }
    }
}
