/*
 * Shows the on-screen panel for product id 50739. The constructor pairs twelve profile keys with
 * their text and image controls, then blanks them all. Each profile change writes the info line
 * and app icon, then SetControlContent fills every pair from the profile data by key.
 * IsInfolineChanged lets a caller compare the shown info line with a profile before updating.
 * SetImageSource loads a picture from an absolute URI, falls back to the file's associated icon,
 * and hides the control when nothing loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.IO;

namespace BriteZa.VirtualLCD
{
    /// <summary>
    /// Interaction logic for SP3OSD.xaml
    /// </summary>
    public partial class SP3OSD : HeadUpDisplay
    {
        /// <summary>
        /// Product id passed to the base display so it answers only for this device; 50739 is
        /// 0xC633, the product id SP3LCD shows too.
        /// </summary>
        const int pid = 50739;

        /// <summary>
        /// One slot on the panel; key is the name passed to ProfileData.Text and ProfileData.Image
        /// to fetch that slot's content.
        /// </summary>
        private struct control
        {
            internal string key;
            internal TextBlock text;
            internal Image image;
        };
        /// <summary>
        /// Holds the keys v3dk_1 to v3dk_12 in order; it is built once in the constructor and only
        /// read afterwards.
        /// </summary>
        private control[] m_controls;
        public SP3OSD() : base(pid)
        {
            InitializeComponent();
            // Must run after InitializeComponent, because the text_ and image_ fields it copies
            // are not set before then.
            m_controls = new control[]
            {
				new control{key="v3dk_1", text=this.text_v3dk_1, image=this.image_v3dk_1}
				,new control{key="v3dk_2", text=this.text_v3dk_2, image=this.image_v3dk_2}
				,new control{key="v3dk_3", text=this.text_v3dk_3, image=this.image_v3dk_3}
                ,new control{key="v3dk_4", text=this.text_v3dk_4, image=this.image_v3dk_4}
                ,new control{key="v3dk_5", text=this.text_v3dk_5, image=this.image_v3dk_5}
                ,new control{key="v3dk_6", text=this.text_v3dk_6, image=this.image_v3dk_6}
                ,new control{key="v3dk_7", text=this.text_v3dk_7, image=this.image_v3dk_7}
                ,new control{key="v3dk_8", text=this.text_v3dk_8, image=this.image_v3dk_8}
                ,new control{key="v3dk_9", text=this.text_v3dk_9, image=this.image_v3dk_9}
                ,new control{key="v3dk_10", text=this.text_v3dk_10, image=this.image_v3dk_10}
                ,new control{key="v3dk_11", text=this.text_v3dk_11, image=this.image_v3dk_11}
                ,new control{key="v3dk_12", text=this.text_v3dk_12, image=this.image_v3dk_12}
            };

            // Blanks every slot so the panel shows nothing until the first profile arrives.
            text_infoline.Text = "";
            foreach (control ctrl in m_controls)
            {
                ctrl.text.Text = "";
                ctrl.image.Source = null;
            }
        }

        /// <summary>
        /// Returns true when the shown text differs from the profile's; a null Infoline against an
        /// empty TextBlock also counts as a change, since "" != null.
        /// </summary>
        internal bool IsInfolineChanged(ProfileData sp3) 
        {
            bool fChanged = false;

            if (text_infoline.Text != sp3.Infoline)
            {
                fChanged = true;
            }

            return fChanged;
        } 

        /// <summary>
        /// When the data is null, the panel keeps whatever it showed before.
        /// </summary>
        protected override void OnProfileChanged(ProfileChangedEventArgs e)
        {
            if (e.Data != null)
            {
                text_infoline.Text = e.Data.Infoline;
                image_infoline.Source = ImageConvertor.ToBitmapSource(e.Data.AppIcon);
                SetControlContent(e.Data);
            }
        }
        /// <summary>
        /// Device configuration changes do not affect this panel.
        /// </summary>
        protected override void OnLcdCfgChanged(briteza.LcdCfgChangedEventArgs e)
        {
        }


        /// <summary>
        /// Overwrites all twelve slots on every call, including slots whose content has not
        /// changed.
        /// </summary>
        internal void SetControlContent(ProfileData sp3)
        {
            foreach (var ctrl in m_controls)
            {
                ctrl.image.Source = ImageConvertor.ToBitmapSource(sp3.Image(ctrl.key));
                ctrl.text.Text = sp3.Text(ctrl.key);
    
            }
        }

        /// <summary>
        /// Clears the image first, so any failure below leaves the control empty and therefore
        /// hidden.
        /// </summary>
        protected void SetImageSource(Image image, System.Uri path)
        {
            

    
            image.Source = null;

            try
			{
				if (path != null && path.IsAbsoluteUri)
				{
            BitmapImage tempicon = new BitmapImage();

					tempicon.BeginInit();
            // Decoding at the control's height avoids holding the full-size bitmap in memory.
            tempicon.DecodePixelHeight = (int)image.Height;
						tempicon.UriSource = path;
					tempicon.EndInit();

					image.Source = tempicon;
				}
			}
			catch (OutOfMemoryException exception) // 8 bit images and lower are not supported by wpf Image
			{
                briteza.Log.Message("Error loading image " + path.OriginalString + ":" + exception.Message + ": 8 bit and lower  images are not support", false);
            
            }
            catch (NotSupportedException)
            {

                // fall back to the icon associated with the file
                try
                {
                    if (path.IsFile)
                    {
                        using (System.Drawing.Icon sysicon = System.Drawing.Icon.ExtractAssociatedIcon(System.Uri.UnescapeDataString(path.AbsolutePath)))
                        {

                            using (System.IO.MemoryStream mem = new System.IO.MemoryStream())
                            {
                                sysicon.Save(mem);
                                // Save leaves the stream positioned at its end; rewinding lets the
                                // decoder read it from the start.
                                mem.Position = 0;
                                var tempicon = new BitmapImage();

                                tempicon.BeginInit();
                                tempicon.StreamSource = mem;
                                // OnLoad decodes the whole stream during EndInit, so the image
                                // still works after the using block disposes the MemoryStream.
                                tempicon.CacheOption = BitmapCacheOption.OnLoad;
                                tempicon.EndInit();
                                image.Source = tempicon;
                            }
                        }
                    }

                }
                catch (Exception ex)
                {

                    briteza.Log.Message("Error loading image " + path.OriginalString + ": " + ex.Message, false);
                }

            }
            catch (Exception exception)
            {
                briteza.Log.Message("Error loading image " + path.OriginalString + ": " + exception.Message, false);

            }

            // Hidden, not Collapsed, so an empty slot keeps its place in the layout.
            if (image.Source == null)
            {
                image.Visibility = Visibility.Hidden;
            }
            else
            {
                image.Visibility = Visibility.Visible;
            }



        }



    }
};
