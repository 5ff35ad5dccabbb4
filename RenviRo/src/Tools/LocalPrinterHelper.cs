/*
 * Copies the names of the printers installed on this machine into a new list, in the order the
 * system enumerates them. The list is empty when none are installed.
 */
using System.Collections.Generic;
using System.Drawing.Printing;

namespace RenviRo.Tools
{
    /// <summary>
    /// 本机已安装的打印机
    /// </summary>
    public static class LocalPrinterHelper
    {
        public static List<string> GetLocalPrinters()
        {
            List<string> printers = new List<string>();
            foreach (string name in PrinterSettings.InstalledPrinters)
            {
                printers.Add(name);
            }
            return printers;
        }
    }
}
