/*
 * Hosts a WPF editor for card decks: it loads a deck file or an imported dictionary into
 * observable card and alternative-form collections, lets the user edit them, and writes them back
 * as a Deck. The collections live in window resources. Two flags, changed and imported, together
 * with currentFilename, decide whether closing, opening or starting a new deck must first offer to
 * save, and whether a save needs a new file name. Each culture has its own store of alternative
 * form definitions, which is merged with the edited list when the language changes, when a deck
 * loads and after each save. Routed command handlers forward card editing, clipboard, translation
 * and speech actions to the cardsList control, and the voice menus follow that control through
 * one-way bindings.
 */
using IxdaLix;
using IxdaLix.WPF;
using IxdaLix.General;
using LanguageCards;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Encoding = System.Text.Encoding;

namespace LanguageCards.UI.DeckEditor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, ICardControl
    {
        #region Constants/Fields
        /// <summary>
        /// The open and save dialogs are built once and reused, so each remembers the folder and
        /// file name from its previous use.
        /// </summary>
        private readonly System.Windows.Forms.OpenFileDialog openDeckDialog =
            new System.Windows.Forms.OpenFileDialog
            {
                Title = "Open Deck",
                Filter = "LanguageCards Decks|*.lcdeck"
            };
        private readonly System.Windows.Forms.SaveFileDialog saveDeckDialog =
            new System.Windows.Forms.SaveFileDialog
            {
                Title = "Save Deck",
                Filter = "LanguageCards Decks|*.lcdeck"
            };
        /// <summary>
        /// Supplies the shared-deck menu items; Window_Loaded inserts them into the File menu and
        /// raises LoadDeckFromFile when one is picked.
        /// </summary>
        private readonly LoadDeck loadDeckControl = new LoadDeck();
        /// <summary>
        /// Neutral cultures shown in the language combo box; LoadDeck searches this array so that
        /// it selects the same CultureInfo instance the combo box holds.
        /// </summary>
        private CultureInfo[] cultures;
        private string currentFilename;
        /// <summary>
        /// Set by any edit to cards or definitions and cleared after a load, a new deck or a save;
        /// ConfirmSaveChanges reads it to decide whether to prompt.
        /// </summary>
        private bool changed;
        /// <summary>
        /// True after a dictionary import; currentFilename then holds the deck name rather than a
        /// real path, so saving must go through the Save As dialog.
        /// </summary>
        private bool imported;
        /// <summary>
        /// Per-culture definition store for the selected language, replaced whenever the culture
        /// changes and written back by SaveDeck.
        /// </summary>
        private CultureAlternativeFormDefinitions cultureAlternativeFormDefinitions;

        /// <summary>
        /// Commands the window handles itself; the rest of this class implements their Executed and
        /// CanExecute handlers.
        /// </summary>
        public static readonly RoutedUICommand AddCardCommand = new RoutedUICommand(
            "Add Card", "AddCard", typeof(MainWindow));
        public static readonly RoutedUICommand DeleteCardsCommand = new RoutedUICommand(
            "Delete Cards", "DeleteCards", typeof(MainWindow));
        public static readonly RoutedUICommand MoveUpCommand = new RoutedUICommand(
            "Move Up", "MoveUp", typeof(MainWindow));
        public static readonly RoutedUICommand MoveDownCommand = new RoutedUICommand(
            "Move Down", "MoveDown", typeof(MainWindow));
        public static readonly RoutedUICommand AddAlternativeFormDefCommand = new RoutedUICommand(
            "Add Alternative Form", "AddAlternativeFormDef", typeof(MainWindow));
        public static readonly RoutedUICommand RenameAlternativeFormDefCommand = new RoutedUICommand(
            "Rename Alternative Form", "RenameAlternativeFormDef", typeof(MainWindow));
        public static readonly RoutedUICommand RemoveAlternativeFormDefCommand = new RoutedUICommand(
            "Remove Alternative Form", "RemoveAlternativeFormDef", typeof(MainWindow));
        public static readonly RoutedUICommand TranslateNowCommand = new RoutedUICommand(
            "Translate Now", "TranslateNow", typeof(MainWindow));
        public static readonly RoutedUICommand SpeakWordOnceCommand = new RoutedUICommand(
            "Speak Word Once", "SpeakWordOnce", typeof(MainWindow));
        public static readonly RoutedUICommand SpeakTranslationOnceCommand = new RoutedUICommand(
            "Speak Translation Once", "SpeakTranslationOnce", typeof(MainWindow));
        public static readonly RoutedUICommand ViewUserGuideCommand = new RoutedUICommand(
            "View User Guide", "ViewUserGuide", typeof(MainWindow));
        #endregion

        #region Constructor
        /// <summary>
        /// Keyboard shortcuts: Delete removes cards, Ctrl+W and Ctrl+T speak the word or the
        /// translation, and F1 opens the user guide.
        /// </summary>
        static MainWindow()
        {
            DeleteCardsCommand.InputGestures.Add(new KeyGesture(Key.Delete));
            SpeakWordOnceCommand.InputGestures.Add(new KeyGesture(Key.W, ModifierKeys.Control));
            SpeakTranslationOnceCommand.InputGestures.Add(new KeyGesture(Key.T, ModifierKeys.Control));
            ViewUserGuideCommand.InputGestures.Add(new KeyGesture(Key.F1));
        }
        public MainWindow()
        {
            InitializeComponent();

            // The combo box must be filled before UpdateTitleBar runs, because the title reads the
            // selected culture.
            this.PopulateLanguage();
            this.UpdateTitleBar();

            // Update display settings and get alternative form definitions for this culture
            this.GetCultureAlternativeFormDefinitions(null, true);

            // Initialize the card display mode
            if (this.useGridView.IsChecked)
                this.cardsList.DisplayMode = CardEditListDisplayMode.Grid;

            // Update "changed" once the alternative form definitions or cards are modified
            this.AlternativeFormDefinitions.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs e) { this.changed = true; };
            // These handlers are attached after the initial population, so loading the starting
            // definitions does not count as an unsaved edit. They only catch additions and
            // removals; edits to existing items are tracked through the PropertyChanged handlers.
            this.Cards.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs e) { this.changed = true; };
        }
        #endregion

        #region Message Handlers
        /// <summary>
        /// Reads the display settings before building the culture's definition store, then merges
        /// that store into the edited list with enable deciding whether merged items start enabled.
        /// Afterwards every item in the list gets the change handler, so edits mark the deck as
        /// changed.
        /// </summary>
        private void GetCultureAlternativeFormDefinitions(CultureInfo culture, bool enable)
        {
            // Get display settings first (for filters) then use those filters when
            // getting alternative form defs
            CultureDisplaySettings.GetIsolatedSettings(culture).Update(this);
            this.cultureAlternativeFormDefinitions = new CultureAlternativeFormDefinitions(culture);
            this.cultureAlternativeFormDefinitions.MergeInto(this.AlternativeFormDefinitions, enable);

            foreach (AltFormDefinitionViewModel definition in this.AlternativeFormDefinitions)
                definition.PropertyChanged += new PropertyChangedEventHandler(this.AlternativeFormDefinition_PropertyChanged);
        }
        /// <summary>
        /// Shared by every definition view model; any property edit marks the deck as unsaved.
        /// </summary>
        private void AlternativeFormDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.changed = true;
        }
        /// <summary>
        /// Subscribed for each card that is loaded, added or pasted, so any edit to it marks the
        /// deck as unsaved.
        /// </summary>
        private void Card_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.changed = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Resolved from window resources by key on every access; the cast throws if the resource
        /// is missing or has another type.
        /// </summary>
        private CardViewModelCollection Cards
        {
            get { return (CardViewModelCollection)this.Resources["cards"]; }
        }
        private AltFormDefViewModelCollection AlternativeFormDefinitions
        {
            get { return (AltFormDefViewModelCollection)this.Resources["alternativeFormDefinitions"]; }
        }
        private CardFonts CardFonts
        {
            get { return (CardFonts)this.Resources["cardFonts"]; }
        }
        #endregion

        #region UI Message Handlers
        /// <summary>
        /// Puts the invariant culture (empty name) first, then every other neutral culture sorted
        /// by English name, and selects that first entry.
        /// </summary>
        private void PopulateLanguage()
        {
            this.languageComboBox.Items.Clear();

            // Populate languages
            this.cultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures);
            this.languageComboBox.Items.Add(cultures.First(culture => culture.Name == ""));
            foreach (CultureInfo culture in cultures.Where(culture => culture.Name != "").OrderBy(culture => culture.EnglishName))
                this.languageComboBox.Items.Add(culture);
            this.languageComboBox.SelectedIndex = 0;
            // Reset because selecting an item may run the selection handler, which sets changed; a
            // freshly filled list is not an edit.
            this.changed = false;
        }
        private void cardsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateCardsSelected();
        }
        private void UpdateCardsSelected()
        {
            // Produces text such as "2 of 10 card(s) selected", with the total taken from the
            // whole collection.
            this.cardsSelected.Content = string.Format("{0} of {1} card(s) selected",
                this.cardsList.GetSelectedCards().Length, this.Cards.Count);
        }
        private void exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// With currentFilename "decks\verbs.lcdeck" the title becomes "verbs.lcdeck [culture name]
        /// - LanguageCards Deck Editor"; without a file it starts with "New Deck".
        /// </summary>
        private void UpdateTitleBar()
        {
            CultureInfo culture = (CultureInfo)this.languageComboBox.SelectedItem;
            string cultureName = DeckCulture.GetCultureDisplayName(culture);

            if (this.currentFilename != null)
                this.Title = string.Format("{0} [{1}] - LanguageCards Deck Editor",
                    Path.GetFileName(this.currentFilename), cultureName);
            else
                this.Title = string.Format("New Deck [{0}] - LanguageCards Deck Editor", cultureName);
        }
        private void newDeck_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing if the user cancels the save prompt or a requested save fails.
            if (this.ConfirmSaveChanges())
            {
                // Clear alternative forms
                this.AlternativeFormDefinitions.Clear();
                // Goes back to the invariant culture entry, which is the first item
                // PopulateLanguage adds.
                this.languageComboBox.SelectedIndex = 0;

                // Clear cards
                this.Cards.Clear();

                // Turn changed off so there isn't a redundant warning (nothing has been changed yet)
                this.currentFilename = null;
                this.changed = false;
                this.imported = false;
                this.UpdateTitleBar();
            }
        }
        private void loadDeck_Click(object sender, RoutedEventArgs e)
        {
            // The save prompt comes first, so cancelling it means the open dialog is never shown.
            if (this.ConfirmSaveChanges())
                if (this.openDeckDialog.ShowDialog(this.GetWin32Window()) == System.Windows.Forms.DialogResult.OK)
                    this.LoadDeckFromFile(this.openDeckDialog.FileName);
        }
        /// <summary>
        /// Shows a wait cursor while reading the file. IO, format and access errors appear as a
        /// message box and leave the current deck untouched; any other exception propagates. The
        /// finally block restores the cursor on every path, including the early returns.
        /// </summary>
        private void LoadDeckFromFile(string filename)
        {
            this.Cursor = Cursors.Wait;
            try
            {
                Deck deck;
                try
                {
                    deck = Serialization.Load<Deck>(filename);
                }
                catch (IOException e)
                {
                    MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                catch (FileFormatException e)
                {
                    MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                catch (UnauthorizedAccessException e)
                {
                    MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                this.LoadDeck(filename, deck);
            }
            finally
            {
                this.Cursor = null;
            }
        }
        /// <summary>
        /// Replaces all editor state with the deck's contents. Every definition comes back enabled.
        /// Cards are numbered from 1 in deck order, so the third card gets index 3. If no listed
        /// culture equals the deck's culture, the previous selection stays.
        /// </summary>
        private void LoadDeck(string newFilename, Deck deck)
        {
            // Set culture
            foreach (CultureInfo culture in this.cultures)
                if (culture.Equals(deck.Culture))
                {
                    this.languageComboBox.SelectedItem = culture;
                    break;
                }

            // Load alternative forms
            this.AlternativeFormDefinitions.Clear();
            foreach (AlternativeFormDefinition definition in deck.AlternativeFormDefinitions)
            {
                AltFormDefinitionViewModel definitionViewModel = new AltFormDefinitionViewModel
                {
                    Name = definition.Name,
                    IsEnabled = true
                };
                definitionViewModel.PropertyChanged += new PropertyChangedEventHandler(this.AlternativeFormDefinition_PropertyChanged);
                this.AlternativeFormDefinitions.Add(definitionViewModel);
            }

            // Load cards
            this.Cards.Clear();
            int index = 1;
            foreach (Card card in deck.Cards)
            {
                CardViewModel cardViewModel = CardViewModel.FromCard(card, index++);
                cardViewModel.PropertyChanged += new PropertyChangedEventHandler(this.Card_PropertyChanged);
                this.Cards.Add(cardViewModel);
            }
            // The list is refreshed after the collection has been rebuilt, so it shows the new
            // cards.
            this.cardsList.Refresh();

            // Load alternative form definitions for the imported deck culture (do not include filters)
            this.GetCultureAlternativeFormDefinitions(deck.Culture, false);

            // Turn changed off so there isn't a redundant warning (nothing has been changed yet)
            this.currentFilename = newFilename;
            // These resets come last, because the collection changes above set changed to true.
            this.changed = false;
            // importDeck_Click sets both flags back to true after this call returns.
            this.imported = false;
            this.UpdateTitleBar();
            this.UpdateCardsSelected();
        }
        /// <summary>
        /// Returns true when the caller may go on and discard or replace the current deck. It
        /// returns false when the user cancels, when the Save As dialog is dismissed, or when
        /// SaveDeck fails. With no unsaved changes it returns true without asking.
        /// </summary>
        private bool ConfirmSaveChanges()
        {
            // Attempt to force some kind of data binding update so changes while an
            // edit item has focus are not lost and changed is correctly updated
            this.addCard.Focus();

            // Check if there are unsaved changes
            if (this.changed)
            {
                // The dialog gives three results: null for Cancel, false for No and true for Yes.
                bool? result = IxdaLix.Dialogs.Dialogs.ShowSaveChangesDialog(this.GetWin32Window(), "Do you want to save your changes?", "Confirm");

                if (result == null)
                    // User hit cancel
                    return false;
                else if (result == false)
                    // User hit no and doesn't want to save - ignore changes
                    return true;
                else if (result == true)
                {
                    // User hit yes, has imported a dictioary from another source, or created a new deck - deck file info was not specified
                    // in the deck and the user should create a new deck with a new file name (data loss protection)
                    if (this.currentFilename == null || this.imported)
                    {
                        // An imported deck stores its name in currentFilename, so a deck named
                        // "Spanish" is offered as "Spanish.lcdeck" in the save dialog.
                        if (this.imported && this.currentFilename != null)
                            this.saveDeckDialog.FileName = this.currentFilename + ".lcdeck";
                        // The && ensures SaveDeck runs only when the dialog returns OK.
                        return this.saveDeckDialog.ShowDialog(this.GetWin32Window()) == System.Windows.Forms.DialogResult.OK
                            && this.SaveDeck(this.saveDeckDialog.FileName);
                    }
                    else
                        return this.SaveDeck(this.currentFilename);
                }
                else
                    throw new InvalidOperationException("Invalid message box result.");
            }
            return true;
        }
        /// <summary>
        /// Saves in place when the deck has a real file. A new or imported deck goes through
        /// saveDeckAs_Click so the user picks a path, and an imported deck gets its name
        /// pre-filled.
        /// </summary>
        private void saveDeck_Click(object sender, RoutedEventArgs e)
        {
            // Attempt to force some kind of data binding update so changes while an
            // edit item has focus are not lost and changed is correctly updated
            this.addCard.Focus();

            // An empty deck is refused before any dialog is shown.
            if (this.Cards.Count == 0)
            {
                MessageBox.Show("The deck does not have any cards.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            else if (this.currentFilename == null || this.imported)
            {
                if (this.imported && this.currentFilename != null)
                    this.saveDeckDialog.FileName = this.currentFilename + ".lcdeck";
                this.saveDeckAs_Click(this, new RoutedEventArgs());
            }
            else
                this.SaveDeck(this.currentFilename);
        }
        /// <summary>
        /// Always asks for a file name, rejects an empty deck, and leaves state unchanged if the
        /// dialog is dismissed.
        /// </summary>
        private void saveDeckAs_Click(object sender, RoutedEventArgs e)
        {
            // Attempt to force some kind of data binding update so changes while an
            // edit item has focus are not lost and changed is correctly updated
            this.addCard.Focus();

            if (this.Cards.Count == 0)
            {
                MessageBox.Show("The deck does not have any cards.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            else if (this.saveDeckDialog.ShowDialog(this.GetWin32Window()) == System.Windows.Forms.DialogResult.OK)
                this.SaveDeck(this.saveDeckDialog.FileName);
        }
        /// <summary>
        /// Returns false when CreateDeck rejects a card or when writing fails. After a successful
        /// write, the new path and cleared flags are recorded first, and then the culture's
        /// definition store is rebuilt from the edited list and persisted. The cursor is restored
        /// in finally on every return.
        /// </summary>
        private bool SaveDeck(string filename)
        {
            this.Cursor = Cursors.Wait;
            try
            {
                try
                {
                    // A null result means CreateDeck has already shown the error, so the save
                    // simply stops.
                    Deck deck = this.CreateDeck();
                    if (deck == null)
                        return false;
                    Serialization.Save<Deck>(deck, filename);
                }
                catch (IOException e)
                {
                    MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                catch (FileFormatException e)
                {
                    MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                catch (UnauthorizedAccessException e)
                {
                    MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                this.currentFilename = filename;

                // Turn changed off so there isn't a redundant warning (the document must already be saved)
                this.changed = false;
                this.imported = false;
                this.UpdateTitleBar();

                // Save alternative form definitions
                this.cultureAlternativeFormDefinitions.Definitions.Clear();
                // The store is cleared first, so it ends up holding exactly the current list
                // merged in with false rather than accumulating old entries.
                this.cultureAlternativeFormDefinitions.MergeFrom(this.AlternativeFormDefinitions, false);
                this.cultureAlternativeFormDefinitions.Save();
                return true;
            }
            finally
            {
                this.Cursor = null;
            }
        }
        /// <summary>
        /// Builds a Deck for the selected culture and takes its name from the file name without
        /// extension ("verbs.lcdeck" becomes "verbs"). Only enabled definitions are included. On
        /// the first card whose conversion throws InvalidOperationException or ArgumentException,
        /// it shows the message and returns null.
        /// </summary>
        private Deck CreateDeck()
        {
            Deck deck = new Deck((CultureInfo)this.languageComboBox.SelectedItem);
            deck.Name = this.currentFilename != null
                ? Path.GetFileNameWithoutExtension(this.currentFilename)
                : "New Deck";

            // Add alternative form definitions (ignore deleted ones)
            foreach (AltFormDefinitionViewModel definition in this.AlternativeFormDefinitions)
                if (definition.IsEnabled)
                    deck.AddAlternativeFormDefinition(definition.Name);
            // Add cards
            foreach(CardViewModel card in this.Cards)
                try
                {
                    // The deck is passed in so each card is built against the definitions added
                    // above.
                    deck.Add(card.ToCard(deck));
                }
                catch(InvalidOperationException e)
                {
                    MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
                catch (ArgumentException e)
                {
                    MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return null;
                }
            return deck;
        }
        private void about_Click(object sender, RoutedEventArgs e)
        {
            AboutDialog.ShowDialog(this.GetWin32Window(), Properties.Resources.About);
        }
        /// <summary>
        /// Applies the new culture's display settings and word language to the list. Enabled
        /// definitions are copied into the new culture's store. Disabled ones are dropped from the
        /// list, and the new culture's own definitions are then merged in as not enabled. Changing
        /// the language marks the deck as unsaved.
        /// </summary>
        private void languageComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CultureInfo culture = (CultureInfo)this.languageComboBox.SelectedItem;
            CultureDisplaySettings displaySettings = new CultureDisplaySettings(culture);
            displaySettings.Update(this);
            this.cardsList.WordLanguage = culture;

            // Get alternative form definitions - add a copy to the current culture list if IsEnabled
            // is checked so the user doesn't have to create it by hand
            this.cultureAlternativeFormDefinitions = new CultureAlternativeFormDefinitions(culture);
            this.cultureAlternativeFormDefinitions.MergeFrom(this.AlternativeFormDefinitions, true);

            // Remove alternative form definitions that aren't checked
            for (int i = 0; i < this.AlternativeFormDefinitions.Count; )
                if (!this.AlternativeFormDefinitions[i].IsEnabled)
                    this.AlternativeFormDefinitions.RemoveAt(i);
                else
                    i++;

            // Add new alternative form definitions to list
            this.cultureAlternativeFormDefinitions.MergeInto(this.AlternativeFormDefinitions, false);
            foreach (AltFormDefinitionViewModel definition in this.AlternativeFormDefinitions)
                definition.PropertyChanged += new PropertyChangedEventHandler(this.AlternativeFormDefinition_PropertyChanged);

            this.changed = true;
            this.UpdateTitleBar();
        }
        /// <summary>
        /// A false result from ConfirmSaveChanges cancels the close. Voice names and the
        /// translation direction are then written to the application settings whether or not the
        /// close goes ahead.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!this.ConfirmSaveChanges())
                e.Cancel = true;

            // Save settings
            Properties.Settings.Default.WordVoiceName = this.cardsList.WordVoice != null ? this.cardsList.WordVoice.Name : null;
            Properties.Settings.Default.TranslationVoiceName = this.cardsList.TranslationVoice != null ? this.cardsList.TranslationVoice.Name : null;
            Properties.Settings.Default.AutoTranslateWord = this.translationToWord.IsChecked;
            Properties.Settings.Default.Save();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Get command line arguments
            string[] args = Environment.GetCommandLineArgs();
            // args[0] is the program path, so a length above 1 means at least one user argument;
            // only a DeckFile source is loaded here.
            if (args.Length > 1)
            {
                // Load dictionary to convert if the program has any command line arguments
                try
                {
                    DeckSource source = DeckSource.FromArguments(args);
                    if (source.Type == DeckSourceType.DeckFile)
                        this.LoadDeckFromFile(source.FileName);
                }
                catch (ArgumentException ex)
                {
                    // A bad argument is reported, but the window still finishes its setup below.
                    IxdaLix.Dialogs.Dialogs.ShowException(ex);
                }
            }

            // Setup auto-translation for TranslationLanguage = set directly from UI
            this.cardsList.WordVoice = Speech.GetInstalledVoice(Properties.Settings.Default.WordVoiceName);
            this.cardsList.TranslationVoice = Speech.GetInstalledVoice(Properties.Settings.Default.TranslationVoiceName);
            this.cardsList.TranslationService = new GoogleTranslate("http://www.deckeditor.example", null);
            // The translation language is the user's UI culture; the word language is set from the
            // combo box in languageComboBox_SelectionChanged.
            this.cardsList.TranslationLanguage = CultureInfo.CurrentUICulture;
            // The two direction items are exclusive: AutoTranslateWord true selects translation to
            // word, false selects word to translation.
            this.wordToTranslation.IsChecked = !Properties.Settings.Default.AutoTranslateWord;
            this.translationToWord.IsChecked = Properties.Settings.Default.AutoTranslateWord;
            this.UpdateAutoTranslation();

            // Setup speech menu commands
            this.speechMenu.IsEnabled = Speech.GetInstalledVoices(null).Length > 0;
            if (this.speechMenu.IsEnabled)
                this.UpdateAutoSpeakMenuItems();
            else
                Properties.Settings.Default.ShowSpeechControls = false;
            // Voice items must exist before the bindings below, because the change callbacks tick
            // items that are already in these menus.
            this.CreateVoiceMenuItems(this.wordVoice);
            this.CreateVoiceMenuItems(this.translationVoice);

            // Update speech menu items when they change - the binding won't work if SelectedVoice is OneWay bound
            // and the MenuItems are two-way bound so a message handler has to be used instead
            // The WordVoice and TranslationVoice menu items and cardsList.WordVoice and cardsList.TranslationVoice
            // have to be the same instance for IsChecked to be true
            this.SetBinding(WordVoiceProperty, new Binding
            {
                Source = this.cardsList,
                Path = new PropertyPath("WordVoice"),
                Mode = BindingMode.OneWay
            });
            // When the list's TranslationVoice changes, this binding runs
            // TranslationVoicePropertyChanged, which updates the tick marks in the translation
            // voice menu.
            this.SetBinding(TranslationVoiceProperty, new Binding
            {
                Source = this.cardsList,
                Path = new PropertyPath("TranslationVoice"),
                Mode = BindingMode.OneWay
            });

            // Insert shared decks
            if (this.loadDeckControl.InsertSharedDeckMenuItems(this.fileMenu, this.endSharedDecks).Length > 0)
                this.loadDeckControl.LoadDeckFromFile += delegate(object sender2, LoadDeckEventArgs e2)
                {
                    // A shared deck load also goes through the save prompt, like the Open command.
                    if (this.ConfirmSaveChanges())
                        this.LoadDeckFromFile(e2.DeckFileName);
                };
            else
                this.endSharedDecks.Visibility =  Visibility.Collapsed;
        }
        #region Speak Menu
        /// <summary>
        /// Private mirror properties, one-way bound to the list's voices, that exist only so their
        /// change callbacks can update the menu tick marks.
        /// </summary>
        private static readonly DependencyProperty WordVoiceProperty = DependencyProperty.Register("WordVoice",
            typeof(VoiceInfo), typeof(MainWindow), new UIPropertyMetadata(null, WordVoicePropertyChanged));
        private static readonly DependencyProperty TranslationVoiceProperty = DependencyProperty.Register("TranslationVoice",
            typeof(VoiceInfo), typeof(MainWindow), new UIPropertyMetadata(null, TranslationVoicePropertyChanged));

        /// <summary>
        /// Rebuilds the submenu with one checkable item per installed voice, keeping the VoiceInfo
        /// in Tag for the click handler and the tick callbacks.
        /// </summary>
        private void CreateVoiceMenuItems(MenuItem parentMenuItem)
        {
            parentMenuItem.Items.Clear();
            foreach (VoiceInfo voice in Speech.GetInstalledVoices(null))
            {
                MenuItem voiceMenuItem = new MenuItem
                {
                    Header = voice.Name,
                    Tag = voice,
                    IsCheckable = true
                };
                voiceMenuItem.Click += new RoutedEventHandler(VoiceMenuItem_Click);
                parentMenuItem.Items.Add(voiceMenuItem);
            }
        }
        private void VoiceMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem voiceMenuItem = (MenuItem)sender;
            // The parent menu tells which voice was picked; any item outside wordVoice sets the
            // translation voice.
            if (voiceMenuItem.Parent == this.wordVoice)
                this.cardsList.WordVoice = (VoiceInfo)voiceMenuItem.Tag;
            else
                this.cardsList.TranslationVoice = (VoiceInfo)voiceMenuItem.Tag;
        }
        /// <summary>
        /// The header and icon show the action a click will take: when auto-speak is on, the item
        /// offers to disable it with the mute icon, and when it is off, it offers to enable it.
        /// </summary>
        private void UpdateAutoSpeakMenuItems()
        {
            if (Properties.Settings.Default.IsWordAutoSpeakEnabled)
            {
                this.autoSpeakWords.Header = "Disable Auto-Speak for Words";
                this.autoSpeakWords.Icon = new Image { Source = (ImageSource)this.TryFindResource("soundMuteImage") };
            }
            else
            {
                this.autoSpeakWords.Header = "Enable Auto-Speak for Words";
                this.autoSpeakWords.Icon = new Image { Source = (ImageSource)this.TryFindResource("soundImage") };
            }
            if (Properties.Settings.Default.IsTranslationAutoSpeakEnabled)
            {
                this.autoSpeakTranslations.Header = "Disable Auto-Speak for Translations";
                this.autoSpeakTranslations.Icon = new Image { Source = (ImageSource)this.TryFindResource("soundMuteImage") };
            }
            else
            {
                this.autoSpeakTranslations.Header = "Enable Auto-Speak for Translations";
                this.autoSpeakTranslations.Icon = new Image { Source = (ImageSource)this.TryFindResource("soundImage") };
            }
        }
        #endregion
        private void options_Click(object sender, RoutedEventArgs e)
        {
            // Show options dialog
            using (OptionsDialog optionsDialog = new OptionsDialog())
            {
                optionsDialog.ShowMainProgramTab = false;
                // After OK the isolated display settings for the selected culture are reapplied,
                // so font changes made in the dialog take effect.
                if (optionsDialog.ShowDialog(this.GetWin32Window(), (CultureInfo)this.languageComboBox.SelectedItem) == System.Windows.Forms.DialogResult.OK)
                {
                    // Update fonts
                    CultureDisplaySettings.GetIsolatedSettings((CultureInfo)this.languageComboBox.SelectedItem).Update(this);
                }
            }
        }
        /// <summary>
        /// Grid and card views are exclusive, so each handler sets the display mode and ticks only
        /// its own item.
        /// </summary>
        private void useGridView_Click(object sender, RoutedEventArgs e)
        {
            this.cardsList.DisplayMode = CardEditListDisplayMode.Grid;
            this.useGridView.IsChecked = true;
            this.useCardsView.IsChecked = false;
        }
        private void useCardsView_Click(object sender, RoutedEventArgs e)
        {
            this.cardsList.DisplayMode = CardEditListDisplayMode.Cards;
            this.useGridView.IsChecked = false;
            this.useCardsView.IsChecked = true;
        }
        private void importDeck_Click(object sender, RoutedEventArgs e)
        {
            using (ConvertDictionaryDialog convertDictionaryDialog = new ConvertDictionaryDialog())
            {
                Deck deck;
                // The save prompt runs first, and the import dialog opens only if the prompt lets
                // the user continue. A null deck is ignored even when the dialog returns OK.
                if (this.ConfirmSaveChanges() && convertDictionaryDialog.ShowDialog(this.GetWin32Window(), false, out deck) == System.Windows.Forms.DialogResult.OK && deck != null)
                {
                    // The deck name stands in as the file name so the title and the save
                    // suggestion can show it.
                    this.LoadDeck(deck.Name, deck);
                    this.changed = true;
                    this.imported = true;
                }
            }
        }
        private void cardsList_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // While the card list has focus, Return runs AddCard, so pressing Enter adds a card.
            this.InputBindings.Add(new InputBinding(AddCardCommand, new KeyGesture(Key.Return)));
        }

        private void cardsList_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Clears every window-level input binding, including the Return binding added when the
            // list gained focus.
            this.InputBindings.Clear();
        }

        private void browseDeck_Click(object sender, RoutedEventArgs e)
        {
            // Opens the browser on the unsaved edits. The deck is written to a temporary source,
            // and its string form is passed to the browser executable as its argument.
            Deck deck = this.CreateDeck();
            if (deck != null)
            {
                DeckSource source = DeckSource.CreateTempDeckSource(deck, false);
                Components.RunExecutable(Components.DeckBrowser, source.ToString());
            }
        }

        /// <summary>
        /// The explicit ICardControl members store each font value in the cardFonts resource object
        /// instead of on the window itself.
        /// </summary>
        FontFamily ICardControl.SmallFontFamily
        {
            get { return this.CardFonts.SmallFontFamily; }
            set { this.CardFonts.SmallFontFamily = value; }
        }
        FontStyle ICardControl.SmallFontStyle
        {
            get { return this.CardFonts.SmallFontStyle; }
            set { this.CardFonts.SmallFontStyle = value; }
        }
        FontWeight ICardControl.SmallFontWeight
        {
            get { return this.CardFonts.SmallFontWeight; }
            set { this.CardFonts.SmallFontWeight = value; }
        }
        double ICardControl.SmallFontSize
        {
            get { return this.CardFonts.SmallFontSize; }
            set { this.CardFonts.SmallFontSize = value; }
        }
        FontFamily ICardControl.LargeFontFamily
        {
            get { return this.CardFonts.LargeFontFamily; }
            set { this.CardFonts.LargeFontFamily = value; }
        }
        FontStyle ICardControl.LargeFontStyle
        {
            get { return this.CardFonts.LargeFontStyle; }
            set { this.CardFonts.LargeFontStyle = value; }
        }
        FontWeight ICardControl.LargeFontWeight
        {
            get { return this.CardFonts.LargeFontWeight; }
            set { this.CardFonts.LargeFontWeight = value; }
        }
        double ICardControl.LargeFontSize
        {
            get { return this.CardFonts.LargeFontSize; }
            set { this.CardFonts.LargeFontSize = value; }
        }
        #endregion
        #region Command Message Handlers
        private void AddAlternativeFormDef_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Add returns the new definition, which gets the change handler straight away so later
            // edits mark the deck as changed.
            this.alternativeFormDefinitions.Add().PropertyChanged += new PropertyChangedEventHandler(this.AlternativeFormDefinition_PropertyChanged);
        }
        private void RenameAlternativeFormDef_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.alternativeFormDefinitions.Rename();
        }
        private void RemoveAlternativeFormDef_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.alternativeFormDefinitions.Remove();
        }
        private void AlternativeFormDefSelected_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The null check covers queries made before the named control exists; the command is
            // enabled only while a definition is selected.
            e.CanExecute = this.alternativeFormDefinitions != null && this.alternativeFormDefinitions.SelectedItem != null;
        }

        private void AddCard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The card returned by AddCard is subscribed so later edits to it set changed.
            this.cardsList.AddCard().PropertyChanged += new PropertyChangedEventHandler(this.Card_PropertyChanged);
        }
        private void DeleteCards_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.cardsList.DeleteCards();
        }
        private void MoveUp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.cardsList.MoveUp();
        }
        private void MoveDown_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.cardsList.MoveDown();
        }
        private void CardsSelectedCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Shared by card commands and reused by the translate and speak CanExecute handlers,
            // so those also need a selection.
            e.CanExecute = this.cardsList != null && this.cardsList.HasSelection;
        }
        private void ViewUserGuide_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Components.OpenHtmlDocument(Components.UserGuide);
        }
        private void Cut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Cut copies the selected cards to the clipboard and then deletes them from the list.
            CardViewModel[] cards = this.cardsList.GetSelectedCards();
            CardViewModel.CopyToClipboard(cards);
            this.cardsList.DeleteCards();
        }
        private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CardViewModel[] cards = this.cardsList.GetSelectedCards();
            CardViewModel.CopyToClipboard(cards);
        }
        private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Each pasted card is added to the list and subscribed, and the pasted cards then
            // become the selection.
            CardViewModel[] cards = CardViewModel.FromClipboard();
            foreach (CardViewModel card in cards)
            {
                this.cardsList.AddCard(card);
                card.PropertyChanged += new PropertyChangedEventHandler(this.Card_PropertyChanged);
            }
            this.cardsList.SelectCards(cards);
        }
        private void Paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is enabled only when the clipboard holds data in the "LCCards" format.
            e.CanExecute = Clipboard.ContainsData("LCCards");
        }

        private void TranslateNow_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Translation needs auto-translation to be enabled in the settings as well as a card
            // selection.
            if (Properties.Settings.Default.EnableAutoTranslation)
                this.CardsSelectedCanExecute(null, e);
            else
                e.CanExecute = false;
        }
        private void TranslateNow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.cardsList.TranslateNow();
        }
        private void SpeakWordOnce_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.cardsList.SpeakCurrentWord();
        }
        private void SpeakTranslationOnce_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.cardsList.SpeakCurrentTranslation();
        }
        private void Speak_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Properties.Settings.Default.ShowSpeechControls)
                this.CardsSelectedCanExecute(null, e);
            else
                e.CanExecute = false;
        }
        /// <summary>
        /// With auto-translation unchecked the direction is DontTranslate whatever the direction
        /// items show; otherwise the checked item picks TranslationToWord or WordToTranslation.
        /// </summary>
        private void UpdateAutoTranslation()
        {
            if (this.enableAutoTranslation.IsChecked)
                if (this.translationToWord.IsChecked)
                    this.cardsList.TranslationDirection = CardTranslationDirection.TranslationToWord;
                else
                    this.cardsList.TranslationDirection = CardTranslationDirection.WordToTranslation;
            else
                this.cardsList.TranslationDirection = CardTranslationDirection.DontTranslate;
        }
        private void translationToWord_Click(object sender, RoutedEventArgs e)
        {
            this.translationToWord.IsChecked = true;
            this.wordToTranslation.IsChecked = false;
            this.UpdateAutoTranslation();
        }
        private void wordToTranslation_Click(object sender, RoutedEventArgs e)
        {
            this.wordToTranslation.IsChecked = true;
            this.translationToWord.IsChecked = false;
            this.UpdateAutoTranslation();
        }
        private void enableAutoTranslation_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateAutoTranslation();
        }
        private void autoSpeakWords_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the stored setting, then refreshes the item so its text and icon offer the
            // opposite action.
            Properties.Settings.Default.IsWordAutoSpeakEnabled = !Properties.Settings.Default.IsWordAutoSpeakEnabled;
            this.UpdateAutoSpeakMenuItems();
        }
        private void autoSpeakTranslations_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.IsTranslationAutoSpeakEnabled = !Properties.Settings.Default.IsTranslationAutoSpeakEnabled;
            this.UpdateAutoSpeakMenuItems();
        }
        /// <summary>
        /// Ticks only the word voice item whose Tag equals the new voice; a null voice leaves every
        /// item unticked.
        /// </summary>
        private static void WordVoicePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MainWindow window = (MainWindow)d;
            VoiceInfo voiceInfo = (VoiceInfo)e.NewValue;
            foreach (MenuItem menuItem in window.wordVoice.Items)
                menuItem.IsChecked = menuItem.Tag.Equals(voiceInfo);
        }
        /// <summary>
        /// Does the same for the translation voice menu, matching each item's Tag against the
        /// list's new translation voice.
        /// </summary>
        private static void TranslationVoicePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MainWindow window = (MainWindow)d;
            VoiceInfo voiceInfo = (VoiceInfo)e.NewValue;
            foreach (MenuItem menuItem in window.translationVoice.Items)
                menuItem.IsChecked = menuItem.Tag.Equals(voiceInfo);
        }
        #endregion
    }
}
