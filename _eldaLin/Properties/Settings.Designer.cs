namespace _eldaLin.Properties {

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("NextToInputCursor")]
        public string InitialPosition {
            get { return ((string)(this["InitialPosition"])); }
            set { this["InitialPosition"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0,0")]
        public global::System.Windows.Point Position {
            get { return ((global::System.Windows.Point)(this["Position"])); }
            set { this["Position"] = value; }
        }

        /// <summary>Width and height of the pad; the default is the design size.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("200,260")]
        public global::System.Windows.Point Size {
            get { return ((global::System.Windows.Point)(this["Size"])); }
            set { this["Size"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoHide {
            get { return ((bool)(this["AutoHide"])); }
            set { this["AutoHide"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MoveMouseOntoWindow {
            get { return ((bool)(this["MoveMouseOntoWindow"])); }
            set { this["MoveMouseOntoWindow"] = value; }
        }
    }
}
