/*
 * Keeps the position and size of a form between runs: when the form loads, the bounds saved for
 * it are put back, and when it closes, its normal bounds are saved. Each form keeps its own entry
 * in the user settings, under its Name.
 */
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace IxdaLix.Controls
{
    /// <summary>
    /// Saves and restores the bounds of a form.
    /// </summary>
    public class WindowPositionPersister : Component
    {
        #region Properties

        public Form Form
        {
            get { return form; }
            set
            {
                if (form != null)
                {
                    form.Load -= form_Load;
                    form.FormClosed -= form_FormClosed;
                }
                form = value;
                if (form != null)
                {
                    form.Load += form_Load;
                    form.FormClosed += form_FormClosed;
                }
            }
        }

        #endregion // Properties

        #region Notification Handlers

        private void form_Load(object sender, System.EventArgs e)
        {
            var settings = new WindowPositionSettings(form.Name);
            if (!settings.Bounds.IsEmpty)
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Bounds = settings.Bounds;
            }
        }

        private void form_FormClosed(object sender, FormClosedEventArgs e)
        {
            var settings = new WindowPositionSettings(form.Name);
            // RestoreBounds holds the normal bounds while the form is maximized or minimized.
            settings.Bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
            settings.Save();
        }

        #endregion // Notification Handlers

        #region Fields
        private Form form;
        #endregion // Fields

        /// <summary>
        /// The saved bounds of one form, keyed by the form's name.
        /// </summary>
        private class WindowPositionSettings : ApplicationSettingsBase
        {
            public WindowPositionSettings(string formName)
                : base(formName)
            {
            }

            [UserScopedSetting]
            public Rectangle Bounds
            {
                get { return (Rectangle)this["Bounds"]; }
                set { this["Bounds"] = value; }
            }
        }
    }
}
