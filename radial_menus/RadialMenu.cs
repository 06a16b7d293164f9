/*
 * Provides the event argument types for menu configuration changes and button presses, and the
 * bitmap helpers that show configured images in WPF. A caller scales a System.Drawing image with
 * ScaleImage to fit an element's size, then converts the resulting Bitmap with ToBitmapSource and
 * disposes the scaled copy itself. ToImage instead wraps a bitmap in a new WPF Image through a GDI
 * handle. Null input to any of these helpers returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Interop;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using TextBlockExtensions;

namespace radial_menus
{
    /// <summary>
    /// Carries the MenuCfg that changed; the value is fixed at construction.
    /// </summary>
    public class MenuCfgChangedEventArgs : EventArgs
    {
        public MenuCfgChangedEventArgs(MenuCfg menuCfg)
        {
            m_menuCfg = menuCfg;
        }

        private MenuCfg m_menuCfg;
        public MenuCfg MenuCfg
        {
            get { return m_menuCfg; }
        }
    }
    static class ImageConvertor
    {
        /// <summary>
        /// Copies an arbitrary image into a Bitmap so the Bitmap overload can lock its pixels; the
        /// copy is disposed after conversion.
        /// </summary>
        public static BitmapSource ToBitmapSource(this System.Drawing.Image source)
        {
            if (source == null)
                return null;
            using (var bitmap = new Bitmap(source))
                return bitmap.ToBitmapSource();
        }
        public static BitmapSource ToBitmapSource(this Bitmap source)
        {
            if (source == null)
                return null;

            // Pixels are read in their own format, so PixelFormatTranslator must hold a WPF match
            // for it; any other format makes the lookup below throw KeyNotFoundException.
            var data = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadOnly, source.PixelFormat);

            // The result is always 96 DPI whatever the source resolution, and the buffer length is
            // one stride per row.
            var res = BitmapSource.Create(
                       data.Width, data.Height,
                       96, 96,
                       PixelFormatTranslator[source.PixelFormat],
                       null,
                       data.Scan0,
                       data.Stride * data.Height,
                       data.Stride);

            // The bits are unlocked only after Create has read from Scan0.
            source.UnlockBits(data);

            return res;
        }


        /// <summary>
        /// Lookup table used by ToBitmapSource to choose the WPF pixel format for a GDI+ format;
        /// formats absent here cannot be converted.
        /// </summary>
        private static readonly Dictionary<System.Drawing.Imaging.PixelFormat, System.Windows.Media.PixelFormat> PixelFormatTranslator =
   new Dictionary<System.Drawing.Imaging.PixelFormat, System.Windows.Media.PixelFormat>
             {
                {System.Drawing.Imaging.PixelFormat.Format32bppPArgb, System.Windows.Media.PixelFormats.Pbgra32},
                {System.Drawing.Imaging.PixelFormat.Format32bppArgb, System.Windows.Media.PixelFormats.Bgra32},
                {System.Drawing.Imaging.PixelFormat.Format24bppRgb, System.Windows.Media.PixelFormats.Bgr24},
                {System.Drawing.Imaging.PixelFormat.Format32bppRgb, System.Windows.Media.PixelFormats.Bgr32},
                {System.Drawing.Imaging.PixelFormat.Format16bppRgb555, System.Windows.Media.PixelFormats.Bgr555},
                {System.Drawing.Imaging.PixelFormat.Format16bppRgb565, System.Windows.Media.PixelFormats.Bgr565},
                {System.Drawing.Imaging.PixelFormat.Format1bppIndexed, System.Windows.Media.PixelFormats.Indexed1},
                {System.Drawing.Imaging.PixelFormat.Format4bppIndexed, System.Windows.Media.PixelFormats.Indexed4},
                {System.Drawing.Imaging.PixelFormat.Format8bppIndexed, System.Windows.Media.PixelFormats.Indexed8},
                {System.Drawing.Imaging.PixelFormat.Format16bppGrayScale, System.Windows.Media.PixelFormats.Gray16},
                {System.Drawing.Imaging.PixelFormat.Format48bppRgb, System.Windows.Media.PixelFormats.Rgb48},
                {System.Drawing.Imaging.PixelFormat.Format64bppPArgb, System.Windows.Media.PixelFormats.Prgba64},
                {System.Drawing.Imaging.PixelFormat.Format64bppArgb, System.Windows.Media.PixelFormats.Rgba64}
             };

        public static System.Windows.Controls.Image ToImage(this Bitmap source)
        {
            if (source == null)
                return null;
            BitmapSource bmpsrc = null;
            // GetHbitmap allocates a GDI handle, which the finally block releases whether or not
            // conversion succeeds.
            IntPtr hbmp = source.GetHbitmap();
            try
            {
                bmpsrc = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    hbmp,
                    IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
            catch (Win32Exception)
            {
                // A failed conversion still returns an Image, just with a null Source.
                bmpsrc = null;
            }
            finally
            {
                briteza.NativeMethods.DeleteObject(hbmp);
            }

            return new System.Windows.Controls.Image { Source = bmpsrc };
        }

        /// <summary>
        /// Fits the image inside maxWidth by maxHeight while keeping its aspect ratio, scaling up
        /// as well as down. Every non-null input yields a new Bitmap that the caller must dispose.
        /// </summary>
        public static System.Drawing.Bitmap ScaleImage(this System.Drawing.Image source, double maxWidth, double maxHeight)
        {
            if (source == null)
                return null;

            // If both sides already match the limit, the image is copied without scaling.
            if (maxWidth == source.Width && maxHeight == source.Height)
            {
                return new System.Drawing.Bitmap(source);
            }
                
        
            var ratioX = maxWidth / source.Width;
            // An unset WPF size is NaN; treating it as infinity lets the other limit alone set the
            // ratio. For example, maxWidth NaN and maxHeight 32 with a 64x64 source give a ratio
            // of 0.5 and a 32x32 result.
            if (Double.IsNaN(ratioX))
            {
                ratioX = Double.PositiveInfinity;
            }
            var ratioY = maxHeight / source.Height;              
            if (Double.IsNaN(ratioY))
            {
                ratioY = Double.PositiveInfinity;
            }
            var ratio = Math.Min(ratioX, ratioY);

            // When both limits are unset or infinite there is nothing to fit, so the image is
            // copied unchanged.
            if (Double.IsInfinity(ratio))
            {
                return new System.Drawing.Bitmap(source);
            }
                
            
            var newWidth = (int)(source.Width * ratio);
            var newHeight = (int)(source.Height * ratio);

            // Truncation can leave a side at its original size, as with 40x32 into 40x50, where
            // the ratio of 1 gives 40x32; such cases are copied rather than redrawn.
            if (newHeight == source.Height || newWidth == source.Width)
            {
                return new System.Drawing.Bitmap(source);
            }
                


            var newImage = new System.Drawing.Bitmap(newWidth, newHeight);
            using (var graphics = System.Drawing.Graphics.FromImage(newImage))
            {
                // These settings favour quality over speed when resampling.
                graphics.PixelOffsetMode = PixelOffsetMode.Half;
                graphics.SmoothingMode = SmoothingMode.AntiAlias; 
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

                graphics.DrawImage(source, 0, 0, newWidth, newHeight);
            }
            
            return newImage;
        }
    }

    /// <summary>
    /// Identifies the virtual button that was pressed; the constructor always replaces the INVALID
    /// initialiser.
    /// </summary>
    public class RadialMenuButtonEventArgs : EventArgs
    {
        public RadialMenuButtonEventArgs(VBUTTON button)
        {
            m_button=button;
        }

        private VBUTTON m_button = VBUTTON.INVALID;
        public VBUTTON Button
        {
            get { return m_button; }
        }
    }
}
