using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
namespace NotificationServer_Local
{
    // Replaces placeholder keys in toast content with their values
    public class Placeholders
    {
        Dictionary<string, string> theDictionary;

        public Placeholders()
        {

            // Every instance starts with these defaults. Add overwrites on a duplicate key, so a
            // caller can replace any of them.
            theDictionary = new Dictionary<string, string>();

            // https://docs.microsoft.com/en-us/dotnet/api/system.environment.osversion?view=netframework-4.6.2
            Add("{OSVersionFull}", System.Environment.OSVersion.VersionString);
            // With an empty service pack this yields something like "10.0.19045 ", with a trailing
            // space.
            Add("{OSVersion}", System.Environment.OSVersion.Version.Major + "." + System.Environment.OSVersion.Version.Minor + "." +
                System.Environment.OSVersion.Version.Build + " " + System.Environment.OSVersion.ServicePack);
            Add("{OSPlatform}", System.Environment.OSVersion.Platform.ToString());
            Add("{Region}",  System.Threading.Thread.CurrentThread.CurrentUICulture.Name);


            // GetValue gives null when the key itself is missing; Convert turns that into "".
            Add("{obviRoWinCoreDir}", 
                Convert.ToString(Microsoft.Win32.Registry.GetValue(
         "HKEY_LOCAL_MACHINE\\SOFTWARE\\dravaNo\\obviRoWare", "Home Directory", @"")));
            // GetTempPath ends with a backslash, so the result is the temp folder plus
            // "dravaNo\".
            Add("{obviRoTmpDir}", System.IO.Path.GetTempPath() + "dravaNo\\");

        }

        public void Add(string key, string value)
        {
            theDictionary[key] = value;
        }

        public string Translate(string str)
        {
                foreach (KeyValuePair<string, string> p in theDictionary)
                {
                      // Keys are replaced in dictionary order; a value that contains another key
                      // is only expanded if that key comes later.
                      str =  str.Replace(p.Key, p.Value);
                }
            return str;
        }
    }
}
