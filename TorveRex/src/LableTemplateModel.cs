/*
 * Holds one label template entry: id, name, path, parent id, an int level and a spec string.
 */
namespace TorveRex
{
    public class LableTemplateModel
    {
        public string LableId { get; set; }
        public string LableName { get; set; }
        public string Path { get; set; }
        public string ParentId { get; set; }
        public int Level { get; set; }
        public string LableSpec { get; set; }
    }
}
