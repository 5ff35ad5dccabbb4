using System;

namespace TorveRex
{
    /// <summary>
    /// Json解析Model
    /// </summary>
    public class JsonDemoModel
    {
        /// <summary>
        /// 左边距
        /// </summary>
        public Double Left { get; set; }
        /// <summary>
        /// 上边距
        /// </summary>
        public Double Top { get; set; }
        /// <summary>
        /// Height and Width come together with Left and Top; CenterX and CenterY are the rotation
        /// centre.
        /// </summary>
        public Double Height { get; set; }
        public Double Width { get; set; }
        /// <summary>
        /// Y轴中心点
        /// </summary>
        public Double CenterY { get; set; }
        /// <summary>
        /// X轴中心点
        /// </summary>
        public Double CenterX { get; set; }
        /// <summary>
        /// 当前透明度
        /// </summary>
        public double Alpha { get; set; }
        /// <summary>
        /// 当前缩放比例
        /// </summary>
        public double Scale { get; set; }
        /// <summary>
        /// 当前旋转角度
        /// </summary>
        public double Rotate { get; set; }
        /// <summary>
        /// 当前层级(默认当前Cavans.Children下的index值)
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// 字体Id
        /// </summary>
        public String FontId { get; set; }
        /// <summary>
        /// 字体Url
        /// </summary>
        public String FontUrl { get; set; }
        /// <summary>
        /// FontName goes with FontId and FontUrl; the font is loaded from the URL when it is not
        /// installed.
        /// </summary>
        public String FontName { get; set; }
        public Double FontSize { get; set; }
        /// <summary>
        /// 字符间距
        /// </summary>
        public string FontSpacing { get; set; }
        /// <summary>
        /// 行间距
        /// </summary>
        public string LineSpacing { get; set; }
        /// <summary>
        /// 文字内容
        /// </summary>
        public string TextContent { get; set; }
        /// <summary>
        /// 文本对齐方式(left/center/right)
        /// </summary>
        public String FontAlign { get; set; }
        /// <summary>
        /// 字体加粗(true/false)
        /// </summary>
        public String IsBold { get; set; }
        /// <summary>
        /// 字体斜体(true/false)
        /// </summary>
        public String IsItalic { get; set; }
        /// <summary>
        /// 字体下划线(true/false)
        /// </summary>
        public String IsUnderLine { get; set; }
        /// <summary>
        /// 是否自动换行(true/false)
        /// </summary>
        public String AutoWrap { get; set; }
        /// <summary>
        /// 字体删除线(true/false)
        /// </summary>
        public String DeleteLine { get; set; }
        /// <summary>
        /// 控件段落内容
        /// </summary>
        public String TextControl { get; set; }
        /// <summary>
        /// 是否黑底白字(true/false)
        /// </summary>
        public string IsWhiteOnBlack { get; set; }
        /// <summary>
        /// 时间类型(分类)
        /// </summary>
        public String Type { get; set; }
        /// <summary>
        /// 时间类型(格式)
        /// </summary>
        public int Position { get; set; }
        /// <summary>
        /// 显示的初始时间
        /// </summary>
        public String InitValue { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public String Step { get; set; }
        /// <summary>
        /// 日期格式方向
        /// </summary>
        public String Direction { get; set; }
        /// <summary>
        /// 日期格式个数
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// 图片Id
        /// </summary>
        public String ImgId { get; set; }

        /// <summary>
        /// 图片Url
        /// </summary>
        public String ImgUrl { get; set; }
        /// <summary>
        /// 原图object
        /// </summary>
        public String OriginImg { get; set; }
        /// <summary>
        /// 原图地址
        /// </summary>
        public String OriginImgUrl { get; set; }
        /// <summary>
        /// 图片编码
        /// </summary>
        public String ImgCoding { get; set; }
        /// <summary>
        /// 图片编码地址
        /// </summary>
        public String ImgCodingUrl { get; set; }
        /// <summary>
        /// 光感类型
        /// </summary>
        public String PhotoStyleType { get; set; }
        /// <summary>
        /// 光感 亮度
        /// </summary>
        public String PhotoStyleLightness { get; set; }
        /// <summary>
        /// 光感 对比度
        /// </summary>
        public String PhotoStyleContrast { get; set; }

        /// <summary>
        /// 光感 画框
        /// </summary>
        public String FrameId { get; set; }
        /// <summary>
        /// 光感 画框 Url
        /// </summary>
        public String FrameUrl { get; set; }

        /// <summary>
        /// Address of the rendered code image; QCodeType selects the symbology.
        /// </summary>
        public String QCodeUrl { get; set; }
        /// <summary>
        /// 二维码类型
        /// </summary>
        public string QCodeType { get; set; }
        /// <summary>
        /// 是否显示文本信息(true/false)
        /// </summary>
        public string IsShowCharacter { get; set; }
        /// <summary>
        /// QCode文本对齐(0左1中-右)
        /// </summary>
        public string QCodeTextAlign { get; set; }
        /// <summary>
        /// 校验位(true/false)
        /// </summary>
        public string CheckType { get; set; }
        /// <summary>
        /// 条码大小(QMaxiCode不需要)
        /// </summary>
        public string BarSize { get; set; }
        /// <summary>
        /// 二维码域值
        /// </summary>
        public string QrcodeInfo { get; set; }
        /// <summary>
        /// 条码帧码类型
        /// </summary>
        public string BarCodeStarOrEndCode { get; set; }


        /// <summary>
        /// 脸部Id
        /// </summary>
        public String FacialId { get; set; }
        /// <summary>
        /// 脸部Url
        /// </summary>
        public String FacialUrl { get; set; }
        /// <summary>
        ///表格 控件ID
        /// </summary>
        public String TableId { get; set; }
        /// <summary>
        /// ControlName
        /// </summary>
        public String controlName { get; set; }

        //表格解析
        //划线线性
        public string WireStyle { get; set; }
        //划线粗细
        public string WireThickness { get; set; }
        //外框线型
        public string FormFrameStyle { get; set; }
        //外框粗细
        public string FormFrameThickness { get; set; }
        /// <summary>
        /// 行数
        /// </summary>
        public int RowCount { get; set; }
        /// <summary>
        /// 列数
        /// </summary>
        public int ColCount { get; set; }

        //时间戳解析
        /// <summary>
        /// 时间格式
        /// </summary>
        public string TimestampFormat { get; set; }
        /// <summary>
        /// 选中序号
        /// </summary>
        public string TimestampSelectIndex { get; set; }
        /// <summary>
        /// 式样文本预览
        /// </summary>
        public string TimestampText { get; set; }

        /// <summary>
        /// 线形(虚线或者实线)
        /// </summary>
        public string LineStyle { get; set; }
        /// <summary>
        /// 实线间距
        /// </summary>
        public string DotLineInterval { get; set; }
        /// <summary>
        /// 图形形状
        /// </summary>
        public string ShapeType { get; set; }
        /// <summary>
        /// 是否含填充色
        /// </summary>
        public string IsFull { get; set; }
        /// <summary>
        /// 线宽
        /// </summary>
        public string LineWidth { get; set; }


    }
}
