/*
 * Passes a serial-port print request to a new SerialPortPrintHelper on each call, with the
 * element, port name, label width, orientation and printer model unchanged.
 */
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
        /// 串口打印：标签按纸宽缩放后由 SerialPortPrintHelper.ComPrinter 发送(份数、镜像按 printerModel)
        /// </summary>
        public void ComPrinter(FrameworkElement framework, string comNumber, string lableWidth, bool isHorizontal, PrinterModel printerModel)
        {
            new SerialPortPrintHelper().ComPrinter(framework, comNumber, lableWidth, isHorizontal, printerModel);
        }
    }
}
