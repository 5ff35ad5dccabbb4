/*
 * Carries values for a QR code element: type, width, content, edit flag, image name and path,
 * size, rotation and position numbers, column binding fields, paper settings and a check type.
 */
namespace TorveRex
{
    public class QRCodeModel
    {
        /// <summary>
        /// BarType is a string here but an int in BarCodeModel.
        /// </summary>
        public string BarType { get; set; }
        public int BarWidth { get; set; }
        public string Content { get; set; }
        public bool IsAgain { get; set; }
        public string PreImageName { get; set; }
        public string FilePath { get; set; }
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
        public double dBlank { get; set; }
        public double paperMargin { get; set; }
        public bool isHorizontal { get; set; }
        /// <summary>
        /// 校验位
        /// </summary>
        public string CheckType { get; set; }
    }
}
