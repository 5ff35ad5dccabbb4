/*
 * Wraps a list of icon models as Items for binding; the list passed in is kept, not copied.
 */
using System.Collections.Generic;
using TorveRex;

namespace RenviRo
{
    /// <summary>
    /// 插入图标窗口的图标列表
    /// </summary>
    public class MainViewModel
    {
        public MainViewModel(List<IconClassModel> items)
        {
            Items = items;
        }

        public List<IconClassModel> Items { get; private set; }
    }
}
