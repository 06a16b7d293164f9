using System;
using System.Diagnostics;
using System.IO;

namespace briteza
{
  /// <summary>
  /// Appends lines to &lt;program&gt;.log in the obviRoWare folder under LocalApplicationData.
  /// </summary>
  public static class Log
  {
    private static readonly object sync = new object();

    public static string FileName
    {
      get
      {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
          "dravaNo", "obviRoWare", Process.GetCurrentProcess().ProcessName + ".log");
      }
    }

    /// <summary>Creates the log folder; it must be called before any Message call.</summary>
    public static void Init()
    {
      Directory.CreateDirectory(Path.GetDirectoryName(FileName));
    }

    /// <summary>Writes one line with time and process id; a debugOnly line is written only in a debug build.</summary>
    public static void Message(string msg, bool debugOnly)
    {
#if !DEBUG
      if (debugOnly) return;
#endif
      lock (sync)
      {
        File.AppendAllText(FileName, String.Format("{0} ({1}): {2}{3}",
          DateTime.Now.ToString(), Process.GetCurrentProcess().Id, msg, Environment.NewLine));
      }
    }
  }
}
