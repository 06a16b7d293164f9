/*
 * Loads per-device LCD settings from an XML file in the user's local application data folder and
 * republishes them whenever that file is rewritten. XmlReader finds the LCDCfg root and hands each
 * Device element to the nested Xml*Node classes; each reads the children of one element and leaves
 * the navigator back on that element. Devices are keyed by their ProductID parsed as hexadecimal.
 * LcdCfg keeps the last parsed LcdCfgData and raises LcdCfgChanged whenever a new one replaces it.
 * Observer wires these together: it points an XmlReader at the file, rereads on each file-system
 * change, and retries through a 50 ms one-shot timer when a read throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.XPath;

namespace briteza
{
  public class LcdCfg
  {
    /// <summary>
    /// Starts empty, so Device returns null for every id until a read succeeds; Read swaps in a
    /// whole new object rather than editing this one.
    /// </summary>
    private LcdCfgData m_cfgData = new LcdCfgData();
    private LcdCfgChangedEventHandler m_lcdcfgChanged;
    public event LcdCfgChangedEventHandler LcdCfgChanged
    {
      add
      {
        // The new subscriber is called at once with the current configuration, so it gets the
        // present state even if no file change follows; a null handler is neither added nor
        // called.
        if (value != null)
        {
          m_lcdcfgChanged += value;
          value(this, new LcdCfgChangedEventArgs(this));
        }
      }
      remove
      {
        m_lcdcfgChanged -= value;
      }
    }

    protected void OnLcdCfgChanged(LcdCfgChangedEventArgs e)
    {
      // Copying the delegate first means a subscriber removed on another thread between the check
      // and the call cannot make the invocation hit null.
      LcdCfgChangedEventHandler handler = m_lcdcfgChanged;
      if (handler != null)
        handler(this, e);
    }

    /// <summary>
    /// Comes from LcdCfgData.HashCode, so it follows which data object is loaded rather than its
    /// contents.
    /// </summary>
    public int HashCode
    {
      get
      {
        return m_cfgData.HashCode;
      }
    }

    private LcdCfg.Reader m_reader;
    /// <summary>
    /// Stores the reader and reads through it at once. Any exception from that first read is
    /// swallowed, which leaves the previous data (empty at first) in place; later calls to Read try
    /// again.
    /// </summary>
    public LcdCfg.Reader CfgReader
    {
      set
      {
        m_reader = value;
        try
        {
          Read();
        }
        catch (Exception)
        {
        }
      }
    }

    #region Data Interface

    /// <summary>
    /// Returns null when no device with this id was loaded; ids are ProductID values parsed as
    /// hexadecimal, so a ProductID of "1A" is found under 26.
    /// </summary>
    public DeviceData Device(int pid)
    {
      return m_cfgData[pid];
    }

    #endregion Interface

    /// <summary>
    /// A null from the reader means nothing new was parsed (unchanged file, or no usable LCDCfg
    /// content); the old data then stays and no event fires. Exceptions from the reader propagate
    /// to the caller.
    /// </summary>
    public void Read()
    {
      if (m_reader != null)
      {
        LcdCfgData data;
        m_reader.Read(out data);
        if (data != null)
        {
          // The whole device set is replaced, so a device removed from the file disappears here
          // too.
          m_cfgData = data;
          OnLcdCfgChanged(new LcdCfgChangedEventArgs(this));
        }
      }
    }

    /// <summary>
    /// Read-only view of one Device element. Its fields are protected so XmlDeviceNode can fill
    /// them while parsing, and the nested objects keep their own defaults for any element the file
    /// leaves out.
    /// </summary>
    public class DeviceData
    {
      protected string m_name;
      protected string m_vendorId;
      protected string m_productId;

      protected Dictionary<string, ButtonData> m_buttons = new Dictionary<string, ButtonData>();

      protected InfoLineData m_infoline = new InfoLineData();
      protected FiltersData m_filters = new FiltersData();
      protected LayoutData m_layout = new LayoutData();

      public DeviceData()
      { }

      public string Name
      {
        get
        {
          return m_name;
        }
      }

      public string VendorID
      {
        get
        {
          return m_vendorId;
        }
      }

      public string ProductID
      {
        get
        {
          return m_productId;
        }
      }

      /// <summary>
      /// Taken from InfoLine/Image/Source. When none was read, this is the empty relative Uri that
      /// ImageFileData starts with, not null.
      /// </summary>
      public Uri AppIcon
      {
        get
        {
          try
          {
            return m_infoline.ImageFile.Source;
          }
          catch (UriFormatException) { }

          return null;
        }
      }

      public bool Rotation
      {
        get
        {
          return m_filters.Rotation;
        }
      }

      public bool PanZoom
      {
        get
        {
          return m_filters.PanZoom;
        }
      }

      public bool Dominant
      {
        get
        {
          return m_filters.Dominant;
        }
      }

      /// <summary>
      /// Yields the lowercased InfoLine ButtonPressed value, or "v3dk_invalid" when it is missing
      /// or empty.
      /// </summary>
      public string ButtonPressed
      {
        get
        {
          return m_infoline.ButtonPressed.VKey;
        }
      }

      /// <summary>
      /// Button keys were lowercased when stored and the dictionary compares case-sensitively, so
      /// vkey must be lowercase to match; an unknown key gives false.
      /// </summary>
      public bool IsKeyPress(string vkey)
      {
        ButtonData button;
        return m_buttons.TryGetValue(vkey, out button) && button.Pressed;
      }

      public LayoutData Layout
      {
        get
        {
          return m_layout;
        }
      }
    }

    /// <summary>
    /// None shares the value 0 with IconsOnly, so parsing "None" gives the same value as
    /// "IconsOnly".
    /// </summary>
    public enum ButtonStyle { IconsOnly = 0, TextOnly = 1, IconsAndText = 2, None = IconsOnly };
    public enum TextSize { Small = 0, Large = 1 };

    /// <summary>
    /// Defaults are icons and text, large text and an LCDIntensity of 82; each is kept for any
    /// element the Layout block omits.
    /// </summary>
    public class LayoutData
    {
      private ButtonStyle m_buttonStyle = ButtonStyle.IconsAndText;
      private uint m_lcdIntensity = 82;
      private TextSize m_textSize = TextSize.Large;

      public ButtonStyle ButtonStyle
      {
        get { return m_buttonStyle; }
        set { m_buttonStyle = value; }
      }

      public uint LCDIntensity
      {
        get { return m_lcdIntensity; }
        set { m_lcdIntensity = value; }
      }

      public TextSize TextSize
      {
        get { return m_textSize; }
        set { m_textSize = value; }
      }

      /// <summary>
      /// Equality looks only at ButtonStyle and TextSize, so layouts that differ only in
      /// LCDIntensity compare equal. A null on either side, including both, gives false.
      /// </summary>
      public static bool operator ==(LayoutData lhs, LayoutData rhs)
      {
        if (((object)lhs == null) || ((object)rhs == null))
          return false;

        if ((lhs.m_buttonStyle != rhs.m_buttonStyle) ||
            (lhs.m_textSize != rhs.m_textSize))
          return false;

        return true;
      }

      /// <summary>
      /// With a null on either side this also returns false, so for null operands neither == nor !=
      /// is true.
      /// </summary>
      public static bool operator !=(LayoutData lhs, LayoutData rhs)
      {
        if (((object)lhs == null) || ((object)rhs == null))
          return false;

        if ((lhs.m_buttonStyle != rhs.m_buttonStyle) ||
            (lhs.m_textSize != rhs.m_textSize))
          return true;

        return false;
      }

      public override bool Equals(object rhs)
      {
        try
        {
          // A non-LayoutData argument makes the cast throw, and the catch turns that into false;
          // null passes the cast and then gets false from ==.
          return (this == (LayoutData)rhs);
        }
        catch
        {
        }

        return false;
      }

      public override int GetHashCode()
      {
        // Built from the same two fields that == compares, so layouts that are equal under == hash
        // alike.
        return (m_buttonStyle.GetHashCode() + m_textSize.GetHashCode());
      }

    }

    /// <summary>
    /// Built on a navigator positioned at a Layout element; it reads the child elements it knows
    /// and leaves the navigator back on that element.
    /// </summary>
    internal class XmlLayoutNode
    {
      private LayoutData m_layoutData;

      public XmlLayoutNode(XPathNavigator navigator)
      {
        m_layoutData = new LayoutData();
        read(navigator);
      }

      private void read(XPathNavigator navigator)
      {
        if (navigator.MoveToChild(XPathNodeType.Element))
        {
          do
          {
            string elementName = navigator.LocalName;
            try
            {
              if (elementName == "LCDIntensity")
              {
                // An empty value is skipped. A value that ValueAs cannot turn into a uint, such as
                // "-5", throws, and the catch below keeps the default 82.
                if (navigator.Value.Length > 0)
                {
                  m_layoutData.LCDIntensity = (UInt32)navigator.ValueAs(m_layoutData.LCDIntensity.GetType());
                }
              }
              else if (elementName == "ButtonStyle")
              {
                // IsDefined with a string matches member names exactly, so "TextOnly" is accepted
                // while "textonly" or "1" is ignored and the default stays.
                if (Enum.IsDefined(typeof(LcdCfg.ButtonStyle), navigator.Value))
                {
                  m_layoutData.ButtonStyle = (LcdCfg.ButtonStyle)Enum.Parse(typeof(LcdCfg.ButtonStyle), navigator.Value);
                }
              }
              else if (elementName == "TextSize")
              {
                if (Enum.IsDefined(typeof(LcdCfg.TextSize), navigator.Value))
                {
                  m_layoutData.TextSize = (LcdCfg.TextSize)Enum.Parse(typeof(LcdCfg.TextSize), navigator.Value);
                }
              }
            }
            catch { }

          } while (navigator.MoveToNext(XPathNodeType.Element));
          // Returning to the parent is required because the caller's loop continues with
          // MoveToNext from the element it passed in; staying on a child would make it walk the
          // wrong siblings.
          navigator.MoveToParent();
        }
      }

      internal LayoutData Layout { get { return m_layoutData; } }
    }

    public class ImageFileData
    {
      /// <summary>
      /// Starts as an empty relative Uri, which is what AppIcon returns when no Source element is
      /// read.
      /// </summary>
      private Uri m_source = new Uri("", UriKind.RelativeOrAbsolute);

      public ImageFileData()
      { }

      public Uri Source
      {
        get
        {
          return m_source;
        }
        set
        {
          m_source = value;
        }
      }
    }

    public class XmlImageFileData
    {
      private ImageFileData m_imageFileData;

      public XmlImageFileData(XPathNavigator navigator)
      {
        m_imageFileData = new ImageFileData();
        read(navigator);
      }

      public ImageFileData ImageFile
      {
        get
        {
          return m_imageFileData;
        }
      }

      private void read(XPathNavigator navigator)
      {
        if (navigator.MoveToChild(XPathNodeType.Element))
        {
          do
          {
            if (navigator.LocalName == "Source")
            {
              // The value goes through ResolveCurie, which returns an empty Uri after logging when
              // the text is not a valid URI.
              m_imageFileData.Source = ResolveCurie(navigator, navigator.Value);
            }
          } while (navigator.MoveToNext(XPathNodeType.Element));
          navigator.MoveToParent();
        }
      }
    }

    public class InfoLineData
    {
      private string m_text;
      private double m_slider;

      private ButtonData m_buttonPressed;

      private ImageFileData m_imageFile;

      /// <summary>
      /// ButtonPressed and ImageFile are created up front so that DeviceData can reach through them
      /// even when the InfoLine element is absent.
      /// </summary>
      public InfoLineData()
      {
        m_buttonPressed = new ButtonData();
        m_imageFile = new ImageFileData();
      }

      public string Text
      {
        get
        {
          return m_text;
        }
        set
        {
          m_text = value;
        }
      }

      public ButtonData ButtonPressed
      {
        get
        {
          return m_buttonPressed;
        }
        set
        {
          m_buttonPressed = value;
        }
      }

      public double Slider
      {
        get
        {
          return m_slider;
        }
        set
        {
          m_slider = value;
        }
      }

      public ImageFileData ImageFile
      {
        get
        {
          return m_imageFile;
        }
        set
        {
          m_imageFile = value;
        }
      }
    }

    private class XmlInfoLineNode
    {
      private InfoLineData m_infoLineData;

      public XmlInfoLineNode(XPathNavigator navigator)
      {
        m_infoLineData = new InfoLineData();
        read(navigator);
      }

      public InfoLineData InfoLine
      {
        get
        {
          return m_infoLineData;
        }
      }

      private void read(XPathNavigator navigator)
      {
        if (navigator.MoveToChild(XPathNodeType.Element))
        {
          do
          {
            string elementName = navigator.LocalName;
            if (elementName == "Text")
            {
              m_infoLineData.Text = navigator.Value;
            }
            else if (elementName == "ButtonPressed")
            {
              // Stored through the V3DK setter, which lowercases it.
              m_infoLineData.ButtonPressed.V3DK = navigator.Value;
            }
            else if (elementName == "Slider")
            {
              try
              {
                if (navigator.Value.Length > 0)
                {
                  // Empty or unparsable Slider text both end at 0 instead of aborting the device.
                  m_infoLineData.Slider = (double)(navigator.ValueAs(m_infoLineData.Slider.GetType()));
                }
                else
                {
                  m_infoLineData.Slider = 0;
                }
              }
              catch
              {
                m_infoLineData.Slider = 0;
              }
            }
            else if (elementName == "Image")
            {
              // Hands the navigator, now on Image, to XmlImageFileData; that class returns it to
              // Image before this loop moves on.
              XmlImageFileData imagefileData = new XmlImageFileData(navigator);
              m_infoLineData.ImageFile = imagefileData.ImageFile;
            }
          } while (navigator.MoveToNext(XPathNodeType.Element));
          navigator.MoveToParent();
        }
      }
    }

    public class FiltersData
    {
      private bool m_rotation;
      private bool m_panzoom;
      private bool m_dominant;

      /// <summary>
      /// Every filter is on unless the file sets it to false.
      /// </summary>
      public FiltersData()
      {
        m_rotation = true;
        m_panzoom = true;
        m_dominant = true;
      }

      public bool Rotation
      {
        get
        {
          return m_rotation;
        }
        set
        {
          m_rotation = value;
        }
      }

      public bool PanZoom
      {
        get
        {
          return m_panzoom;
        }
        set
        {
          m_panzoom = value;
        }
      }

      public bool Dominant
      {
        get
        {
          return m_dominant;
        }
        set
        {
          m_dominant = value;
        }
      }
    }

    private class XmlFiltersNode : FiltersData
    {
      private FiltersData m_filtersData;

      public XmlFiltersNode(XPathNavigator navigator)
      {
        m_filtersData = new FiltersData();
        read(navigator);
      }

      public FiltersData Filters
      {
        get
        {
          return m_filtersData;
        }
      }

      private void read(XPathNavigator navigator)
      {
        if (navigator.MoveToChild(XPathNodeType.Element))
        {
          do
          {
            string elementName = navigator.LocalName;
            if (elementName == "Rotation")
            {
              // ValueAs to bool follows XML Schema boolean rules (true, false, 1, 0). Other text
              // throws; nothing here catches it, so it propagates out of XmlReader.read. That
              // leaves the last-write time unchanged, so a later read tries the file again.
              m_filtersData.Rotation = (Boolean)(navigator.ValueAs(m_filtersData.Rotation.GetType()));
            }
            if (elementName == "PanZoom")
            {
              m_filtersData.PanZoom = (Boolean)(navigator.ValueAs(m_filtersData.PanZoom.GetType()));
            }
            if (elementName == "Dominant")
            {
              m_filtersData.Dominant = (Boolean)(navigator.ValueAs(m_filtersData.Dominant.GetType()));
            }
          } while (navigator.MoveToNext(XPathNodeType.Element));
          navigator.MoveToParent();
        }
      }
    }

    public class ButtonData
    {
      private string m_v3dk;
      private bool m_pressed;

      public ButtonData() { }

      public string V3DK
      {
        get
        {
          return m_v3dk;
        }
        set
        {
          // A null stays null; anything else, including the empty string, is lowercased. VKey
          // turns both null and empty into the "v3dk_invalid" marker.
          if (value != null)
          {
            m_v3dk = value.ToLowerInvariant();
          }
          else
          {
            m_v3dk = null;
          }

        }
      }

      public bool Pressed
      {
        get
        {
          return m_pressed;
        }
        set
        {
          m_pressed = value;
        }
      }

      public string VKey
      {
        get
        {
          return string.IsNullOrEmpty(m_v3dk) ? "v3dk_invalid" : m_v3dk;
        }
      }
    }

    private class XmlButtonNode : ButtonData
    {
      private ButtonData m_buttonData;

      public XmlButtonNode(XPathNavigator navigator)
      {
        m_buttonData = new ButtonData();
        read(navigator);
      }

      public ButtonData Button
      {
        get
        {
          return m_buttonData;
        }
      }

      /// <summary>
      /// SelectSingleNode finds the named child relative to Button without moving navigator, so no
      /// MoveToParent is needed. A missing V3DK leaves the button marked invalid, and a missing
      /// Pressed leaves false.
      /// </summary>
      private void read(XPathNavigator navigator)
      {
        // mandatory assigned elements
        XPathNavigator elem = navigator.SelectSingleNode("V3DK");
        if (elem != null)
        {
          m_buttonData.V3DK = elem.Value;
        }

        elem = navigator.SelectSingleNode("Pressed");
        if (elem != null)
        {
          // Uses the same boolean parsing as the Filters values, so bad text throws out of the
          // whole file read.
          m_buttonData.Pressed = (Boolean)(elem.ValueAs(m_buttonData.Pressed.GetType()));
        }
      }
    }

    private class XmlDeviceNode : DeviceData
    {
      public XmlDeviceNode(XPathNavigator navigator)
        : base()
      {
        // read
        read(navigator);
      }

      private void read(XPathNavigator navigator)
      {
        if (navigator.MoveToChild(XPathNodeType.Element))
        {
          // Each child parser must hand the navigator back on its own element, since this loop
          // keeps using the same navigator for the next sibling.
          List<ButtonData> XmlButtons = new List<ButtonData>();

          do
          {
            string elementName = navigator.LocalName;
            if (elementName == "Name")
            {
              m_name = navigator.Value;
            }
            else if (elementName == "VendorID")
            {
              m_vendorId = navigator.Value;
            }
            else if (elementName == "ProductID")
            {
              m_productId = navigator.Value;
            }
            else if (elementName == "InfoLine")
            {
              XmlInfoLineNode infoline = new XmlInfoLineNode(navigator);
              m_infoline = infoline.InfoLine;
            }
            else if (elementName == "Filters")
            {
              XmlFiltersNode filters = new XmlFiltersNode(navigator);
              m_filters = filters.Filters;
            }
            else if (elementName == "Layout")
            {
              XmlLayoutNode layout = new XmlLayoutNode(navigator);
              m_layout = layout.Layout;
            }
            else if (elementName == "Button")
            {
              XmlButtonNode button = new XmlButtonNode(navigator);
              XmlButtons.Add(button.Button);
            }

          } while (navigator.MoveToNext(XPathNodeType.Element));
          navigator.MoveToParent();

          // fill the dictionary if parsing went well
          foreach (ButtonData data in XmlButtons)
          {
            // filter out buttons without v3dk
            if (data.VKey != "v3dk_invalid")
            {
              // Two buttons with the same V3DK keep only the later one, because the indexer
              // replaces an existing key.
              m_buttons[data.VKey] = data;
            }
          }
        }
      }
    }


    /// <summary>
    /// Accepts a bracketed CURIE or a plain URI string. "[a.png]" becomes the relative Uri a.png.
    /// For "[img:a.png]", the namespace bound to img at this node is looked up and a.png is
    /// appended to it; a relative binding such as "icons/" is first resolved against the folder
    /// holding the document, giving that folder's icons/a.png. An unknown prefix or more than one
    /// colon falls back to the bracket content as a Uri, and text without brackets is used as it
    /// stands. On a syntax error it logs and returns an empty relative Uri.
    /// </summary>
    private static Uri ResolveCurie(XPathNavigator navigator, string safe_curie)
    {
      try
      {
        if ((safe_curie != null) && safe_curie.StartsWith("[") && safe_curie.EndsWith("]"))
        {
          string prefix_uri;
          string safe_curie_content = safe_curie.Substring(1, safe_curie.Length - 2);
          String[] curie = safe_curie_content.Split(':');
          if (curie.Length == 1)
            return new Uri(curie[0], UriKind.RelativeOrAbsolute);
          if (curie.Length == 2)
          {
            if ((prefix_uri = navigator.LookupNamespace(curie[0])) != null)
            {
              var prefix_url = new Uri(prefix_uri, UriKind.RelativeOrAbsolute);
              if (!prefix_url.IsAbsoluteUri)
              {
                // The navigator's BaseURI is the document's location, given to the reader below.
                prefix_url = new Uri((new Uri(new Uri(navigator.BaseURI), ".")), prefix_url);
              }
              return new Uri(prefix_url, curie[1]);
            }
          }
          return new Uri(safe_curie_content, UriKind.RelativeOrAbsolute);
        }
        return new Uri(safe_curie, UriKind.RelativeOrAbsolute);
      }
      catch (NullReferenceException)
      {
        briteza.Log.Message("Syntax error in " + navigator.BaseURI + ":" + safe_curie, false);
      }
      catch (System.UriFormatException)
      {
        briteza.Log.Message("Syntax error in " + navigator.BaseURI + ":" + safe_curie, false);
      }
      return new Uri("", UriKind.RelativeOrAbsolute);
    }

    /* Configuration file handling */
    public static bool GetDir(ref string lcdcfgpath, bool create = true)
    {
      // Construct config directory path
      lcdcfgpath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
      // Builds LocalApplicationData\dravaNo\obviRoWare\Cfg one level at a time, creating each
      // missing level only when create is true; with create false it only tests for the path.
      lcdcfgpath = Path.Combine(lcdcfgpath, "dravaNo");
      if ((!Directory.Exists(lcdcfgpath)) & create)
        System.IO.Directory.CreateDirectory(lcdcfgpath);
      lcdcfgpath = Path.Combine(lcdcfgpath, "obviRoWare");
      if ((!Directory.Exists(lcdcfgpath)) & create)
        System.IO.Directory.CreateDirectory(lcdcfgpath);
      lcdcfgpath = Path.Combine(lcdcfgpath, "Cfg");
      if ((!Directory.Exists(lcdcfgpath)) & create)
        System.IO.Directory.CreateDirectory(lcdcfgpath);

      // lcdcfgpath holds the full path even when false is returned, so the caller can see where
      // the folder was expected.
      return Directory.Exists(lcdcfgpath);
    }

    /// <summary>
    /// Template for configuration sources: Read forwards to the derived read. That method sets data
    /// to a new LcdCfgData when something was parsed and to null when there is nothing new.
    /// </summary>
    public abstract class Reader
    {
      public Reader()
      { }

      public void Read(out LcdCfgData data)
      {
        this.read(out data);
      }

      protected abstract void read(out LcdCfgData data);
    }

    public class XmlReader : Reader
    {
      private string m_filename;
      private DateTime m_lastWrite;

      public XmlReader(string filename)
      {
        // MinValue does not match the file's write time, so the first call parses.
        m_lastWrite = DateTime.MinValue;
        m_filename = filename;
      }

      protected override void read(out LcdCfgData data)
      {
        data = null;

        try
        {
          DateTime lastWrite = File.GetLastWriteTimeUtc(m_filename);
          // An unchanged write time means the last successful parse is still current; data stays
          // null, so LcdCfg keeps its data and raises no event.
          if (lastWrite == m_lastWrite)
          {
            return;
          }

          // read file
          using (StreamReader reader = File.OpenText(m_filename))
          {
            // DTDs are skipped and no external resources are fetched. m_filename becomes the
            // document's base URI, which ResolveCurie uses to resolve relative namespace bindings.
            XPathDocument xdoc = new XPathDocument(System.Xml.XmlReader.Create(reader,
              new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Ignore, XmlResolver = null }, m_filename));

            XPathNavigator navigator = xdoc.CreateNavigator();
            // Looks for the first LCDCfg element in no namespace. Without one, data stays null and
            // m_lastWrite is not updated, so the file is parsed again on the next call.
            if (!navigator.MoveToFollowing("LCDCfg", ""))
            {
              return;
            }

            if (navigator.MoveToChild(XPathNodeType.Element))
            {
              // data is created only once the root has an element child, so an LCDCfg element with
              // no children also yields null.
              data = new LcdCfgData();

              do
              {
                if (navigator.LocalName == "Device")
                {
                  XmlDeviceNode deviceXmlNode = new XmlDeviceNode(navigator);
                  // ProductID is read as hexadecimal, so "100" gives 256. A missing ProductID
                  // gives 0 and the device is dropped, and text that is not hexadecimal throws out
                  // of the read. A later device with the same id replaces an earlier one.
                  Int32 pid = Convert.ToInt32(deviceXmlNode.ProductID, 16);
                  if (pid != 0)
                  {
                    data[pid] = deviceXmlNode;
                  }
                }

              } while (navigator.MoveToNext(XPathNodeType.Element));
            }
          }

          // Recorded only after a complete parse, so any exception above leaves the old time and
          // the next call parses the file again.
          m_lastWrite = lastWrite;
        }
        catch (IOException)
        {
          throw;
        }
      }
    }

    /// <summary>
    /// Keeps one LcdCfg fed from a file in the GetDir folder. The constructor reads the file once,
    /// a FileSystemWatcher rereads it on each last-write change, and a failed read is retried after
    /// 50 ms. Dispose releases both the timer and the watcher.
    /// </summary>
    public class Observer : IDisposable
    {
      #region data
      LcdCfg m_lcdCfg = new briteza.LcdCfg();
      FileSystemWatcher m_watcher;
      string m_lcdcfgfilename;
      string m_lcdcfgpath;
      private System.Timers.Timer m_timer;
      private int m_watcherCount;
      #endregion data

      #region lifecycle
      public Observer()
        : this("lcdcfg.xml")
      {
      }

      /// <summary>
      /// Watches another file of the config directory; a derived observer reads it through Open
      /// and Read.
      /// </summary>
      protected Observer(string filename)
      {
        // With AutoReset off, the timer fires once per Start, and each firing re-enters
        // m_watcher_Changed.
        m_timer = new System.Timers.Timer(50);
        m_timer.AutoReset = false;
        m_timer.Elapsed += timer_Elapsed;

        // Creates the config folders when missing and sets m_lcdcfgpath to the Cfg folder.
        GetDir(ref m_lcdcfgpath);
        m_lcdcfgfilename = filename;

        // Reads the file once right away, before the watcher starts.
        Open(Path.Combine(m_lcdcfgpath, m_lcdcfgfilename));

        // The filter is the bare file name, so only that file raises Changed, and only last-write
        // changes are reported.
        m_watcher = new FileSystemWatcher(m_lcdcfgpath, m_lcdcfgfilename);
        m_watcher.NotifyFilter = NotifyFilters.LastWrite;
        m_watcher.Changed += new FileSystemEventHandler(m_watcher_Changed);
        m_watcher.EnableRaisingEvents = true;
      }

      private void m_watcher_Changed(Object sender, FileSystemEventArgs e)
      {
        // FileSystemWatcher events and timer callbacks run on thread-pool threads, and may enter
        // this handler at the same time; the lock lets one read and timer change run at a time.
        lock (m_timer)
        {
          m_watcherCount++;

          // during multiple saves a timer is starting and every 
          // new event stops the timer and restart it to prevent multiple 
          // fetches.
          if (m_timer.Enabled)
          {
            m_timer.Stop();
          }
          // A read that throws, for example while another process still has the file open, arms
          // the timer. Its callback comes back here, so retries repeat every 50 ms until a read
          // succeeds; a new change event cancels any pending retry and reads at once.
          try
          {
            // (re-)read configuration file
            Read();
          }
          catch (Exception)
          {
            m_timer.Start();
          }
        }
      }

      /// <summary>Setting CfgReader reads the file at once.</summary>
      protected virtual void Open(string file)
      {
        // Because the constructor calls Open, an override runs before the derived class's
        // constructor body has set any of its own fields.
        m_lcdCfg.CfgReader = new briteza.LcdCfg.XmlReader(file);
      }

      protected virtual void Read()
      {
        // Rereads through the reader set by Open; with the default XmlReader nothing changes
        // unless the file's write time moved.
        m_lcdCfg.Read();
      }

      private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
      {
        m_timer.Stop();
        // These arguments only satisfy the handler's signature; m_watcher_Changed does not look at
        // them.
        FileSystemEventArgs testargs = new FileSystemEventArgs(WatcherChangeTypes.Changed, m_lcdcfgpath, m_lcdcfgfilename);
        m_watcher_Changed(m_watcher, testargs);
      }

      #region IDisposable Support
      /// <summary>
      /// Disposes and clears the timer and watcher on the first call with disposing true and
      /// ignores later calls. There is no finalizer, so this only runs from Dispose.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
        if (!disposedValue)
        {
          if (disposing)
          {
            if (m_timer != null)
            {
              m_timer.Dispose();
            }
            m_timer = null;

            if (m_watcher != null)
            {
              m_watcher.Dispose();
            }
            m_watcher = null;
          }

          disposedValue = true;
        }
      }

      public void Dispose()
      {
        Dispose(true);
      }
      #endregion IDisposable Support
      #endregion lifecycle

      #region event handling
      /// <summary>
      /// Forwards to the inner LcdCfg, so a new subscriber is called at once with the current data,
      /// and later on whichever thread-pool thread handled the file change.
      /// </summary>
      public event LcdCfgChangedEventHandler LcdCfgChanged
      {
        add
        {
          m_lcdCfg.LcdCfgChanged += value;
        }
        remove
        {
          m_lcdCfg.LcdCfgChanged -= value;
        }
      }
      #endregion event handling

      private bool disposedValue = false; // To detect redundant calls

    }
  }

}
