/*
 * Forms a tree of menu nodes, each with icons, names, ids, a parent id, a type, a sort id and an
 * expanded flag.
 */
using System.Collections.Generic;

namespace TorveRex
{
    /// <summary>
    /// 实验室菜单
    /// </summary>
    public class TreeViewModel
    {
        public string Icon { get; set; }
        public string EditIcon { get; set; }
        public string DisplayName { get; set; }
        public string  Name { get; set; }
        public string Demo_id { get; set; }
        public string node_id { get; set; }
        public string parentId { get; set; }
        public bool IsExpanded { get; set; }
        public string Demo_Type { get; set; }
        public string Sort_id { get; set; }
        public List<TreeViewModel> Children { get; set; }
        /// <summary>
        /// Every new node gets an empty Children list, so code can add to it without a null check
        /// unless a caller later assigns null.
        /// </summary>
        public TreeViewModel()
        {
            Children = new List<TreeViewModel>();
        }
    }
}
