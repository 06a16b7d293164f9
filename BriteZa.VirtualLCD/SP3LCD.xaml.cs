/*
 * Mirrors a device LCD in WPF. Twelve key cells (each a border, text and image) plus an info line
 * are laid out, rendered to GDI+ bitmaps and written as a multi-frame uncompressed TIFF next to
 * the configuration directory. When a profile changes the cell content, the output is zoom-out
 * frames of the old content followed by zoom-in frames of the new. When the configuration changes,
 * the layout and key state are applied and a newly pressed key becomes press-then-release color
 * frames. Every path renders into a fresh MemoryStream held in the stream field, then WriteFile
 * saves it; a failed save keeps the stream and a 10 ms single-shot timer retries it. The render
 * helpers measure, arrange and render sp3_image_source directly, so they run on the thread that
 * owns those WPF elements.
 */
namespace BriteZa.VirtualLCD
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Timer = System.Timers.Timer;
    using static briteza.LcdCfg;

    /// <summary>
    /// Represents the Space Pilot 3's mini-color LCD.
    /// </summary>
    public partial class SP3LCD : HeadUpDisplay, IDisposable
    {
        /// <summary>
        /// Set by the first Dispose call, so later calls do nothing.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Path without extension; WriteFile appends ".tiff", so the output is the configuration
        /// file name plus that suffix.
        /// </summary>
        private string bitmapFilename;
        /// <summary>
        /// Frames waiting to be saved. Each render path replaces it with a new stream and WriteFile
        /// takes it back out. WriteFile then disposes it after a write or a skip, or keeps it here
        /// for a timed retry.
        /// </summary>
        private MemoryStream stream;
        
        /// <summary>
        /// Last ButtonPressed value from the configuration, kept so UpdateKeyState can see when it
        /// changes.
        /// </summary>
        private string buttonPressed;        
        /// <summary>
        /// Single-shot 10 ms retry timer for WriteFile; it is started only after a failed save and
        /// stopped before each new write.
        /// </summary>
        private Timer timer = new Timer(10);
        

        /// <summary>
        /// The twelve key cells in key order; this order decides which key GetKeyDown reports when
        /// several went down in the same update.
        /// </summary>
        private Control[] controls;
        /// <summary>
        /// Last layout applied. It starts as a default LayoutData, so the first configuration whose
        /// layout compares unequal to it is applied.
        /// </summary>
        private briteza.LcdCfg.LayoutData layout = new LayoutData();

        /// <summary>
        /// Initializes a new instance of the <see cref="SP3LCD"/> class.
        /// </summary>
        public SP3LCD()
            : base(50739)
        {
            // Must run before the controls array is built, since that array reads the named
            // elements InitializeComponent creates from the XAML.
            InitializeComponent();

            this.controls = new[]
            {
                new Control("v3dk_1", this.v3dk_1, this.text_v3dk_1, this.image_v3dk_1),
                new Control("v3dk_2", this.v3dk_2, this.text_v3dk_2, this.image_v3dk_2),
                new Control("v3dk_3", this.v3dk_3, this.text_v3dk_3, this.image_v3dk_3),
                new Control("v3dk_4", this.v3dk_4, this.text_v3dk_4, this.image_v3dk_4),
                new Control("v3dk_5", this.v3dk_5, this.text_v3dk_5, this.image_v3dk_5),
                new Control("v3dk_6", this.v3dk_6, this.text_v3dk_6, this.image_v3dk_6),
                new Control("v3dk_7", this.v3dk_7, this.text_v3dk_7, this.image_v3dk_7),
                new Control("v3dk_8", this.v3dk_8, this.text_v3dk_8, this.image_v3dk_8),
                new Control("v3dk_9", this.v3dk_9, this.text_v3dk_9, this.image_v3dk_9),
                new Control("v3dk_10", this.v3dk_10, this.text_v3dk_10, this.image_v3dk_10),
                new Control("v3dk_11", this.v3dk_11, this.text_v3dk_11, this.image_v3dk_11),
                new Control("v3dk_12", this.v3dk_12, this.text_v3dk_12, this.image_v3dk_12),
            };

            // Starts blank, so IsEmpty holds and configuration updates write nothing until a
            // profile delivers text or images.
            this.text_infoline.Text = string.Empty;
            foreach (var control in this.controls)
            {
                control.Text = string.Empty;
                // Setting Bitmap to null also clears the WPF Image source through the Control
                // wrapper.
                control.Bitmap = null;
            }

            string dir = "";            
            string sFilename = "sp3.lcdcfg";
            briteza.LcdCfg.GetDir(ref dir, true);            
            // Example: a directory "C:\cfg" gives "C:\cfg\sp3.lcdcfg", and WriteFile then writes
            // "C:\cfg\sp3.lcdcfg.tiff".
            this.bitmapFilename = dir + "\\" + sFilename;

            // One tick per start: Timer_Elapsed stops the timer anyway, and WriteFile restarts it
            // only after another failure.
            this.timer.AutoReset = false;
            this.timer.Elapsed += this.Timer_Elapsed;
        }

        /// <summary>
        /// Selects the frame count setting and the direction of scaling in CreateZoomAnimation.
        /// </summary>
        private enum ZoomDirection
        {
            ZoomIn,
            ZoomOut,
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // Passes true so the timer is released as well.
            this.Dispose(true);
        }

        /// <summary>
        /// Raises the <see cref="HeadUpDisplay.ProfileChanged"/> event.
        /// </summary>
        /// <param name="e">A <see cref="ProfileChangedEventArgs"/> that contains the event data.</param>
        protected override void OnProfileChanged(ProfileChangedEventArgs e)
        {
            // A profile event without data changes nothing, not even the info line.
            if (e.Data != null)
            {
                // Runs first and on its own so the info line text and icon are already current in
                // every frame rendered below.
                var infolineChanged = this.UpdateInfoline(e.Data);

                // Also sets each cell's ContentChanged flag, which both zoom animations read to
                // decide which cells to scale.
                if (this.IsContentChanged(e.Data))
                {
                    // Stops any pending retry; the retained stream is then replaced by the new
                    // one.
                    this.timer.Stop();

                    // Rendered before SetControlContent, so these frames shrink the old text and
                    // images of the changed cells.
                    System.Drawing.Image[] startImages = this.CreateZoomAnimation(ZoomDirection.ZoomOut);
                    this.SetControlContent(e.Data);
                    // Applies visibility and styles to the new content before the zoom-in frames
                    // are rendered.
                    this.UpdateLayout();
                    System.Drawing.Image[] endImages = this.CreateZoomAnimation(ZoomDirection.ZoomIn);

                    // Example: with 4 zoom-out and 3 zoom-in frames the array holds 7, old content
                    // first; i carries on from the first loop into the second.
                    System.Drawing.Image[] images = new System.Drawing.Image[startImages.Length + endImages.Length];
                    int i = 0;
                    for (; i < startImages.Length; i++)
                    {
                        images[i] = startImages[i];
                    }

                    for (int j = 0; j < endImages.Length; j++)
                    {
                        images[i] = endImages[j];
                        i++;
                    }

                    // WriteTo disposes every frame and leaves the stream at position 0, which
                    // WriteFile requires before it saves.
                    this.WriteTo(this.stream = new MemoryStream(), images);
                    this.WriteFile();
                }
                else if (infolineChanged)
                {
                    this.timer.Stop();

                    // Only the info line differs, so one still frame of the current window is
                    // enough.
                    this.WriteTo(this.stream = new MemoryStream(), this.RenderWindow());
                    this.WriteFile();
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="HeadUpDisplay.LcdCfgChanged"/> event.
        /// </summary>
        /// <param name="e">A <see cref="briteza.LcdCfgChangedEventArgs"/> that contains the event data.</param>
        protected override void OnLcdCfgChanged(briteza.LcdCfgChangedEventArgs e)
        {
            // Looks up this display's device by Pid; a missing device or an LCD intensity of zero
            // disables output.
            var sp3 = e.LcdCfg.Device(this.Pid);

            if (sp3 == null)
            {
                this.Enable = false;
            }
            else
            {
                this.Enable = sp3.Layout.LCDIntensity != 0;
            }

            if (this.Enable)
            {
                // Applies a changed layout immediately, even when neither branch below writes a
                // frame.
                var layoutChanged = this.UpdateLayout(sp3);

                // Must run before GetKeyDown, since it sets the KeyDownEvent flags that GetKeyDown
                // reads.
                this.UpdateKeyState(sp3);
                // Nothing is written while the display is blank, not even for a key press or a
                // layout change.
                var keyDown = this.GetKeyDown();
                // A key that went down is written as its press frames followed by its release
                // frames, as a content change writes its zoom frames.
                if (!this.IsEmpty() && keyDown != null)
                {
                    this.timer.Stop();
                    this.WriteTo(this.stream = new MemoryStream(),
                        this.CreateButtonPressAnimation(keyDown, true).Concat(this.CreateButtonPressAnimation(keyDown, false)).ToArray());
                    this.WriteFile();
                }
                else if (!this.IsEmpty() && layoutChanged)
                {
                    this.timer.Stop();
                    // A layout change with no new key press writes one still frame in the new
                    // layout.
                    this.WriteTo(this.stream = new MemoryStream(), this.RenderWindow());
                    this.WriteFile();
                }
            }
        }

        /// <summary>
        /// Releases the resources used by this instance.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release managed resources as well.</param>
#pragma warning disable SA1300 // Element must begin with upper-case letter
        protected virtual void Dispose(bool disposing)
#pragma warning restore SA1300 // Element must begin with upper-case letter
        {
            // Repeat calls are ignored.
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.timer != null)
                    {
                        this.timer.Dispose();
                    }

                    // Cleared so the timer is not disposed twice.
                    this.timer = null;
                }

                this.disposed = true;
            }
        }

        private bool IsEmpty()
        {
            // Any info line text counts as content.
            if (this.text_infoline.Text.Length != 0)
            {
                return false;
            }

            foreach (var control in this.controls)
            {
                // A cell with text or a bitmap counts as content, whether or not the layout shows
                // it.
                if (control.Text.Length != 0 || control.Bitmap != null)
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsInfolineChanged(ProfileData sp3)
        {
            // Plain string comparison; a changed icon alone does not count.
            if (this.text_infoline.Text != sp3.Infoline)
            {
                return true;
            }

            return false;
        }

        private bool IsLayoutChanged(briteza.LcdCfg.DeviceData sp3)
        {
            // Uses LayoutData's != operator against the layout stored at the last change.
            return this.layout != sp3.Layout;
        }

        /// <summary>
        /// Returns true when the two images differ. Same reference, or both null, count as
        /// unchanged; a null on one side, a different size or pixel format, or a non-Bitmap image
        /// count as changed. Two bitmaps of equal size and format differ when any pixel does.
        /// </summary>
        private bool Compare(System.Drawing.Image left, System.Drawing.Image right)
        {
            if (Object.Equals(left, right))
            {
                return false;
            }

            if (left == null && right == null)
            {
                return false;
            }

            if (left == null || right == null)
            {
                return true;
            }

            if (!left.Size.Equals(right.Size) || !left.PixelFormat.Equals(right.PixelFormat))
            {
                return true;
            }

            System.Drawing.Bitmap leftBM = left as System.Drawing.Bitmap;
            System.Drawing.Bitmap rightBM = right as System.Drawing.Bitmap;

            if (leftBM == null || rightBM == null)
            {
                return true;
            }

            // Compares every pixel as packed ARGB and stops at the first difference. Equal 80×80
            // images cost 6400 GetPixel pairs.
            for (int y = 0; y < leftBM.Height; y++)
                for (int x = 0; x < leftBM.Width; x++)
                    if (leftBM.GetPixel(x, y).ToArgb() != rightBM.GetPixel(x, y).ToArgb())
                        return true;

            return false;
        }

        private bool IsContentChanged(ProfileData sp3)
        {
            bool changed = false;

            for (int i = 0; i < this.controls.Length; i++)
            {
                System.Drawing.Image newImage = sp3.Image(this.controls[i].Key);

                // Text matters only when ButtonStyle is not None, and images only when it is not
                // TextOnly, matching what UpdateLayout shows. Example: with TextOnly, a cell whose
                // image changed but whose text did not counts as unchanged.
                if (((this.layout.ButtonStyle != ButtonStyle.None) && (this.controls[i].Text != sp3.Text(this.controls[i].Key))) || ((this.layout.ButtonStyle != ButtonStyle.TextOnly) && this.Compare(this.controls[i].Bitmap, newImage)))
                {                    
                    changed = true;
                    // Flags are rewritten for every cell on each call, so they describe only the
                    // latest comparison.
                    this.controls[i].ContentChanged = true;
                }
                else
                {                                      
                    this.controls[i].ContentChanged = false;
                }
            }

            return changed;
        }

        private void UpdateKeyState(briteza.LcdCfg.DeviceData sp3)
        {
            // A changed ButtonPressed value counts as a new press unless it is "v3dk_invalid".
            bool pressedChanged = (this.buttonPressed != sp3.ButtonPressed) && (sp3.ButtonPressed != "v3dk_invalid");
            this.buttonPressed = sp3.ButtonPressed;

            for (int i = 0; i < this.controls.Length; i++)
            {
                bool pressed = sp3.IsKeyPress(this.controls[i].Key);
                // Rising edge: true only when the key is pressed now and was not recorded as down
                // on the previous call. Example: a key held over two updates reports true on the
                // first and false on the second.
                this.controls[i].KeyDownEvent = pressed && this.controls[i].KeyState == KeyStates.None;
                this.controls[i].KeyState = pressed ? KeyStates.Down : KeyStates.None;
                if (this.controls[i].Key == this.buttonPressed)
                {
                    // The key named by ButtonPressed also gets an event when that value changed,
                    // even if its key state was already down.
                    this.controls[i].KeyDownEvent |= pressedChanged;
                }
            }
        }

        private string GetKeyDown()
        {
            try
            {
                // Returns the first flagged key in array order; other keys that went down in the
                // same update are not animated.
                foreach (var control in this.controls)
                {
                    if (control.KeyDownEvent)
                    {
                        return control.Key;
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        private System.Drawing.Imaging.ImageCodecInfo GetEncoder(System.Drawing.Imaging.ImageFormat format)
        {
            // Searches the decoder list for the codec whose FormatID equals the format's Guid, and
            // returns null when none matches.
            System.Drawing.Imaging.ImageCodecInfo[] codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders();

            foreach (System.Drawing.Imaging.ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }

            return null;
        }

        void WriteTo(Stream stream, System.Drawing.Image[] images)
        {
            try
            {
                System.Drawing.Bitmap masterBitmap = null;

                // First throws when no TIFF encoder is installed; the catch below rethrows it.
                System.Drawing.Imaging.ImageCodecInfo codec =
                   System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders().First(i => i.MimeType == "image/tiff");

                // First page: multi-frame mode, quality 100 and no compression.
                System.Drawing.Imaging.EncoderParameters param = new System.Drawing.Imaging.EncoderParameters(3);
                param.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)System.Drawing.Imaging.EncoderValue.MultiFrame);
                param.Param[1] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
                param.Param[2] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)System.Drawing.Imaging.EncoderValue.CompressionNone);

                // The last image is saved as the first page, then the others follow in order; for
                // frames A, B, C the pages are C, A, B. The array must hold at least one image,
                // and that last one must be a Bitmap.
                masterBitmap = images[images.Length - 1] as System.Drawing.Bitmap;
                masterBitmap.Save(stream, codec, param);

                // Each further page is added without compression.
                param = new System.Drawing.Imaging.EncoderParameters(2);
                param.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)System.Drawing.Imaging.EncoderValue.FrameDimensionPage);
                param.Param[1] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)System.Drawing.Imaging.EncoderValue.CompressionNone);

                int index = 0;
                for (index = 0; index < images.Length - 1; index++)
                {
                    masterBitmap.SaveAdd(images[index] as System.Drawing.Bitmap, param);
                }

                // The Flush step closes the multi-frame file in the stream.
                param.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)System.Drawing.Imaging.EncoderValue.Flush);
                masterBitmap.SaveAdd(param);

                // This disposes every image in the caller's array, so that array must not be
                // used again after the call.
                masterBitmap.Dispose();
                for (index = 0; index < images.Length - 1; index++)
                {
                    images[index].Dispose();
                }

                // Rewound so that WriteFile, which only writes a stream at position 0, accepts it.
                stream.Position = 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private bool UpdateInfoline(ProfileData sp3)
        {
            // Text and icon are updated together, and only when the text differs.
            if (this.IsInfolineChanged(sp3))
            {
                this.text_infoline.Text = sp3.Infoline;
                this.image_infoline.Source = ImageConvertor.ToBitmapSource(sp3.AppIcon);
                return true;
            }

            return false;
        }

        private bool UpdateLayout(briteza.LcdCfg.DeviceData sp3)
        {
            // When the layout is unchanged, neither the stored layout nor the visuals are touched.
            if (this.IsLayoutChanged(sp3))
            {
                this.layout = sp3.Layout;
                this.UpdateLayout();
                return true;
            }

            return false;
        }

        private void UpdateLayout()
        {
            // Cells showing an image use LargeText or SmallText by TextSize; text-only cells get
            // TextOnlyText below.
            var largeTextStyle = layout.TextSize == TextSize.Large ? (Style)this.FindResource("LargeText") : (Style)this.FindResource("SmallText");
            var textOnlyTextStyle = (Style)this.FindResource("TextOnlyText");
            // imageVisibility applies to the text block of a cell that shows an image and is
            // Collapsed when ButtonStyle is None. textVisibility applies to the image of a cell
            // that has text and is Collapsed when ButtonStyle is TextOnly.
            var imageVisibility = this.layout.ButtonStyle != ButtonStyle.None ? Visibility.Visible : Visibility.Collapsed;
            var textVisibility = this.layout.ButtonStyle != ButtonStyle.TextOnly ? Visibility.Visible : Visibility.Collapsed;

            foreach (var control in this.controls)
            {
                // The image is collapsed without a source, shown when the cell has no text, and
                // otherwise follows textVisibility. Example: with TextOnly, a cell with text and
                // an image collapses the image, and its text gets the TextOnlyText style.
                control.Image.Visibility = control.Image.Source == null ? Visibility.Collapsed : (control.Text.Length == 0 ? Visibility.Visible : textVisibility);
                if (control.Text.Length == 0)
                {
                    // Hidden rather than Collapsed, so an empty text block keeps its space in the
                    // cell.
                    control.Textblock.Visibility = Visibility.Hidden;
                }
                else
                {
                    if (control.Image.Visibility == Visibility.Collapsed)
                    {
                        control.Textblock.Style = textOnlyTextStyle;
                        control.Textblock.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        control.Textblock.Style = largeTextStyle;
                        control.Textblock.Visibility = imageVisibility;
                    }
                }
            }

            // Runs the WPF layout pass so the new visibility and styles are measured and arranged
            // before any rendering.
            base.UpdateLayout();
        }

        private void SetControlContent(ProfileData sp3)
        {
            foreach (var control in this.controls)
            {
                // The Bitmap setter also refreshes the WPF Image source.
                control.Bitmap = sp3.Image(control.Key);
                control.Text = sp3.Text(control.Key);
            }
        }

        private void SetImageSource(Image image, Uri path)
        {
            // Cleared first so any failure below leaves the image without a source, and therefore
            // hidden.
            image.Source = null;

            try
            {
                // A null or relative URI loads nothing, and the image ends up hidden.
                if (path != null && path.IsAbsoluteUri)
                {
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    // Decodes at the element's height; with only the height set, BitmapImage keeps
                    // the aspect ratio.
                    bmp.DecodePixelHeight = (int)image.Height;
                    bmp.UriSource = path;
                    bmp.EndInit();
                    image.Source = bmp;
                }
            }
            catch (System.OutOfMemoryException exception)
            {
                briteza.Log.Message("Error loading image " + path.OriginalString + ":" + exception.Message + ": 8 bit and lower  images are not support", false);
            }
            catch (NotSupportedException)
            {
                try
                {
                    // For a local file that cannot be decoded as an image, the file's associated
                    // icon is shown instead; non-file URIs stay empty.
                    if (path.IsFile)
                    {
                        using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(Uri.UnescapeDataString(path.AbsolutePath)))
                        {
                            using (MemoryStream stream = new MemoryStream())
                            {
                                icon.Save(stream);
                                stream.Position = 0;
                                BitmapImage bmp = new BitmapImage();
                                bmp.BeginInit();
                                bmp.StreamSource = stream;
                                // OnLoad reads the whole stream during EndInit, so disposing the
                                // stream at the end of the using block leaves the image intact.
                                bmp.CacheOption = BitmapCacheOption.OnLoad;
                                bmp.EndInit();
                                image.Source = bmp;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    briteza.Log.Message("Error loading image " + path.OriginalString + ": " + exception.Message, false);
                }
            }
            catch (Exception exception)
            {
                briteza.Log.Message("Error loading image " + path.OriginalString + ": " + exception.Message, false);
            }

            if (image.Source == null)
            {
                image.Visibility = Visibility.Hidden;
            }
        }

        private System.Drawing.Bitmap ConvertToBitmap(BitmapSource source)
        {            
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(source.PixelWidth, source.PixelHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            // The bitmap is 24-bit, but LockBits asks for a 32-bit ARGB buffer so that each row
            // holds four bytes per pixel like the rendered source. GDI+ converts the buffer to
            // 24-bit on UnlockBits, dropping alpha.
            System.Drawing.Imaging.BitmapData data = bitmap.LockBits(
                new System.Drawing.Rectangle(System.Drawing.Point.Empty, bitmap.Size),
                System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // Int32Rect.Empty copies the whole source into a buffer sized Height times Stride of
            // the locked data.
            source.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
            bitmap.UnlockBits(data);
            return bitmap;
        }

        private System.Drawing.Image[] RenderWindow()
        {
            System.Drawing.Image[] images = null;

            try
            {

                images = new System.Drawing.Image[1];

                // The actual size is truncated to whole pixels; at 96 dpi one device-independent
                // unit is one pixel.
                var width = (int)(double)this.sp3_image_source.GetValue(FrameworkElement.ActualWidthProperty);
                var height = (int)(double)this.sp3_image_source.GetValue(FrameworkElement.ActualHeightProperty);
                const double Dpi = 96;

                Size sizeActual = new Size(width, height);
                Rect rect = new Rect(sizeActual);

                // Measure, arrange and layout run before Render so the bitmap reflects the current
                // properties.
                this.sp3_image_source.Measure(sizeActual);
                this.sp3_image_source.Arrange(rect);
                this.sp3_image_source.UpdateLayout();

                RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, Dpi, Dpi, PixelFormats.Default);
                bitmap.Render(this.sp3_image_source);
                images[0] = ConvertToBitmap(bitmap);
                
            }
            catch (Exception)
            {
                throw;
            }

            return images;
        }

        private System.Drawing.Image[] CreateButtonPressAnimation(string key, bool press)
        {            
            System.Drawing.Image[] images = null;

            try
            {
                // First throws if no cell has this key; the catch rethrows it.
                Control control = this.controls.First(control_ => control_.Key == key);

                SolidColorBrush brush;
                int frames;
                if (press)
                {
                    brush = this.FindResource("ButtonPressBackground") as SolidColorBrush;
                    frames = BriteZa.VirtualLCD.Properties.Settings.Default.SP3_ButtonPressFrames;
                }
                else
                {
                    brush = this.FindResource("ButtonBackground") as SolidColorBrush;
                    frames = BriteZa.VirtualLCD.Properties.Settings.Default.SP3_ButtonReleaseFrames;
                }
                
                // Target color of the animation.
                Color pressColor = brush.Color;
                images = new System.Drawing.Image[frames];

                var width = (int)(double)this.sp3_image_source.GetValue(FrameworkElement.ActualWidthProperty);
                var height = (int)(double)this.sp3_image_source.GetValue(FrameworkElement.ActualHeightProperty);
                const double Dpi = 96;               

                Size sizeActual = new Size(width, height);                
                Rect rect = new Rect(sizeActual);
                
                this.sp3_image_source.Measure(sizeActual);
                this.sp3_image_source.Arrange(rect);
                this.sp3_image_source.UpdateLayout();

                
                RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, Dpi, Dpi, PixelFormats.Default);
                brush = control.Border.Background as SolidColorBrush;
                // The animation starts from the border's current color, so the release frames
                // begin where the press frames ended.
                Color startColor = brush.Color;
                // Per-frame step, computed by Color operators on floating-point components, alpha
                // included. Example: a component going from 0.2 to 1.0 over 4 frames reads 0.4,
                // 0.6, 0.8, 1.0. With 0 frames the array is empty and the color stays as it is.
                Color gradient = ((pressColor - startColor) * (1.0f / frames));

                for (int i = 0; i < frames; i++)
                {
                    startColor += gradient;
                    // The border keeps the last color after the call, so the live display ends on
                    // the release color.
                    control.Border.Background = new SolidColorBrush(startColor);
                    this.sp3_image_source.Measure(sizeActual);
                    this.sp3_image_source.Arrange(rect);
                    this.sp3_image_source.UpdateLayout();                    
                    bitmap.Render(this.sp3_image_source);
                    images[i] = ConvertToBitmap(bitmap);                    
                }
            }
            catch (Exception)
            {
                throw;
            }

            return images;
        }

        private System.Drawing.Image[] CreateZoomAnimation(ZoomDirection direction)
        {            
            System.Drawing.Image[] images = null;
            try
            {
                int steps;
                if (direction == ZoomDirection.ZoomIn)                                    
                    steps = BriteZa.VirtualLCD.Properties.Settings.Default.SP3_ZoomInFrames;
                else                
                    steps = BriteZa.VirtualLCD.Properties.Settings.Default.SP3_ZoomOutFrames;
                
                images = new System.Drawing.Image[steps];

                // Uses the element's set Width and Height rounded to whole pixels, rather than the
                // actual size the other render helpers use.
                int wd = (int)(this.sp3_image_source.Width + 0.5);
                int ht = (int)(this.sp3_image_source.Height + 0.5);
                double dpi = 96.0;                
                Size sizeActual = new Size(wd, ht);
                Rect rect = new Rect(sizeActual);

                this.sp3_image_source.Measure(sizeActual);
                this.sp3_image_source.Arrange(rect);
                this.sp3_image_source.UpdateLayout();

                RenderTargetBitmap bitmap = new RenderTargetBitmap(wd, ht, dpi, dpi, PixelFormats.Default);

                for (int i = 0; i < steps; i++)
                {
                    Double progress;
                    // Example with 4 steps: zoom-in scales 0.25, 0.5, 0.75, 1.0 and zoom-out 0.75,
                    // 0.5, 0.25, 0, so old content vanishes before new content grows.
                    if (direction == ZoomDirection.ZoomIn)                                            
                        progress = ((i + 1) * 1.0f) / steps;                    
                    else                    
                        progress = ((steps - i - 1) * 1.0f) / steps;                    

                    foreach (var control in this.controls)
                    {
                        // Each border's child must be a StackPanel, or the transform assignment
                        // throws.
                        System.Windows.Controls.StackPanel controlPanel = control.Border.Child as System.Windows.Controls.StackPanel;
                        if (control.ContentChanged)
                        {                            
                            // The transform has no center, so changed cells scale toward their
                            // top-left corner; unchanged cells stay at full size.
                            controlPanel.RenderTransform = new ScaleTransform(progress, progress);
                        }
                        else
                        {                         
                            controlPanel.RenderTransform = null;
                        }
                    }

                    this.sp3_image_source.Measure(sizeActual);
                    this.sp3_image_source.Arrange(rect);
                    this.sp3_image_source.UpdateLayout();
                    bitmap.Render(this.sp3_image_source);
                    images[i] = ConvertToBitmap(bitmap);
                }

                // Removes every transform so the live display is left unscaled after the frames
                // are taken.
                foreach (var control in this.controls)
                {
                    System.Windows.Controls.StackPanel controlPanel = control.Border.Child as System.Windows.Controls.StackPanel;
                    controlPanel.RenderTransform = null;
                }

            }
            catch (Exception)
            {
                throw;
            }

            return images;
        }

        private void WriteFile()
        {
            // Takes ownership of the pending stream and clears the field.
            MemoryStream stream2save = this.stream;
            try
            {
                this.stream = null;
                // Skips a null or empty stream and one not rewound to 0; a skipped stream is still
                // disposed in finally.
                if (stream2save != null && stream2save.Length > 0 && stream2save.Position == 0)
                {
                    // FileMode.Create overwrites the previous frames file.
                    using (FileStream file = new FileStream(this.bitmapFilename + ".tiff", FileMode.Create, System.IO.FileAccess.Write))
                    {
                        stream2save.WriteTo(file);
                    }
                }
                
            }
            catch (ObjectDisposedException)
            {
                // Nulled so finally does not dispose it again.
                stream2save = null;
            }
            catch
            {
                // Any other failure, such as the file being held open elsewhere, puts the stream
                // back while the field is still empty and starts the timer. The save is then
                // retried every 10 ms until it succeeds or a new frame replaces it.
                if (this.stream == null)
                {
                    this.stream = stream2save;
                    stream2save = null;
                    this.timer.Start();
                }
            }
            finally
            {
                // Runs after a write, a skip or a disposed stream; a stream kept for retry was
                // nulled above and survives.
                if (stream2save != null)
                    stream2save.Dispose();
            }
        }


        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread when no
            // SynchronizingObject is set, as here, so WriteFile runs through InvokeIfRequired.
            this.timer.Stop();
            this.InvokeIfRequired(window => { this.WriteFile(); });
        }

        /// <summary>
        /// One key cell: its key name, its WPF parts, the GDI+ image behind them, its last key
        /// state, and the flags set by IsContentChanged and UpdateKeyState.
        /// </summary>
        private class Control
        {
            private System.Drawing.Image bitmap;

            internal Control(string key, System.Windows.Controls.Border border, System.Windows.Controls.TextBlock textblock, System.Windows.Controls.Image image)
            {
                this.Key = key;
                this.Border = border;
                this.Textblock = textblock;
                this.Image = image;
            }

            /// <summary>
            /// Starts true, so every cell counts as changed until IsContentChanged first runs.
            /// </summary>
            internal bool ContentChanged { get; set; } = true;

            internal string Key { get; private set; }

            internal System.Windows.Controls.Border Border { get; private set; }

            internal System.Windows.Controls.TextBlock Textblock { get; private set; }

            internal System.Windows.Controls.Image Image { get; private set; }

            internal KeyStates KeyState { get; set; }

            internal bool KeyDownEvent { get; set; }

            /// <summary>
            /// Stored only in the TextBlock, so reading it returns whatever the WPF element holds.
            /// </summary>
            internal string Text
            {
                get
                {
                    return this.Textblock.Text;
                }

                set
                {
                    this.Textblock.Text = value;
                }
            }

            internal System.Drawing.Image Bitmap
            {
                get
                {
                    return this.bitmap;
                }

                set
                {
                    // Keeps the GDI+ image for Compare and mirrors it into the WPF Image through
                    // ImageConvertor.
                    this.bitmap = value;
                    if (this.Image != null)
                    {
                        this.Image.Source = ImageConvertor.ToBitmapSource(this.bitmap);
                    }
                }
            }
        }
    }
}
