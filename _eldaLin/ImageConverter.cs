/*
 * Converts between GDI+ Bitmap objects and WPF BitmapSource objects for data binding. Convert goes
 * through a native bitmap handle that it frees itself. ConvertBack encodes the source as BMP in
 * memory and reads a Bitmap back from it.
 */
using System;
using System.Windows.Data;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows;
using System.ComponentModel;

namespace _eldaLin
{
    [ValueConversion(typeof(Bitmap), typeof(BitmapSource))]
    public class ImageConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapSource image = null;
            // GetHbitmap creates a native GDI bitmap that the caller must free, and the finally
            // block deletes it whether or not the conversion succeeds.
            IntPtr hBitmap = ((Bitmap)value).GetHbitmap();
            try
            {
                image = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap( hBitmap, IntPtr.Zero, Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions() );
            }
            catch ( Win32Exception )
            {
                // If creating the source fails with a Win32 error, the binding receives null.
                image = null;
            }
            finally
            {
                NativeMethods.DeleteObject( hBitmap );
            }
            return image;
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapSource src = (BitmapSource)value;
            Bitmap bitmap;
            using ( System.IO.MemoryStream outStream = new System.IO.MemoryStream() )
            {
                // BMP is the intermediate format because the Bitmap stream constructor below reads
                // it directly.
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add( BitmapFrame.Create( src ) );
                enc.Save( outStream );
                // GDI+ needs the stream kept for the lifetime of a Bitmap read from it, so the
                // one returned is a copy that does not depend on the stream.
                using ( Bitmap read = new Bitmap( outStream ) )
                {
                    bitmap = new Bitmap( read );
                }
            }
            return bitmap;
        }
    }
}
