/*
 * Appends lines of the form "<time> (<process id>): <message>" to a per-user log file; Init
 * creates the folder and must run before the first Message.
 */
using System;
using System.IO;
using System.Windows;
using System.Security.Permissions;
using System.Diagnostics;

namespace NotificationServer_Local
{
    public static class Log
    {

        /// <summary>
        /// Built from the current user's local application data folder, so each user gets a
        /// separate log.
        /// </summary>
        static private readonly string logFileName = Environment.GetFolderPath(
                Environment.SpecialFolder.LocalApplicationData) + @"\dravaNo\obviRoWare\zalviNex.log";


        public static void Init()
        {
            if (!Directory.Exists(Path.GetDirectoryName(logFileName)))
            {   
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(logFileName));
            }
        }

        /// <summary>
        /// Adds no newline itself, which is why callers end their messages with "\n". Each call
        /// opens, appends to and closes the file.
        /// </summary>
        public static void Message(string msg)
        {
                        File.AppendAllText(logFileName, 
                String.Format("{0} ({1}): {2}",
                    DateTime.Now.ToString(), Process.GetCurrentProcess().Id,
                         msg));
        }

    }
}
