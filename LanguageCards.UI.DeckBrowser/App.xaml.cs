using System.Windows;

namespace LanguageCards.UI.DeckBrowser
{
    public partial class App : Application
    {
    }
}
