/*
 * Carries the settings for one barcode element as plain properties: type, content, size and
 * position numbers, rotation, text display options and a pair of self-growth values; no member has
 * logic or a set default.
 */
namespace TorveRex
{
    public class BarCodeModel
    {
        /// <summary>
        /// BarType is an int here, while QRCodeModel keeps its BarType as a string, so values moved
        /// between the two need converting.
        /// </summary>
        public int BarType { get; set; }
        public string FilePath { get; set; }
        public int BarWidth { get; set; }
        public string Content { get; set; }
        public bool IsAgain { get; set; }
        public string PreImageName { get; set; }
        public double Hlength { get; set; }
        public double Vlength { get; set; }
        public double Wlength { get; set; }
        public double Elength { get; set; }
        public bool IsSaveSize { get; set; }
        public double Rotate { get; set; }
        public bool isColName { get; set; }
        public string colName { get; set; }
        public double left { get; set; }
        public double top { get; set; }
        public bool DisplayText { get; set; }
        public string textAlign { get; set; }
        public string StarCode { get; set; }
        public double dBlank { get; set; }
        public double paperMargin { get; set; }
        public bool isHorizontal { get; set; }
        public int CreaterWidth { get; set; }
        public double PointWidth { get; set; }

        /// <summary>
        /// Multiple and MinMultiple both start at 0, and nothing in this class keeps one above the
        /// other.
        /// </summary>
        public int Multiple { get; set; }
        public int MinMultiple { get; set; }

        /// <summary>
        /// 0不变大 1变大
        /// </summary>
        public int SelfGrowth { get; set; }
        /// <summary>
        /// 一维码数字位数
        /// </summary>
        public int SelfGrowthCount { get; set; }
       

    }
}
