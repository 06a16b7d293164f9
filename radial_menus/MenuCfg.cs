using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.XPath;

namespace radial_menus
{
    public enum VBUTTON { INVALID, RMB_NORTH, RMB_EAST, RMB_SOUTH, RMB_WEST, RMB_MIDDLE }

    public delegate void RadialMenuButtonEventHandler(object sender, RadialMenuButtonEventArgs e);

    public interface IRadialMenuButtonEvent
    {
        event RadialMenuButtonEventHandler RadialMenuButtonDown;
        event RadialMenuButtonEventHandler RadialMenuButtonUp;
    }

    public delegate void MenuCfgChangedEventHandler(object sender, MenuCfgChangedEventArgs e);

    public interface IMenuCfgChangedEventHandler
    {
        void MenuCfgChangedHandler(object sender, MenuCfgChangedEventArgs e);
    }

    /// <summary>
    /// The radial menu's configuration: menucfg.xml in the config directory of lcdcfg.xml, read at
    /// once and reread whenever it changes. Only elements are read:
    /// MenuCfg/Menu with Style, Gestures (xs:boolean) and Button* (VButton, Text, Image: a file
    /// relative to the directory).
    /// </summary>
    public class MenuCfg : IDisposable
    {
        private MenuCfgChangedEventHandler m_menucfgChanged;
        public event MenuCfgChangedEventHandler MenuCfgChanged
        {
            add
            {
                if (value != null)
                {
                    m_menucfgChanged += value;
                    // A new subscriber is called at once with the current menu, as LcdCfg does.
                    value(this, new MenuCfgChangedEventArgs(this));
                }
            }
            remove
            {
                m_menucfgChanged -= value;
            }
        }

        protected void OnMenuCfgChanged(MenuCfgChangedEventArgs e)
        {
            MenuCfgChangedEventHandler handler = m_menucfgChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>Null until the file has been read.</summary>
        public MenuData CurrentMenu { get; private set; }

        private readonly Observer m_observer;

        public MenuCfg()
        {
            m_observer = new Observer(this);
        }

        public void Dispose()
        {
            m_observer.Dispose();
        }

        public class MenuData
        {
            internal readonly Dictionary<VBUTTON, string> texts = new Dictionary<VBUTTON, string>();
            internal readonly Dictionary<VBUTTON, System.Drawing.Image> images = new Dictionary<VBUTTON, System.Drawing.Image>();

            public string Style { get; internal set; }

            public bool Gestures { get; internal set; }

            /// <summary>The slice's label; "" when it has none.</summary>
            public string Text(VBUTTON button)
            {
                string text;
                return texts.TryGetValue(button, out text) && text != null ? text : "";
            }

            /// <summary>The slice's picture; null when it has none.</summary>
            public System.Drawing.Image Image(VBUTTON button)
            {
                System.Drawing.Image image;
                return images.TryGetValue(button, out image) ? image : null;
            }
        }

        /// <summary>LcdCfg's observer on menucfg.xml: each change is read into a new CurrentMenu.</summary>
        private class Observer : briteza.LcdCfg.Observer
        {
            private MenuCfg m_menuCfg;
            private string m_filename;
            private DateTime m_lastWrite = DateTime.MinValue;

            public Observer(MenuCfg menuCfg)
                : base("menucfg.xml")
            {
                m_menuCfg = menuCfg;
                try
                {
                    Read();
                }
                catch (Exception)
                {
                }
            }

            protected override void Open(string file)
            {
                m_filename = file;
            }

            protected override void Read()
            {
                if (m_menuCfg == null)
                    return;

                // As LcdCfg.XmlReader: an unchanged time stamp is skipped, and a failed parse
                // throws so that the observer retries.
                DateTime lastWrite = File.GetLastWriteTimeUtc(m_filename);
                if (lastWrite == m_lastWrite)
                    return;

                MenuData data = null;
                using (StreamReader reader = File.OpenText(m_filename))
                {
                    XPathNavigator navigator = new XPathDocument(System.Xml.XmlReader.Create(reader,
                        new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Ignore, XmlResolver = null })).CreateNavigator();
                    if (!navigator.MoveToFollowing("Menu", ""))
                        return;
                    data = new MenuData();
                    data.Style = navigator.SelectSingleNode("Style")?.Value ?? "";
                    XPathNavigator gestures = navigator.SelectSingleNode("Gestures");
                    data.Gestures = gestures != null && gestures.ValueAsBoolean;
                    foreach (XPathNavigator button in navigator.Select("Button"))
                    {
                        VBUTTON vbutton = (VBUTTON)Enum.Parse(typeof(VBUTTON), button.SelectSingleNode("VButton").Value);
                        data.texts[vbutton] = button.SelectSingleNode("Text")?.Value;
                        XPathNavigator image = button.SelectSingleNode("Image");
                        if (image != null && image.Value.Length != 0)
                        {
                            using (var stream = File.OpenRead(Path.Combine(Path.GetDirectoryName(m_filename), image.Value)))
                            using (var loaded = System.Drawing.Image.FromStream(stream))
                            {
                                data.images[vbutton] = new System.Drawing.Bitmap(loaded);
                            }
                        }
                    }
                }

                m_lastWrite = lastWrite;
                m_menuCfg.CurrentMenu = data;
                m_menuCfg.OnMenuCfgChanged(new MenuCfgChangedEventArgs(m_menuCfg));
            }
        }
    }
}
