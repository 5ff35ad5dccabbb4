namespace TorveRex
{
    /// <summary>
    /// 单元格尺寸
    /// </summary>
    public class SetTableCellSizeModel
    {
        /// <summary>
        /// «1:表格宽度调整 «2:表格高度调整
        /// </summary>
        public string  SetCellType { get; set; }
        /// <summary>
        /// 单元格尺寸
        /// </summary>
        public double CellSize { get; set; }
        /// <summary>
        /// 表格控件名称
        /// </summary>
        public string RichTextBoxName { get; set; }
    }
}
