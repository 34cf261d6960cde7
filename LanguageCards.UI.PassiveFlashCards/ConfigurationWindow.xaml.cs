/*
 * Dialog for choosing a deck and editing show settings; its controls bind two-way directly to
 * Settings.Default. Loading or importing a deck sets Game and DeckSource, which the owner reads
 * after OK. OK is enabled only while Game is non-null. Cancel restores from a cache built when the
 * dialog was created, and every close saves the settings.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using IxdaLix.General;
using LanguageCards.UI.PassiveFlashCards.Properties;

namespace LanguageCards.UI.PassiveFlashCards
{
    public partial class ConfigurationWindow
    {
        private Game game;
        /// <summary>
        /// Built from the settings as they stand when the dialog is constructed; cancel_Click
        /// restores from it.
        /// </summary>
        private readonly SettingsCache cache
            = new SettingsCache(Settings.Default);

        public ConfigurationWindow()
        {
            InitializeComponent();
        }

        public Game Game
        {
            get { return game; }
            set
            {
                game = value;
                if (game != null)
                {
                    prompter.Display(PrompterDisplayMode.Success, "Deck loaded");
                    ok.IsEnabled = true;
                }
                else
                {
                    prompter.Display(PrompterDisplayMode.Request, "Please load a deck");
                    ok.IsEnabled = false;
                }
            }
        }

        public DeckSource DeckSource { get; set; }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Saves whatever the bound settings hold at close, on both OK and cancel.
            Settings.Default.Save();
        }

        private void randomize_Click(object sender, RoutedEventArgs e)
        {
            // Without randomize, noRepeats is disabled and forced on, and useWeightings is
            // disabled and forced off. Turning randomize back on only re-enables them and keeps
            // their values.
            noRepeats.IsEnabled = randomize.IsChecked ?? false;
            if (!noRepeats.IsEnabled)
            {
                noRepeats.IsChecked = true;
            }

            useWeightings.IsEnabled = randomize.IsChecked ?? false;
            if (!useWeightings.IsEnabled)
            {
                useWeightings.IsChecked = false;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the same dependency rule to the initial values when the dialog opens.
            randomize_Click(null, new RoutedEventArgs());
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            cache.Restore(Settings.Default);
        }

        private void loadDeck_LoadDeckFromFile(object sender, LoadDeckEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                try
                {
                    // Both assignments are inside the try, so a failed load leaves Game and
                    // DeckSource as they were. The Game setter updates the prompt and the OK
                    // button.
                    Game = Game.LoadGameOrDeck(e.DeckFileName, true);
                    DeckSource = new DeckSource(e.DeckFileName);
                }
                catch (System.IO.IOException ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                catch (System.IO.FileFormatException ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                catch (System.UnauthorizedAccessException ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            finally
            {
                // The finally block clears the wait cursor even when an uncaught exception
                // escapes.
                Mouse.OverrideCursor = null;
            }
        }

        private void loadDeck_ImportDeck(object sender, LoadDeckEventArgs e)
        {
            using (var dictionaryImporter = new ConvertDictionaryDialog())
            {
                Deck deck;
                var result = dictionaryImporter.ShowDialog(null, false, out deck);
                if (result == System.Windows.Forms.DialogResult.OK && deck != null)
                {
                    Game = Game.WrapDeck(deck, true);
                    // An imported deck has no file behind it, so DeckSource is cleared, which
                    // disables Save Shortcut in the main window.
                    DeckSource = null;
                }
            }
        }
    }
}
