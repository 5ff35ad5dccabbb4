/*
 * Groups shape type and fill, an edit flag with the target control name, line width, size and
 * rotation numbers, and paper settings.
 */
namespace TorveRex
{
    /// <summary>
    /// 插入形状时界面弹窗传入数据模型
    /// </summary>
    public class ShapeModel
    {
        public string ShapeType { get; set; }
        /// <summary>
        /// IsFill and LineWidth are a bool and a double here, while JsonDemoModel keeps IsFull and
        /// LineWidth as strings.
        /// </summary>
        public bool IsFill { get; set; }
        /// <summary>
        /// 标识是插入-还是修改属性
        /// </summary>
        public bool IsAgain { get; set; }

        /// <summary>
        /// 修改属性获取控件名称-图形
        /// </summary>
        public string StrControlName { get; set; }

        public double LineWidth { get; set; }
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
}
