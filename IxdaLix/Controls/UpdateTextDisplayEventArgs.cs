using System;

namespace IxdaLix.Controls
{
    /// <summary>
    /// Carries the text that a display should now show.
    /// </summary>
    public class UpdateTextDisplayEventArgs : EventArgs
    {
        public UpdateTextDisplayEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}
