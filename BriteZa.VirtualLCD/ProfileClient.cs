/*
 * Base window that, while Enable is true, holds a profile subscription for its Pid and passes each
 * profile change to the abstract OnProfileChanged on the window's thread.
 */
using System;
using System.Windows;

namespace BriteZa.VirtualLCD
{
    public abstract class ProfileClient : Window
    {
        public bool Enable
        {
            get { return enable; }
            // Only a real change takes effect. Turning it on creates a profile whose product id is
            // the Pid in hex, so Pid must be set first. Turning it off unsubscribes, disposes and
            // drops the profile.
            set
            {
                if (enable != value)
                {
                    enable = value;
                    if (value)
                    {
                        profile = new FocusAppProfile()
                        {
                            ProductID = Pid.ToString("x"),
                            EnableRaisingEvents = true
                        };
                        profile.ProfileChanged += Profile_ProfileChanged;
                    }
                    else
                    {
                        if (profile != null)
                        {
                            profile.ProfileChanged -= Profile_ProfileChanged;
                            profile.Dispose();
                            profile = null;
                        }
                    }
                }
            }
        }
        private bool enable = false;
        public int Pid { get; protected set; }

        private DeviceProfile profile = null;

        private void Profile_ProfileChanged(object sender, ProfileChangedEventArgs e)
        {
            // Only exceptions raised while the call is made here are caught and logged.
            try { this.InvokeIfRequired((w) => w.OnProfileChanged(e)); }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("Failed to notify device profile change event - {0}\n Object Type : {1}\n Method : {2}", ex.Message, this.GetType().ToString(), new System.Diagnostics.StackFrame().GetMethod().Name));
            }
        }

        protected abstract void OnProfileChanged(ProfileChangedEventArgs e);

        protected ProfileClient() : base() { }
    }
}
