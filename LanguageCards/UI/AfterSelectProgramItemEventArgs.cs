using System;

namespace LanguageCards.UI
{
	/// <summary>
	/// This class provides information about the item the user selected in the program tree.
	/// </summary>
	public class AfterSelectProgramItemEventArgs : EventArgs
	{
		/// <summary>
		/// Both values are null when nothing is selected; for folders only the item is null.
		/// </summary>
		ProgramItemType? selectedItemType;
		object selectedItem;

		public ProgramItemType? SelectedItemType { get { return this.selectedItemType; } }

		public object SelectedItem { get { return this.selectedItem; } }

		public AfterSelectProgramItemEventArgs(ProgramItemType? selectedItemType, object selectedItem)
		{
			this.selectedItemType = selectedItemType;
			this.selectedItem = selectedItem;
		}
	}
}
