namespace LanguageCards.UI
{
	/// <summary>
	/// Indicates a level of the program, or a folder type.
	/// </summary>
	[System.Flags]
	public enum ProgramItemType
	{
		/// <summary>
		/// Values are distinct bits so a caller can combine several item types into one mask.
		/// </summary>
		Program = 1,
		RunsFolder = 2,
		Run = 4,
		Game = 8,
		DecksFolder = 16,
		Deck = 32
	}
}
