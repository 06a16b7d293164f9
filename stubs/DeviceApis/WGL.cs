// Stand-in for the trainer's native OpenGL renderer (namespace OpenGL, class WGL). It is not a
// renderer: it draws the model's frame as a plain wire square (teapot) or cube on the panel, and
// tells the game when the model has reached the stage's target, a pose computed from the stage.
// With the record flag it appends each drawn frame to the trainer's recording.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace OpenGL
{
    public static class WGL
    {
        private const uint CUBE_MODEL_FLAG = 0x1, RECORD_FLAG = 0x10000, GHOST_VIEW_FLAG = 0x20000;

        private static readonly Dictionary<uint, int> stages = new Dictionary<uint, int>();
        private static uint contexts;

        /// <summary>Opens a drawing context on the window: dc is the window, rc non-zero.</summary>
        public static void DemoInitOpenGL(uint hwnd, ref uint dc, ref uint rc)
        {
            dc = hwnd;
            rc = ++contexts;
        }

        public static void DemoCloseOpenGL(uint hwnd, ref uint dc, ref uint rc)
        {
            dc = 0;
            rc = 0;
        }

        /// <summary>The game stage's target: stage 1 to the right, 2 up, 3 towards the viewer.</summary>
        private static double[] Target(int stage)
        {
            switch (stage)
            {
                case 1: return new double[] { 1, 0, 0 };
                case 2: return new double[] { 0, 1, 0 };
                case 3: return new double[] { 0, 0, 1 };
                default: return null;
            }
        }

        public static void ShowMotionPath(int width, int height, uint dc, double[] frame, uint flags, int gameStage)
        {
            stages[dc] = gameStage;
            OpenGLDraw(width, height, dc, frame, flags);
        }

        /// <summary>Draws the frame; non-zero when a game is on (ghost shown) and the model is at the stage's target.</summary>
        public static int OpenGLDraw(int width, int height, uint dc, double[] frame, uint flags)
        {
            int stage;
            stages.TryGetValue(dc, out stage);
            double[] target = (flags & GHOST_VIEW_FLAG) != 0 ? Target(stage) : null;

            if ((flags & RECORD_FLAG) != 0)
            {
                // The trainer names the recording c:/3dgame.bin; off Windows that is a folder c: under the working folder.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath("c:/3dgame.bin")));
                using (var file = new BinaryWriter(File.Open("c:/3dgame.bin", FileMode.Append)))
                    foreach (double value in frame)
                        file.Write(value);
            }

            Control panel = Control.FromHandle((IntPtr)dc);
            if (panel != null && panel.IsHandleCreated)
            {
                using (Graphics g = panel.CreateGraphics())
                {
                    g.Clear(Color.Black);
                    if (target != null)
                        DrawModel(g, width, height, Translation(target), Color.DimGray, flags);
                    DrawModel(g, width, height, frame, Color.Lime, flags);
                }
            }

            if (target == null)
                return 0;
            // Reached when the model has moved at least one unit along the target direction.
            return frame[12] * target[0] + frame[13] * target[1] + frame[14] * target[2] >= 1 ? 1 : 0;
        }

        private static double[] Translation(double[] t)
        {
            return new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, t[0], t[1], t[2], 1 };
        }

        /// <summary>A square (or a cube's two squares) of the frame, in a plain perspective.</summary>
        private static void DrawModel(Graphics g, int width, int height, double[] f, Color color, uint flags)
        {
            double[] depths = (flags & CUBE_MODEL_FLAG) != 0 ? new[] { -0.3, 0.3 } : new[] { 0.0 };
            double[,] corners = { { -0.3, -0.3 }, { 0.3, -0.3 }, { 0.3, 0.3 }, { -0.3, 0.3 } };
            var face = new List<PointF[]>();
            using (var pen = new Pen(color, 2))
            {
                foreach (double z in depths)
                {
                    var points = new PointF[4];
                    for (int i = 0; i < 4; i++)
                    {
                        double x = corners[i, 0], y = corners[i, 1];
                        double px = f[0] * x + f[4] * y + f[8] * z + f[12];
                        double py = f[1] * x + f[5] * y + f[9] * z + f[13];
                        double pz = f[2] * x + f[6] * y + f[10] * z + f[14];
                        double scale = Math.Min(width, height) / 4.0 / Math.Max(0.2, 1.5 - pz * 0.5);
                        points[i] = new PointF((float)(width / 2 + px * scale), (float)(height / 2 - py * scale));
                    }
                    g.DrawPolygon(pen, points);
                    face.Add(points);
                }
                if (face.Count == 2)
                    for (int i = 0; i < 4; i++)
                        g.DrawLine(pen, face[0][i], face[1][i]);
            }
        }
    }
}
