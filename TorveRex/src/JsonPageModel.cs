using System;

namespace TorveRex
{
    /// <summary>
    /// 解析Json页面Model
    /// </summary>
    public class JsonPageModel
    {
        /// <summary>
        /// 时间戳
        /// </summary>
        public String Timestamp { get; set; }
        /// <summary>
        /// 缩略图
        /// </summary>
        public String Screenshot { get; set; }
        /// <summary>
        /// 缩略图URL
        /// </summary>
        public String ScreenshotUrl { get; set; }
        /// <summary>
        /// 文字内容
        /// </summary>
        public String TextContent { get; set; }
        /// <summary>
        /// 文字控件
        /// </summary>
        public String TextControl { get; set; }
        /// <summary>
        /// 页面字体大小
        /// </summary>
        public Double FontSize { get; set; }
        /// <summary>
        /// 页面文本对齐方式
        /// </summary>
        public String FontAlign { get; set; }
        /// <summary>
        /// 动态添加子元素的style
        /// </summary>
        public String FontStyle { get; set; }
        /// <summary>
        /// 页面背景图片
        /// </summary>
        public String ImgUrl { get; set; }
        /// <summary>
        /// 页面图片编码
        /// </summary>
        public String ImageCoding { get; set; }
        /// <summary>
        /// 模版ID
        /// </summary>
        public String Id { get; set; }
        /// <summary>
        /// 高度
        /// </summary>
        public Double Height { get; set; }
        /// <summary>
        /// 宽度
        /// </summary>
        public Double Width { get; set; }
        /// <summary>
        /// 补白_底部
        /// </summary>
        public Double Padding_bottom { get; set; }
        /// <summary>
        /// 补白_顶部
        /// </summary>
        public Double Padding_top { get; set; }
        /// <summary>
        /// 补白_左侧
        /// </summary>
        public Double Padding_left { get; set; }
        /// <summary>
        /// 补白_右侧
        /// </summary>
        public Double Padding_right { get; set; }
        public string PrintDirection { get; set; }
        /// <summary>
        /// 页面字体当前字体Id
        /// </summary>
        public String FontId { get; set; }
        /// <summary>
        /// 页面字体当前字体名称
        /// </summary>
        public String FontName { get; set; }
        /// <summary>
        /// 页面字体当前字体字体url
        /// </summary>
        public String FontUrl { get; set; }
        /// <summary>
        /// 页面字体是否加粗(true/false)
        /// </summary>
        public String IsBold { get; set; }
        /// <summary>
        /// 页面字体是否斜体(true/false)
        /// </summary>
        public String IsItalic { get; set; }
        /// <summary>
        /// 页面字体下划线(true/false)
        /// </summary>
        public String IsUnderLine { get; set; }
        /// <summary>
        /// 字符间距
        /// </summary>
        public Double FontSpacing { get; set; }
        /// <summary>
        /// 行间距
        /// </summary>
        public Double LineSpacing { get; set; }
        /// <summary>
        /// 页面字体是否自动换行(true/false)
        /// </summary>
        public String AutoWrap { get; set; }
        /// <summary>
        /// 页面字体删除线(true/false)
        /// </summary>
        public String DeleteLine { get; set; }
     

        /// <summary>
        /// These page flags are strings, while NewLableModel uses a bool for SupportHeatSensitive.
        /// </summary>
        public string SupportHeatSensitive { get; set; }
        public string LableDirection { get; set; }
        public string PaperType { get; set; }
        public string BackgroundImage { get; set; }
    }
}
