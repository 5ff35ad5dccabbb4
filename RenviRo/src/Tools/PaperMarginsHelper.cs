/*
 * Turns a label-width string and a pitch into a paper margin in pixels. The width selects a byte
 * count, the count times the pitch is subtracted from the numeric width, and half the remainder
 * goes through DPI.GetMmToPx.
 */
using System;
using System.Linq;

namespace RenviRo.Tools
{
    /// <summary>
    /// 对得到的数据进行处理
    /// </summary>
    public class PaperMarginsHelper
    {
        /// <summary>
        /// 根据标签宽度（12mm、9mm、6mm、3.5mm）获取byte的值
        /// </summary>
        /// <param name="lableWidth"></param>
        /// <returns></returns>
        public int GetByteLength(string lableWidth)
        {
            int getByteLength = 0;
            // The checks run in order with Contains, so the first match wins. A string matching
            // none of them yields 0, which GetPaperMargin treats as an unknown width.
            if (lableWidth.Contains("12mm"))
            {
                getByteLength = 64;
            }
            else if (lableWidth.Contains("9mm"))
            {
                getByteLength = 48;
            }
            else if (lableWidth.Contains("6mm"))
            {
                getByteLength = 32;
            }
            else if (lableWidth.Contains("3.5mm"))
            {
                getByteLength = 24;
            }
            return getByteLength;
        }

        /// <summary>
        ///  根据当前纸张宽度计算打印机的像素长度
        /// </summary>
        /// <param name="lableWidth"></param>
        /// <returns></returns>
        public int GetPrinterPXLength(double lableWidth)
        {
            int pxLength = 0;
            // Any other printer name gives 0. For example, a width of 50 gives (50 - 10) / 0.125 =
            // 320.
            if (Global.printerInfoModel.checkPrinterName.Equals("QY-M110"))
            {
                pxLength = Convert.ToInt32((lableWidth - 10) / 0.125);
            }
            return pxLength;
        }

        /// <summary>
        ///  根据标签宽度与步长计算纸张边距（像素）
        /// </summary>
        /// <param name="lableWidth"></param>
        /// <param name="pitch"></param>
        /// <returns></returns>
        public double GetPaperMargin(string lableWidth, double pitch)
        {
            // This value stays 1 and is returned unconverted when the width is null or blank.
            double getPixelOffset = 1;
            if (!string.IsNullOrWhiteSpace(lableWidth))
            {
                DPI dpiConvert = new DPI();

                //进行第一次转换
                int pLength = GetByteLength(lableWidth);
                if (pLength > 0)
                {
                    //进行第二次转换
                    double labLength = pitch * pLength;

                    //进行第三次转换
                    string paperWidth = lableWidth.Split('m')[0];
                    double value = double.Parse(paperWidth);
                    double printerPaperMargin = (value - labLength) / 2;
                    getPixelOffset = dpiConvert.GetMmToPx(printerPaperMargin);
                }
                else
                {
                    // An unrecognised width falls back to a fixed margin of 2 before conversion.
                    return getPixelOffset = dpiConvert.GetMmToPx(2);
                }
            }
            return getPixelOffset;
        }
    }
}
