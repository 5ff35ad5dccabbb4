/*
 * Carries time stamp element values: control name, preview strings, a chosen DateTime, a selected
 * index, an edit flag, size and rotation numbers, paper settings, and the time stamp type and
 * format strings.
 */
using System;

namespace TorveRex
{
    public class TimeStampModel
    {
        public string ControlName { get; set; }
        //当前时间
        public string StrPreview { get; set; }
        //选择时间格式
        public string StrOldPreview { get; set; }
        //选择的时间
        public DateTime DtDateTime { get; set; }

        /// <summary>
        /// DtDateTime above defaults to DateTime.MinValue and SelectIndex to 0 until set.
        /// </summary>
        public int SelectIndex { get; set; }
        public bool IsAgain { get; set; }
        public double Hlength { get; set; }
        public double Vlength { get; set; }
        public double Wlength { get; set; }
        public double Elength { get; set; }
        public bool IsSaveSize { get; set; }

        public double Rotate { get; set; }

        public double dBlank { get; set; }
        public double paperMargin { get; set; }
        public bool isHorizontal { get; set; }
        /// <summary>
        /// 保存读取当前时间类型
        /// </summary>
        public string TimeStamp { get; set; }

        public string TimeStampFormat { get; set; }
    }
}
