/*
 * Exercises the trainer's pages, device motion, menus, game and close dialogs through Trainer.
 * Each test first clears the trainer's registry key, so progress and evaluation state start empty.
 * The event lines a test passes are replayed after a wait. Tests read Form1's private fields for
 * the visited pages, draw flags, game stage and the last device event. They also compare the types
 * of the dialogs the watcher answered, in order.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using _3DDemo;
using _3Dx;
using Microsoft.Win32;
using Xunit;

namespace Tests.Trainer
{
    /// <summary>The trainer's jobs, run through Form1 with the device stand-in replaying events.</summary>
    public class TrainerTests
    {
        public TrainerTests()
        {
            TestEnv.EnglishUI();
            Trainer.ClearRegistry();
        }

        /// <summary>
        /// Puts a wait before the events, so they arrive after the form has loaded and the test has
        /// moved to a page. For example, After(800, "zero") gives { "wait 800", "zero" }.
        /// </summary>
        static string[] After(int ms, params string[] events) => new[] { "wait " + ms }.Concat(events).ToArray();

        [Fact]
        public void StartOpensOnStartPageWithTheDeviceReady()
        {
            using (var t = new Trainer())
            {
                // The start page is index 0: the model is hidden, the video is loaded but not
                // playing, and m_uint_RC is nonzero.
                Assert.Equal(0, t.Tabs.SelectedIndex);
                Assert.False(t.Get<Panel>("panelModel").Visible);
                Assert.NotEqual(0u, t.Get<uint>("m_uint_RC"));
                Assert.Equal("Media\\3DxVideo.wmv", t.Player.URL);
                Assert.False(t.Player.Ctlcontrols.Playing);
                Assert.Empty(t.Dialogs);
            }
        }

        [Fact]
        public void NextAndBackWalkThePagesAndPlayAudioOnTheFirstVisit()
        {
            using (var t = new Trainer())
            {
                // Next moves to page 1, copies its tooltip into the status bar and starts the
                // page's audio.
                t.Click("buttonNext");
                Assert.Equal(1, t.Tabs.SelectedIndex);
                Assert.Equal(t.Tabs.TabPages[1].ToolTipText, t.Get<StatusBar>("statusBar1").Text);
                Assert.Equal("Media\\PanUD.wav", t.Player.URL);
                Assert.True(t.Player.Ctlcontrols.Playing);
                Assert.True(t.Get<Panel>("panelModel").Visible);
                Assert.True(t.Get<Button>("buttonBack").Enabled);
                t.Click("buttonBack");
                // Setting SelectedIndex directly reaches the last page, 8, which disables Next and
                // hides the model, while audio keeps playing.
                t.Tabs.SelectedIndex = 8;
                Assert.False(t.Get<Button>("buttonNext").Enabled);
                Assert.False(t.Get<Panel>("panelModel").Visible);
                Assert.True(t.Player.Ctlcontrols.Playing);
                // Page 8 was visited when it was set above. So reaching it again through Back and
                // Next loads Finish.wav without playing it.
                t.Click("buttonBack");
                t.Click("buttonNext");
                Assert.Equal("Media\\Finish.wav", t.Player.URL);
                Assert.False(t.Player.Ctlcontrols.Playing);
            }
        }

        [Fact]
        public void DeviceMotionMovesTheModelAndMarksThePageVisited()
        {
            using (var t = new Trainer(false, After(800, "motion 300 900 0 0 0 0")))
            {
                t.Click("buttonNext");
                // This is the form's own array, so it changes in place when the motion event
                // arrives.
                bool[] visited = t.Get<bool[]>("tabPageWasVisited");
                Assert.True(Trainer.Pump(() => visited[1], 5000));
                // On the up-down page the test expects element 13 of mathFrame to grow from the Y
                // value of 900, while element 12 stays 0 despite the X value of 300.
                Assert.True(Magellan.mathFrame[13] > 0);
                Assert.Equal(0, Magellan.mathFrame[12]);
                Assert.Equal(900, t.Get<Magellan.MagellanEvent>("magellanEvent").YData);
            }
        }

        [Fact]
        public void ZeroEventClearsTheAxes()
        {
            using (var t = new Trainer(false, After(800, "motion 0 900 0 0 0 0", "zero")))
            {
                t.Click("buttonNext");
                // Waits for both the page visit and the zero event. After the earlier 900, Y must
                // then be 0 again.
                Assert.True(Trainer.Pump(() => t.Get<bool[]>("tabPageWasVisited")[1] && t.Get<Magellan.MagellanEvent>("magellanEvent").EventType == Magellan.MagellanEventTypes.ZeroEvent, 5000));
                Assert.Equal(0, t.Get<Magellan.MagellanEvent>("magellanEvent").YData);
            }
        }

        [Fact]
        public void RepeatedMotionOnAnotherAxisShowsTheHintWithThePagePictures()
        {
            // Thirty strong X motions on the up-down page, where X is the wrong axis, must raise
            // BadMotionForm. Its first picture asks for more up-down and its second for less
            // left-right, both from the AlertBitmaps resources.
            var events = Enumerable.Repeat("motion 2000 0 0 0 0 0", 30).ToArray();
            using (var t = new Trainer(false, After(800, events)))
            {
                t.Click("buttonNext");
                Assert.True(Trainer.Pump(() => t.Dialogs.Count > 0, 8000));
                var hint = Assert.IsType<BadMotionForm>(t.Dialogs.Single());
                var names = hint.Controls.OfType<PictureBox>().Select(p => p.Name).ToArray();
                Assert.EndsWith("_more_panUD.jpg", names[0]);
                Assert.EndsWith("_less_panLR.jpg", names[1]);
                Assert.StartsWith("_3DDemo.AlertBitmaps.", names[0]);
            }
        }

        [Fact]
        public void MenusSetMotionBarModelRecordAndOpenTheirDialogs()
        {
            using (var t = new Trainer(false, After(1000, "motion 0 900 0 0 0 0")))
            {
                t.Click("buttonNext");
                t.Menu("menuItemMotionBar");
                // The motion bar shrinks the model panel from 469 to 385 pixels and shows the
                // meters. Toggling it again restores the panel and hides them.
                Assert.Equal(385, t.Get<Panel>("panelModel").Height);
                Assert.True(t.Get<Panel>("panelFeedbackMeter").Visible);
                Assert.True(t.Get<Label>("labelRotZ").Visible);
                t.Menu("menuItemMotionBar");
                Assert.Equal(469, t.Get<Panel>("panelModel").Height);
                Assert.False(t.Get<Label>("labelRotZ").Visible);

                t.Menu("menuItemRecord");
                // Record sets bit 0x10000 of oglDrawFlag.
                Assert.Equal(0x10000u, t.Get<uint>("oglDrawFlag") & 0x10000u);
                // The motion is drawn, and the recording ends with the drawn frame.
                Assert.True(Trainer.Pump(() => Magellan.mathFrame[13] > 0 && File.Exists("c:/3dgame.bin"), 5000));
                // The last 128 bytes are 16 doubles of 8 bytes each, and they must equal mathFrame
                // element by element.
                byte[] recording = File.ReadAllBytes("c:/3dgame.bin");
                Assert.Equal(Magellan.mathFrame, Enumerable.Range(0, 16).Select(i => BitConverter.ToDouble(recording, recording.Length - 128 + 8 * i)));
                Panel model = t.Get<Panel>("panelModel");
                using (var screen = new Bitmap(model.Width, model.Height))
                {
                    using (Graphics g = Graphics.FromImage(screen))
                        g.CopyFromScreen(model.PointToScreen(Point.Empty), Point.Empty, model.Size);
                    // Checks every pixel of the model area, copied from the screen, for Lime. This
                    // needs the form visible and uncovered.
                    Assert.Contains(Color.Lime.ToArgb(), Enumerable.Range(0, model.Width * model.Height).Select(i => screen.GetPixel(i % model.Width, i / model.Width).ToArgb()));
                }
                t.Menu("menuItemCube");
                // Cube sets the flag to exactly 1, which drops the record bit and unchecks Record.
                // Teapot then sets it to 0.
                Assert.Equal(1u, t.Get<uint>("oglDrawFlag"));
                Assert.False(t.Get<MenuItem>("menuItemRecord").Checked);
                t.Menu("menuItemTeapot");
                Assert.Equal(0u, t.Get<uint>("oglDrawFlag"));

                t.Menu("menuItemSpeedControl");
                t.Menu("menuItemAbout");
                // Both dialogs were shown modally and answered OK by the watcher, in menu order.
                Assert.Equal(new[] { typeof(SpeedControlForm), typeof(AboutDialogForm) }, t.DialogTypes);
                t.Menu("menuItemExit");
                // Exit disposes the form, so Dispose skips closing it.
                Assert.True(t.Form.IsDisposed);
            }
        }

        [Fact]
        public void RepeatReplaysThePageAudioAndDetailsOpensThePageDialog()
        {
            using (var t = new Trainer())
            {
                // Page 3's audio is stopped at 4 s, and Repeat must restart it playing from 0.
                t.Tabs.SelectedIndex = 3;
                t.Player.Ctlcontrols.stop();
                t.Player.Ctlcontrols.currentPosition = 4;
                t.Click("buttonZoomRepeat");
                Assert.True(t.Player.Ctlcontrols.Playing);
                Assert.Equal(0, t.Player.Ctlcontrols.currentPosition);
                Assert.Equal("Media\\PanFB.wav", t.Player.URL);
                t.Click("buttonZoomDetail");
                // Each details button opens its own dialog, in click order. Each dialog has a
                // single label, whose text is checked.
                t.Tabs.SelectedIndex = 8;
                t.Click("buttonFinishDetail");
                Assert.Equal(new[] { typeof(ZoomDetailsForm), typeof(FinishDetailsForm) }, t.DialogTypes);
                Assert.Contains("zoom in and out", t.Dialogs[0].Controls.OfType<Label>().Single().Text);
                Assert.Contains("six movements", t.Dialogs[1].Controls.OfType<Label>().Single().Text);
            }
        }

        [Fact]
        public void GameStagesAdvanceWhenTheModelReachesEachTarget()
        {
            // Right, up, towards the viewer: each stage's target in turn, offered again and again.
            var events = Enumerable.Range(0, 60).SelectMany(i => new[] { "motion 2500 0 0 0 0 0", "wait 150", "motion 0 2500 0 0 0 0", "wait 150", "motion 0 0 2500 0 0 0", "wait 150" }).ToArray();
            // The game starts on page 7 at stage 1, with bit 0x20000 set. Two stage-done dialogs
            // before game over mean three targets were reached, and afterwards the stage is back
            // to 0.
            using (var t = new Trainer(false, After(1500, events)))
            {
                t.Tabs.SelectedIndex = 7;
                t.Click("buttonPlayGame");
                Assert.Equal(1, t.Get<int>("gameStage"));
                Assert.Equal(0x20000u, t.Get<uint>("oglDrawFlag") & 0x20000u);
                Assert.True(Trainer.Pump(() => t.Dialogs.OfType<gameOverForm>().Any(), 30000));
                Assert.Equal(new[] { typeof(GameStartForm), typeof(gameStageDoneForm), typeof(gameStageDoneForm), typeof(gameOverForm) }, t.DialogTypes);
                Assert.Equal(0, t.Get<int>("gameStage"));
                // Playing and then stopping at once leaves the stage at 0 and hides the go
                // picture.
                t.Click("buttonPlayGame");
                t.Click("buttonGameStop");
                Assert.Equal(0, t.Get<int>("gameStage"));
                Assert.False(t.Get<PictureBox>("pictureBoxGameGo").Visible);
            }
        }

        /// <summary>
        /// Marks every page visited in Form1's own array; the tests below expect closing to then
        /// count the training as complete.
        /// </summary>
        static void VisitAll(Trainer t)
        {
            bool[] visited = t.Get<bool[]>("tabPageWasVisited");
            for (int i = 0; i < visited.Length; i++) visited[i] = true;
        }

        /// <summary>
        /// Null when the key or the value is missing.
        /// </summary>
        static string Progress() => Registry.CurrentUser.OpenSubKey(Trainer.Key)?.GetValue("Progress") as string;

        [Fact]
        public void ClosingIncompleteAsksTwiceAndNoKeepsTheTrainerOpen()
        {
            using (var t = new Trainer())
            {
                // Form3Dx5 is answered Yes and Form3Dx5a No. The No cancels the close, so the form
                // is not disposed.
                t.Answer = f => f is Form3Dx5a ? DialogResult.No : DialogResult.Yes;
                t.Form.Close();
                Assert.False(t.Form.IsDisposed);
                Assert.Equal(new[] { typeof(Form3Dx5), typeof(Form3Dx5a) }, t.DialogTypes);
                Assert.Contains("Spin", t.Dialogs[0].Controls.OfType<Label>().Single().Text);
            }
        }

        [Fact]
        public void ClosingCompleteCongratulatesOnceAndRecordsProgress()
        {
            using (var t = new Trainer())
            {
                // With every page visited, closing shows Form3Dx6 once and writes Progress "1".
                // The second trainer then closes without any dialog.
                VisitAll(t);
                t.Form.Close();
                Assert.True(t.Form.IsDisposed);
                Assert.Equal(new[] { typeof(Form3Dx6) }, t.DialogTypes);
                Assert.Equal("1", Progress());
            }
            using (var again = new Trainer())
            {
                again.Form.Close();
                Assert.Empty(again.Dialogs);
            }
        }

        [Fact]
        public void EvaluationModeGreetsAndListsTheMissingPagesAtClose()
        {
            // Progress -1 under LocalMachine starts evaluation mode. EvalStart greets at startup,
            // a No at close shows EvalEnd, and Progress under CurrentUser must be -1 as well.
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + Trainer.Key, "Progress", "-1");
            using (var t = new Trainer())
            {
                Assert.Equal(new[] { typeof(EvalStart) }, t.DialogTypes);
                t.Answer = f => DialogResult.No;
                t.Form.Close();
                Assert.IsType<EvalEnd>(t.Dialogs[1]);
                Assert.Equal("-1", Progress());
            }
            using (var t = new Trainer())
            {
                VisitAll(t);
                // With all pages visited, answering EvalComplete with Yes keeps the form open yet
                // records Progress 1. After that a new trainer starts with no dialog.
                t.Answer = f => f is EvalComplete ? DialogResult.Yes : DialogResult.OK;
                t.Form.Close();
                Assert.False(t.Form.IsDisposed);
                Assert.Equal("1", Progress());
            }
            using (var t = new Trainer())
                Assert.Empty(t.Dialogs);
        }

        [Fact]
        public void CompletionNeedsTheLessonPagesFromLeftRightOnButNotUpDown()
        {
            using (var t = new Trainer())
            {
                bool[] visited = t.Get<bool[]>("tabPageWasVisited");
                // Pages 2 to 7 are enough for Form3Dx6, while indexes 0, 1 and 8 stay unvisited.
                for (int i = 2; i <= 7; i++) visited[i] = true;
                t.Form.Close();
                Assert.Equal(new[] { typeof(Form3Dx6) }, t.DialogTypes);
            }
        }

        [Fact]
        public void AMotionWithoutWrongAxesStartsTheHintCountAgain()
        {
            var wrong = Enumerable.Repeat("motion 2000 0 0 0 0 0", 20);
            // Twenty wrong-axis motions, one correct Y motion, twenty more, then Y 900. The
            // correct motion restarts the count, so neither run of twenty raises the hint, and
            // badMotionTotalCnt ends at 0.
            var events = wrong.Concat(new[] { "motion 0 2000 0 0 0 0" }).Concat(wrong).Concat(new[] { "motion 0 900 0 0 0 0" }).ToArray();
            using (var t = new Trainer(false, After(800, events)))
            {
                t.Click("buttonNext");
                Assert.True(Trainer.Pump(() => t.Get<Magellan.MagellanEvent>("magellanEvent").YData == 900, 8000));
                Assert.Empty(t.Dialogs);
                Assert.Equal(0, t.Get<int>("badMotionTotalCnt"));
            }
        }

        [Fact]
        public void CommandLineArgumentShowsTheWelcomeDialog()
        {
            // Passing true as commandLine must make Form1 show Form3Dx4 at start and no other
            // dialog.
            using (var t = new Trainer(true))
                Assert.Equal(new[] { typeof(Form3Dx4) }, t.DialogTypes);
        }
    }
}
