/*
 * A button that opens its DropDown menu right under itself when clicked. The menu exists from the
 * start, so callers fill it with items before the first click.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace IxdaLix.Controls
{
    /// <summary>
    /// A button that shows a drop-down menu.
    /// </summary>
    public class DropDownButton : Button
    {
        private readonly ContextMenu dropDown = new ContextMenu();

        public DropDownButton()
        {
            dropDown.PlacementTarget = this;
            dropDown.Placement = PlacementMode.Bottom;
        }

        /// <summary>
        /// The menu opened under the button on click.
        /// </summary>
        public ContextMenu DropDown
        {
            get { return dropDown; }
        }

        protected override void OnClick()
        {
            base.OnClick();
            dropDown.IsOpen = true;
        }
    }
}
