using System;
using System.IO;

namespace _dorbeTo
{
    /// <summary>Appends lines to dorbeTo.log under LocalApplicationData\dravaNo; callers may be on any thread.</summary>
    public static class Log
    {
        private static readonly object sync = new object();

        public static readonly string FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dravaNo", "dorbeTo.log");

        public static void WriteLine(string message)
        {
            lock (sync)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                    File.AppendAllText(FileName, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}", DateTime.Now, message, Environment.NewLine));
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
