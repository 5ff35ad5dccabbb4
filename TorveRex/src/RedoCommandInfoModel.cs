/*
 * Records one editing step: a type string, the target control's name, a position before a move,
 * and old and new values for rotation, font family, size, bold, italic, underline, white-on-black
 * and alignment. The move has only a before position, while every other setting has both values.
 */
namespace TorveRex
{
    public class RedoCommandInfoModel
    {
        public string strType { get; set; }
        public string ControlName { get; set; }
        public double BeforeMoveX { get; set; }
        public double BeforeMoveY { get; set; }
        public double NewRotate { get; set; }
        public double OldRotate { get; set; }
        public string OldFontFamily { get; set; }
        public  string NewFontFamily  { get; set; }
        public double OldFontSize { get; set; }
        public double NewFontSize { get; set; }
        public bool OldBold { get; set; }
        public bool NewBold { get; set; }
        public bool OldItalic { get; set; }
        public bool NewItalic { get; set; }
        public bool OldUnderline { get; set; }
        public bool NewUnderline { get; set; }
        public string OldWhiteOnBlack { get; set; }
        public string NewWhiteOnBlack { get; set; }
        public string OldTextAlignment { get; set; }
        public string NewTextAlignment { get; set; }
    }
}
