/*
 * Turns one applet entry read from XML into what is needed to draw and launch it: label, tooltip,
 * three icon paths, a command, its arguments and a working directory. The constructor resolves the
 * command in stages, and each later stage overrides or prefixes what earlier ones produced: plain
 * Command and Arguments, then a locale-specific command, then an OpenURL, then registry path
 * prefixes. A registry lookup that throws is swallowed, so the values from the earlier stages
 * stay. Position and Enabled come from the settings list, not from the applet XML.
 */
using System;
using Microsoft.Win32;
using System.Threading;
using System.IO;


namespace _galdaZo
{
    public class Applet
    {
        /// <summary>
        /// appletFileName is kept exactly as listed in the settings, because ControlXml.Save writes
        /// it back as the applet's Name entry.
        /// </summary>
        public Applet(AppletXml appletXml, String appletFileName, Int32 yourPosition, String _galdaZoDir, Boolean enabled)
        {
            AppletFileName = appletFileName;

            Label = appletXml.Label;
            // Icon names are relative to _galdaZoDir, which must end with a separator.
            IconFileName = _galdaZoDir + appletXml.IconFileName;
            IconSelectedFileName = _galdaZoDir + appletXml.IconSelectedFileName;
            IconPressedFileName = _galdaZoDir + appletXml.IconPressedFileName;
            ToolTip = appletXml.ToolTip;
            Position = yourPosition;
            Enabled = enabled;
            // This is the default working directory; the locale and registry stages below can
            // replace it.
            WorkingDirectory = _galdaZoDir;

            if (appletXml.Command != null)
            {
                Command = appletXml.Command;
            }

            if (appletXml.Arguments != null)
            {
                Arguments = appletXml.Arguments;
            }

            if (appletXml.LocaleSpecificCommand != null)
            {
                // Applet in culture-specific dravaNo console directory
                WorkingDirectory = GetLocaleDir();
                Command = WorkingDirectory + appletXml.LocaleSpecificCommand;
            }

            if (appletXml.OpenURL != null)
            {
                // An OpenURL replaces whatever command the stages above set, including a
                // locale-specific one.
                Command = appletXml.OpenURL;
            }

            // Use a registry value to find the path to the applet
            if (appletXml.PathReg == true)
            {
                try
                {
                    // Registry.GetValue returns null when the key is missing, so ToString throws
                    // and the catch keeps the earlier Command and WorkingDirectory. If the key
                    // exists but the value does not, the "" default is used and the prefix is
                    // empty. If Command is still null here, the result is just the registry path.
                    PathReg = Microsoft.Win32.Registry.GetValue(appletXml.PathRegKey, appletXml.PathRegValue, "").ToString();
                    WorkingDirectory = PathReg;
                    Command = PathReg + Command;
                }
                catch (Exception)
                {

                }
            }

            // Use a registry value to precede the command parameters
            if (appletXml.ArgPrefixPathReg == true)
            {
                try
                {
                    // This local PathReg hides the property, so the prefix is not stored in
                    // PathReg. With Arguments null the result is only the prefix; for example,
                    // prefix "C:\Tools\" and arguments "cfg.txt" give "C:\Tools\cfg.txt".
                    String PathReg = Microsoft.Win32.Registry.GetValue(appletXml.ArgPrefixPathRegKey, appletXml.ArgPrefixPathRegValue, "").ToString();
                    Arguments = PathReg + Arguments;
                }
                catch (Exception)
                {

                }
            }

            // Use the value in an entry under HKLM to find the path to the applet
            if (appletXml.HKLMSPathReg == true)
            {
                try
                {
                    String HKLM_range_prefix = "HKEY_LOCAL_MACHINE\\SOFTWARE\\";
                    // Try the non-Wow6432Node registry location first 
                    PathReg = Microsoft.Win32.Registry.GetValue(HKLM_range_prefix + appletXml.HKLMSPathRegKey, appletXml.HKLMSPathRegValue, "").ToString();
                    WorkingDirectory = PathReg;
                    Command = PathReg + Command;
                }
                catch (Exception)
                {
                    try
                    {
                        // We didn't find it, so try the registry location under Wow6432Node
                        String Wow6432_range_prefix = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\";
                        PathReg = Microsoft.Win32.Registry.GetValue(Wow6432_range_prefix + appletXml.HKLMSPathRegKey, appletXml.HKLMSPathRegValue, "").ToString();
                        WorkingDirectory = PathReg;
                        Command = PathReg + Command;
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            // Use the value in a value under HKLM to precede the command parameters
            if (appletXml.HKLMSArgPrefixPathReg == true)
            {
                try
                {
                    // Try the first, non-Wow6432Node entry
                    String HKLM_range_prefix = "HKEY_LOCAL_MACHINE\\SOFTWARE\\";
                    // This is the same two-step lookup as the command path above, but only
                    // Arguments is prefixed and the PathReg property is left unchanged.
                    String PathReg = Microsoft.Win32.Registry.GetValue(HKLM_range_prefix + appletXml.HKLMSArgPrefixPathRegKey, appletXml.HKLMSArgPrefixPathRegValue, "").ToString();
                    Arguments = PathReg + Arguments;
                }
                catch (Exception)
                {
                    try
                    {
                        // We didn't find it, so try the second, Wow6432Node entry
                        String Wow6432_range_prefix = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\";
                        String PathReg = Microsoft.Win32.Registry.GetValue(Wow6432_range_prefix + appletXml.HKLMSArgPrefixPathRegKey, appletXml.HKLMSArgPrefixPathRegValue, "").ToString();
                        Arguments = PathReg + Arguments;
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Returns a culture subdirectory of the dravaNo home directory, with a trailing separator.
        /// For example, with UI culture "de-DE" the result is "&lt;home&gt;\de-DE\" if that folder
        /// exists; otherwise it is "&lt;home&gt;\en-US\", which is returned without checking that
        /// it exists.
        /// </summary>
        private String GetLocaleDir()
        {
            String _galdaZoDir = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\dravaNo\\3DxWare", "Home Directory", "").ToString();

            String culture = Thread.CurrentThread.CurrentUICulture.ToString();
            if (Directory.Exists(Path.Combine(_galdaZoDir, culture)))
                return Path.Combine(_galdaZoDir, culture) + Path.DirectorySeparatorChar;
            else
                return Path.Combine(_galdaZoDir, "en-US") + Path.DirectorySeparatorChar;
        }

        public String AppletFileName
        {
            get { return appletFileName; }
            set { appletFileName = value; }
        }

        public Int32 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Boolean Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public String Label
        {
            get { return label; }
            set { label = value; }
        }

        public String IconFileName
        {
            get { return iconFileName; }
            set { iconFileName = value; }
        }

        public String IconSelectedFileName
        {
            get { return iconSelectedFileName; }
            set { iconSelectedFileName = value; }
        }

        public String IconPressedFileName
        {
            get { return iconPressedFileName; }
            set { iconPressedFileName = value; }
        }

        public String ToolTip
        {
            get { return toolTip; }
            set { toolTip = value; }
        }

        /// <summary>
        /// Command stays null when no stage above supplies one, and the button then does not launch
        /// anything on click.
        /// </summary>
        public String Command
        {
            get { return command; }
            set { command = value; }
        }

        public String Arguments
        {
            get { return arguments; }
            set { arguments = value; }
        }

        /// <summary>
        /// Holds the last registry path that was prefixed to Command, or null if no such lookup
        /// succeeded.
        /// </summary>
        public String PathReg
        {
            get { return pathReg; }
            set { pathReg = value; }
        }

        public String WorkingDirectory
        {
            get { return workingDirectory; }
            set { workingDirectory = value; }
        }

        /// <summary>
        /// The applet's XML file name as listed in the settings, without the directory prefix.
        /// </summary>
        private String appletFileName;
        private Int32 position;
        private Boolean enabled;

        private String label;
        private String iconFileName;
        private String iconSelectedFileName;
        private String iconPressedFileName;
        private String toolTip;
        private String command;
        private String arguments;
        private String pathReg;
        private String workingDirectory;
    }
}
