namespace BriteZa.VirtualLCD.Properties {

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>Where a panel was last dropped; 0,0 means never placed.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0,0")]
        public global::System.Windows.Point Position {
            get { return ((global::System.Windows.Point)(this["Position"])); }
            set { this["Position"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int SP3_ZoomInFrames {
            get { return ((int)(this["SP3_ZoomInFrames"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int SP3_ZoomOutFrames {
            get { return ((int)(this["SP3_ZoomOutFrames"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int SP3_ButtonPressFrames {
            get { return ((int)(this["SP3_ButtonPressFrames"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int SP3_ButtonReleaseFrames {
            get { return ((int)(this["SP3_ButtonReleaseFrames"])); }
        }
    }
}
