namespace LanguageCards.UI
{
    /// <summary>
    /// The commands of the program that hosts a ProgramTree; the host implements it and hands it to ProgramTree.ProgramManager.
    /// </summary>
    public interface IProgramManager
    {
        void AddDeck();
        void AddDeck(string fileName);
        void ImportDeck();
        /// <returns>The new run, or null if the user cancelled.</returns>
        Run NewRun();
        Game NewGame(Run run);
        void ResumePlay(Run run);
        void BrowseDeck(Deck deck);
        void BrowseDeck(Run run);
        void Revise(Deck deck);
        void Revise(Run run);
        void ShowStatistics(Run run);
    }
}
