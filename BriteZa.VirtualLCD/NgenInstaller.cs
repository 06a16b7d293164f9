/*
 * Installer class picked up by the install tooling through RunInstaller. On install, it queues
 * native image generation for the installed assembly and then runs an update, without waiting for
 * either. On uninstall, it removes the native image and waits for ngen to exit. Commit and
 * Rollback only defer to the base class.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Configuration.Install;

namespace BriteZa.VirtualLCD
{
    [RunInstaller(true)]
    public class NgenInstaller : Installer
    {
        private System.ComponentModel.IContainer components = null;

        public NgenInstaller()
        {
            InitializeComponent();
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);
            // "assemblypath" is the installed executable's path, supplied by the installer
            // context.
            string exePath = this.Context.Parameters["assemblypath"];
            // /queue:2 hands the compilation to the native image service at priority 2 instead of
            // compiling during setup.
            ngen("install \"" + exePath + "\" /queue:2", false);
            // "update" regenerates native images that are no longer valid.
            ngen("update", false);
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public override void Commit(System.Collections.IDictionary savedState)
        {
            base.Commit(savedState);
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public override void Rollback(System.Collections.IDictionary savedState)
        {
            base.Rollback(savedState);
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            base.Uninstall(savedState);
            string exePath = this.Context.Parameters["assemblypath"];
            ngen("uninstall \"" + exePath + "\"", true);
        }

        static void ngen(string parameters, bool waitForExit)
        {
            // ngen.exe is taken from the directory of the running runtime, so it matches the
            // runtime in use.
            string ngenPath = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "ngen.exe");
            using (Process proc = new Process())
            {
                proc.StartInfo.FileName = ngenPath;
                proc.StartInfo.Arguments = parameters;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.StartInfo.CreateNoWindow = true;
                proc.Start();

                // Leaving the using block disposes the Process object but does not end the ngen
                // run.
                if (waitForExit) proc.WaitForExit();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
