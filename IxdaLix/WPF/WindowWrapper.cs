/*
 * Presents a raw window handle through the Windows Forms IWin32Window interface, so a handle taken
 * from a WPF window can act as the owner in Forms APIs.
 */
using System;
using System.Windows;

namespace IxdaLix.WPF
{
    /// <summary>
    /// Provides an object that wraps a window handle for API calls that require an IWin32Window.
    /// </summary>
public class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        #region IWin32Window Members

        public IntPtr Handle { get; private set; }

        #endregion
    }
}
