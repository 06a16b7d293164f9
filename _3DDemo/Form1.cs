/*
 * Runs a tabbed trainer for a six-axis motion controller: the constructor picks the UI culture and
 * the evaluation mode from the registry, and Form1_Load starts the device, the OpenGL context and
 * the off-screen bitmap before any input is handled. Device messages arrive through WndProc, which
 * checks them against the current page's allowed axis with validMotion, applies accepted ones to
 * Magellan's transform, redraws the model in panelModel and refreshes the per-axis bars of
 * DrawMotionBar. Each page change in tabControl1_SelectedIndexChanged resets the view, the allowed
 * motion, the bad-motion counters, the GIF animation and the page audio. Pages count as visited on
 * entry or on the first controller input, and Form1_Closing uses those flags with the registry
 * Progress value to choose its closing dialogs. On the AllActive page a timed game runs in stages
 * through nextGameStage, which advances whenever the draw call reports a nonzero result.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Globalization;
using AxWMPLib;
using _3Dx;
using Microsoft.Win32;

namespace _3DDemo
{
    /// <summary>
    /// Main trainer window.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Name of the progress value under TRAINER_REGKEY; the constructor reads it under both
        /// HKLM and HKCU, and Form1_Closing writes "1" or "-1" under HKCU.
        /// </summary>
        private const string TRAINER_PROGRESS_REGKEY = "Progress";
        private const string TRAINER_REGKEY = @"Software\dravaNo\3DxTrainer";
        /// <summary>
        /// Bits of oglDrawFlag, which goes unchanged to every OpenGL.WGL draw call: the ghost bit
        /// is set and cleared by setOglGhostFlag, the record bit by the Record menu item, and the
        /// low 16 bits select the model, CUBE_MODEL_FLAG for the cube or zero for the teapot.
        /// </summary>
        private const UInt32 GHOST_VIEW_FLAG = 0x20000;
        private const UInt32 RECORD_FLAG = 0x10000;
        private const UInt32 CUBE_MODEL_FLAG = 0x1;
        /// <summary>
        /// ANDing with this mask clears the low 16 model bits and keeps the ghost and record bits,
        /// for example 0x30001 &amp; 0xffff0000 gives 0x30000.
        /// </summary>
        private const UInt32 MODEL_FLAG_MASK = 0xffff0000;
        /// <summary>
        /// Off-screen bitmap and its Graphics, sized to panelFeedbackMeter's client area;
        /// DrawMotionBar draws into them and copies the bitmap to the panel in one call. Form1_Load
        /// creates them and panelFeedbackMeter_SizeChanged recreates them on each nonzero resize.
        /// </summary>
        private Bitmap offScreenBmp = null;
        private Graphics offScreenDC = null;
        /// <summary>
        /// Throttle counter read and advanced by DrawMotionBar; storing 50 makes its next call draw
        /// at once.
        /// </summary>
        private int motionBarCount;
        /// <summary>
        /// One flag per tab page. Start and finish pages are set on entry and lesson pages on the
        /// first controller input there; an unset flag makes setAudioFile autoplay, and
        /// Form1_Closing reads the flags to decide completion.
        /// </summary>
        private bool[] tabPageWasVisited;
        /// <summary>
        /// Cleared on every page change, so only the first input on a page marks that page visited.
        /// </summary>
        private bool controllerWasMoved;

        /// <summary>
        /// Last device event filled in WndProc; DrawMotionBar reads its six axis values, so zeroing
        /// them on a zero event flattens all bars.
        /// </summary>
        private  Magellan.MagellanEvent magellanEvent;
        /// <summary>
        /// Handles filled by OpenGL.WGL.DemoInitOpenGL; while m_uint_RC is zero both
        /// panelModel_Paint and the input path in WndProc skip drawing.
        /// </summary>
        private UInt32 m_uint_DC;
        private UInt32 m_uint_RC;
        private UInt32 oglDrawFlag;

        /// <summary>
        /// Game progress: 0 is idle, 1 to 3 are running rounds, and nextGameStage turns 4 back into
        /// 0.
        /// </summary>
        private int gameStage;
        /// <summary>
        /// Sum of round times; gameStartTime is taken at the end of nextGameStage, after the dialog
        /// and the Go image, so each round is timed from then.
        /// </summary>
        private TimeSpan gameTotalTime;
        private DateTime gameStartTime;
        /// <summary>
        /// True while nextGameStage shows its dialog; it blocks a second stage change and keeps
        /// WndProc from applying input meanwhile.
        /// </summary>
        private bool gameDlgIsVisible = false;

        /// <summary>
        /// Picture box whose GIF OnFrameChanged advances; pictureBoxGif_Paint sets it to the box
        /// that last painted.
        /// </summary>
        private PictureBox activePictureBox;
        /// <summary>
        /// Frame updates done so far and the limit; OnFrameChanged stops the animation when
        /// animateCount reaches maxAnimateCount.
        /// </summary>
        private int animateCount;
        private int maxAnimateCount;

        /// <summary>
        /// Count of readings beyond the threshold on axes other than the lesson's, as a total and
        /// per axis in the Y, X, Z, B, A, C order used by validMotion; a clean event resets them.
        /// </summary>
        private int badMotionTotalCnt;
        private int[] badMotionCounts;
        /// <summary>
        /// Guards showMotionErrorDlg against opening a second dialog while its modal loop still
        /// dispatches device messages into WndProc.
        /// </summary>
        private bool isErrorDlgVisible = false;

        /// <summary>
        /// Set by the constructor from the registry progress values; it selects the evaluation
        /// dialogs in Form1_Load and Form1_Closing.
        /// </summary>
        private bool isEvalVersion;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.StatusBar statusBar1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Label labelRotX;
        private System.Windows.Forms.Label labelPanUD;
        private System.Windows.Forms.Label labelRotY;
        private System.Windows.Forms.Label labelZoom;
        private System.Windows.Forms.Label labelPanLR;
        private System.Windows.Forms.Label labelRotZ;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.Button buttonBack;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.MenuItem menuItemReset;
        private System.Windows.Forms.MenuItem menuItemExit;
        private System.Windows.Forms.MenuItem menuItemAbout;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.PictureBox pictureBox5;
        private System.Windows.Forms.PictureBox pictureBox6;
        private System.Windows.Forms.PictureBox pictureBox7;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItemCube;
        private System.Windows.Forms.MenuItem menuItemTeapot;

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.PictureBox pictureBox8;
        private System.Windows.Forms.PictureBox pictureBox9;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItemMotionBar;
        private System.Windows.Forms.PictureBox pictureBox11;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem menuItemSpeedControl;
        private System.Windows.Forms.PictureBox pictureBox13;
        private System.Windows.Forms.PictureBox pictureBox14;
        private System.Windows.Forms.PictureBox pictureBox15;
        private System.Windows.Forms.PictureBox pictureBox16;
        private System.Windows.Forms.PictureBox pictureBox17;
        private System.Windows.Forms.PictureBox pictureBox18;
        private System.Windows.Forms.Button buttonPanUDDetail;
        private System.Windows.Forms.Button buttonPanLRDetail;
        private System.Windows.Forms.Button buttonZoomDetail;
        private System.Windows.Forms.Button buttonRotYDetail;
        private System.Windows.Forms.Button buttonRotXDetail;
        private System.Windows.Forms.Button buttonRotZDetail;
        private System.Windows.Forms.Button buttonAllActiveDetail;
        private System.Windows.Forms.Button buttonFinishDetail;
        private System.Windows.Forms.MenuItem menuItemMotionHints;
        private System.Windows.Forms.Panel panelModel;
        private System.Windows.Forms.Panel panelFeedbackMeter;
        private System.Windows.Forms.Button buttonPanUDRepeat;
        private System.Windows.Forms.Button buttonPanLRRepeat;
        private System.Windows.Forms.Button buttonZoomRepeat;
        private System.Windows.Forms.Button buttonRotYRepeat;
        private System.Windows.Forms.Button buttonRotXRepeat;
        private System.Windows.Forms.Button buttonRotZRepeat;
        private System.Windows.Forms.Button buttonAllActiveRepeat;
        private System.Windows.Forms.MenuItem menuItemRecord;
        private System.Windows.Forms.Button buttonPlayGame;
        private System.Windows.Forms.TabPage tabPageAllActive;
        private System.Windows.Forms.MenuItem menuItemGameMode;
        private System.Windows.Forms.TabPage tabPagePanUD;
        private System.Windows.Forms.TabPage tabPagePanLR;
        private System.Windows.Forms.TabPage tabPageZoom;
        private System.Windows.Forms.TabPage tabPageStart;
        private System.Windows.Forms.TabPage tabPageRotY;
        private System.Windows.Forms.TabPage tabPageRotX;
        private System.Windows.Forms.TabPage tabPageRotZ;
        private System.Windows.Forms.TabPage tabPageFinish;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button buttonGameStop;
        private System.Windows.Forms.PictureBox pictureBoxGameGo;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItemLangEnglish;
        private System.Windows.Forms.MenuItem menuItemLangFrench;
        private System.Windows.Forms.MenuItem menuItemLangGerman;
        private AxWindowsMediaPlayer axWindowsMediaPlayer1;

        /// <summary>
        /// Delegate registered with ImageAnimator; null means no animation is running, which
        /// OnFrameChanged and startAnimation both test.
        /// </summary>
        private EventHandler animationEventHandler = null;

        /// <summary>
        /// Set from Main when any command-line argument is given; Form1_Load then shows Form3Dx4,
        /// unless the evaluation dialog is shown instead.
        /// </summary>
        public bool Show3Dx4;

        public  Form1(bool Show3Dx4)
        {
            RegistryKey rkHKLM = Registry.LocalMachine;
            RegistryKey rkHKCU = Registry.CurrentUser;
            RegistryKey subkey;
            string s = "";
            string sProgress = "";

            this.Show3Dx4 = Show3Dx4;
            try
            {
                // The UI culture first follows the regional culture, and a non-empty CurrentLocale
                // value under TRAINER_REGKEY in HKLM overrides it. If the key is missing, subkey
                // is null, the GetValue call throws, and the empty catch keeps the regional
                // culture.
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
                // The key is closed also when the value is missing.
                using (subkey = rkHKLM.OpenSubKey(TRAINER_REGKEY))
                {
                    s = subkey.GetValue("CurrentLocale").ToString();
                }
                if (s.Length > 0)
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(s);
                }
            }
            catch
            {
            }
            try
            {
                // Determine if the EVAL version of the trainer is installed. If the HKLM key,
                // "Software\dravaNo\3DxTrainer\Progress" is negative, the EVAL version of the 
                // trainer has been installed, unless the HKCU "Progress" key is positive.
                isEvalVersion = false;
                // Worked cases: HKLM "-1" with HKCU "1" leaves isEvalVersion false. HKLM "-1" with
                // no HKCU key throws only after the flag was set true, so it stays true. A missing
                // HKLM key or a non-numeric value throws before that and leaves it false.
                subkey = rkHKLM.OpenSubKey(TRAINER_REGKEY);
                sProgress = subkey.GetValue(TRAINER_PROGRESS_REGKEY).ToString();
                subkey.Close();
                if (sProgress.Length > 0)
                {
                    if (Int32.Parse(sProgress) < 0)
                    {
                        isEvalVersion = true;
                        subkey = rkHKCU.OpenSubKey(TRAINER_REGKEY);
                        sProgress = subkey.GetValue(TRAINER_PROGRESS_REGKEY).ToString();
                        subkey.Close();
                        if (sProgress.Length > 0)
                        {
                            if (Int32.Parse(sProgress) > 0)
                            {
                                isEvalVersion = false;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            rkHKCU.Close();
            rkHKLM.Close();

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // One counter per axis, indexed like the motions array in validMotion.
            badMotionCounts = new int[6];

            // Must follow InitializeComponent, because tabControl1 and its pages exist only after
            // it; with the nine pages added there the array has nine entries.
            tabPageWasVisited = new bool[tabControl1.TabCount];

            m_uint_DC = 0;
            m_uint_RC = 0;
            oglDrawFlag = 0;

            gameStage = 0;
            gameTotalTime = new TimeSpan(0);
            gameStartTime = new DateTime(0);
            activePictureBox = null;
            animationEventHandler = null;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The device shutdown calls and disposal of components run only on an explicit
            // Dispose, not on the finalizer path.
            if( disposing )
            {
                BriteZa.SiTerminate();
                Magellan.CloseDevice();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageStart = new System.Windows.Forms.TabPage();
            this.axWindowsMediaPlayer1 = new AxWMPLib.AxWindowsMediaPlayer();
            this.pictureBox11 = new System.Windows.Forms.PictureBox();
            this.tabPagePanUD = new System.Windows.Forms.TabPage();
            this.buttonPanUDRepeat = new System.Windows.Forms.Button();
            this.buttonPanUDDetail = new System.Windows.Forms.Button();
            this.pictureBox9 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.tabPagePanLR = new System.Windows.Forms.TabPage();
            this.buttonPanLRRepeat = new System.Windows.Forms.Button();
            this.buttonPanLRDetail = new System.Windows.Forms.Button();
            this.pictureBox13 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.tabPageZoom = new System.Windows.Forms.TabPage();
            this.buttonZoomRepeat = new System.Windows.Forms.Button();
            this.buttonZoomDetail = new System.Windows.Forms.Button();
            this.pictureBox14 = new System.Windows.Forms.PictureBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.tabPageRotY = new System.Windows.Forms.TabPage();
            this.buttonRotYRepeat = new System.Windows.Forms.Button();
            this.buttonRotYDetail = new System.Windows.Forms.Button();
            this.pictureBox15 = new System.Windows.Forms.PictureBox();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.tabPageRotX = new System.Windows.Forms.TabPage();
            this.buttonRotXRepeat = new System.Windows.Forms.Button();
            this.buttonRotXDetail = new System.Windows.Forms.Button();
            this.pictureBox16 = new System.Windows.Forms.PictureBox();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.tabPageRotZ = new System.Windows.Forms.TabPage();
            this.buttonRotZRepeat = new System.Windows.Forms.Button();
            this.buttonRotZDetail = new System.Windows.Forms.Button();
            this.pictureBox17 = new System.Windows.Forms.PictureBox();
            this.pictureBox6 = new System.Windows.Forms.PictureBox();
            this.tabPageAllActive = new System.Windows.Forms.TabPage();
            this.buttonPlayGame = new System.Windows.Forms.Button();
            this.buttonAllActiveRepeat = new System.Windows.Forms.Button();
            this.buttonAllActiveDetail = new System.Windows.Forms.Button();
            this.pictureBox18 = new System.Windows.Forms.PictureBox();
            this.pictureBox7 = new System.Windows.Forms.PictureBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonGameStop = new System.Windows.Forms.Button();
            this.tabPageFinish = new System.Windows.Forms.TabPage();
            this.buttonFinishDetail = new System.Windows.Forms.Button();
            this.pictureBox8 = new System.Windows.Forms.PictureBox();
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItemReset = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItemAbout = new System.Windows.Forms.MenuItem();
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItemMotionBar = new System.Windows.Forms.MenuItem();
            this.menuItemMotionHints = new System.Windows.Forms.MenuItem();
            this.menuItemRecord = new System.Windows.Forms.MenuItem();
            this.menuItemGameMode = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItemSpeedControl = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItemLangEnglish = new System.Windows.Forms.MenuItem();
            this.menuItemLangFrench = new System.Windows.Forms.MenuItem();
            this.menuItemLangGerman = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItemCube = new System.Windows.Forms.MenuItem();
            this.menuItemTeapot = new System.Windows.Forms.MenuItem();
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.panelModel = new System.Windows.Forms.Panel();
            this.pictureBoxGameGo = new System.Windows.Forms.PictureBox();
            this.panelFeedbackMeter = new System.Windows.Forms.Panel();
            this.labelRotX = new System.Windows.Forms.Label();
            this.labelPanUD = new System.Windows.Forms.Label();
            this.labelRotY = new System.Windows.Forms.Label();
            this.labelZoom = new System.Windows.Forms.Label();
            this.labelPanLR = new System.Windows.Forms.Label();
            this.labelRotZ = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPageStart.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox11)).BeginInit();
            this.tabPagePanUD.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tabPagePanLR.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox13)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.tabPageZoom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox14)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.tabPageRotY.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox15)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.tabPageRotX.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            this.tabPageRotZ.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox17)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).BeginInit();
            this.tabPageAllActive.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox18)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.tabPageFinish.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).BeginInit();
            this.panelModel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGameGo)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPageStart);
            this.tabControl1.Controls.Add(this.tabPagePanUD);
            this.tabControl1.Controls.Add(this.tabPagePanLR);
            this.tabControl1.Controls.Add(this.tabPageZoom);
            this.tabControl1.Controls.Add(this.tabPageRotY);
            this.tabControl1.Controls.Add(this.tabPageRotX);
            this.tabControl1.Controls.Add(this.tabPageRotZ);
            this.tabControl1.Controls.Add(this.tabPageAllActive);
            this.tabControl1.Controls.Add(this.tabPageFinish);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControl1.Tag = "";
            this.toolTip1.SetToolTip(this.tabControl1, resources.GetString("tabControl1.ToolTip"));
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPageStart
            // 
            this.tabPageStart.BackColor = System.Drawing.SystemColors.Window;
            this.tabPageStart.Controls.Add(this.axWindowsMediaPlayer1);
            this.tabPageStart.Controls.Add(this.pictureBox11);
            resources.ApplyResources(this.tabPageStart, "tabPageStart");
            this.tabPageStart.Name = "tabPageStart";
            this.tabPageStart.UseVisualStyleBackColor = true;
            // 
            // axWindowsMediaPlayer1
            // 
            resources.ApplyResources(this.axWindowsMediaPlayer1, "axWindowsMediaPlayer1");
            this.axWindowsMediaPlayer1.Name = "axWindowsMediaPlayer1";
            this.axWindowsMediaPlayer1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWindowsMediaPlayer1.OcxState")));
            // 
            // pictureBox11
            // 
            this.pictureBox11.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.pictureBox11, "pictureBox11");
            this.pictureBox11.Name = "pictureBox11";
            this.pictureBox11.TabStop = false;
            // 
            // tabPagePanUD
            // 
            this.tabPagePanUD.BackColor = System.Drawing.SystemColors.Window;
            this.tabPagePanUD.Controls.Add(this.buttonPanUDRepeat);
            this.tabPagePanUD.Controls.Add(this.buttonPanUDDetail);
            this.tabPagePanUD.Controls.Add(this.pictureBox9);
            this.tabPagePanUD.Controls.Add(this.pictureBox1);
            resources.ApplyResources(this.tabPagePanUD, "tabPagePanUD");
            this.tabPagePanUD.Name = "tabPagePanUD";
            this.tabPagePanUD.UseVisualStyleBackColor = true;
            // 
            // buttonPanUDRepeat
            // 
            resources.ApplyResources(this.buttonPanUDRepeat, "buttonPanUDRepeat");
            this.buttonPanUDRepeat.BackColor = System.Drawing.SystemColors.Control;
            this.buttonPanUDRepeat.Name = "buttonPanUDRepeat";
            this.buttonPanUDRepeat.UseVisualStyleBackColor = false;
            this.buttonPanUDRepeat.Click += new System.EventHandler(this.repeatMediaFile);
            // 
            // buttonPanUDDetail
            // 
            resources.ApplyResources(this.buttonPanUDDetail, "buttonPanUDDetail");
            this.buttonPanUDDetail.BackColor = System.Drawing.SystemColors.Control;
            this.buttonPanUDDetail.Name = "buttonPanUDDetail";
            this.buttonPanUDDetail.UseVisualStyleBackColor = false;
            this.buttonPanUDDetail.Click += new System.EventHandler(this.buttonDetail_Click);
            // 
            // pictureBox9
            // 
            resources.ApplyResources(this.pictureBox9, "pictureBox9");
            this.pictureBox9.Name = "pictureBox9";
            this.pictureBox9.TabStop = false;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox1, resources.GetString("pictureBox1.ToolTip"));
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxGif_Paint);
            // 
            // tabPagePanLR
            // 
            this.tabPagePanLR.BackColor = System.Drawing.SystemColors.Window;
            this.tabPagePanLR.Controls.Add(this.buttonPanLRRepeat);
            this.tabPagePanLR.Controls.Add(this.buttonPanLRDetail);
            this.tabPagePanLR.Controls.Add(this.pictureBox13);
            this.tabPagePanLR.Controls.Add(this.pictureBox2);
            resources.ApplyResources(this.tabPagePanLR, "tabPagePanLR");
            this.tabPagePanLR.Name = "tabPagePanLR";
            this.tabPagePanLR.UseVisualStyleBackColor = true;
            // 
            // buttonPanLRRepeat
            // 
            resources.ApplyResources(this.buttonPanLRRepeat, "buttonPanLRRepeat");
            this.buttonPanLRRepeat.BackColor = System.Drawing.SystemColors.Control;
            this.buttonPanLRRepeat.Name = "buttonPanLRRepeat";
            this.buttonPanLRRepeat.UseVisualStyleBackColor = false;
            this.buttonPanLRRepeat.Click += new System.EventHandler(this.repeatMediaFile);
            // 
            // buttonPanLRDetail
            // 
            resources.ApplyResources(this.buttonPanLRDetail, "buttonPanLRDetail");
            this.buttonPanLRDetail.BackColor = System.Drawing.SystemColors.Control;
            this.buttonPanLRDetail.Name = "buttonPanLRDetail";
            this.buttonPanLRDetail.UseVisualStyleBackColor = false;
            this.buttonPanLRDetail.Click += new System.EventHandler(this.buttonDetail_Click);
            // 
            // pictureBox13
            // 
            resources.ApplyResources(this.pictureBox13, "pictureBox13");
            this.pictureBox13.Name = "pictureBox13";
            this.pictureBox13.TabStop = false;
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox2, resources.GetString("pictureBox2.ToolTip"));
            this.pictureBox2.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxGif_Paint);
            // 
            // tabPageZoom
            // 
            this.tabPageZoom.BackColor = System.Drawing.SystemColors.Window;
            this.tabPageZoom.Controls.Add(this.buttonZoomRepeat);
            this.tabPageZoom.Controls.Add(this.buttonZoomDetail);
            this.tabPageZoom.Controls.Add(this.pictureBox14);
            this.tabPageZoom.Controls.Add(this.pictureBox3);
            resources.ApplyResources(this.tabPageZoom, "tabPageZoom");
            this.tabPageZoom.Name = "tabPageZoom";
            this.tabPageZoom.UseVisualStyleBackColor = true;
            // 
            // buttonZoomRepeat
            // 
            resources.ApplyResources(this.buttonZoomRepeat, "buttonZoomRepeat");
            this.buttonZoomRepeat.BackColor = System.Drawing.SystemColors.Control;
            this.buttonZoomRepeat.Name = "buttonZoomRepeat";
            this.buttonZoomRepeat.UseVisualStyleBackColor = false;
            this.buttonZoomRepeat.Click += new System.EventHandler(this.repeatMediaFile);
            // 
            // buttonZoomDetail
            // 
            resources.ApplyResources(this.buttonZoomDetail, "buttonZoomDetail");
            this.buttonZoomDetail.BackColor = System.Drawing.SystemColors.Control;
            this.buttonZoomDetail.Name = "buttonZoomDetail";
            this.buttonZoomDetail.UseVisualStyleBackColor = false;
            this.buttonZoomDetail.Click += new System.EventHandler(this.buttonDetail_Click);
            // 
            // pictureBox14
            // 
            resources.ApplyResources(this.pictureBox14, "pictureBox14");
            this.pictureBox14.Name = "pictureBox14";
            this.pictureBox14.TabStop = false;
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox3, resources.GetString("pictureBox3.ToolTip"));
            this.pictureBox3.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxGif_Paint);
            // 
            // tabPageRotY
            // 
            this.tabPageRotY.BackColor = System.Drawing.SystemColors.Window;
            this.tabPageRotY.Controls.Add(this.buttonRotYRepeat);
            this.tabPageRotY.Controls.Add(this.buttonRotYDetail);
            this.tabPageRotY.Controls.Add(this.pictureBox15);
            this.tabPageRotY.Controls.Add(this.pictureBox4);
            resources.ApplyResources(this.tabPageRotY, "tabPageRotY");
            this.tabPageRotY.Name = "tabPageRotY";
            this.tabPageRotY.UseVisualStyleBackColor = true;
            // 
            // buttonRotYRepeat
            // 
            resources.ApplyResources(this.buttonRotYRepeat, "buttonRotYRepeat");
            this.buttonRotYRepeat.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRotYRepeat.Name = "buttonRotYRepeat";
            this.buttonRotYRepeat.UseVisualStyleBackColor = false;
            this.buttonRotYRepeat.Click += new System.EventHandler(this.repeatMediaFile);
            // 
            // buttonRotYDetail
            // 
            resources.ApplyResources(this.buttonRotYDetail, "buttonRotYDetail");
            this.buttonRotYDetail.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRotYDetail.Name = "buttonRotYDetail";
            this.buttonRotYDetail.UseVisualStyleBackColor = false;
            this.buttonRotYDetail.Click += new System.EventHandler(this.buttonDetail_Click);
            // 
            // pictureBox15
            // 
            resources.ApplyResources(this.pictureBox15, "pictureBox15");
            this.pictureBox15.Name = "pictureBox15";
            this.pictureBox15.TabStop = false;
            // 
            // pictureBox4
            // 
            resources.ApplyResources(this.pictureBox4, "pictureBox4");
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox4, resources.GetString("pictureBox4.ToolTip"));
            this.pictureBox4.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxGif_Paint);
            // 
            // tabPageRotX
            // 
            this.tabPageRotX.BackColor = System.Drawing.SystemColors.Window;
            this.tabPageRotX.Controls.Add(this.buttonRotXRepeat);
            this.tabPageRotX.Controls.Add(this.buttonRotXDetail);
            this.tabPageRotX.Controls.Add(this.pictureBox16);
            this.tabPageRotX.Controls.Add(this.pictureBox5);
            resources.ApplyResources(this.tabPageRotX, "tabPageRotX");
            this.tabPageRotX.Name = "tabPageRotX";
            this.tabPageRotX.UseVisualStyleBackColor = true;
            // 
            // buttonRotXRepeat
            // 
            resources.ApplyResources(this.buttonRotXRepeat, "buttonRotXRepeat");
            this.buttonRotXRepeat.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRotXRepeat.Name = "buttonRotXRepeat";
            this.buttonRotXRepeat.UseVisualStyleBackColor = false;
            this.buttonRotXRepeat.Click += new System.EventHandler(this.repeatMediaFile);
            // 
            // buttonRotXDetail
            // 
            resources.ApplyResources(this.buttonRotXDetail, "buttonRotXDetail");
            this.buttonRotXDetail.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRotXDetail.Name = "buttonRotXDetail";
            this.buttonRotXDetail.UseVisualStyleBackColor = false;
            this.buttonRotXDetail.Click += new System.EventHandler(this.buttonDetail_Click);
            // 
            // pictureBox16
            // 
            resources.ApplyResources(this.pictureBox16, "pictureBox16");
            this.pictureBox16.Name = "pictureBox16";
            this.pictureBox16.TabStop = false;
            // 
            // pictureBox5
            // 
            resources.ApplyResources(this.pictureBox5, "pictureBox5");
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox5, resources.GetString("pictureBox5.ToolTip"));
            this.pictureBox5.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxGif_Paint);
            // 
            // tabPageRotZ
            // 
            this.tabPageRotZ.BackColor = System.Drawing.SystemColors.Window;
            this.tabPageRotZ.Controls.Add(this.buttonRotZRepeat);
            this.tabPageRotZ.Controls.Add(this.buttonRotZDetail);
            this.tabPageRotZ.Controls.Add(this.pictureBox17);
            this.tabPageRotZ.Controls.Add(this.pictureBox6);
            resources.ApplyResources(this.tabPageRotZ, "tabPageRotZ");
            this.tabPageRotZ.Name = "tabPageRotZ";
            this.tabPageRotZ.UseVisualStyleBackColor = true;
            // 
            // buttonRotZRepeat
            // 
            resources.ApplyResources(this.buttonRotZRepeat, "buttonRotZRepeat");
            this.buttonRotZRepeat.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRotZRepeat.Name = "buttonRotZRepeat";
            this.buttonRotZRepeat.UseVisualStyleBackColor = false;
            this.buttonRotZRepeat.Click += new System.EventHandler(this.repeatMediaFile);
            // 
            // buttonRotZDetail
            // 
            resources.ApplyResources(this.buttonRotZDetail, "buttonRotZDetail");
            this.buttonRotZDetail.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRotZDetail.Name = "buttonRotZDetail";
            this.buttonRotZDetail.UseVisualStyleBackColor = false;
            this.buttonRotZDetail.Click += new System.EventHandler(this.buttonDetail_Click);
            // 
            // pictureBox17
            // 
            resources.ApplyResources(this.pictureBox17, "pictureBox17");
            this.pictureBox17.Name = "pictureBox17";
            this.pictureBox17.TabStop = false;
            // 
            // pictureBox6
            // 
            resources.ApplyResources(this.pictureBox6, "pictureBox6");
            this.pictureBox6.Name = "pictureBox6";
            this.pictureBox6.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox6, resources.GetString("pictureBox6.ToolTip"));
            this.pictureBox6.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxGif_Paint);
            // 
            // tabPageAllActive
            // 
            this.tabPageAllActive.BackColor = System.Drawing.SystemColors.Window;
            this.tabPageAllActive.Controls.Add(this.buttonPlayGame);
            this.tabPageAllActive.Controls.Add(this.buttonAllActiveRepeat);
            this.tabPageAllActive.Controls.Add(this.buttonAllActiveDetail);
            this.tabPageAllActive.Controls.Add(this.pictureBox18);
            this.tabPageAllActive.Controls.Add(this.pictureBox7);
            this.tabPageAllActive.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.tabPageAllActive, "tabPageAllActive");
            this.tabPageAllActive.Name = "tabPageAllActive";
            this.tabPageAllActive.UseVisualStyleBackColor = true;
            // 
            // buttonPlayGame
            // 
            this.buttonPlayGame.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.buttonPlayGame, "buttonPlayGame");
            this.buttonPlayGame.Name = "buttonPlayGame";
            this.buttonPlayGame.UseVisualStyleBackColor = false;
            this.buttonPlayGame.Click += new System.EventHandler(this.buttonPlayGame_Click);
            // 
            // buttonAllActiveRepeat
            // 
            resources.ApplyResources(this.buttonAllActiveRepeat, "buttonAllActiveRepeat");
            this.buttonAllActiveRepeat.BackColor = System.Drawing.SystemColors.Control;
            this.buttonAllActiveRepeat.Name = "buttonAllActiveRepeat";
            this.buttonAllActiveRepeat.UseVisualStyleBackColor = false;
            this.buttonAllActiveRepeat.Click += new System.EventHandler(this.repeatMediaFile);
            // 
            // buttonAllActiveDetail
            // 
            resources.ApplyResources(this.buttonAllActiveDetail, "buttonAllActiveDetail");
            this.buttonAllActiveDetail.BackColor = System.Drawing.SystemColors.Control;
            this.buttonAllActiveDetail.Name = "buttonAllActiveDetail";
            this.buttonAllActiveDetail.UseVisualStyleBackColor = false;
            this.buttonAllActiveDetail.Click += new System.EventHandler(this.buttonDetail_Click);
            // 
            // pictureBox18
            // 
            resources.ApplyResources(this.pictureBox18, "pictureBox18");
            this.pictureBox18.Name = "pictureBox18";
            this.pictureBox18.TabStop = false;
            // 
            // pictureBox7
            // 
            resources.ApplyResources(this.pictureBox7, "pictureBox7");
            this.pictureBox7.Name = "pictureBox7";
            this.pictureBox7.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox7, resources.GetString("pictureBox7.ToolTip"));
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.buttonGameStop);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // buttonGameStop
            // 
            resources.ApplyResources(this.buttonGameStop, "buttonGameStop");
            this.buttonGameStop.Name = "buttonGameStop";
            this.buttonGameStop.Click += new System.EventHandler(this.buttonGameStop_Click);
            // 
            // tabPageFinish
            // 
            this.tabPageFinish.BackColor = System.Drawing.Color.FromArgb(128, 191, 86);
            this.tabPageFinish.Controls.Add(this.buttonFinishDetail);
            this.tabPageFinish.Controls.Add(this.pictureBox8);
            resources.ApplyResources(this.tabPageFinish, "tabPageFinish");
            this.tabPageFinish.Name = "tabPageFinish";
            this.tabPageFinish.UseVisualStyleBackColor = true;
            // 
            // buttonFinishDetail
            // 
            resources.ApplyResources(this.buttonFinishDetail, "buttonFinishDetail");
            this.buttonFinishDetail.BackColor = System.Drawing.SystemColors.Control;
            this.buttonFinishDetail.Name = "buttonFinishDetail";
            this.buttonFinishDetail.UseVisualStyleBackColor = false;
            this.buttonFinishDetail.Click += new System.EventHandler(this.buttonDetail_Click);
            // 
            // pictureBox8
            // 
            resources.ApplyResources(this.pictureBox8, "pictureBox8");
            this.pictureBox8.Name = "pictureBox8";
            this.pictureBox8.TabStop = false;
            // 
            // statusBar1
            // 
            resources.ApplyResources(this.statusBar1, "statusBar1");
            this.statusBar1.Name = "statusBar1";
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemReset,
            this.menuItem6,
            this.menuItemExit});
            resources.ApplyResources(this.menuItem1, "menuItem1");
            // 
            // menuItemReset
            // 
            this.menuItemReset.Index = 0;
            resources.ApplyResources(this.menuItemReset, "menuItemReset");
            this.menuItemReset.Click += new System.EventHandler(this.resetModelView);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 1;
            resources.ApplyResources(this.menuItem6, "menuItem6");
            // 
            // menuItemExit
            // 
            this.menuItemExit.Index = 2;
            resources.ApplyResources(this.menuItemExit, "menuItemExit");
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 3;
            this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemAbout});
            resources.ApplyResources(this.menuItem2, "menuItem2");
            // 
            // menuItemAbout
            // 
            this.menuItemAbout.Index = 0;
            resources.ApplyResources(this.menuItemAbout, "menuItemAbout");
            this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem4,
            this.menuItem3,
            this.menuItem2});
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 1;
            this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemMotionBar,
            this.menuItemMotionHints,
            this.menuItemRecord,
            this.menuItemGameMode,
            this.menuItem7,
            this.menuItemSpeedControl,
            this.menuItem5});
            resources.ApplyResources(this.menuItem4, "menuItem4");
            // 
            // menuItemMotionBar
            // 
            this.menuItemMotionBar.Index = 0;
            resources.ApplyResources(this.menuItemMotionBar, "menuItemMotionBar");
            this.menuItemMotionBar.Click += new System.EventHandler(this.menuItemMotionBar_Click);
            // 
            // menuItemMotionHints
            // 
            this.menuItemMotionHints.Checked = true;
            this.menuItemMotionHints.Index = 1;
            resources.ApplyResources(this.menuItemMotionHints, "menuItemMotionHints");
            this.menuItemMotionHints.Click += new System.EventHandler(this.menuItemMotionHints_Click);
            // 
            // menuItemRecord
            // 
            this.menuItemRecord.Index = 2;
            resources.ApplyResources(this.menuItemRecord, "menuItemRecord");
            this.menuItemRecord.Click += new System.EventHandler(this.menuItemModel_Click);
            // 
            // menuItemGameMode
            // 
            this.menuItemGameMode.Checked = true;
            this.menuItemGameMode.Index = 3;
            resources.ApplyResources(this.menuItemGameMode, "menuItemGameMode");
            this.menuItemGameMode.Click += new System.EventHandler(this.menuItemGameMode_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 4;
            resources.ApplyResources(this.menuItem7, "menuItem7");
            // 
            // menuItemSpeedControl
            // 
            this.menuItemSpeedControl.Index = 5;
            resources.ApplyResources(this.menuItemSpeedControl, "menuItemSpeedControl");
            this.menuItemSpeedControl.Click += new System.EventHandler(this.menuItemSpeedControl_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 6;
            this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemLangEnglish,
            this.menuItemLangFrench,
            this.menuItemLangGerman});
            resources.ApplyResources(this.menuItem5, "menuItem5");
            // 
            // menuItemLangEnglish
            // 
            this.menuItemLangEnglish.DefaultItem = true;
            this.menuItemLangEnglish.Index = 0;
            resources.ApplyResources(this.menuItemLangEnglish, "menuItemLangEnglish");
            // 
            // menuItemLangFrench
            // 
            this.menuItemLangFrench.Index = 1;
            resources.ApplyResources(this.menuItemLangFrench, "menuItemLangFrench");
            // 
            // menuItemLangGerman
            // 
            this.menuItemLangGerman.Index = 2;
            resources.ApplyResources(this.menuItemLangGerman, "menuItemLangGerman");
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 2;
            this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemCube,
            this.menuItemTeapot});
            resources.ApplyResources(this.menuItem3, "menuItem3");
            // 
            // menuItemCube
            // 
            this.menuItemCube.Index = 0;
            this.menuItemCube.RadioCheck = true;
            resources.ApplyResources(this.menuItemCube, "menuItemCube");
            this.menuItemCube.Click += new System.EventHandler(this.menuItemModel_Click);
            // 
            // menuItemTeapot
            // 
            this.menuItemTeapot.Checked = true;
            this.menuItemTeapot.Index = 1;
            this.menuItemTeapot.RadioCheck = true;
            resources.ApplyResources(this.menuItemTeapot, "menuItemTeapot");
            this.menuItemTeapot.Click += new System.EventHandler(this.menuItemModel_Click);
            // 
            // buttonBack
            // 
            resources.ApplyResources(this.buttonBack, "buttonBack");
            this.buttonBack.BackColor = System.Drawing.SystemColors.Control;
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.UseVisualStyleBackColor = false;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // buttonNext
            // 
            resources.ApplyResources(this.buttonNext, "buttonNext");
            this.buttonNext.BackColor = System.Drawing.SystemColors.Control;
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.UseVisualStyleBackColor = false;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // panelModel
            // 
            resources.ApplyResources(this.panelModel, "panelModel");
            this.panelModel.BackColor = System.Drawing.Color.Black;
            this.panelModel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelModel.Controls.Add(this.pictureBoxGameGo);
            this.panelModel.Cursor = System.Windows.Forms.Cursors.Cross;
            this.panelModel.Name = "panelModel";
            this.panelModel.Paint += new System.Windows.Forms.PaintEventHandler(this.panelModel_Paint);
            this.panelModel.SizeChanged += new System.EventHandler(this.panelModel_SizeChanged);
            // 
            // pictureBoxGameGo
            // 
            resources.ApplyResources(this.pictureBoxGameGo, "pictureBoxGameGo");
            this.pictureBoxGameGo.Name = "pictureBoxGameGo";
            this.pictureBoxGameGo.TabStop = false;
            // 
            // panelFeedbackMeter
            // 
            resources.ApplyResources(this.panelFeedbackMeter, "panelFeedbackMeter");
            this.panelFeedbackMeter.BackColor = System.Drawing.Color.DarkGray;
            this.panelFeedbackMeter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelFeedbackMeter.Name = "panelFeedbackMeter";
            this.toolTip1.SetToolTip(this.panelFeedbackMeter, resources.GetString("panelFeedbackMeter.ToolTip"));
            this.panelFeedbackMeter.Paint += new System.Windows.Forms.PaintEventHandler(this.panelFeedbackMeter_Paint);
            this.panelFeedbackMeter.SizeChanged += new System.EventHandler(this.panelFeedbackMeter_SizeChanged);
            // 
            // labelRotX
            // 
            resources.ApplyResources(this.labelRotX, "labelRotX");
            this.labelRotX.BackColor = System.Drawing.SystemColors.Window;
            this.labelRotX.Name = "labelRotX";
            // 
            // labelPanUD
            // 
            resources.ApplyResources(this.labelPanUD, "labelPanUD");
            this.labelPanUD.BackColor = System.Drawing.SystemColors.Window;
            this.labelPanUD.Name = "labelPanUD";
            // 
            // labelRotY
            // 
            resources.ApplyResources(this.labelRotY, "labelRotY");
            this.labelRotY.BackColor = System.Drawing.SystemColors.Window;
            this.labelRotY.Name = "labelRotY";
            // 
            // labelZoom
            // 
            resources.ApplyResources(this.labelZoom, "labelZoom");
            this.labelZoom.BackColor = System.Drawing.SystemColors.Window;
            this.labelZoom.Name = "labelZoom";
            // 
            // labelPanLR
            // 
            resources.ApplyResources(this.labelPanLR, "labelPanLR");
            this.labelPanLR.BackColor = System.Drawing.SystemColors.Window;
            this.labelPanLR.Name = "labelPanLR";
            // 
            // labelRotZ
            // 
            resources.ApplyResources(this.labelRotZ, "labelRotZ");
            this.labelRotZ.BackColor = System.Drawing.SystemColors.Window;
            this.labelRotZ.Name = "labelRotZ";
            // 
            // Form1
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(79)), ((System.Byte)(84)), ((System.Byte)(89)));
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.labelRotX);
            this.Controls.Add(this.labelPanUD);
            this.Controls.Add(this.labelRotY);
            this.Controls.Add(this.labelZoom);
            this.Controls.Add(this.labelPanLR);
            this.Controls.Add(this.labelRotZ);
            this.Controls.Add(this.panelFeedbackMeter);
            this.Controls.Add(this.panelModel);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.statusBar1);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
            this.tabControl1.ResumeLayout(false);
            this.tabPageStart.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox11)).EndInit();
            this.tabPagePanUD.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tabPagePanLR.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox13)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.tabPageZoom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox14)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.tabPageRotY.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox15)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.tabPageRotX.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            this.tabPageRotZ.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox17)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).EndInit();
            this.tabPageAllActive.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox18)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.tabPageFinish.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).EndInit();
            this.panelModel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGameGo)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        [STAThread]
        static void Main(string[] args)
        {
            // Any command-line argument sets Show3Dx4. The STAThread attribute above gives the UI
            // thread the single-threaded apartment that WinForms and the hosted media player
            // ActiveX control need.
            Application.Run(new Form1(args.Length != 0));
        }

        private void buttonNext_Click(object sender, System.EventArgs e)
        {
            // Changing SelectedIndex raises SelectedIndexChanged, which does all the per-page
            // setup.
            if (tabControl1.SelectedIndex < tabControl1.TabCount)
            {
                tabControl1.SelectedIndex += 1;
            }
        }

        private void player_PlayStateChange(object sender, System.Windows.Forms.AxHost.ConnectionPointCookie e)
        {
        }

        private void buttonBack_Click(object sender, System.EventArgs e)
        {
            // Back does nothing on the first page; otherwise the index change runs the same
            // per-page setup.
            if (tabControl1.SelectedIndex > 0)
            {
                tabControl1.SelectedIndex -= 1;
            }
        }

        // tabControl1_SelectedIndexChanged: Shows the 3D model panel and the motion bar only
        // on the lesson pages, i.e. neither on the first nor on the last page.
        // It also enables the navigation buttons and starts the animation and audio of the page.
        private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if ((tabControl1.SelectedIndex > 0) && (tabControl1.SelectedIndex < (tabControl1.TabCount - 1)))
            {
                panelModel.Visible = true;
                setMotionBarVisibility(true);
            }
            else
            {
                panelModel.Visible = false;
                setMotionBarVisibility(false);
            }

            if (tabControl1.SelectedIndex == 0)
            {
                buttonBack.Enabled = false;
            }
            else
            {
                buttonBack.Enabled = true;
            }

            if (tabControl1.SelectedIndex == (tabControl1.TabCount - 1))
            {
                buttonNext.Enabled = false;
            }
            else
            {
                buttonNext.Enabled = true;
            }

            // Each page's tooltip text also serves as its status bar text.
            statusBar1.Text = tabControl1.SelectedTab.ToolTipText;
            // Ghost view is evaluated again on every page change, because setOglGhostFlag allows
            // it only on the AllActive page while a game is running.
            setOglGhostFlag(true);
            // The view is reset and a repaint is queued so each page starts from the default model
            // position.
            Magellan.ResetView();
            panelModel.Invalidate(false);
            Magellan.SetAllowedMotion((Magellan.MotionData)(tabControl1.SelectedIndex+1));
            // Bad-motion counts from the previous page must not carry over to a page with a
            // different allowed axis.
            resetBadMotionCounts();
            // The page GIF restarts from zero updates: up to 53 on lesson pages and 50000 on the
            // finish page.
            animateCount = 0;
            if (tabControl1.SelectedTab == tabPageFinish)
            {
                maxAnimateCount = 50000;
            }
            else
            {
                maxAnimateCount = 53;
            }
            startAnimation();

            // Automatically play music from each tabpage except tabPageStart.
            setAudioFile(tabControl1.SelectedIndex, !tabPageWasVisited[tabControl1.SelectedIndex]);

            // Pages without a 3D model count as visited on entry
            if ((tabControl1.SelectedIndex <= 0) || (tabControl1.SelectedIndex >= (tabControl1.TabCount - 1)))
            {
                tabPageWasVisited[tabControl1.SelectedIndex] = true;
            }

            // Cleared so that the first device input on the new page marks it visited in WndProc.
            controllerWasMoved = false;

            // Keyboard focus goes to whichever navigation button is still enabled; on the last
            // page that is Back.
            if (buttonNext.Enabled)
            {
                buttonNext.Focus();
            }
            else
            {
                buttonBack.Focus();
            }
        }

        /// <summary>
        /// Page 0 shows no model, and m_uint_RC stays zero until Form1_Load has created the
        /// rendering context.
        /// </summary>
        private void panelModel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // draw the model with the current transformation matrix
            if ((tabControl1.SelectedIndex != 0) && (m_uint_RC != 0))
            {
                // get the width and height of rendering surface
                OpenGL.WGL.OpenGLDraw(panelModel.ClientSize.Width, panelModel.ClientSize.Height, m_uint_DC, Magellan.mathFrame, oglDrawFlag);
            }
        }

        /// <summary>
        /// Sets or clears the ghost bit only when all three hold: the AllActive page is selected,
        /// game mode is checked, and gameStage is 1 to 3. In any other state the bit is cleared
        /// whatever visible says, so at gameStage 0 or 4 it is always off.
        /// </summary>
        private void setOglGhostFlag(bool visible)
        {
            if (tabControl1.SelectedTab == tabPageAllActive && 
                (menuItemGameMode.Checked) &&
                 (gameStage > 0) && (gameStage < 4))
            {
                if (visible)
                {
                    oglDrawFlag |= GHOST_VIEW_FLAG;
                }
                else
                {
                    oglDrawFlag &= ~GHOST_VIEW_FLAG;
                }
            }
            else
            {
                oglDrawFlag &= ~GHOST_VIEW_FLAG;
            }
        }

        // WndProc()
        // Trap and other needed events and take appropriate action.
        protected override void WndProc(ref Message m)
        {
            // Only messages that Magellan.GetDeviceMessage accepts, and only while the model panel
            // is showing, are handled here; every message still reaches base.WndProc below.
            if (Magellan.GetDeviceMessage(ref m, ref magellanEvent) && (panelModel.Visible))
            {
                // A motion that fails validMotion opens the hint dialog and is not applied to the
                // model.
                if ((magellanEvent.EventType == Magellan.MagellanEventTypes.MotionEvent) &&
                    (validMotion(magellanEvent) == false))
                {
                    showMotionErrorDlg();
                }
                else if ((isErrorDlgVisible == false) && (gameDlgIsVisible == false))
                {
                    // Input changes the model only once a rendering context exists and no error or
                    // game dialog is open.
                    if ((m_uint_RC != 0) &&
                        ((magellanEvent.EventType == Magellan.MagellanEventTypes.MotionEvent) ||
                         (magellanEvent.EventType == Magellan.MagellanEventTypes.ButtonPressEvent)))
                    {
                        pictureBoxGameGo.Visible = false;
                        // The first accepted input on a page marks it visited; later inputs skip
                        // this.
                        if (controllerWasMoved == false)
                        {
                            controllerWasMoved = true;
                            tabPageWasVisited[tabControl1.SelectedIndex] = true;
                        }

                        // The transform is updated before drawing, so the frame drawn next already
                        // includes this event.
                        Magellan.UpdateTransformMatrix(magellanEvent);

                        // get the width and height of rendering surface
                        // A nonzero return from the draw call means the current game target was
                        // reached, so the game moves to its next stage.
                        if (OpenGL.WGL.OpenGLDraw(panelModel.ClientSize.Width, panelModel.ClientSize.Height,
                                                m_uint_DC, Magellan.mathFrame, oglDrawFlag) != 0)
                        {
                            nextGameStage();
                        }
                    }
                    else if (magellanEvent.EventType == Magellan.MagellanEventTypes.ZeroEvent)
                    {
                        // A zero event clears all six axis values so the bars collapse, and 50
                        // forces DrawMotionBar to redraw at once.
                        magellanEvent.YData = magellanEvent.XData = magellanEvent.ZData = 0;
                        magellanEvent.BData = magellanEvent.AData = magellanEvent.CData = 0;
                        motionBarCount = 50;
                    }

                    // Called for every event that got past the dialog checks; DrawMotionBar
                    // throttles itself.
                    DrawMotionBar();
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Returns false once 30 off-axis readings have built up with no clean event between them.
        /// tabIndex is the allowed axis: page 1 maps to axis 0 (YData) through page 6 for CData,
        /// and on page 7, the AllActive page, every motion is accepted.
        /// </summary>
        private bool validMotion(Magellan.MagellanEvent e)
        {
            int tabIndex = tabControl1.SelectedIndex - 1;
            int[] motions = new int[6] {e.YData, e.XData, e.ZData, e.BData, e.AData, e.CData };
            int i;
            int total;

            // turn off detection feature if desired
            if (menuItemMotionHints.Checked == false || tabIndex == 6)
            {
                return true;
            }

            total = badMotionTotalCnt;

            // count exceptions
            for (i = 0; i < 6; i++)
            {
                // A reading counts when its magnitude exceeds 1100 on any axis but the lesson
                // axis. On page 2 (tabIndex 1), an event with YData 1500, XData 1500 and AData
                // -1200 adds 2, so fifteen such events in a row reach 30.
                if (motions[i] > 1100 || motions[i] < -1100)
                {
                    if (i != tabIndex)
                    {
                        badMotionTotalCnt++;
                        badMotionCounts[i]++;
                    }
                }
            }

            // no incorrect input in this event
            if (total == badMotionTotalCnt)
            {
                // An event with no off-axis excess clears all counters, so only an unbroken run of
                // bad events can reach the limit.
                resetBadMotionCounts();
            }

            return (badMotionTotalCnt < 30);
        }

        private void resetBadMotionCounts()
        {
            for (int i = 0; i < 6; i++)
            {
                badMotionCounts[i] = 0;
            }
            badMotionTotalCnt = 0;
        }

        /// <summary>
        /// Shows a modal dialog with two embedded images, one for the lesson's axis and one for the
        /// axis moved wrongly most often.
        /// </summary>
        private void showMotionErrorDlg()
        {
            if (isErrorDlgVisible)
            {
                return;
            }

            string[] dev = new string[] { "SpaceBall", "SpaceMouse", "CadMan", "Traveler", "SpacePilot"};
            string[] lab = new string[] { "panUD", "panLR", "panFB", "rotY", "rotX", "rotZ" };
            // The device type's integer value indexes dev, and the page index minus one indexes
            // lab; validMotion accepts everything on page 7, so this runs on pages 1 to 6.
            string directory =  "_3DDemo.AlertBitmaps." + dev[(int)Magellan.GetDeviceType()];
            string goodImage = directory + "_more_" + lab[tabControl1.SelectedIndex - 1]+".jpg";
            string badImage;

            int i;
            int bestIdx;
            int bestScore;

            bestIdx = 0;
            bestScore = 0;
            // The strict greater-than keeps the lowest axis on ties, and leaves axis 0 when all
            // counts are zero.
            for (i=0; i<6; i++) {
                if (badMotionCounts[i] > bestScore) {
                   bestIdx = i;
                   bestScore = badMotionCounts[i];
                }
            }

            badImage = directory +"_less_"+lab[bestIdx] + ".jpg";
            // The flag stays set for as long as ShowDialog blocks, so device messages handled in
            // the meantime neither open another dialog nor move the model.
            isErrorDlgVisible = true;
            Form frm = new BadMotionForm(goodImage, badImage);
            frm.ShowDialog ();
            isErrorDlgVisible = false;
        }

        /// <summary>
        /// Refresh repaints at once, so panelModel_Paint draws the reset frame right away;
        /// repeatMediaFile also calls this.
        /// </summary>
        private void resetModelView(object sender, System.EventArgs e)
        {
            Magellan.ResetView();
            panelModel.Refresh();
        }

        /// <summary>
        /// Shared Click handler of every Repeat button: it resets the view, restarts the page GIF
        /// from zero updates, and rewinds and replays the audio that setAudioFile loaded for the
        /// page.
        /// </summary>
        private void repeatMediaFile(object sender, System.EventArgs e)
        {
            resetModelView(sender, e);

            animateCount = 0;
            startAnimation();

            axWindowsMediaPlayer1.Ctlcontrols.stop();
            axWindowsMediaPlayer1.Ctlcontrols.currentPosition = 0;

            try
            {
                axWindowsMediaPlayer1.Ctlcontrols.play();
            }
            catch (System.Exception)
            {
                // ignore the exception. It indicates the standard Microsoft WMP has not been installed.
            }
        }

        private void panelFeedbackMeter_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Forces the next DrawMotionBar call past its throttle, so a paint always redraws the
            // bars.
            motionBarCount = 50;
            DrawMotionBar();
        }

        /// <summary>
        /// Draws six signed bars, one per axis, into the off-screen bitmap and copies it to
        /// panelFeedbackMeter. Bars grow up from barOffset for positive values and down for
        /// negative ones; the lesson's axis, or every axis on the AllActive page, is drawn in the
        /// active colours.
        /// </summary>
        private void DrawMotionBar()
        {
            Color topShadow;
            Color bottomShadow;
            int   middle;
            float barWidth;
            float start;
            int   barOffset;
            Rectangle rectangle;
            LinearGradientBrush fillBrush;

            int[] data      = new int[6] { magellanEvent.YData, magellanEvent.XData,
                                              magellanEvent.ZData, magellanEvent.BData,
                                              magellanEvent.AData, magellanEvent.CData };
            int[] range     = new int[6] { 1500, 1500, 1500, 1500, 1500, 1500 };
            float[] scale   = new float[6] {   4,    4,    4,    4,    4,    4 };
            int idx;
            Graphics g;
            bool isActive;

            // only draw if refresh message has been receieved at least five times.
            if (motionBarCount++ != 0)
            {
                // Trace: a call that finds 0 draws and leaves 1; calls finding 1 to 4 return; the
                // call finding 5 reaches 6, resets to 0 and draws; the next call finds 0 and draws
                // again. So two adjacent calls out of every six draw, and any value of 5 or more
                // draws at once.
                if (motionBarCount <= 5)
                {
                    return;
                }
                motionBarCount = 0;
            }

            // With a client height of 80, middle is 40 and barOffset is 40 + 8 = 48, so the zero
            // line lies 8 pixels below the centre.
            middle = panelFeedbackMeter.ClientSize.Height / 2;
            barWidth = panelFeedbackMeter.ClientSize.Width / 6.0f;
            start = 0;
            barOffset = (int)(panelFeedbackMeter.ClientSize.Height * .5);
            barOffset += 8;
            rectangle = new Rectangle(0, 0, (int)barWidth, 1);

            // A screen Graphics is created per draw and disposed at the end; only the final
            // DrawImage touches the screen.
            g = panelFeedbackMeter.CreateGraphics();

            offScreenDC.Clear(panelFeedbackMeter.BackColor);

            for (idx = 0; idx < 6; idx++)
            {
                // The lesson page's own axis is active, and on the second-to-last page (AllActive)
                // all six are.
                isActive = (tabControl1.SelectedIndex == (idx + 1)) || (tabControl1.SelectedIndex == (tabControl1.TabCount -2));

                // Active bars show any nonzero value; other axes show only beyond ±80, so small
                // drift on them stays hidden.
                if ((isActive && (data[idx] > 0 || data[idx] < 0)) ||
                    (tabControl1.SelectedIndex != (idx+1) && (data[idx] > 80 || data[idx] < -80)))
                {
                    if (data[idx] >= 0)
                    {   // greater than 0
                       // Height is value × 4 / 1500 × middle in float arithmetic: with middle 40,
                       // a value of 150 gives 16 and a value of 100 gives 10.67, truncated to 10;
                       // from 375 up the bar fills the full 40.
                       rectangle.Height = (int)(data[idx] * scale[idx] / range[idx] * middle);
                       if (rectangle.Height < 1)
                       {
                           rectangle.Height = 1;
                       }

                       // Odd heights are rounded up to even, then capped at middle, so the cap can
                       // still leave an odd height when middle is odd.
                       if (rectangle.Height % 2 != 0)
                       {
                           rectangle.Height += 1;
                       }

                       if (rectangle.Height > middle)
                       {
                           rectangle.Height = middle;
                       }

                       // Positive bars end at barOffset and extend upward.
                       rectangle.Y = barOffset - rectangle.Height;

                       if (isActive)
                       {
                           bottomShadow = Color.FromArgb(128, 191, 86);
                           topShadow = Color.FromArgb(220, 220, 220);
                       }
                       else
                       {
                           bottomShadow = Color.FromArgb(100, 95, 170);
                           topShadow = Color.FromArgb(220, 220, 220);
                       }
                    }
                    else
                    {   // less than 0
                       rectangle.Height = (int)((-data[idx]) * scale[idx] / range[idx] * middle);
                       if (rectangle.Height < 1)
                       {
                           rectangle.Height = 1;
                       }

                       if (rectangle.Height % 2 != 0)
                       {
                           rectangle.Height += 1;
                       }

                       if (rectangle.Height > middle)
                       {
                           rectangle.Height = middle;
                       }
                       // Negative bars start at barOffset and extend downward; the two gradient
                       // colours swap so the base colour stays at the zero line.
                       rectangle.Y = barOffset;

                       if (isActive)
                       {
                           topShadow = Color.FromArgb(128, 191, 86);
                           bottomShadow = Color.FromArgb(220, 220, 220);
                       }
                       else
                       {
                           topShadow = Color.FromArgb(100, 95, 170);
                           bottomShadow = Color.FromArgb(220, 220, 220);
                       }
                   }

                   // The brush rectangle is one pixel taller and starts one pixel higher than the
                   // area then filled.
                   rectangle.Height += 1;
                   rectangle.Y -= 1;
                   // Fill a rectangle with a two-color gradient
                   fillBrush = new LinearGradientBrush(rectangle, bottomShadow, topShadow, LinearGradientMode.Vertical);
                   rectangle.Y += 1;
                   rectangle.Height -=1;
                   offScreenDC.FillRectangle(fillBrush, rectangle);
                   fillBrush.Dispose();
                }

                // A white divider is drawn at the left edge of each column after the first.
                if (idx > 0 && idx < 6)
                {
                    offScreenDC.DrawLine(Pens.White, rectangle.X, 0,
                                                    rectangle.X, panelFeedbackMeter.ClientSize.Height);
                }

                // Columns use fractional widths truncated per column, so a width of 301 gives
                // column edges 0, 50, 100, 150, 200 and 250.
                start += barWidth;
                rectangle.X = (int)start;
            }

            // Copy the off-screen bitmap to the screen
            g.DrawImage(offScreenBmp, 0, 0);
            g.Dispose();
        }

        /// <summary>
        /// Keeps Magellan's window size in step with the rendering panel whenever the panel is
        /// resized.
        /// </summary>
        private void panelModel_SizeChanged(object sender, System.EventArgs e)
        {
            // get the width and height of rendering surface
            Magellan.SetWindowSize(panelModel.ClientSize.Width, panelModel.ClientSize.Height);
        }

        private void menuItemExit_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void menuItemAbout_Click(object sender, System.EventArgs e)
        {
            Form frm = new AboutDialogForm();
            frm.ShowDialog();
        }

        private void Form1_Load(object sender, System.EventArgs e)
        {

            // Version 5.0 is excluded; 5.1, 5.2 and any major version above 5 pass.
            Version v = Environment.OSVersion.Version;
            if ((v.Major > 5) || ((v.Major == 5) && (v.Minor > 0)))
            { // Windows XP (v5.1) or later
               if (File.Exists(System.Windows.Forms.Application.ExecutablePath + ".manifest"))
               {           
                   for (int i = 0; i < this.Controls.Count; i++)
                   {
                       // Matches only controls whose immediate base class is ButtonBase, such as
                       // Button; the recursive call then handles nested controls.
                       if (this.Controls[i].GetType().BaseType == typeof(ButtonBase))
                       {
                           ((ButtonBase)this.Controls[i]).FlatStyle = FlatStyle.System;
                       }
                       RecursivelyFormatForWinXP(this.Controls[i]);
                   }
               }
            }

            // Created here before device input starts, since DrawMotionBar draws into offScreenDC.
            offScreenBmp = new Bitmap(panelFeedbackMeter.ClientSize.Width, panelFeedbackMeter.ClientSize.Height);
            offScreenDC = Graphics.FromImage(offScreenBmp);

            // turn off the back button at launch time
            buttonBack.Enabled = false;

            // A zero result only shows a message; startup continues without a device.
            if (Magellan.InitDevice(Text, (UInt32)Handle.ToInt32()) == 0)
            {
                MessageBox.Show("Error: Could not locate an installed dravaNo device.\nPlease install your motion controller driver software\nbefore proceeding.");
            }

            // Determine the extents of the 3D rendering panel
            Magellan.SetWindowSize(panelModel.ClientSize.Width, panelModel.ClientSize.Height);

            // initialize window size
            size3DWindow();
          
            // Fills m_uint_DC and m_uint_RC; after this a nonzero m_uint_RC lets paint and input
            // draw the model.
            OpenGL.WGL.DemoInitOpenGL((UInt32)panelModel.Handle.ToInt32(), ref m_uint_DC, ref m_uint_RC);

            // Must follow InitDevice, because the images depend on the detected device type.
            loadGifAnimations();

            // Setup the first animation
            animateCount = 0;
            // Loads the start page video without playing it.
            setAudioFile(0, false);

            // determine if we need to show a trial version dialog         
            if  (isEvalVersion) 
            {
                // The evaluation dialog takes precedence; Form3Dx4 appears only in the regular
                // version when Show3Dx4 is set.
                Form frm = new EvalStart(false);
                frm.ShowDialog();
            }
            else
            {
                if (Show3Dx4)
                {
                    Form frm = new Form3Dx4();
                    frm.ShowDialog();
                }
            }
            buttonNext.Focus();

        }

        private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // In evaluation mode the result is written to HKCU before the dialog, and a Yes answer
            // cancels closing.
            if (isEvalVersion)
            {
                bool completed = true;
                string msg = "";
                int i;

                // Checks pages 2 through TabCount - 2; with nine pages that is indexes 2 to 7,
                // from PanLR to AllActive.
                for (i = 2; i < tabPageWasVisited.Length -1; i++)
                {
                    if (tabPageWasVisited[i] == false)
                    {
                        if (msg.Length > 0)
                        {
                            msg += ", ";
                        }

                        // Unvisited page titles are joined with commas, for example "Zoom, RotX".
                        msg += tabControl1.TabPages[i].Text;
                        completed = false;
                    }
                }

                Form frm;
                // "1" marks completion, and the constructor treats a positive HKCU value as a full
                // version; otherwise "-1" is stored.
                string strProgress = "-1";

                if (completed)
                {
                    frm = new EvalComplete();
                    strProgress = "1";
                }
                else
                {
                    frm = new EvalEnd(msg);
                }

                // Record in the registry whether the user has completed the trainer.
                RegistryKey HKCU = Registry.CurrentUser;
                try
                {
                    RegistryKey subkey = HKCU.CreateSubKey(TRAINER_REGKEY);
                    subkey.SetValue(TRAINER_PROGRESS_REGKEY, strProgress);
                    subkey.Close();
                }
                catch
                {
                }

                HKCU.Close();

                // Yes from the end dialog keeps the trainer open.
                if (frm.ShowDialog() == DialogResult.Yes)
                {
                    e.Cancel = true;
                }

            }
            else  // regular version trap
            {
                bool completed = true;
                int i;
                // Same page range as in the evaluation branch.
                for (i = 2; i < tabPageWasVisited.Length - 1; i++)
                {
                    if (tabPageWasVisited[i] == false)
                    {
                        completed = false;
                    }
                }

                RegistryKey HKCU = Registry.CurrentUser;
                RegistryKey subkey = HKCU.CreateSubKey(TRAINER_REGKEY);
                object o = subkey.GetValue(TRAINER_PROGRESS_REGKEY);
                string s = "";
                if (o != null)
                {
                    s = o.ToString();
                }

                // When HKCU already holds "1", the form closes without any dialog.
                if (s != "1")   // trap if already completed
                {
                    Form frm;

                    if (completed)
                    {
                        // Completion is stored before the dialog, so it stays recorded even if No
                        // then cancels closing.
                        subkey.SetValue(TRAINER_PROGRESS_REGKEY, "1");
                        frm = new Form3Dx6();
                        if (frm.ShowDialog() == DialogResult.No)
                        {
                            e.Cancel = true;
                        }
                    }
                    else
                    {
                        // Form3Dx5 receives the pages and the visited flags; No cancels closing,
                        // otherwise Form3Dx5a asks once more and its No also cancels.
                        frm = new Form3Dx5(tabControl1.TabPages, tabPageWasVisited);
                        if (frm.ShowDialog() == DialogResult.No)
                        {
                            e.Cancel = true;
                        }
                        else
                        {
                            frm = new Form3Dx5a();
                            if (frm.ShowDialog() == DialogResult.No)
                            {
                                e.Cancel = true;
                            }
                        }
                    }
                }

                subkey.Close();
                HKCU.Close();
            }
        }

        // Applies the system flat style to the buttons of all nested controls
        private void RecursivelyFormatForWinXP(Control control)
        {
            // Walks the control tree depth-first, giving each direct ButtonBase subclass the
            // system flat style.
            for (int i = 0; i < control.Controls.Count; i++)
            {
                if (control.Controls[i].GetType().BaseType == typeof(ButtonBase))
                {
                    ((ButtonBase)control.Controls[i]).FlatStyle = FlatStyle.System;
                }

                if (control.Controls.Count > 0)
                {
                    RecursivelyFormatForWinXP(control.Controls[i]);
                }
            }
        }

        private void panelFeedbackMeter_SizeChanged(object sender, System.EventArgs e)
        {
            if ((panelFeedbackMeter.ClientSize.Width > 0) &&
                (panelFeedbackMeter.ClientSize.Height > 0))
            {
                // Zero width or height is skipped, because a Bitmap cannot be created with a zero
                // size. The old bitmap stays in use until then.
                // The bitmap and its Graphics for the old size are released first.
                offScreenDC?.Dispose();
                offScreenBmp?.Dispose();
                offScreenDC = null;
                offScreenBmp = null;
                offScreenBmp = new Bitmap(panelFeedbackMeter.ClientSize.Width, panelFeedbackMeter.ClientSize.Height);
                offScreenDC = Graphics.FromImage(offScreenBmp);
                // Queues a repaint so panelFeedbackMeter_Paint draws the bars into the new bitmap.
                panelFeedbackMeter.Invalidate(false);
            }
        }

        /// <summary>
        /// Starts playback of the loaded media; the exception is ignored as in the other play
        /// calls.
        /// </summary>
        private void pictureBoxStart_Click(object sender, System.EventArgs e)
        {
            try
            {
                axWindowsMediaPlayer1.Ctlcontrols.play();
            }
            catch (System.Exception)
            {
                // ignore the exception. It indicates the standard Microsoft WMP has not been installed.
            }
        }
       
        private void buttonDetail_Click(object sender, System.EventArgs e)
        {
            Form frm = null;

            // Picks the details form that matches the clicked Detail button; any other sender
            // leaves frm null and nothing is shown.
            if (sender == buttonPanUDDetail)
            {
                frm = new PanUDDetailsForm();
            }
            else if (sender == buttonPanLRDetail)
            {
                frm = new PanLRDetailsForm();
            }
            else if (sender == buttonZoomDetail)
            {
                frm = new ZoomDetailsForm();
            }
            else if (sender == buttonRotYDetail)
            {
                frm = new RotYDetailsForm();
            }
            else if (sender == buttonRotXDetail)
            {
                frm = new RotXDetailsForm();
            }
            else if (sender == buttonRotZDetail)
            {
                frm = new RotZDetailsForm();
            }
            else if (sender == buttonAllActiveDetail)
            {
                frm = new AllDetailsForm();
            }
            else if (sender == buttonFinishDetail)
            {
                frm = new FinishDetailsForm();
            }

            if (frm != null)
            {
                frm.ShowDialog();
            }
        }

        private void menuItemModel_Click(object sender, System.EventArgs e)
        {
            // Shared by the Cube, Teapot and Record menu items; any sender other than Cube or
            // Record takes the Teapot branch.
            if (sender == menuItemCube)
            {
                // The mask keeps the ghost bit and clears the model bits and, as the menu shows,
                // the record bit. The teapot has model bits zero, so it only needs the mask.
                oglDrawFlag &= MODEL_FLAG_MASK & ~RECORD_FLAG;
                oglDrawFlag|= CUBE_MODEL_FLAG;

                menuItemCube.Checked = true;
                menuItemTeapot.Checked = false;
                menuItemRecord.Checked = false;
            }
            else if (sender == menuItemRecord)
            {
                // Record toggles on its own, and turning it on also deletes the file at the fixed
                // path when it exists.
                menuItemRecord.Checked = !menuItemRecord.Checked;
                if (menuItemRecord.Checked)
                {
                    oglDrawFlag |= RECORD_FLAG;
                    // delete the old file
                    if (File.Exists(@"c:/3dgame.bin"))
                    {
                        File.Delete(@"c:/3dgame.bin");
                    }


                }
                else
                {
                    oglDrawFlag &= ~RECORD_FLAG;
                }

            }
            else
            {
                // The teapot uses model bits zero, so the mask alone selects it and also clears
                // recording.
                oglDrawFlag &= MODEL_FLAG_MASK & ~RECORD_FLAG;

                menuItemCube.Checked = false;
                menuItemTeapot.Checked = true;
                menuItemRecord.Checked = false;
            }

            // A repaint shows the model change at once.
            panelModel.Invalidate(false);
        }


        /// <summary>
        /// Only the visible page's picture box paints, so activePictureBox follows the shown page.
        /// </summary>
        private void pictureBoxGif_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // This condition is only for initialization.
            if (activePictureBox != sender)
            {
                activePictureBox = (PictureBox)sender;
            }
        }

        /// <summary>
        /// ImageAnimator callback: each frame change advances activePictureBox's image and
        /// invalidates it, until maxAnimateCount updates are done; then it stops the animation and
        /// clears the handler, so later callbacks do nothing.
        /// </summary>
        private void OnFrameChanged(Object o, EventArgs e)
        {
            if ((activePictureBox != null) && (animationEventHandler != null))
            {
                if (this.animateCount < maxAnimateCount)
                {
                    animateCount++;
                    ImageAnimator.UpdateFrames(activePictureBox.Image);
                    activePictureBox.Invalidate();
                }
                else
                {
                    ImageAnimator.StopAnimate(activePictureBox.Image, animationEventHandler);
                    animationEventHandler = null;
                }
            }
        }

        /// <summary>
        /// Stops any running animation, creates a new handler and starts the GIF of the current
        /// lesson page; pages 0, 7 and 8 start none, but a fresh handler is still created.
        /// </summary>
        private void startAnimation()
        {
            PictureBox pictureBox = null;

            // If necessary, stop the existing animation
            if ((animationEventHandler != null) && (activePictureBox != null))
            {
                // The previous animation is stopped through activePictureBox's image before the
                // handler is replaced.
                ImageAnimator.StopAnimate(activePictureBox.Image, animationEventHandler);
                animationEventHandler = null;
            }

            // Create the animation hook
            animationEventHandler = new EventHandler(OnFrameChanged);

            // Select the appropriate image from the series
            switch (tabControl1.SelectedIndex)
            {
                case 1:
                    pictureBox = pictureBox1;
                    break;
                case 2:
                    pictureBox = pictureBox2;
                    break;
                case 3:
                    pictureBox = pictureBox3;
                    break;
                case 4:
                    pictureBox = pictureBox4;
                    break;
                case 5:
                    pictureBox = pictureBox5;
                    break;
                case 6:
                    pictureBox = pictureBox6;
                    break;
                case 0:
                    break;
                case 7:
                    // pictureBox7 getting loaded with jpg
                    break;
                case 8:
                    break;
            }

            // Start up the animation
            if (pictureBox != null)
            {
                // animateCount is reset by the callers, so this animation runs up to
                // maxAnimateCount updates.
                ImageAnimator.Animate(pictureBox.Image, animationEventHandler);
            }

        }

        /// <summary>
        /// Loads the per-device lesson GIFs and the AllActive picture from embedded resources; with
        /// no device nothing is loaded.
        /// </summary>
        private void loadGifAnimations()
        {
            Magellan.DeviceType type = Magellan.GetDeviceType();

            if (type == Magellan.DeviceType.none)
            {
                return;
            }

            string[] dev = new string[] { "SpaceBall", "SpaceMouse", "CadMan", "Traveler", "SpacePilot"};
            string directory;

            // The device type's integer value indexes the five-name array, giving the resource
            // prefix for every image below.
            directory = "_3DDemo.DeviceGifs." + dev[(int)type];

            pictureBox1.Image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(directory + "-PanUD.gif"));
            pictureBox2.Image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(directory + "-PanLR.gif"));
            pictureBox3.Image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(directory + "-Zoom.gif"));
            pictureBox4.Image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(directory + "-RotY.gif"));
            pictureBox5.Image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(directory + "-RotX.gif"));
            pictureBox6.Image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(directory + "-RotZ.gif"));
            // The AllActive page gets a still image; startAnimation starts no animation for it.
            pictureBox7.Image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(directory + "-AllActive_01.jpg"));
         }

        /// <summary>
        /// Loads the page's media from the Media folder and plays it only when bAutoPlay is set and
        /// the page is not the start page; indexes outside the nine names are ignored.
        /// </summary>
        private void setAudioFile(int index, bool bAutoPlay)
        {
            string[] tabName = new string[] { "3DxVideo", "PanUD", "PanLR", "PanFB", "RotY", "RotX", "RotZ", "AllActive", "Finish" }; 

            // bounds check
            if( (index < 0) || (index >= tabName.Length))
            {
                return;
            }

            // For index 3 the file is "Media\PanFB.wav"; only index 0 uses the .wmv video.
            string filename = "Media\\" + tabName[index];
            if (index == 0)
            {
                filename = filename+ ".wmv";
            }
            else
            {
                filename = filename+ ".wav";
            }

            // Playback is stopped before the URL changes, so audio from the previous page does not
            // continue.
            axWindowsMediaPlayer1.Ctlcontrols.stop();
            axWindowsMediaPlayer1.URL = filename;

            if (index > 0) // Not "Start" tab page.
            {
                if (bAutoPlay)
                {
                    try
                    {
                        axWindowsMediaPlayer1.Ctlcontrols.play();
                    }
                    catch (System.Exception)
                    {
                        // ignore the exception. It indicates the standard Microsoft WMP has not been installed.
                    }
                }
            }
            
        }

        /// <summary>
        /// Toggles the motion bar; the panel height changes with it, so the OpenGL context is
        /// closed, the panel resized, Magellan's window size updated and the context created again
        /// before repainting.
        /// </summary>
        private void menuItemMotionBar_Click(object sender, System.EventArgs e)
        {
            menuItemMotionBar.Checked = !menuItemMotionBar.Checked;

            // Delete the 3D Panel
            IntPtr panelHandle = panelModel.Handle;
            // The context is released before size3DWindow changes the panel height.
            OpenGL.WGL.DemoCloseOpenGL((UInt32)panelHandle.ToInt32(), ref m_uint_DC, ref m_uint_RC);

            // get the width and height of rendering surface
            size3DWindow();

            Magellan.SetWindowSize(panelModel.ClientSize.Width, panelModel.ClientSize.Height);

            // Create the 3D Panel
            OpenGL.WGL.DemoInitOpenGL((UInt32)panelModel.Handle.ToInt32(), ref m_uint_DC, ref m_uint_RC);

            // Redraw
            panelModel.Invalidate(true);
            // Shows or hides the bar and labels to match the new menu state.
            setMotionBarVisibility(menuItemMotionBar.Checked);

        }
        private void setMotionBarVisibility(bool isVisible)
        {
            // Hiding always applies; showing needs the menu item checked and a lesson page, so
            // calls from tabControl1_SelectedIndexChanged cannot show the bar while it is switched
            // off.
            if ((!isVisible)||((isVisible) && (menuItemMotionBar.Checked) && (tabControl1.SelectedIndex > 0) && (tabControl1.SelectedIndex < (tabControl1.TabCount - 1))))
            {
                panelFeedbackMeter.Visible = isVisible;
                labelPanLR.Visible = isVisible;
                labelPanUD.Visible = isVisible;
                labelZoom.Visible = isVisible;
                labelRotX.Visible = isVisible;
                labelRotY.Visible = isVisible;
                labelRotZ.Visible = isVisible;
            }
        }

        private void size3DWindow()
        {
            // The model panel is 385 pixels high with the motion bar shown and 469 without it.
            if (menuItemMotionBar.Checked)
            {
                panelModel.Height = 385;
            }
            else
            {
                panelModel.Height = 469;
            }
        }

        private void menuItemSpeedControl_Click(object sender, System.EventArgs e)
        {
            Form frm = new SpeedControlForm();
            frm.ShowDialog();
        }

        private void menuItemMotionHints_Click(object sender, System.EventArgs e)
        {
            menuItemMotionHints.Checked = !menuItemMotionHints.Checked;
        }

        /// <summary>
        /// A new game always starts from stage 1, whatever stage was reached before.
        /// </summary>
        private void buttonPlayGame_Click(object sender, System.EventArgs e)
        {
            gameStage = 0;
            nextGameStage();
        }

        /// <summary>
        /// Advances the game one stage, shows that stage's modal dialog with its sound, then
        /// redraws the motion path and shows the Go image for the next round. WndProc calls it when
        /// the draw call reports a nonzero result, and gameDlgIsVisible blocks re-entry while the
        /// dialog is open.
        /// </summary>
        private void nextGameStage()
        {
            if (gameDlgIsVisible)
            {
                return;
            }
            gameDlgIsVisible = true;

            gameStage++;

            Form frm = null;
            DateTime time = DateTime.Now;
            // Time since the previous round began; stage 1 ignores it, because the total is reset
            // there.
            TimeSpan span = new TimeSpan(time.Ticks - gameStartTime.Ticks);

            axWindowsMediaPlayer1.Ctlcontrols.stop();
            axWindowsMediaPlayer1.URL = null;

            switch (gameStage)
            {
                case 1:
                    {
                        frm = new GameStartForm();

                        Magellan.ResetView();

                        gameTotalTime = TimeSpan.Zero;

                        axWindowsMediaPlayer1.URL = "MediaFiles/Xylophone.wav";

                        // hide the motions bar
                        if (menuItemMotionBar.Checked)
                        {
                            // The handler ignores its arguments, so calling it with nulls toggles
                            // the motion bar off and rebuilds the OpenGL panel.
                            menuItemMotionBar_Click(null, null);
                        }
                    }
                    break;

                case 2:
                case 3:
                    {
                        // Rounds 2 and 3 add their time and pass 0 or 1 as the finished round to
                        // the dialog.
                        gameTotalTime = gameTotalTime.Add(span);
                        gameStageDoneForm f = new gameStageDoneForm();
                        f.SetGameState(gameStage - 2, gameTotalTime);
                        axWindowsMediaPlayer1.URL = "MediaFiles/Gong.wav";
                        frm = f;

                        Magellan.ResetView();
                        Thread.Sleep(700);
                    }
                    break;

                case 4:
                    {

                        gameTotalTime = gameTotalTime.Add(span);
                        gameOverForm f = new gameOverForm();
                        f.SetGameState(gameTotalTime, ref axWindowsMediaPlayer1);
                        frm = f;

                        // Stage 4 ends the game: gameStage returns to 0, so setOglGhostFlag clears
                        // the ghost bit and the Go image is not shown again.
                        gameStage = 0;
                        Thread.Sleep(700);
                    }
                    break;
            }

            // launch the form passed above
            if (frm != null)
            {
                // Playback starts only when the player's URL is longer than one character.
                if (axWindowsMediaPlayer1.URL.Length > 1)
                {
                    axWindowsMediaPlayer1.Ctlcontrols.play();
                }

                frm.ShowDialog();

                // The ghost is hidden and the form repainted while the dialog is closed, followed
                // by a short pause with the sound stopped.
                setOglGhostFlag(false);
                this.Refresh();

                axWindowsMediaPlayer1.Ctlcontrols.stop();
                Thread.Sleep(700);
            }

            // Restore 
            setOglGhostFlag(true);
            // The ghost bit is set again only if gameStage is still 1 to 3; ShowMotionPath
            // receives the stage number.
            OpenGL.WGL.ShowMotionPath(panelModel.ClientSize.Width, panelModel.ClientSize.Height, m_uint_DC,
                                      Magellan.mathFrame, oglDrawFlag, gameStage);
            // While a game runs, the Go image stays up for 200 ms and is hidden by the next
            // accepted input in WndProc.
            if (gameStage != 0)
            {
                pictureBoxGameGo.Visible = true;
                pictureBoxGameGo.Refresh();
                Thread.Sleep(200);
            }

            // Loads the AllActive page audio without playing it, so Repeat replays the page audio
            // after a game.
            axWindowsMediaPlayer1.URL = "MediaFiles/AllActive.wav";
            axWindowsMediaPlayer1.Ctlcontrols.stop();

            // The next round is timed from here, after the dialog and the pauses.
            gameStartTime = DateTime.Now;
            gameDlgIsVisible = false;

         }

        /// <summary>
        /// Toggles game mode; the ghost bit follows it only under setOglGhostFlag's conditions, and
        /// the Play button is shown only while the mode is on.
        /// </summary>
        private void menuItemGameMode_Click(object sender, System.EventArgs e)
        {
            menuItemGameMode.Checked = !menuItemGameMode.Checked;
            setOglGhostFlag(menuItemGameMode.Checked);
            buttonPlayGame.Visible = menuItemGameMode.Checked;
            panelModel.Invalidate(false);
        }

        /// <summary>
        /// Stops the game at once: stage 0 clears the ghost bit, the Go image is hidden and the
        /// form repainted.
        /// </summary>
        private void buttonGameStop_Click(object sender, System.EventArgs e)
        {
            gameStage = 0;
            pictureBoxGameGo.Visible = false;
            setOglGhostFlag(false);
            this.Refresh();
        }

    }

}
