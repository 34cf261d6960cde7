using System.Windows;

namespace LanguageCards.UI.DeckEditor
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Give the user the default alternative form definitions the first time
            CultureAlternativeFormDefinitions.CopyDefaultToIsolatedStorage();
            base.OnStartup(e);
        }
    }
}
