/*
 * Message boxes shared by the Windows Forms and WPF programs, shown modally.
 */
using System;
using System.Windows.Forms;

namespace IxdaLix.Dialogs
{
    public static class Dialogs
    {
        /// <summary>
        /// Shows the message of an exception in an error box.
        /// </summary>
        public static void ShowException(Exception exception)
        {
            MessageBox.Show(exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Asks whether to save changes: true for Yes, false for No, null for Cancel.
        /// </summary>
        public static bool? ShowSaveChangesDialog(IWin32Window owner, string text, string caption)
        {
            switch (MessageBox.Show(owner, text, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning))
            {
                case DialogResult.Yes:
                    return true;
                case DialogResult.No:
                    return false;
                default:
                    return null;
            }
        }
    }
}
