namespace TorveRex
{
    /// <summary>
    /// Settings passed in when a new label is created.
    /// </summary>
    public class NewLableModel
    {
        /// <summary>
        /// 创建标类型(0空白、1图片)
        /// </summary>
        public string CreateType { get; set; }
        /// <summary>
        /// 0不锁定高度 否则 高度
        /// </summary>
        public double WHeight { get; set; }
        /// <summary>
        /// 导入文件路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 功能,对后台数据适配
        /// </summary>
        public bool isWebLable { get; set; }

        /// <summary>
        /// 标优名称
        /// </summary>
        public string lableName { get; set; }
        /// <summary>
        /// 感温标识
        /// </summary>
        public bool SupportHeatSensitive { get; set; }
        /// <summary>
        /// 标签优宽度
        /// </summary>
        public double LableWidth { get; set; }
        /// <summary>
        /// 标签优高度
        /// </summary>
        public double LableHeigth { get; set; }
        /// <summary>
        /// 打印方向
        /// </summary>
        public string PrintDirection { get; set; }
        /// <summary>
        /// 打印浓度
        /// </summary>
        public string PrintDensity { get; set; }
        /// <summary>
        /// 打印速度
        /// </summary>
        public string PrintSpeed { get; set; }
        /// <summary>
        /// 纸张间隔
        /// </summary>
        public string PaperSpacing { get; set; }
        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImagePath { get; set; }
        /// <summary>
        /// 标签Base
        /// </summary>
        public string ImageBase { get; set; }

    }
}
