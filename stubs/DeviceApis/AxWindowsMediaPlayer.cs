// Stand-in for the media player ActiveX control (AxWMPLib.AxWindowsMediaPlayer). It plays
// nothing: it keeps the URL and the play state, and shows both.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AxWMPLib
{
    public class AxWindowsMediaPlayer : Control, ISupportInitialize
    {
        private string url;

        public AxWindowsMediaPlayer()
        {
            Ctlcontrols = new Controls(this);
        }

        public AxHost.State OcxState { get; set; }

        /// <summary>The media file; "" when none is set.</summary>
        public string URL
        {
            get { return url ?? ""; }
            // Setting URL stops playback here; the real control, with autoStart on by default,
            // starts playing the new file.
            set { url = value; Ctlcontrols.stop(); Invalidate(); }
        }

        public Controls Ctlcontrols { get; private set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Color.Black);
            TextRenderer.DrawText(e.Graphics, Path.GetFileName(URL) + (Ctlcontrols.Playing ? " (playing)" : " (stopped)"),
                Font, ClientRectangle, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        public class Controls
        {
            private readonly Control owner;

            internal Controls(Control owner)
            {
                this.owner = owner;
            }

            public bool Playing { get; private set; }

            public double currentPosition { get; set; }

            public void play()
            {
                Playing = true;
                owner.Invalidate();
            }

            public void stop()
            {
                Playing = false;
                currentPosition = 0;
                owner.Invalidate();
            }
        }
    }
}
