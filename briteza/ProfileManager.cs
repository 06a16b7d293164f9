using System;

namespace BriteZa
{
  using ProfileServer;

  public partial class ProfileManager
  {
    /// <summary>Raised when the server's state changes (the focused application changed).</summary>
    public event EventHandler StateChanged
    {
      add
      {
        // The server event is hooked with the first subscriber.
        if (stateChanged == null && server != null)
        {
          server.StateChanged += Server_StateChanged;
        }
        stateChanged += value;
      }
      remove
      {
        stateChanged -= value;
        if (stateChanged == null && server != null)
        {
          server.StateChanged -= Server_StateChanged;
        }
      }
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!disposed)
      {
        if (server != null)
        {
          server.StateChanged -= Server_StateChanged;
          server.ReleaseComObject();
          server = null;
        }
        stateChanged = null;
        disposed = true;
      }
    }
  }
}
