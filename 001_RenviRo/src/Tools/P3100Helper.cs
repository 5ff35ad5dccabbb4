using System.Windows;
using TorveRex;

namespace RenviRo.Tools
{
    /// <summary>
    /// 非热敏打印机的串口打印
    /// </summary>
    public class P3100Helper
    {
        /// <summary>
        /// 串口打印：标签按纸宽缩放后由 SerialPortPrintHelper.ComPrinter 发送(份数、自动分页按 printerModel)
        /// </summary>
        /// <param name="scale">截图前已加在标签上的缩放比例</param>
        /// <param name="printRows">批量打印时的数据行</param>
        public void ComPrinter(FrameworkElement framework, string comNumber, string lableWidth, bool isHorizontal, PrinterModel printerModel, double scale, int printRows)
        {
            new SerialPortPrintHelper().ComPrinter(framework, comNumber, lableWidth, isHorizontal, printerModel);
        }
    }
}
