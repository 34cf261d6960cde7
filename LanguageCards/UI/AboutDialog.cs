/*
 * Shows a modal about box for the running program: the image the program hands in, the product
 * name and version of the entry assembly, and an OK button that closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanguageCards.UI
{
    public class AboutDialog : Form
    {
        private PictureBox picture;
        private Label productLabel;
        private Button ok;

        /// <summary>
        /// The layout is built in code: the picture sits at the top left with a 12-pixel margin,
        /// the label sits 12 pixels below it, and the OK button sits under the label, aligned
        /// right.
        /// </summary>
        private AboutDialog(Bitmap image)
        {
            this.picture = new PictureBox();
            this.picture.Image = image;
            this.picture.Size = image.Size;
            this.picture.Location = new Point(12, 12);

            this.productLabel = new Label();
            this.productLabel.AutoSize = true;
            // PreferredSize is read before the form is shown, so the label's measured size can set
            // the dialog's width and height.
            this.productLabel.Text = String.Format("{0}\r\nVersion {1}", Application.ProductName, Application.ProductVersion);
            this.productLabel.Location = new Point(12, this.picture.Bottom + 12);

            this.ok = new Button();
            this.ok.DialogResult = DialogResult.OK;
            this.ok.Size = new Size(75, 23);
            this.ok.Text = "OK";
            this.ok.UseVisualStyleBackColor = true;

            // The width is the widest of the picture, the label and the button, plus 12 pixels on
            // each side; a 200-wide picture, a 150-wide label and a 75-wide button give 224.
            int width = Math.Max(Math.Max(this.picture.Width, this.productLabel.PreferredSize.Width), this.ok.Width) + 24;
            // The button's right edge sits 12 pixels from the right side; a width of 224 puts it
            // at x = 137.
            this.ok.Location = new Point(width - this.ok.Width - 12, this.productLabel.Top + this.productLabel.PreferredSize.Height + 12);

            this.Controls.Add(this.picture);
            this.Controls.Add(this.productLabel);
            this.Controls.Add(this.ok);
            // Enter and Esc both press OK, which closes the dialog with DialogResult.OK.
            this.AcceptButton = this.ok;
            this.CancelButton = this.ok;
            this.ClientSize = new Size(width, this.ok.Bottom + 12);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About " + Application.ProductName;
        }

        #region Public Methods

        public static DialogResult ShowDialog(IWin32Window owner, Bitmap image)
        {
            return ShowDialog(owner, image, false);
        }

        public static DialogResult ShowDialog(IWin32Window owner, Bitmap image, bool topMost)
        {
            // A form shown with ShowDialog is only hidden when closed, so the using block disposes
            // it after it returns.
            using (AboutDialog dialog = new AboutDialog(image))
            {
                dialog.TopMost = topMost;
                return dialog.ShowDialog(owner);
            }
        }

        #endregion
    }
}
