/*
 * Shows a translated popup for COM callers on its own STA thread, then returns without waiting for
 * the popup. MessageBox starts a thread that creates a translator COM object by CLSID. The thread
 * builds the window with the translated text and the requested style, and runs a nested dispatcher
 * frame until the window closes. An IDispatch pointer to this object is passed to the thread as
 * its argument and released when the thread ends. SystemExceptions on the thread are shown in a
 * WPF message box by UnhandledExceptionHandler.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Windows;

namespace BriteZa
{
    [ComVisible(true), Guid("97627E7A-26FA-4BFD-813F-84406872BAC1")]
    public interface IControls
    {
        MessageBoxResult MessageBox(IntPtr hwnd, string message, string title, MessageBoxStyle style);
    }

    [ComVisible(true), Guid("EEBF015F-742C-46D0-BB8A-4906A0476C66")]
    public class Controls : IControls
    {
        public MessageBoxResult MessageBox(IntPtr hwnd, string message, string title, MessageBoxStyle style)
        {
            // The result is OK as soon as the thread starts, so the caller never learns how the
            // popup was dismissed; only a failure while setting up or starting the thread yields
            // None.
            MessageBoxResult result = BriteZa.MessageBoxResult.OK;
            IntPtr iodispatch = IntPtr.Zero;

            try
            {
                // obj is the IDispatch pointer handed to Start below; the thread owns that
                // reference and releases it in its finally block.
                Thread thread = new Thread(new ParameterizedThreadStart(delegate (object obj) {
                    BriteZa.ProfileServer.Translator translator = null;
                    try
                    {
                        System.Type t = Marshal.GetTypeFromCLSID(new Guid("FD7EB02D-27AE-401E-8913-5CEA091D39F9"));
                        translator = (BriteZa.ProfileServer.Translator)Activator.CreateInstance(t);

                        briteza.MessageBox messageBox = new briteza.MessageBox(translator.tr(message, "", -1), style);
                        DispatcherFrame frame = new DispatcherFrame(true);

                        messageBox.Closed += delegate (object sender, EventArgs e)
                        {
                            frame.Continue = false;
                        };

                        messageBox.Show(hwnd);
                        // PushFrame runs a message loop on this thread, which the window needs in
                        // order to render, animate and take clicks; it returns once the Closed
                        // handler clears Continue.
                        Dispatcher.PushFrame(frame);
                    }
                    catch (SystemException e)
                    {
                        UnhandledExceptionHandler(e);
                    }
                    finally
                    {
                        if (translator != null && Marshal.IsComObject(translator))
                        {
                            Marshal.ReleaseComObject(translator);
                        }
                        if (obj != null && (IntPtr)obj != IntPtr.Zero)
                        {
                            Marshal.Release((IntPtr)obj);
                        }
                    }
                })) ;

                // WPF windows require an STA thread, and the apartment state can only be set
                // before Start.
                thread.SetApartmentState(ApartmentState.STA);
                iodispatch = Marshal.GetIDispatchForObject(this);
                thread.Start(iodispatch);
            }
            catch
            {
                // If Start throws, the thread's finally never runs, so the reference taken by
                // GetIDispatchForObject is released here instead.
                if (iodispatch != IntPtr.Zero)
                {
                    Marshal.Release(iodispatch);
                }
                result = BriteZa.MessageBoxResult.None;
            }

            return result;
        }

        void UnhandledExceptionHandler(System.SystemException e)
        {
            string info = "";
            // Walks the InnerException chain from the outermost exception inward, appending
            // message, source, stack trace and target site for each one.
            for (Exception ex = e; ex != null; ex = ex.InnerException)
            {
                info += ex.Message;
                info += "\nSource ---\n";
                info += ex.Source;
                info += "\nStack Trace---\n";
                info += ex.StackTrace;
                info += "\nTargetsite Trace---\n";
                info += ex.TargetSite;
                info += "\n";
            }

            System.Windows.MessageBox.Show(info, "BriteZa.Controls unhandled exception", MessageBoxButton.OK, MessageBoxImage.Stop);
        }
    }

    [ComVisible(true)]
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
    }

    /// <summary>
    /// Although this is marked Flags, the window's constructor matches only the single values; a
    /// combined value such as 3 gets no style and no message text.
    /// </summary>
    [ComVisible(true), Flags]
    public enum MessageBoxStyle
    {
        VIEW_SAVED = 1,
        HOLD_TO_SAVE = 2,
    }
}
