/*
 * Holds two lists of ints, each starting with one element, 4 and 0. Each getter returns the stored
 * list itself, so callers that add to it change this instance's list; each setter swaps in the
 * given list, null included.
 */
using System.Collections.Generic;

namespace TorveRex
{
    public class PrinterP3100
    {
        private List<int> _PrinterOption = new List<int> { 4 };
        private List<int> _PrinterOutput = new List<int> { 0 };
        /// <summary>
        /// 打印宽度
        /// </summary>
        public List<int> PrinterOption
        {
            get
            {
                return _PrinterOption;
            }
            set
            {
                _PrinterOption = value;
            }
        }

        /// <summary>
        /// 纸张方向
        /// </summary>
        public List<int> PrinterOutput
        {
            get
            {
                return _PrinterOutput;
            }
            set
            {
                _PrinterOutput = value;
            }
        }
    }
}
