/*
 * Carries line element values: type, dot interval, edit flag, control name, size and rotation
 * numbers, and paper settings. DotLineInterval is an int, while JsonDemoModel stores it as a
 * string.
 */
namespace TorveRex
{
   public class LineModel
    {
        public string LineType { get; set; }
        public int DotLineInterval { get; set; }
        public bool IsAgain { get; set; }
        public string StrControlName { get; set; }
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
