namespace NotificationServer_Local.Properties {

    /// <summary>The culture the program's texts are looked up for.</summary>
    internal class Resources {

        internal static global::System.Globalization.CultureInfo Culture { get; set; }
    }
}
