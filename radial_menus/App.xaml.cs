using System;
using System.Windows;
using briteza;

namespace radial_menus
{
    /// <summary>
    /// The radial menu's host: one Radial4Menu fed by menucfg.xml, toggled at the pointer by the
    /// registered message. It runs until it is ended from outside, also while no menu is open.
    /// </summary>
    public partial class App : Application
    {
        static internal uint wm_obviRoMenu_Event = NativeMethods.RegisterWindowMessage("obviRoMenu_Event");

        [STAThread]
        static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Log.Init();
            CreateMenu(new MenuCfg());
        }

        /// <summary>
        /// Sets up a menu on the config. The menu closes itself when the display settings change;
        /// a new one takes its place once that is done (queued, so not while the application shuts down).
        /// </summary>
        private void CreateMenu(MenuCfg cfg)
        {
            Radial4Menu menu = new Radial4Menu();
            menu.DataSource = cfg;
            menu.RadialMenuButtonUp += (s, args) => Log.Message("Chosen: " + args.Button, false);
            menu.Closed += (s, args) => Dispatcher.BeginInvoke(new Action(() => CreateMenu(cfg)));
            // The first Show only loads the window, which hides itself; the message then toggles it.
            menu.Show();
        }
    }
}
