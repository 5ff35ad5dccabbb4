/*
 * Carries table values: grid size, line style and size, the shared size and rotation numbers,
 * paper settings, and control names with OldRows and OldCol counts that sit beside the isAgin
 * flag.
 */
namespace TorveRex
{
    /// <summary>
    /// 向编辑界面插入表格需要的参数
    /// </summary>
    public class InsertTableModel
    {
        /// <summary>
        /// 行数
        /// </summary>
        public int Rows { set; get; }
        /// <summary>
        /// 列数
        /// </summary>
        public int Col { set; get; }
        /// <summary>
        /// 线型
        /// </summary>
        public int LineStyle { set; get; }
        /// <summary>
        /// 线粗
        /// </summary>
        public double LineSize { set; get; }

        public double Hlength { set; get; }
        public double Vlength { set; get; }
        public double Wlength { set; get; }
        public double Elength { set; get; }
        public bool IsSaveSize { set; get; }

        public double Rotate { set; get; }

        //是否修改
        public bool isAgin { set; get; }
        //修改表格
        public string tabControlName { set; get; }
        public string ContentControlName { set; get; }
        /// <summary>
        /// OldRows and OldCol are separate from Rows and Col, so both pairs can be carried at once;
        /// all four default to 0.
        /// </summary>
        public int OldRows { set; get; }
        public int OldCol { set; get; }
        public string RichTextBoxName { set; get; }
        public double dBlank { set; get; }
        public double paperMargin { set; get; }
        public bool isHorizontal { set; get; }
    }
}
