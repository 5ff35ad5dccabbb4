/*
 * Carries print job options: printer name and output, copies, page and label sizes, margins,
 * orientation, range and image strings, batch row settings, and cut, chain and mirror flags. No
 * member has logic.
 */
using System;

namespace TorveRex
{
    public class PrinterModel
    {
        public String PrinterName { get; set; }
        public String OutputType { get; set; }
        public String Option { get; set; }
        public int CopyNumber { get; set; }
        public string PageSize { get; set; }
        public double LableLength { get; set; }
        public bool IsAutoLenth { get; set; }
        public int PageMargins { get; set; }
        public bool LabelHorizontal { get; set; }

        public string PrinterRange { get; set; }
        public string ImageLight { get; set; }
        public string ImageTrans { get; set; }
        public bool IsBulkPrint { get; set; }
        public int RowsCount { get; set; }
        public bool AutoPage { get; set; }
        /// <summary>
        /// PrinterStarRow and PrinterEndRow both default to 0 and are stored as given; nothing here
        /// checks their order against each other or against RowsCount.
        /// </summary>
        public int PrinterStarRow { get; set; }
        public int PrinterEndRow { get; set; }

        public bool isMirrir { get; set; }
        public bool isHalfCut { get; set; }

        public bool isChainPrint { get; set; }
        /// <summary>
        /// 自动切割
        /// </summary>
        public bool isAutoCut { get; set; }
        /// <summary>
        /// 不切割打印
        /// </summary>
        public bool isNonCutPrint { get; set; } 
    }
}
