/*
 * Shows the wait cursor over a Windows Forms control from construction until Dispose, which always
 * puts back the default cursor, so disposing a new WaitCursor also ends a wait begun earlier.
 */
using System;
using System.Windows.Forms;

namespace IxdaLix.General
{
    /// <summary>
    /// Shows the wait cursor over a control while in use.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Control control;

        public WaitCursor(Control control)
        {
            if (control == null)
                throw new ArgumentNullException("control");
            this.control = control;
            control.Cursor = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            control.Cursor = Cursors.Default;
        }
    }
}
