/*
 * Holds one app-version record as plain settable properties with no logic: version ids and text,
 * dates kept as strings, update and force flags, a checksum string, an int size and a download
 * address.
 */
namespace TorveRex
{
    public class AppInfoModel
    {
        public string AppVersionId { get; set; }
        public string NewVersion { get; set; }
        public string CreateDatetime { get; set; }

        public string AppId { get; set; }
        public string AppName { get; set; }
        public string Platform { get; set; }

        public string UpdateDatetime { get; set; }
        public int AppVersionStatus { get; set; }
        public string FirmwareVersion { get; set; }
        public bool IsUpdate { get; set; }
        public string UpdateLog { get; set; }
        public bool IsForce { get; set; }
        public string NewMd5 { get; set; }
        public int TargetSize { get; set; }
        public string Url { get; set; }
    }
}
