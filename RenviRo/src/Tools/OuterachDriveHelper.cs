/*
 * Maps locally installed printer names to model names. It adds one entry for each printer whose
 * name matches a known name, keeping the order in which LocalPrinterHelper lists the printers.
 */
using System;
using System.Collections.Generic;

namespace RenviRo.Tools
{
    public class OuterachDriveHelper
    {
        /// <summary>
        /// 获取本机已安装打印机对应的型号名称
        /// </summary>
        /// <returns></returns>
        public List<string> GetOuterachDrive()
        {
            List<string> result = new List<string>();
            List<string> printers = LocalPrinterHelper.GetLocalPrinters();
            // A null printer list yields an empty list, not null.
            if (printers != null)
            {
                foreach (string item in printers)
                {
                    // Matching is exact and case-sensitive. A name matching none of the three adds
                    // nothing, and duplicate printer names add duplicate entries.
                    if (item.Equals("DP23 Label Printer"))
                    {
                        result.Add("QY-M3");
                    }
                    if (item.Equals("TSC TTP-245"))
                    {
                        result.Add("QY-M210");
                    }
                    if (item.Equals("D68 Label Printer"))
                    {
                        result.Add("QY-D68");
                    }
                }
            }
            return result;
        }
    }
}
