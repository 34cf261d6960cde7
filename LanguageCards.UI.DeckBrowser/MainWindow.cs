/*
 * Hosts the deck browser window. A deck can come from the command line during initialization, from
 * a shared-deck menu item, or from a file dialog, and the resulting Game and DeckSource are pushed
 * into cardSearchList through their property setters. The title is then rebuilt from both. On the
 * first activation, if no game was loaded, the open-deck command runs by itself. Command handlers
 * start other components with deckSource's string form or show the options, user guide and about
 * dialogs, and the CanExecute handlers enable deck-dependent commands only once a DeckSource is
 * set.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using LanguageCards;
using LanguageCards.UI.DeckBrowser.Properties;
using IxdaLix;
using IxdaLix.Dialogs;
using IxdaLix.WPF;

namespace LanguageCards.UI.DeckBrowser
{
    public partial class MainWindow
    {
        public static readonly RoutedUICommand OpenDeckCommand = new RoutedUICommand("Open Deck", "OpenDeck", typeof(MainWindow));
        public static readonly RoutedUICommand ExitCommand = new RoutedUICommand("Exit", "Exit", typeof(MainWindow));
        public static readonly RoutedUICommand EditDeckCommand = new RoutedUICommand("Edit Deck", "EditDeck", typeof(MainWindow));
        public static readonly RoutedUICommand ReviseCommand = new RoutedUICommand("Revise", "Revise", typeof(MainWindow));
        public static readonly RoutedUICommand OptionsCommand = new RoutedUICommand("Options", "Options", typeof(MainWindow));
        public static readonly RoutedUICommand ViewUserGuideCommand = new RoutedUICommand("View User Guide", "ViewUserGuide", typeof(MainWindow));
        public static readonly RoutedUICommand AboutCommand = new RoutedUICommand("About", "About", typeof(MainWindow));

        /// <summary>
        /// Created once and reused by every Open Deck command; the filter limits the choice to
        /// .lcdeck files.
        /// </summary>
        OpenFileDialog loadDeckDialog = new OpenFileDialog() { Title = "Open Deck", Filter = "LanguageCards Decks|*.lcdeck" };
        LoadDeck loadDeck = new LoadDeck();

        private Game game;
        private DeckSource deckSource;
        /// <summary>
        /// Stays true until the first Window_Activated, so the automatic open-deck prompt runs at
        /// most once.
        /// </summary>
        bool isStartUp = true;

        public MainWindow()
        {
            InitializeComponent();
        }

        Game Game
        {
            get { return game; }
            // A null game clears the list; otherwise the list is refilled with card views built
            // from the new game.
            set
            {
                game = value;
                if (game != null)
                    cardSearchList.SetCardViews(GameCardView.GetCardViews(game, false));
                else
                    cardSearchList.SetCardViews(null);
            }
        }

        DeckSource DeckSource
        {
            get { return deckSource; }
            // The list is enabled only while a source is set. Gameplay statistics are shown only
            // for the two card-game deck types, so a plain DeckFile source hides them.
            set
            {
                deckSource = value;
                if (deckSource != null)
                {
                    cardSearchList.IsEnabled = true;
                    cardSearchList.ShowGameplayStatistics =
                        deckSource.Type == DeckSourceType.CardGameDeckFile ||
                        deckSource.Type == DeckSourceType.CardGameDeckUrl;
                }
                else
                    cardSearchList.IsEnabled = false;
            }
        }

        /// <summary>
        /// Both Game and DeckSource must be set for the deck-specific title, for example "Spanish
        /// [Spanish (Spain)] - LanguageCards Deck Browser"; otherwise the plain program name is
        /// used.
        /// </summary>
        void UpdateTitle()
        {
            string deckName = deckSource?.DisplayName;
            if (Game != null && DeckSource != null)
                Title = $"{deckName} [{Game.CultureDisplayName}] - LanguageCards Deck Browser";
            else
                Title = "LanguageCards Deck Browser";
        }

        /// <summary>
        /// Loads fileName with a wait cursor showing. If one of the three handled exceptions is
        /// thrown, its message is shown and Game and DeckSource keep their earlier values, because
        /// both are assigned only after the load succeeds. The cursor is reset in finally, and the
        /// title is refreshed in either case.
        /// </summary>
        bool LoadDeck(string fileName)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                Game = Game.LoadGameOrDeck(fileName, true);
                DeckSource = new DeckSource(fileName);
            }
            catch (IOException e)
            {
                System.Windows.MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (FileFormatException e)
            {
                System.Windows.MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (UnauthorizedAccessException e)
            {
                System.Windows.MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
            UpdateTitle();
            return true;
        }

        void Window_Initialized(object sender, EventArgs e)
        {
            // Element 0 of the arguments is the program itself, so this runs only when at least
            // one real argument is given.
            if (Environment.GetCommandLineArgs().Length > 1)
            {
                try
                {
                    var source = DeckSource.FromArguments(Environment.GetCommandLineArgs());
                    // Game is assigned before DeckSource, so a failing Load leaves both unchanged
                    // and UpdateTitle is skipped.
                    this.Game = source.Load();
                    this.DeckSource = source;
                    UpdateTitle();
                }
                catch (System.ArgumentException ex)
                {
                    Dialogs.ShowException(ex);
                }
                catch (FileFormatException ex)
                {
                    Dialogs.ShowException(ex);
                }
                catch (IOException ex)
                {
                    Dialogs.ShowException(ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    Dialogs.ShowException(ex);
                }
            }
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If any shared-deck items were inserted into fileMenu, their load requests are routed
            // through LoadDeck; otherwise endSharedDecks is collapsed.
            if (loadDeck.InsertSharedDeckMenuItems(fileMenu, endSharedDecks).Length > 0)
                loadDeck.LoadDeckFromFile += (sender2, e2) => LoadDeck(e2.DeckFileName);
            else
                endSharedDecks.Visibility = Visibility.Collapsed;
        }

        void Window_Closing(object sender, CancelEventArgs e)
        {
            // Persists application settings when the window closes.
            Settings.Default.Save();
        }

        void Window_Activated(object sender, EventArgs e)
        {
            if (isStartUp)
            {
                isStartUp = false;
                // Posting at Loaded priority defers the check until pending layout work is done.
                // The file dialog is offered only when nothing was loaded from the command line.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new ThreadStart(() =>
                {
                    if (Game == null)
                        OpenDeckCommand.Execute(null, this);
                }));
            }
        }

        void OpenDeck_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (loadDeckDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                LoadDeck(loadDeckDialog.FileName);
        }

        void Exit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        void EditDeck_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Passes the current source's string form to the deck editor; EditDeck_CanExecute
            // permits this only for DeckFile sources.
            Components.RunExecutable(Components.DeckEditor, deckSource.ToString());
        }

        void Revise_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Components.RunExecutable(Components.CardShow, deckSource.ToString());
        }

        void Options_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // culture is null when no game is loaded. The dialog still opens, and the new display
            // settings are applied to the list's card fonts only when it returns OK.
            var culture = Game?.Culture;
            var dialog = new OptionsDialog();
            dialog.ShowMainProgramTab = false;
            if (dialog.ShowDialog(null, culture) == System.Windows.Forms.DialogResult.OK)
                new CultureDisplaySettings(culture).Update(cardSearchList.CardFonts);
        }

        void ViewUserGuide_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Components.OpenHtmlDocument(Components.UserGuide);
        }

        void About_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AboutDialog.ShowDialog(WPFUtility.GetWin32Window(this), Properties.Resources.DeckBrowser_about);
        }

        void EditDeck_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only a plain DeckFile source can be edited; card-game deck files and URLs are
            // excluded.
            e.CanExecute = DeckSource != null && DeckSource.Type == DeckSourceType.DeckFile;
        }

        /// <summary>
        /// Shared check for the commands that need a deck to be open.
        /// </summary>
        void DeckOpened_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DeckSource != null;
        }
    }
}
