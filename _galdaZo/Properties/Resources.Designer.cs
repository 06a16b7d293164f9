namespace _galdaZo.Properties {

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("_galdaZo.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap _galdaZo_Checkbox_checked {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("_galdaZo_Checkbox_checked"))); }
        }

        internal static global::System.Drawing.Bitmap _galdaZo_Checkbox_unchecked {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("_galdaZo_Checkbox_unchecked"))); }
        }

        internal static global::System.Drawing.Bitmap _galdaZo_CloseButton_hover {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("_galdaZo_CloseButton_hover"))); }
        }

        internal static global::System.Drawing.Bitmap _galdaZo_CloseButton_std {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("_galdaZo_CloseButton_std"))); }
        }

        internal static global::System.Drawing.Bitmap _galdaZo_Panel_Background {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("_galdaZo_Panel_Background"))); }
        }
    }
}
