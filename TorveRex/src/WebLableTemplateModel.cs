/*
 * Holds one web label template record: id, name, status, thumbnail and full addresses, group id
 * and type as strings, and width and height as doubles.
 */
namespace TorveRex
{
    public class WebLableTemplateModel
    {
        public string MaterialId { get; set; }
        public string MaterialName { get; set; }
        public string MaterialStatus { get; set; }
        public string MaterialThumbUrl { get; set; }
        public string MaterialUrl { get; set; }
        public string MaterialGroupId { get; set; }
        public string MaterialType { get; set; }
        public double MaterialWidth { get; set; }
        public double MaterialHeight { get; set; }
    }
}
