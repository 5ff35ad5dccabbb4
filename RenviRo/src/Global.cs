/*
 * Holds public static fields, written directly without locking: the label path from the start
 * arguments, edit and cancel flags, print scaling, the selected printer, and index-to-name tables
 * for barcode and QR code types. PrinterTypePath is fixed relative to the program folder when the
 * class is first used. A new type must be added to both the dictionary and the matching window's
 * list, since keys are list positions.
 */
using System;
using System.Collections.Generic;
using TorveRex;

namespace RenviRo
{
    /// <summary>
    /// 全局状态
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// 启动参数中的标签文件路径
        /// </summary>
        public static string lblFilePath = "";
        /// <summary>
        /// 当前标签是否已编辑
        /// </summary>
        public static bool isEdit = false;
        /// <summary>
        /// 打印是否被取消(开盖、取消回复)
        /// </summary>
        public static bool isCancel = false;
        public static bool isFirstLoad = false;
        /// <summary>
        /// 打印缩放比例
        /// </summary>
        public static double MatrixTransform = 1.0;
        public static double FontSizeScale = 1.0;
        /// <summary>
        /// 标签背景图片路径
        /// </summary>
        public static string backGridImagePath = "";
        /// <summary>
        /// 本地打印机类型文件
        /// </summary>
        public static string PrinterTypePath = AppDomain.CurrentDomain.BaseDirectory + "OtherTools\\PrinterType.txt";
        /// <summary>
        /// 当前选择的打印机
        /// </summary>
        public static PrinterInfoModel printerInfoModel = new PrinterInfoModel();
        /// <summary>
        /// 条码类型(与条码窗口一致)
        /// </summary>
        public static Dictionary<int, string> barCodeTypeDic = new Dictionary<int, string>() { { 0, "EAN-8" }, { 1, "EAN-13" }, { 2, "CODE39" }, { 3, "CODE128" }, { 4, "UPC-A" }, { 5, "UPC-E" }, { 6, "CODABAR" }, { 7, "ITF" } };
        /// <summary>
        /// 二维码类型(与二维码窗口一致)
        /// </summary>
        public static Dictionary<int, string> qRcodeTypeDic = new Dictionary<int, string>() { { 0, "QR CODE" }, { 1, "Data Matrix" }, { 2, "AztecCode" } };
    }
}
