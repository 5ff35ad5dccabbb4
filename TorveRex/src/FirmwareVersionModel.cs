/*
 * Holds one firmware-version record with no logic. Unlike AppInfoModel, its status is a bool and
 * its checksum property is named Md5; dates stay strings and TargetSize an int.
 */
namespace TorveRex
{
    public class FirmwareVersionModel
    {
        public string FirmwareVersionId { get; set; }
        public string NewVersion { get; set; }
        public string CreateDatetime { get; set; }
        public string ProductId { get; set; }
        public string UpdateDatetime { get; set; }
        public bool Status { get; set; }

        public bool IsUpdate { get; set; }
        public string UpdateLog { get; set; }
        public bool IsForce { get; set; }
        public string Md5 { get; set; }
        public int TargetSize { get; set; }
        public string Url { get; set; }

        public string ProductName { get; set; }
    }
}
