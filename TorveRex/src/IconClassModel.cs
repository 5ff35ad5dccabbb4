/*
 * Holds one material record together with its group's id, name, type, number, level and parent id.
 */
namespace TorveRex
{
    public class IconClassModel
    {
        /// <summary>
        /// These six fields only back the matching public properties, which read and write them
        /// directly, so they act the same as the auto-properties below; level defaults to 0 and the
        /// strings to null.
        /// </summary>
        private string materialGroupId;
        private string materialGroupName;
        private string materialType;
        private string materialGroupNum;
        private int level;
        private string parentId;

        public string materialId { get; set; }
        public string materialName { get; set; }
        public string materialStatus { get; set; }
        public string materialUrl { get; set; }
        public string MaterialGroupId { get => materialGroupId; set => materialGroupId = value; }
        public string MaterialGroupName { get => materialGroupName; set => materialGroupName = value; }
        public string MaterialType { get => materialType; set => materialType = value; }
        public string MaterialGroupNum { get => materialGroupNum; set => materialGroupNum = value; }
        public int Level { get => level; set => level = value; }
        public string ParentId { get => parentId; set => parentId = value; }
    }
}
