// Stand-in for the ShellLinkPlus wrapper of the Windows shell link (a COM object). It writes the
// shortcut as a plain text file of name=value lines.
using System;
using System.IO;

namespace ShellLinkPlus
{
    public class ShellLink : IDisposable
    {
        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public string AppUserModelID { get; set; }
        public string ToastActivatorCLSID { get; set; }

        public void Save(string file)
        {
            File.WriteAllLines(file, new[]
            {
                "TargetPath=" + TargetPath,
                "Arguments=" + Arguments,
                "AppUserModelID=" + AppUserModelID,
                "ToastActivatorCLSID=" + ToastActivatorCLSID,
            });
        }

        public void Dispose()
        {
        }
    }
}
