/*
 * Holds one product record with camelCase property names: icon address, id, name, number, status
 * and dates as strings, plus PC, mobile and heat-sensitive support flags.
 */
namespace TorveRex
{
    public class ProductModel
    {
        public string productIconUrl { get; set; }
        public bool supportPc { get; set; }
        public bool supportMobile { get; set; }
        public string productId { get; set; }
        public string productName { get; set; }
        public string productNum { get; set; }
        public string productStatus { get; set; }
        public string createDatetime { get; set; }
        public string updateDatetime { get; set; }
        public bool supportHeatSensitive { get; set; }
     
    }
}
