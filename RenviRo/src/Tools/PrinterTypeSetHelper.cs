/*
 * Loads and saves the printer list as JSON. Reading takes any path, while writing always goes to
 * the global PrinterTypePath after creating its folder.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using TorveRex;

namespace RenviRo.Tools
{
    /// <summary>
    /// 本地缓存的打印机列表(Global.PrinterTypePath)
    /// </summary>
    public class PrinterTypeSetHelper
    {
        /// <summary>
        /// 读取打印机列表；文件不存在或为空时返回空列表
        /// </summary>
        public List<ProductModel> StreamReaderFile(string path)
        {
            string json = File.Exists(path) ? File.ReadAllText(path) : "";
            // Json.NET returns null for empty text, and that null becomes an empty list here.
            return JsonConvert.DeserializeObject<List<ProductModel>>(json) ?? new List<ProductModel>();
        }

        /// <summary>
        /// 写入打印机列表
        /// </summary>
        public void StreamWriterFile(List<ProductModel> lstModel)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Global.PrinterTypePath));
            // Replaces the whole file on each save.
            File.WriteAllText(Global.PrinterTypePath, JsonConvert.SerializeObject(lstModel));
        }
    }
}
