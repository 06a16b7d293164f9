using System;
using System.Windows;
using briteza;

namespace radial_menus
{
    /// <summary>
    /// The radial menu's host: one Radial4Menu fed by menucfg.xml, toggled at the pointer by the
    /// registered message.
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

            Radial4Menu menu = new Radial4Menu();
            menu.DataSource = new MenuCfg();
            menu.RadialMenuButtonUp += (s, args) => Log.Message("Chosen: " + args.Button, false);
            // The first Show only loads the window, which hides itself; the message then toggles it.
            menu.Show();
        }
    }
}
