/*
 * Carries sequence text values: control name, a set flag, source and goal text with a goal
 * location, self-growth settings, a DataTable source, and size and rotation numbers.
 */
using System.Data;

namespace TorveRex
{
    public class SequenceTextModel
    {
        public string ControlName { get; set; }
        public bool IsSet { get; set; }
        public string SourceText { get; set; }
        public string GoalText { get; set; }
        public int GoalTextLocation { get; set; }

        /// <summary>
        /// 0不变大 1变大
        /// </summary>
        public int SelfGrowth { get; set; }
        /// <summary>
        /// 一维码数字位数
        /// </summary>
        public int SelfGrowthCount { get; set; }
        /// <summary>
        /// DtSource holds the given DataTable reference and starts as null.
        /// </summary>
        public DataTable DtSource { get; set; }

        public double Hlength { get; set; }
        public double Vlength { get; set; }
        public double Wlength { get; set; }
        public double Elength { get; set; }
        public bool IsSaveSize { get; set; }

        public double Rotate { get; set; }
    }
}
