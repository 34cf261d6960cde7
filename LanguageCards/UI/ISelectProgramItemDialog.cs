using System.Windows.Forms;

namespace LanguageCards.UI
{
	/// <summary>
	/// This defines the interface for program item selection dialogs.  This allows
	/// the application to specify the dialog used to create languages, decks, etc.
	/// </summary>
	public interface ISelectProgramItemDialog
	{
		/// <summary>
		/// Displays the dialog.
		/// </summary>
		/// <param name="owner">The window that owns the dialog.</param>
		/// <param name="title">The title to display at the top of the dialog.</param>
		/// <param name="caption">The caption to display at the top of the dialog, beneath the title.</param>
		/// <param name="programItemType">The type of program item to return.</param>
		/// <returns>The object the user selected, or null if the user cancels.</returns>
		object ShowDialog(IWin32Window owner, string title, string caption, ProgramItemType programItemType);
	}
}
