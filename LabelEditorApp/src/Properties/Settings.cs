using System.Configuration;

namespace LabelEditorApp.Properties
{
    /// <summary>
    /// The program's user settings, kept per user (user.config) by Save.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The culture name of the UI language (zh-CN, zh-TW, en-US or ru-RU), read at start.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("zh-CN")]
        public string Language
        {
            get { return (string)this["Language"]; }
            set { this["Language"] = value; }
        }
    }
}
