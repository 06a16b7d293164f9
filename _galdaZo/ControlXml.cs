using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace _galdaZo
{
    /// <summary>
    /// Holds the galdaZo.xml settings: the show-at-startup flag, its localized caption, and the
    /// applet list with each applet's position and enabled state.
    /// </summary>
    public class ControlXml : BaseXml
    {
        public ControlXml()
        {
            try
            {
                //
                // Determine where galdaZo settings file (galdaZo.xml) should be found
                // Default location is owner-specific directory under "Application Data"
                // Will fall back to dravaNo installation directory (per-machine) if there is no "Application Data" copy
                //
                //  e.g., Windows 7 owner-specific "Application Data" copy:
                //  c:\Users\yourusername\AppData\Roaming\dravaNo\3DxWare\galdaZo\galdaZo.xml
                //
                String AppDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "dravaNo", "3DxWare", "galdaZo") + Path.DirectorySeparatorChar;
                String AppDataXmlFile = AppDataDir + "galdaZo.xml";
 
                // Registry.GetValue returns null when the key is absent, so ToString throws and
                // the catch below reports it.
                String Dir_3DxWarePath = Path.Combine(Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\dravaNo\\3DxWare", "Home Directory", "").ToString(), "galdaZo") + Path.DirectorySeparatorChar;
                String Dir_galdaZoXmlFile = Dir_3DxWarePath + "galdaZo.xml";

                String XmlDocFile;

                //
                // Chose the user-specific copy of galdaZo.xml, if it exists
                //
                if (File.Exists(AppDataXmlFile))
                    XmlDocFile = AppDataXmlFile;
                else
                    XmlDocFile = Dir_galdaZoXmlFile;

                //
                // Select the language-specific string, based on CurrenUiCulture
                // If there is no match, use the en-US string.
                //
                xmlDocument.Load(XmlDocFile);

                XmlNode showAtStartup = xmlDocument.DocumentElement.SelectSingleNode("//ShowAtStartup", namespaceManager);
                ShowAtStartup = Boolean.Parse(showAtStartup.InnerText);

                XmlNode showAtStartupText = xmlDocument.DocumentElement.SelectSingleNode("//ShowAtStartupText", namespaceManager);
                // The caption is a child element named after the UI culture, for example "de-DE".
                // If that is absent, en-US is used.
                XmlNode selectedNode = showAtStartupText.SelectSingleNode(Thread.CurrentThread.CurrentUICulture.ToString(), namespaceManager);
                if (selectedNode == null)
                    selectedNode = showAtStartupText.SelectSingleNode("en-US", namespaceManager);

                // A file written by Save holds only the culture it was saved under. After a UI
                // language change neither element may exist, so the per-machine file supplies the
                // en-US text.
                if (selectedNode == null)
                {
                    XmlDocument defaultXmlDocument = new XmlDocument();
                    defaultXmlDocument.XmlResolver = null;
                    defaultXmlDocument.Load(Dir_galdaZoXmlFile);
                    selectedNode = defaultXmlDocument.DocumentElement.SelectSingleNode("//ShowAtStartupText", namespaceManager).SelectSingleNode("en-US", namespaceManager);
                }

                ShowAtStartupText = selectedNode.InnerText;

                AppletList = new List<Applet>();

                // Applets are kept in file order. Position is parsed but not used for sorting.
                XmlNodeList applets = xmlDocument.DocumentElement.SelectNodes("//Applets/Applet", namespaceManager);
                foreach (XmlNode applet in applets)
                {
                    XmlNode name = applet.SelectSingleNode("Name", namespaceManager);
                    XmlNode position = applet.SelectSingleNode("Position", namespaceManager);
                    XmlNode enabled = applet.SelectSingleNode("Enabled", namespaceManager);

                    String nameText = name.InnerText;
                    Int32 positionIndex = Int32.Parse(position.InnerText);
                    Boolean enabledValue = Boolean.Parse(enabled.InnerText);
                    // Name is the definition file name relative to the per-machine directory. Save
                    // writes it back unchanged.
                    AppletList.Add(new Applet(new AppletXml(Dir_3DxWarePath + nameText), nameText, positionIndex, Dir_3DxWarePath, enabledValue));
                }
            }
            catch (FileNotFoundException ex)
            {
                MessageBox.Show("galdaZo:  Missing XML file: " + ex.Message, "galdaZo");
            }
            catch (FormatException ex)
            {
                MessageBox.Show("galdaZo: Invalid format: " + ex.Message);
            }
            catch (NullReferenceException ex)
            {
                MessageBox.Show("galdaZo: Missing element: " + ex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show("galdaZo: " + ex.Message, "galdaZo");
            }
        }

        public Int32 NumberOfEnabledApplets()
        {
            Int32 nEnabled = 0;
            foreach (Applet listed in AppletList)
            {
                if (listed.Enabled)
                    nEnabled++;
            }
            return nEnabled;
        }
        /// <summary>
        /// Matches by Label, and only the first applet with that label changes. Each change is
        /// saved at once. If nothing matches, nothing is saved.
        /// </summary>
        public void DeleteApplet(Applet applet)
        {
            foreach (Applet listed in AppletList)
            {
                if (listed.Label == applet.Label)
                {
                    listed.Enabled = false;
                    Save();
                    return;
                }
            }
        }

        public void AddApplet(String appletLabel)
        {
            foreach (Applet listed in AppletList)
            {
                if (listed.Label == appletLabel)
                {
                    listed.Enabled = true;
                    Save();
                    return;
                }
            }
        }

        /// <summary>
        /// Always writes the per-user file and never the per-machine one.
        /// </summary>
        internal void Save()
        {
            //
            // Save changes in the Appication Data directory
            //  e.g., Windows 7 owner-specific "Application Data" copy:
            //  c:\Users\yourusername\AppData\Roaming\dravaNo\3DxWare\galdaZo\galdaZo.xml
            //
            String AppDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "dravaNo", "3DxWare", "galdaZo") + Path.DirectorySeparatorChar;
            String AppDataXmlFile = AppDataDir + "galdaZo.xml";


            //
            // Since we will rewrite the file from scratch, we discard the XML document that was loaded from the file
            //
            if (xmlDocument.DocumentElement != null)
            {
                xmlDocument.DocumentElement.RemoveAll();
            }

            //
            // Create a basic structure of the settings file
            //
            xmlDocument.LoadXml("<?xml version='1.0' encoding='UTF-8' standalone='no'?>"
                + "<Control xmlns='' FileFormatVersion='1.0' ThisFileVersion='1.0'>"
                + "</Control>");
            // Boolean.ToString writes "True" or "False", which Boolean.Parse reads back on load.
            xmlDocument.DocumentElement.AppendChild(xmlDocument.CreateElement("ShowAtStartup")).InnerText = ShowAtStartup.ToString();
            // Only the current UI culture's caption is written.
            xmlDocument.DocumentElement.AppendChild(xmlDocument.CreateElement("ShowAtStartupText")).
                AppendChild(xmlDocument.CreateElement(Thread.CurrentThread.CurrentUICulture.ToString())).InnerText = ShowAtStartupText;
            XmlNode applets = xmlDocument.DocumentElement.AppendChild(xmlDocument.CreateElement("Applets"));

            //
            // Recreate the applet list using the changed data
            //
            foreach (Applet applet in AppletList)
            {
                XmlNode appNode = applets.AppendChild(xmlDocument.CreateElement("Applet"));
                appNode.AppendChild(xmlDocument.CreateElement("Name")).InnerText = applet.AppletFileName;
                appNode.AppendChild(xmlDocument.CreateElement("Position")).InnerText = applet.Position.ToString();
                appNode.AppendChild(xmlDocument.CreateElement("Enabled")).InnerText = applet.Enabled.ToString();
            }

            //
            // Create the directory in the owner-specific "Application Data" directory, if reqiured
            //
            if (!Directory.Exists(AppDataDir))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(AppDataDir);
            }

            //
            // Write the new version of galdaZo.xml
            //
            xmlDocument.Save(AppDataXmlFile);
        }

        public Boolean ShowAtStartup
        {
            get { return showAtStartup; }
            set { showAtStartup = value; }
        }

        public String ShowAtStartupText
        {
            get { return showAtStartupText; }
            set { showAtStartupText = value; }
        }

        /// <summary>
        /// Returns the first enabled applet in list order whose Position is greater than
        /// lastAppletPos, moves lastAppletPos up to that Position, and returns null when none
        /// remain. This relies on the list being in ascending Position order: positions 1, 2, 3
        /// starting from 0 give 1, then 2, then 3, then null.
        /// </summary>
        public Applet GetNextApplet(ref Int32 lastAppletPos)
        {
            foreach (Applet listed in AppletList)
            {
                if (listed.Enabled && listed.Position > lastAppletPos)
                {
                    lastAppletPos = listed.Position;
                    return listed;
                }
            }
            return null;
        }

        private Boolean showAtStartup;
        private String showAtStartupText;
        // Empty, not null, when the settings file could not be read.
        public List<Applet> AppletList = new List<Applet>();
    }
}
