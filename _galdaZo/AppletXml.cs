/*
 * Loads one applet definition file, finds the element named for the current UI culture, falling
 * back to en-US, and copies the text of its children into properties: display strings, optional
 * command pieces, and four registry lookups each held as an on flag with a key and value name.
 * Applet's constructor reads these properties to build the launch command, arguments and working
 * directory, and ControlXml builds one AppletXml per applet listed in galdaZo.xml. All work
 * happens in the constructor, and every failure is shown in a message box instead of being thrown,
 * so callers always get an object, possibly with properties left null or false.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using System.IO;

namespace _galdaZo
{
    /// <summary>
    /// Parses one applet definition file. All settings come from the element named for the current
    /// UI culture, or from en-US when there is none.
    /// </summary>
    public class AppletXml : BaseXml
    {
        /// <summary>
        /// fileName must be a full path; ControlXml passes the per-machine galdaZo directory joined
        /// with the applet's Name.
        /// </summary>
        public AppletXml(String fileName)
        {
            try
            {
                // xmlDocument and namespaceManager are inherited from BaseXml. A missing file
                // lands in the FileNotFoundException catch, while malformed XML throws
                // XmlException and lands in the general catch.
                xmlDocument.Load(fileName);
                // "//" searches the whole document, so the first element with the culture's name
                // in document order is used, wherever it sits.
                XmlNode selectedNode = xmlDocument.DocumentElement.SelectSingleNode("//" + System.Threading.Thread.CurrentThread.CurrentUICulture.ToString(), namespaceManager);
                // Culture names match exactly, so "fr-CA" goes straight to en-US without trying
                // "fr-FR". If en-US is also absent, selectedNode stays null and the next lookup
                // throws NullReferenceException before any property is set.
                if (selectedNode == null)
                    selectedNode = xmlDocument.DocumentElement.SelectSingleNode("//en-US", namespaceManager);

                // These paths are relative, so only direct children of the culture element match,
                // and an absent child gives null instead of throwing.
                XmlNode label = selectedNode.SelectSingleNode("Label", namespaceManager);
                XmlNode iconFileName = selectedNode.SelectSingleNode("Icon", namespaceManager);
                XmlNode iconSelectedFileName = selectedNode.SelectSingleNode("IconSelected", namespaceManager);
                XmlNode iconPressedFileName = selectedNode.SelectSingleNode("IconPressed", namespaceManager);
                XmlNode toolTip = selectedNode.SelectSingleNode("ToolTip", namespaceManager);
                // Command, LocaleSpecificCommand and OpenURL may all be present; Applet applies
                // them in that order, so the last one present sets the base command.
                XmlNode command = selectedNode.SelectSingleNode("Command", namespaceManager);
                XmlNode localeSpecificCommand = selectedNode.SelectSingleNode("LocaleSpecificCommand", namespaceManager);
                XmlNode openURL = selectedNode.SelectSingleNode("OpenURL", namespaceManager);
                XmlNode arguments = selectedNode.SelectSingleNode("Arguments", namespaceManager);
                // Only the presence of these four elements is read here; their Key and Value
                // children are read below.
                XmlNode pathReg = selectedNode.SelectSingleNode("PathReg", namespaceManager);
                XmlNode argPrefixPathReg = selectedNode.SelectSingleNode("ArgPrefixPathReg", namespaceManager);
                XmlNode hklmsPathRegNode = selectedNode.SelectSingleNode("HKLMSPathReg", namespaceManager);
                XmlNode hklmsArgPrefixPathRegNode = selectedNode.SelectSingleNode("HKLMSArgPrefixPathReg", namespaceManager);

                // Label, Icon, IconSelected, IconPressed and ToolTip are required. A missing one
                // throws here and leaves every later property unset.
                Label = label.InnerText;
                // InnerText of an empty element is "", not null, so an empty Icon still passes
                // this step and Applet gets just the directory as the icon path.
                IconFileName = iconFileName.InnerText;
                IconSelectedFileName = iconSelectedFileName.InnerText;
                IconPressedFileName = iconPressedFileName.InnerText;
                ToolTip = toolTip.InnerText;
                // The remaining elements are optional and stay null when absent. Applet treats
                // null as "not given".
                if (command != null)
                {
                    // Taken as written; Applet may prepend a registry path to it with no
                    // separator.
                    Command = command.InnerText;
                }

                if (localeSpecificCommand != null)
                {
                    // Applet joins this to the culture subfolder of the home directory and uses
                    // that folder as the working directory.
                    LocaleSpecificCommand = localeSpecificCommand.InnerText;
                }

                if (openURL != null)
                {
                    // Applet uses this in place of any command, and the button hands it to
                    // Process.Start as the file name.
                    OpenURL = openURL.InnerText;
                }

                if (arguments != null)
                {
                    // Applet may prepend registry values to this; when both prefix options are on,
                    // the HKLM one ends up first.
                    Arguments = arguments.InnerText;
                }

                // The element's presence alone turns the option on, even without Key or Value. Key
                // must be a full registry path starting with its root hive, as Registry.GetValue
                // requires.
                if (pathReg != null)
                {
                    PathReg = true; 
                    XmlNode keyNode = pathReg.SelectSingleNode("Key", namespaceManager);
                    XmlNode valueNode = pathReg.SelectSingleNode("Value", namespaceManager);
                    if (keyNode != null)
                    {
                        // An absent Key leaves PathRegKey null, so Applet's registry read fails
                        // inside its try block and Command is left as written.
                        PathRegKey = keyNode.InnerText;
                    }

                    if (valueNode != null)
                    {
                        // An absent Value leaves PathRegValue null, and Registry.GetValue then
                        // reads the key's default (unnamed) value.
                        PathRegValue = valueNode.InnerText;
                    }
                }

                // Same layout as PathReg. The value read here is prepended to the arguments
                // instead of the command.
                if (argPrefixPathReg != null)
                {
                    ArgPrefixPathReg = true;
                    XmlNode keyNode = argPrefixPathReg.SelectSingleNode("Key", namespaceManager);
                    XmlNode valueNode = argPrefixPathReg.SelectSingleNode("Value", namespaceManager);
                    if (keyNode != null)
                    {
                        ArgPrefixPathRegKey = keyNode.InnerText;
                    }

                    if (valueNode != null)
                    {
                        ArgPrefixPathRegValue = valueNode.InnerText;
                    }
                }

                // Key here is relative to HKEY_LOCAL_MACHINE\SOFTWARE\. Applet adds that prefix
                // and falls back to Wow6432Node.
                if (hklmsPathRegNode != null)
                {
                    HKLMSPathReg = true;
                    XmlNode keyNode = hklmsPathRegNode.SelectSingleNode("Key", namespaceManager);
                    XmlNode valueNode = hklmsPathRegNode.SelectSingleNode("Value", namespaceManager);
                    if (keyNode != null)
                    {
                        // For example Key "Vendor\Tool" is read first from
                        // HKEY_LOCAL_MACHINE\SOFTWARE\Vendor\Tool and, if that key is missing,
                        // from HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Vendor\Tool.
                        HKLMSPathRegKey = keyNode.InnerText;
                    }

                    if (valueNode != null)
                    {
                        HKLMSPathRegValue = valueNode.InnerText;
                    }
                }

                // Same relative key form as HKLMSPathReg, but for an argument prefix.
                if (hklmsArgPrefixPathRegNode != null)
                {
                    HKLMSArgPrefixPathReg = true;
                    XmlNode keyNode = hklmsArgPrefixPathRegNode.SelectSingleNode("Key", namespaceManager);
                    XmlNode valueNode = hklmsArgPrefixPathRegNode.SelectSingleNode("Value", namespaceManager);
                    if (keyNode != null)
                    {
                        // The value found is put in front of Arguments as with ArgPrefixPathReg,
                        // ahead of any prefix that one added.
                        HKLMSArgPrefixPathRegKey = keyNode.InnerText;
                    }

                    if (valueNode != null)
                    {
                        HKLMSArgPrefixPathRegValue = valueNode.InnerText;
                    }
                }
            }
            catch (FileNotFoundException ex)
            {
                // Each catch only reports; construction still completes, keeping whatever
                // properties were set before the failure.
                MessageBox.Show("AppletXml:  Missing XML file: " + ex.Message, "galdaZo");
            }
            catch (FormatException ex)
            {
                MessageBox.Show("AppletXml: Invalid format: " + ex.Message);
            }
            catch (NullReferenceException ex)
            {
                // Raised by a missing culture element or a missing required element, since their
                // nodes are dereferenced without checks.
                MessageBox.Show("AppletXml: Missing element: " + ex.Message);
            }
            catch (Exception ex)
            {
                // Catches the rest, including XmlException for malformed files and
                // DirectoryNotFoundException, which is not a FileNotFoundException.
                MessageBox.Show("AppletXml: " + ex.Message, "galdaZo");
            }
        }

        /// <summary>
        /// Label is what AddAppletForm lists and what ControlXml's add and delete methods match on.
        /// </summary>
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

        public String Command
        {
            get { return command; }
            set { command = value; }
        }

        public String LocaleSpecificCommand
        {
            get { return localeSpecificCommand; }
            set { localeSpecificCommand = value; }
        }

        public String OpenURL
        {
            get { return openURL; }
            set { openURL = value; }
        }

        public String Arguments
        {
            get { return arguments; }
            set { arguments = value; }
        }

        public Boolean PathReg
        {
            get { return pathReg; }
            set { pathReg = value; }
        }

        public String PathRegKey
        {
            get { return pathRegKey; }
            set { pathRegKey = value; }
        }

        public String PathRegValue
        {
            get { return pathRegValue; }
            set { pathRegValue = value; }
        }

        public Boolean ArgPrefixPathReg
        {
            get { return argPrefixPathReg; }
            set { argPrefixPathReg = value; }
        }

        public String ArgPrefixPathRegKey
        {
            get { return argPrefixPathRegKey; }
            set { argPrefixPathRegKey = value; }
        }

        public String ArgPrefixPathRegValue
        {
            get { return argPrefixPathRegValue; }
            set { argPrefixPathRegValue = value; }
        }

        public Boolean HKLMSPathReg
        {
            get { return hklmsPathReg; }
            set { hklmsPathReg = value; }
        }

        public String HKLMSPathRegKey
        {
            get { return hklmsPathRegKey; }
            set { hklmsPathRegKey = value; }
        }

        public String HKLMSPathRegValue
        {
            get { return hklmsPathRegValue; }
            set { hklmsPathRegValue = value; }
        }

        public Boolean HKLMSArgPrefixPathReg
        {
            get { return hklmsArgPrefixPathReg; }
            set { hklmsArgPrefixPathReg = value; }
        }

        public String HKLMSArgPrefixPathRegKey
        {
            get { return hklmsArgPrefixPathRegKey; }
            set { hklmsArgPrefixPathRegKey = value; }
        }

        public String HKLMSArgPrefixPathRegValue
        {
            get { return hklmsArgPrefixPathRegValue; }
            set { hklmsArgPrefixPathRegValue = value; }
        }

        private String label;
        private String iconFileName;
        private String iconSelectedFileName;
        private String iconPressedFileName;
        private String toolTip; 
        private String command;
        private String localeSpecificCommand;
        private String openURL;
        private String arguments;
        /// <summary>
        /// The four Boolean flags start false, so Applet skips each registry lookup whose element
        /// was absent.
        /// </summary>
        private Boolean pathReg;
        private String pathRegKey;
        private String pathRegValue;
        private Boolean argPrefixPathReg;
        private String argPrefixPathRegKey;
        private String argPrefixPathRegValue;
        private Boolean hklmsPathReg;
        private String hklmsPathRegKey;
        private String hklmsPathRegValue;
        private Boolean hklmsArgPrefixPathReg;
        private String hklmsArgPrefixPathRegKey;
        private String hklmsArgPrefixPathRegValue;
    }
}
