/*
 * Bundles a control-to-column dictionary, a DataTable, a JSON string and a second dictionary for
 * results; every member starts as null.
 */
using System.Collections.Generic;
using System.Data;

namespace TorveRex
{
    public class BindingDataModel
    {
        //<控件名，列名>
      public Dictionary<string, string> controlDic { get; set; }
      public DataTable dtSource { get; set; }

      public string json { get; set; }
      /// <summary>
      /// 返回界面所需Dictionary&lt;控件名，数据&gt;
      /// </summary>
      public Dictionary<string, string> bindingDic { get; set; }
    }
}
