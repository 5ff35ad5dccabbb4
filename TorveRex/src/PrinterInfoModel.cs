/*
 * Holds the selected printer's name, number, index, port, serial and MAC strings, a heat-sensitive
 * flag, print settings, paper size and a cancel flag that defaults to false.
 */
namespace TorveRex
{
    public class PrinterInfoModel
    {
        public string  checkPrinterName { get; set; }
        public string checkPrinterNum { get; set; }
        public int checkPrinterIndex { get; set; }
        public string comNumber { get; set; }
        public string checkPrinterSN { get; set; }
        public string printerMac { get; set; }
        /// <summary>
        /// Direction, density, speed and spacing below are ints, while NewLableModel keeps the same
        /// settings as strings, so moving them between the two needs conversion.
        /// </summary>
        public bool supportHeatSensitive { get; set; }

        /// <summary>
        /// 方向(0正向-1反向)
        /// </summary>
        public int PrintDirection { get; set; }
        /// <summary>
        /// 浓度
        /// </summary>
        public int PrintDensity { get; set; }
        /// <summary>
        /// 速度
        /// </summary>
        public int PrintSpeed { get; set; }
        /// <summary>
        /// 间距
        /// </summary>
        public int PaperSpacing { get; set; }
        //画板mm宽
        public double PaperWidth { get; set; }

        public double PaperHeight { get; set; }


        public bool isCancel { get; set; }

    }
}
