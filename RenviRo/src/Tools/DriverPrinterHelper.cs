/*
 * Prints labels through installed Windows printer drivers. Each subclass is bound to a fixed queue
 * name. The shared Print turns the label grid into a bitmap on a white background, rotates it and
 * repeats it per copy. It then sends the pages with a PrintDocument whose paper is sized to the
 * label. GetCheckOnline asks the local print spooler for the queue's state. Paper size and
 * direction come from the global printer info model.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Printing;
using System.Windows.Controls;
using TorveRex;

namespace RenviRo.Tools
{
    /// <summary>
    /// 通过Windows驱动打印的打印机(QY-M3、QY-D68、QY-M210)
    /// </summary>
    public class DriverPrinterHelper
    {
        /// <summary>
        /// Windows中安装的打印机名称
        /// </summary>
        public string DriverName { get; private set; }

        /// <summary>
        /// Protected: only subclasses create instances, each with its own queue name.
        /// </summary>
        protected DriverPrinterHelper(string driverName)
        {
            DriverName = driverName;
        }

        /// <summary>
        /// 打印机是否可以打印(未脱机、无错误、未暂停)；未安装时为 false
        /// </summary>
        public bool GetCheckOnline()
        {
            try
            {
                // Any failure, such as no queue with this name, lands in the catch and reads as
                // not printable.
                PrintQueue queue = new LocalPrintServer().GetPrintQueue(DriverName);
                queue.Refresh();
                return !queue.IsOffline && !queue.IsNotAvailable && !queue.IsInError && !queue.IsPaused;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 标签按 scale 倍截图后送打印机：纸张为标签自身尺寸(宽 PaperWidth × 高 PaperHeight，毫米；打印方向 1、2 转了 90° 时宽高互换)、纵向、无边距
        /// </summary>
        protected void Print(Grid printGrid, PrinterModel printerModel, double scale)
        {
            Bitmap label = ControlToImageConverter.CreateNotRanderElementScreenshot(printGrid, true, scale);
            Queue<Bitmap> pages = new Queue<Bitmap>(GetPages(label, printerModel, Global.printerInfoModel.PrintDirection));
            PrintDocument document = new PrintDocument();
            document.PrinterSettings.PrinterName = DriverName;
            document.DefaultPageSettings.Landscape = false;
            // Directions 1 and 2 are quarter turns, so the page takes the label's height as its
            // width. Example: a 40×30 mm label at direction 1 gets a 30×40 mm page, and 30 mm /
            // 0.254 rounds to 118 hundredths of an inch.
            bool turned = Global.printerInfoModel.PrintDirection == 1 || Global.printerInfoModel.PrintDirection == 2;
            double pageWidth = turned ? Global.printerInfoModel.PaperHeight : Global.printerInfoModel.PaperWidth;
            double pageHeight = turned ? Global.printerInfoModel.PaperWidth : Global.printerInfoModel.PaperHeight;
            // 纸张尺寸以百分之一英寸计
            document.DefaultPageSettings.PaperSize = new PaperSize("Label", (int)Math.Round(pageWidth / 0.254), (int)Math.Round(pageHeight / 0.254));
            document.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
            // Each page event draws the next queued bitmap stretched over the whole page and asks
            // for another page while any remain. The queue must hold at least one bitmap, because
            // Dequeue on an empty queue throws.
            document.PrintPage += (sender, e) =>
            {
                e.Graphics.DrawImage(pages.Dequeue(), e.PageBounds);
                e.HasMorePages = pages.Count > 0;
            };
            document.Print();
        }

        /// <summary>
        /// 标签图片按打印方向旋转(同串口打印：1 转270°，2 转90°，3 转180°)；自动出纸时一页(份数由批量打印重复)，否则每份一页
        /// </summary>
        public static List<Bitmap> GetPages(Bitmap label, PrinterModel printerModel, int printDirection)
        {
            // Cloned so that rotating leaves the caller's bitmap untouched.
            Bitmap page = (Bitmap)label.Clone();
            if (printDirection == 1)
            {
                page.RotateFlip(RotateFlipType.Rotate270FlipNone);
            }
            else if (printDirection == 2)
            {
                page.RotateFlip(RotateFlipType.Rotate90FlipNone);
            }
            else if (printDirection == 3)
            {
                page.RotateFlip(RotateFlipType.Rotate180FlipNone);
            }
            List<Bitmap> pages = new List<Bitmap>();
            // Every entry is the same Bitmap instance, not a copy. Example: AutoPage false with
            // CopyNumber 3 gives three pages; AutoPage true gives one page.
            for (int i = 0; i < (printerModel.AutoPage ? 1 : printerModel.CopyNumber); i++)
            {
                pages.Add(page);
            }
            return pages;
        }
    }

    /// <summary>
    /// Bound to the queue "DP23 Label Printer"; printing uses the shared Print unchanged.
    /// </summary>
    public class M3Helper : DriverPrinterHelper
    {
        public M3Helper() : base("DP23 Label Printer")
        {
        }

        /// <summary>
        /// 已安装M3打印机时返回 "QY-M3"，否则为空
        /// </summary>
        public string CheckM3()
        {
            return new OuterachDriveHelper().GetOuterachDrive().Contains("QY-M3") ? "QY-M3" : "";
        }

        public void PrintByM3(Grid printGrid, PrinterModel printerModel, double scale)
        {
            Print(printGrid, printerModel, scale);
        }
    }

    public class D68Helper : DriverPrinterHelper
    {
        public D68Helper() : base("D68 Label Printer")
        {
        }

        public void PrintByD68(Grid printGrid, PrinterModel printerModel, double scale)
        {
            Print(printGrid, printerModel, scale);
        }
    }

    public class M210Helper : DriverPrinterHelper
    {
        public M210Helper() : base("TSC TTP-245")
        {
        }

        public void PrintByM210(Grid printGrid, PrinterModel printerModel, double scale)
        {
            Print(printGrid, printerModel, scale);
        }
    }
}
