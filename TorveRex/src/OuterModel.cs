/*
 * Carries values for an outer element: an int type, a file path, an edit flag, a previous image
 * name, size and rotation numbers, and paper settings.
 */
namespace TorveRex
{
    public class OuterModel
    {
        /// <summary>
        /// 0打开内置文件 1打开本地文件
        /// </summary>
        public int OuterType { get; set; }
        /// <summary>
        /// FilePath starts as null whatever OuterType holds; nothing here ties the two.
        /// </summary>
        public string FilePath { get; set; }
        public bool IsAgain { get; set; }
        public string PreImageName { get; set; }
        public double Hlength { get; set; }
        public double Vlength { get; set; }
        public double Wlength { get; set; }
        public double Elength { get; set; }
        public bool IsSaveSize { get; set; }
        public double Rotate { get; set; }

        public double dBlank { get; set; }
        public double paperMargin { get; set; }
        public bool isHorizontal { get; set; }
    }
}
