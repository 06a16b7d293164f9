/*
 * Turns device profiles from the COM ProfileServer into plain ProfileData objects that hold the
 * profile title and icon plus button assignments keyed by lowercased V3DK. ProfileBase.Read does
 * the conversion and releases each COM wrapper once it has been read. Setting Data raises
 * ProfileChanged when raising is enabled. FocusAppProfile rereads the profile for its ProductID
 * whenever that id changes or its ProfileManager raises StateChanged. ProfileManager wraps the
 * server object and delivers state changes on the dispatcher of the thread that created it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Threading;
using System.Drawing;

namespace BriteZa
{
  using ProfileServer;

  public class ButtonData
  {
    private string v3dk;

    public ButtonData()
    {
    }

    public string V3DK
    {
      get
      {
        return v3dk;
      }
      set
      {
        // Null and empty both store null, so VKey reports "v3dk_invalid" for either. Other values
        // are lowercased, and ProfileData lookups must use that form.
        if (!(string.IsNullOrEmpty(value)))
        {
          v3dk = value.ToLowerInvariant();
        }
        else
        {
          v3dk = null;
        }
      }
    }

    public string ActionID
    {
      get;
      set;
    }

    public string Text
    {
      get;
      set;
    }

    public Image Image
    {
      get;
      set;
    }

    public string VKey
    {
      get
      {
        return string.IsNullOrEmpty(v3dk) ? "v3dk_invalid" : v3dk;
      }
    }
  }

  public static class ComExtensions
  {
    /// <summary>
    /// Decrement the Runtime Callable Wrapper's COM reference count.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="comObject"></param>
    public static void ReleaseComObject<T>(this T comObject) where T : class
    {
      try
      {
        // Null and non-COM objects are skipped; an InvalidComObjectException from the release is
        // ignored.
        if ((comObject != null) && Marshal.IsComObject(comObject))
        {
          // decrement the ref count on the .NET RCW for this instance
          // of the COM object
          Marshal.ReleaseComObject(comObject);
        }
      }
      catch (InvalidComObjectException)
      {
        // ignore
      }
    }

    /// <summary>
    /// Use new C# syntax for releasing COM object.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="comObject"></param>
    public static void Dispose<T>(this T comObject) where T : class
    {
      // Unlike ReleaseComObject above, nothing is caught here.
      if ((comObject != null) && Marshal.IsComObject(comObject))
      {
        Marshal.ReleaseComObject(comObject);
      }
    }
  }

  public class InfoLineData
  {
    public InfoLineData() { }
    public string Text { get; set; }
    public Image Image { get; set; }
  }

  /// <summary>
  /// Snapshot of one profile's title, icon and buttons; vkey lookups must use the lowercased key
  /// under which Read stored each button.
  /// </summary>
  public class ProfileData
  {
    private InfoLineData infolineData;
    private Dictionary<string, ButtonData> buttons;

    public ProfileData(InfoLineData infoLineData, Dictionary<string, ButtonData> buttons)
    {
      this.infolineData = infoLineData;
      this.buttons = buttons;
    }

    public string Name
    {
      get;
      set;
    }

    public string ProductID
    {
      get;
      set;
    }

    public string Infoline
    {
      get
      {
        return infolineData.Text;
      }
    }

    public Image AppIcon
    {
      get
      {
        return infolineData.Image;
      }
    }

    public ButtonData Button(string vkey)
    {
      // TryGetValue writes null on a miss, so this returns null for an unknown key.
      ButtonData button;
      buttons.TryGetValue(vkey, out button);
      return button;
    }

    /// <summary>
    /// A missing button gives an empty string, while Image below gives null.
    /// </summary>
    public string Text(string vkey)
    {
      ButtonData button;
      if (buttons.TryGetValue(vkey, out button))
      {
        return button.Text;
      }
      return string.Empty;
    }

    public Image Image(string vkey)
    {
      ButtonData button;
      if (buttons.TryGetValue(vkey, out button))
      {
        return button.Image;
      }
      return null;
    }
  }

  // ProfileManager is used to connect to the Profile Server
  // and
  // return the various objects the profile server returns
  public partial class ProfileManager : IDisposable
  {
    /// <summary>
    /// Captures the dispatcher of the thread that constructs the manager; OnStateChanged later runs
    /// handlers there.
    /// </summary>
    private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
    private Manager server;
    private EventHandler stateChanged;
    private bool disposed;

    public ProfileManager()
    {
      this.server = new Manager();
    }

    /// <summary>
    /// Runs Dispose(false) when the object was never disposed; Dispose() suppresses this call.
    /// </summary>
    ~ProfileManager()
    {
      this.Dispose(false);
    }

    public Manager ProfileServer
    {
      get { return this.server; }
    }

    /// <summary>
    /// Builds a new list of ids on every get. Each Appcfg wrapper is released right after its Id is
    /// read, and the collection wrapper is released last, even when reading throws.
    /// </summary>
    public List<string> Appcfgs
    {
      get
      {
        List<string> appids = new List<string>();
        ProfileServer.Appcfgs appcfgs = null;
        try
        {
          appcfgs = this.server.Appcfgs;
          foreach (Appcfg appcfg in appcfgs)
          {
            try
            {
              appids.Add(appcfg.Id);
            }
            finally
            {
              if (appcfg != null)
              {
                appcfg.ReleaseComObject();
              }
            }
          }
        }
        finally
        {
          if (appcfgs != null)
          {
            appcfgs.ReleaseComObject();
          }
        }

        return appids;
      }
    }

    // Enable/disable the raising of events, default is false. Note that in 
    // either case events can be subscribed or unsubscribed.
    public bool EnableRaisingEvents { get; set; }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    // events

    protected void OnStateChanged(EventArgs args)
    {
      // With raising disabled, the change is dropped, not queued.
      if (!EnableRaisingEvents) return;

      EventHandler handler = this.stateChanged;
      if (handler != null)
      {
        // Invoke blocks the calling thread until the handler has run on the captured dispatcher's
        // thread.
        this.dispatcher.Invoke(
            (Action)(() => handler(this, args)));
      }
    }

    private void Server_StateChanged()
    {
      OnStateChanged(EventArgs.Empty);
    }
  }



  public abstract class DeviceProfile : ProfileBase
  {

    public abstract string ProductID
    {
      get;
      set;
    }
  }

  public class FocusAppProfile : DeviceProfile
  {
    /// <summary>
    /// Starts at "0", so a first assignment of any other id triggers a read.
    /// </summary>
    private string productId = "0";

    private bool disposed;

    public FocusAppProfile()
        : base()
    {
      if (this.ProfileManager != null)
      {
        // Subscribes with the manager's raising switched off, then leaves raising enabled whatever
        // it was before.
        this.ProfileManager.EnableRaisingEvents = false;
        this.ProfileManager.StateChanged += this.Manager_StateChanged;
        this.ProfileManager.EnableRaisingEvents = true;
      }
    }

    public override string ProductID {
      get { return productId; }
      set {
        // Only a different id triggers a read; any failure in it is swallowed, and Data keeps its
        // previous value.
        if (productId != value)
        {
          productId = value;
          try
          {
            ReadActiveProfile();
          }
          catch (Exception)
          {
          }
        }
      }
    }

    #region protecteds
    protected override void Dispose(bool disposing)
    {
      if (!disposed)
      {
        // Unsubscribes before base.Dispose disposes the manager and sets it to null, after which
        // the manager can no longer be reached.
        this.ProfileManager.StateChanged -= Manager_StateChanged;
        disposed = true;
        base.Dispose(disposing);
      }
    }
    #endregion protecteds

    #region privates
    /// <summary>
    /// Read the active profile from profile server.
    /// </summary>
    /// <exception cref="ArgumentException">In case of unexpected exception.</exception>
    /// <exception cref="InvalidCastException">In case of unexpected exception.</exception>
    private void ReadActiveProfile() {
      ProfileData deviceProfileData = null;
      ProfileServer.DeviceProfile profile = null;

      try
      {
        // If the server returns null, Read yields null and Data becomes null.
        profile = this.ProfileManager.ProfileServer[ProductID];
        Read(profile, out deviceProfileData);
      }
      finally
      {
        if (profile != null)
        {
          // Released in finally, so the wrapper is freed even when Read throws; Data is assigned
          // only when no exception occurred.
          profile.ReleaseComObject();
        }
        profile = null;
      }
      this.Data = deviceProfileData;
    }

    private void Manager_StateChanged(object sender, EventArgs e)
    {
      try
      {
        // Failures are swallowed, leaving Data unchanged, so they do not escape the manager's
        // event.
        ReadActiveProfile();
      }
      catch (Exception)
      {
      }
    }

    #endregion privates
  }

  /// <summary>
  /// Owns the ProfileManager created by the parameterless constructor, exposes the converted
  /// profile through Data, and disposes the manager with itself.
  /// </summary>
  public abstract class ProfileBase : IDisposable
  {
    private ProfileData deviceData;
    private ProfileManager manager;
    private EventHandler<ProfileChangedEventArgs> profileChanged;
    private bool disposed;

    public ProfileBase()
        : this(new ProfileManager())
    {
    }

    private ProfileBase(ProfileManager manager)
    {
      this.ProfileManager = manager;
    }

    public event EventHandler<ProfileChangedEventArgs> ProfileChanged
    {
      add {
        if (value != null) {
          profileChanged += value;
          // With raising enabled, a new subscriber is called at once with the current data, which
          // may be null. With raising off (the default), nothing is sent now.
          if (EnableRaisingEvents)
          {
            value(this, new ProfileChangedEventArgs(deviceData));
          }
        }
      }

      remove
      {
        profileChanged -= value;
      }
    }

    public bool EnableRaisingEvents { get; set; }

    public ProfileData Data {
      get { return deviceData; }
      protected set {
        // Compared by reference. Read always builds a new ProfileData, so each successful reread
        // raises ProfileChanged; only null replacing null stays quiet.
        if (deviceData != value) {
          deviceData = value;
          OnProfileChanged(new ProfileChangedEventArgs(value));
        }
      }
    }

    protected ProfileManager ProfileManager {
      get { return manager; }
      private set { manager = value; }
    }

    #region public
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion public

    #region protected
    protected void Read(ProfileServer.DeviceProfile profile, out ProfileData deviceData)
    {
      deviceData = null;
      if (profile != null)
      {
        InfoLineData info = new InfoLineData();
        info.Text = profile.Title;
        try
        {
          // The image is used only if it is an IStream, read at 16 by 16; cast, COM or argument
          // failures leave the info line without an image.
          IStream InfolineStream = profile.Image as IStream;
          if (InfolineStream != null)
          {
            info.Image = briteza.Image.FromStream(
              new briteza.IStreamWrapper(InfolineStream), new Size(16, 16));
          }
        }
        catch (InvalidCastException)
        {
          // ignore
        }
        catch (System.Runtime.InteropServices.COMException)
        {
          // ignore
        }
        catch (ArgumentException)
        {
          // ignore
        }

        Dictionary<string, ButtonData> assignments = new Dictionary<string, ButtonData>();

        // Each enumerated Button COM object, and then their collection, is released once read.
        var buttonAssignments = profile.ButtonAssignments;
        foreach (ProfileServer.Button asgn in buttonAssignments)
        {
          // parse each button and return into a ButtonData
          ButtonData button = new ButtonData();
          button.V3DK = asgn.V3DK;
          button.Text = asgn.Text;
          button.ActionID = asgn.ActionID;
          try
          {
            // buttons may not have images
            IStream btnIconStream = asgn.Image as IStream;
            if (btnIconStream != null)
            {
              button.Image = briteza.Image.FromStream(
                new briteza.IStreamWrapper(btnIconStream), new Size(16, 16));
            }
          }
          catch (InvalidCastException)
          {
            // ignore
          }
          catch (ArgumentException)
          {
            // ignore
          }
          // filter out buttons without v3dk
          if (button.VKey != "v3dk_invalid")
          {
            // Duplicate V3DK values keep the last assignment, since the indexer replaces an
            // existing key.
            assignments[button.VKey] = button;
          }
          asgn.ReleaseComObject();
        }
        buttonAssignments.ReleaseComObject();

        // Every ProfileData built here has non-null info and a button dictionary, even for a
        // profile without buttons.
        deviceData = new ProfileData(info, assignments);
      }
    }

    protected void OnProfileChanged(ProfileChangedEventArgs args)
    {
      // Disabled raising drops the notification; Data still holds the new value.
      if (!EnableRaisingEvents) return;

      var handler = profileChanged;
      if (handler != null)
      {
        handler(this, args);
      }
    }
    #endregion protected

    #region privates
    protected virtual void Dispose(bool disposing)
    {
      if (!disposed)
      {
        if (disposing)
        {
          // The manager is disposed only when disposing is true; FocusAppProfile has already
          // unsubscribed before this runs.
          manager.Dispose();
          manager = null;
        }

        disposed = true;
      }
    }
    #endregion privates
  }

  public class ProfileChangedEventArgs : EventArgs
  {
    // Initializes a new instance with the given profile data
    public ProfileChangedEventArgs(ProfileData data)
    {
      // data is null when the current profile could not be read.
      this.Data = data;
    }

    public ProfileData Data {
      get;
      private set;
    }
  }

}
