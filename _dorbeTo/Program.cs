using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace _dorbeTo
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Before the first string lookup, which reads LangID.
            CmdLineArgs.Parse(args);
            Application.EnableVisualStyles();
            var devices = new List<DevicePathEx>();
            DevicePathEx.EnumerateDevices(devices);
            if (!devices.Any(d => d.IsReceiver))
            {
                Log.WriteLine("No receiver connected.");
                return;
            }
            Application.Run(new OverviewPanel(devices));
        }
    }

    /// <summary>The command line: /AddDevice, /UROnly and /LangID=&lt;language id&gt; (a leading - works as well).</summary>
    public static class CmdLineArgs
    {
        public static bool AddDevice { get; set; }
        public static bool UROnly { get; set; }
        public static int LangID { get; set; } = -1;

        public static void Parse(string[] args)
        {
            foreach (string arg in args)
            {
                string[] parts = arg.TrimStart('/', '-').Split(new[] { '=', ':' }, 2);
                int id;
                if (parts[0].Equals("AddDevice", StringComparison.OrdinalIgnoreCase))
                    AddDevice = true;
                else if (parts[0].Equals("UROnly", StringComparison.OrdinalIgnoreCase))
                    UROnly = true;
                else if (parts[0].Equals("LangID", StringComparison.OrdinalIgnoreCase) && parts.Length == 2 && int.TryParse(parts[1], out id))
                    LangID = id;
            }
        }
    }
}
