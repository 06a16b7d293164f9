// Stand-in for the profile server, a COM server in another process that cannot be had here.
// It serves the profiles of a small XML file named by the environment variable
// BRITEZA_PROFILES and raises StateChanged when that file changes, as a focus change would:
//   <Profiles>
//     <Profile pid="c633" app="notepad" title="Notepad" image="app.png">
//       <Button v3dk="V3DK_1" text="Open" action="open" image="open.png"/>
//     </Profile>
//     <Translation text="View saved" to="..."/>
//   </Profiles>
// Image paths are relative to the file; images are handed out as COM IStreams.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Xml.Linq;

namespace BriteZa.ProfileServer
{
    public delegate void StateChangedEventHandler();

    public class Manager
    {
        private readonly FileSystemWatcher watcher;

        public Manager()
        {
            string file = DataFile;
            if (file != null && Directory.Exists(Path.GetDirectoryName(file)))
            {
                watcher = new FileSystemWatcher(Path.GetDirectoryName(file), Path.GetFileName(file));
                watcher.Changed += (s, e) => RaiseStateChanged();
                watcher.Created += (s, e) => RaiseStateChanged();
                watcher.EnableRaisingEvents = true;
            }
        }

        public event StateChangedEventHandler StateChanged;

        internal static string DataFile
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("BRITEZA_PROFILES");
                return string.IsNullOrEmpty(file) ? null : Path.GetFullPath(file);
            }
        }

        internal static XElement Load()
        {
            string file = DataFile;
            return file != null && File.Exists(file) ? XElement.Load(file) : new XElement("Profiles");
        }

        /// <summary>The focused application's profile for a device, by lower-case hex product id; null when there is none.</summary>
        public DeviceProfile this[string productId]
        {
            get
            {
                XElement profile = Load().Elements("Profile").FirstOrDefault(p => (string)p.Attribute("pid") == productId);
                return profile == null ? null : new DeviceProfile(profile);
            }
        }

        public Appcfgs Appcfgs
        {
            get { return new Appcfgs(Load().Elements("Profile").Select(p => (string)p.Attribute("app")).Where(a => a != null).Distinct()); }
        }

        private void RaiseStateChanged()
        {
            StateChangedEventHandler handler = StateChanged;
            if (handler == null) return;
            try
            {
                handler();
            }
            catch (Exception)
            {
                // A failing client does not bring the server down.
            }
        }
    }

    public class Appcfgs : IEnumerable
    {
        private readonly List<Appcfg> items;

        internal Appcfgs(IEnumerable<string> ids) { items = ids.Select(id => new Appcfg { Id = id }).ToList(); }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Appcfg
    {
        public string Id { get; internal set; }
    }

    public class DeviceProfile
    {
        internal DeviceProfile(XElement profile)
        {
            Title = (string)profile.Attribute("title");
            Image = StreamOf((string)profile.Attribute("image"));
            ButtonAssignments = profile.Elements("Button").Select(b => new Button
            {
                V3DK = (string)b.Attribute("v3dk"),
                Text = (string)b.Attribute("text"),
                ActionID = (string)b.Attribute("action"),
                Image = StreamOf((string)b.Attribute("image")),
            }).ToList();
        }

        public string Title { get; private set; }

        public object Image { get; private set; }

        public IEnumerable ButtonAssignments { get; private set; }

        private static object StreamOf(string image)
        {
            if (string.IsNullOrEmpty(image)) return null;
            return new ByteStream(File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(Manager.DataFile), image)));
        }
    }

    public class Button
    {
        public string V3DK { get; internal set; }
        public string Text { get; internal set; }
        public string ActionID { get; internal set; }
        public object Image { get; internal set; }
    }

    [Guid("FD7EB02D-27AE-401E-8913-5CEA091D39F9")]
    public class Translator
    {
        /// <summary>The translation of text from the data file's Translation entries; the text itself when there is none.</summary>
        public string tr(string text, string context, int n)
        {
            XElement translation = Manager.Load().Elements("Translation").FirstOrDefault(t => (string)t.Attribute("text") == text);
            return translation == null ? text : (string)translation.Attribute("to");
        }
    }

    /// <summary>A read-only COM IStream over bytes, as the server hands out images.</summary>
    internal class ByteStream : IStream
    {
        private readonly byte[] data;
        private long position;

        public ByteStream(byte[] data) { this.data = data; }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int count = (int)Math.Max(0, Math.Min(cb, data.Length - position));
            Array.Copy(data, position, pv, 0, count);
            position += count;
            if (pcbRead != IntPtr.Zero) Marshal.WriteInt32(pcbRead, count);
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            position = (dwOrigin == 0 ? 0 : dwOrigin == 1 ? position : data.Length) + dlibMove;
            if (plibNewPosition != IntPtr.Zero) Marshal.WriteInt64(plibNewPosition, position);
        }

        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG { type = 2, cbSize = data.Length };
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten) { throw new UnauthorizedAccessException(); }
        public void SetSize(long libNewSize) { throw new UnauthorizedAccessException(); }
        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
        public void Commit(int grfCommitFlags) { }
        public void Revert() { }
        public void LockRegion(long libOffset, long cb, int dwLockType) { }
        public void UnlockRegion(long libOffset, long cb, int dwLockType) { }
        public void Clone(out IStream ppstm) { ppstm = new ByteStream(data) { position = position }; }
    }
}
