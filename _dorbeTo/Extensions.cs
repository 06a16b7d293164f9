using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace _dorbeTo
{
    public static class Extensions
    {
        public static T ToStructure<T>(this IntPtr pointer) where T : struct
        {
            return (T)Marshal.PtrToStructure(pointer, typeof(T));
        }

        /// <summary>The size of the control's text in its font.</summary>
        public static Size MeasureText(this Control control)
        {
            return TextRenderer.MeasureText(control.Text, control.Font);
        }
    }
}
