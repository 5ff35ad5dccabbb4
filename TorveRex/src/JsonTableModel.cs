/*
 * Describes a table for JSON: row and column numbers, span counts, dimensions, font settings, text
 * and a table id. Every property reads and writes its own private field with no checks, except
 * IsWhiteOnBlack, an auto-property that behaves the same way. Numeric members start at 0 and
 * strings at null.
 */
namespace TorveRex {
    public class JsonTableModel {
        private int row;
        private int col;
        private double height;
        private double width;
        private string fontId;
        private string fontUrl;
        private string fontName;
        private double fontSize;
        private string fontAlign;
        /// <summary>
        /// fontSpacing and lineSpacing are doubles here, while JsonDemoModel keeps FontSpacing and
        /// LineSpacing as strings.
        /// </summary>
        private double fontSpacing;
        private double lineSpacing;
        private string fontStyle;
        private string autoWrap;
        private string textContent;
        private string tableId;
        /// <summary>
        /// colSpan and rowSpan default to 0 when not set, not 1.
        /// </summary>
        private int colSpan;
        private int rowSpan;
        /// <summary>
        /// The style flags are strings, per their comments holding "true" or "false", so they must
        /// be compared or parsed as text rather than used as bools.
        /// </summary>
        private string isBold;
        private string isItalic;
        private string isUnderLine;

        /// <summary>
        /// 行数
        /// </summary>
        public int Row { get => row; set => row = value; }
        /// <summary>
        /// 列数
        /// </summary>
        public int Col { get => col; set => col = value; }
        public double Height { get => height; set => height = value; }
        public double Width { get => width; set => width = value; }
        /// <summary>
        /// 字体Id
        /// </summary>
        public string FontId { get => fontId; set => fontId = value; }
        /// <summary>
        /// 字体Url
        /// </summary>
        public string FontUrl { get => fontUrl; set => fontUrl = value; }
        public string FontName { get => fontName; set => fontName = value; }
        public double FontSize { get => fontSize; set => fontSize = value; }
        /// <summary>
        /// 文本对齐方式(left/center/right)
        /// </summary>
        public string FontAlign { get => fontAlign; set => fontAlign = value; }
        /// <summary>
        /// 字符间距
        /// </summary>
        public double FontSpacing { get => fontSpacing; set => fontSpacing = value; }
        public double LineSpacing { get => lineSpacing; set => lineSpacing = value; }
        public string FontStyle { get => fontStyle; set => fontStyle = value; }
        public string AutoWrap { get => autoWrap; set => autoWrap = value; }
        public string TextContent { get => textContent; set => textContent = value; }
        public string TableId { get => tableId; set => tableId = value; }
        public int ColSpan { get => colSpan; set => colSpan = value; }
        public int RowSpan { get => rowSpan; set => rowSpan = value; }
        /// <summary>
        /// 字体加粗(true/false)
        /// </summary>
        public string IsBold { get => isBold; set => isBold = value; }
        /// <summary>
        /// 字体斜体(true/false)
        /// </summary>
        public string IsItalic { get => isItalic; set => isItalic = value; }
        public string IsUnderLine { get => isUnderLine; set => isUnderLine = value; }
        public string IsWhiteOnBlack { get; set; }
    }
}
