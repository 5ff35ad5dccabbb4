/*
 * Exposes two read-only application-scoped string settings, the service base address and the
 * template upload address, through one shared synchronized instance. Each value is read from the
 * application's configuration file, and the attribute default is used when the file has none.
 */
using System.Configuration;

namespace RenviRo.Properties
{
    /// <summary>
    /// 程序设置(App.config 的 applicationSettings)：标签云服务的地址
    /// </summary>
    public sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Wrapped by Synchronized so that the one shared instance can be read from several
        /// threads; callers reach it through Default.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// 标签云服务的基地址
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("https://api.labelcloud.example")]
        public string ServiceUrl
        {
            get
            {
                return ((string)(this["ServiceUrl"]));
            }
        }

        /// <summary>
        /// 模板上传地址
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("https://api.labelstore.example//material/v1/uploadTemplate")]
        public string UploadUrl
        {
            get
            {
                return ((string)(this["UploadUrl"]));
            }
        }
    }
}
