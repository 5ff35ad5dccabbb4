/*
 * Holds two classes of text settings. TextModel carries a text type, control name, edit flag, size
 * and rotation numbers and paper settings; TextPropertyModel carries font size and family as
 * strings, source text, self-growth values, a time stamp format and barcode text.
 */
namespace TorveRex
{
    /// <summary>
    /// 文本插入参数
    /// </summary>
    public class TextModel
    {
        /// <summary>
        /// 文字大小
        /// </summary>
        public string TextType { get; set; }
        /// <summary>
        /// 控件名称
        /// </summary>
        public string ControlName { get; set; }
        /// <summary>
        /// 标识是插入-还是修改属性
        /// </summary>
        public bool IsAgain { get; set; }

        #region 界面锁定属性
        public double Hlength { get; set; }
        public double Vlength { get; set; }
        public double Wlength { get; set; }
        public double Elength { get; set; }
        public bool IsSaveSize { get; set; }
        public double Rotate { get; set; }
        #endregion
        /// <summary>
        /// 标优材料弹窗参数
        /// </summary>
        public double dBlank { get; set; }
        public double paperMargin { get; set; }
        public bool isHorizontal { get; set; }
    }

    public class TextPropertyModel {
        /// <summary>
        /// string字符串
        /// </summary>
        public string FontSize { get; set; }

        public string FontFamily { get; set; }

        public string SourceText { get; set; }

        /// <summary>
        /// SelfGrowth and SelfGrowthCount match the same-named ints in BarCodeModel and
        /// SequenceTextModel, whose comments give SelfGrowth's 0 and 1 values.
        /// </summary>
        public int SelfGrowth { get; set; }
        public int SelfGrowthCount { get; set; }
        public string TimeStampFormat { get; set; }
        public string barCodeText { get; set; }
       
    }
}
