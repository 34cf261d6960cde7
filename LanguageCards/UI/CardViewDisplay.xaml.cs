namespace LanguageCards.UI
{
    /// <summary>
    /// The large view of a card list: shows the word of the DataContext's card (a DisplayCardView, or null
    /// for none) in the large font and its translation in the small font.
    /// </summary>
    public partial class CardViewDisplay
    {
        public CardViewDisplay()
        {
            InitializeComponent();
        }

        public CardFonts CardFonts
        {
            get { return (CardFonts)Resources["cardFonts"]; }
        }
    }
}
