using System.Collections.Generic;

namespace TorveRex
{
    /// <summary>
    /// HTML保存类
    /// </summary>
    public class ControlToJsonModel
    {
        /// <summary>
        /// 获取页面属性
        /// </summary>
        public JsonPageModel jsonPageModel { get; set; }
        /// <summary>
        /// 获取文本-图片-二维码-光感等属性
        /// </summary>
        public List<JsonDemoModel> jdmList { get; set; }
        /// <summary>
        /// 获取表格属性
        /// </summary>
        public List<JsonTableModel> jtList { get; set; }
    }
}
