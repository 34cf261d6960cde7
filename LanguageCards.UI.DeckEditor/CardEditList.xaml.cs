/*
 * Edits a deck's cards either as a list box of card templates or as a DataGrid, with both views
 * sharing one CardViewModelCollection and each keeping its own selection. DisplayMode decides
 * which view is visible and whose selection the other methods read. Setting ItemsSource and
 * AlternativeFormDefinitions hooks their change events: each added card, and every change to the
 * definitions, rebuilds the cards' alternative forms and the grid's extra columns. Both
 * collections must be set before either one changes, because each handler reads the other. Methods
 * that reorder or remove cards renumber them through Refresh. Translation and speech act on the
 * selected or current card through the bound dependency properties.
 */
using IxdaLix.WPF;
using LanguageCards.Translation;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace LanguageCards.UI.DeckEditor
{
    /// <summary>
    /// Edits the cards of a deck (ItemsSource) as cards or in a grid, with the alternative forms of the
    /// definitions in AlternativeFormDefinitions, auto-translation and speech of the current card.
    /// </summary>
    public partial class CardEditList : UserControl
    {
        #region Constants/Fields
        /// <summary>
        /// The number of leading grid columns that UpdateAlternativeFormColumns leaves in place.
        /// Every column after them is treated as an alternative form column.
        /// </summary>
        private const int CardColumnCount = 4;
        private CardViewModelCollection itemsSource;
        private AltFormDefViewModelCollection alternativeFormDefinitions;
        /// <summary>
        /// Starts in Cards mode, so SelectedItems reads the list box until DisplayMode is set.
        /// </summary>
        private CardEditListDisplayMode displayMode = CardEditListDisplayMode.Cards;

        public static readonly DependencyProperty WordVoiceProperty = DependencyProperty.Register("WordVoice",
            typeof(VoiceInfo), typeof(CardEditList), new UIPropertyMetadata(null));
        public static readonly DependencyProperty TranslationVoiceProperty = DependencyProperty.Register("TranslationVoice",
            typeof(VoiceInfo), typeof(CardEditList), new UIPropertyMetadata(null));
        public static readonly DependencyProperty WordLanguageProperty = DependencyProperty.Register("WordLanguage",
            typeof(CultureInfo), typeof(CardEditList), new UIPropertyMetadata(null));
        public static readonly DependencyProperty TranslationLanguageProperty = DependencyProperty.Register("TranslationLanguage",
            typeof(CultureInfo), typeof(CardEditList), new UIPropertyMetadata(null));
        public static readonly DependencyProperty TranslationServiceProperty = DependencyProperty.Register("TranslationService",
            typeof(ITranslationService), typeof(CardEditList), new UIPropertyMetadata(null));
        /// <summary>
        /// With the default DontTranslate, TranslateNow changes no card.
        /// </summary>
        public static readonly DependencyProperty TranslationDirectionProperty = DependencyProperty.Register("TranslationDirection",
            typeof(CardTranslationDirection), typeof(CardEditList), new UIPropertyMetadata(CardTranslationDirection.DontTranslate));
        public static readonly DependencyProperty CardFontsProperty = DependencyProperty.Register("CardFonts",
            typeof(CardFonts), typeof(CardEditList), new UIPropertyMetadata(null));
        #endregion

        #region Constructor
        public CardEditList()
        {
            InitializeComponent();
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised when the selected cards change.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged
        {
            // SelectionChanged bubbles as a routed event from both the inner list box and the
            // grid, so a handler added here hears the selection of either view.
            add { this.AddHandler(Selector.SelectionChangedEvent, value); }
            remove { this.RemoveHandler(Selector.SelectionChangedEvent, value); }
        }
        #endregion

        #region Properties
        public CardViewModelCollection ItemsSource
        {
            get { return this.itemsSource; }
            set
            {
                // Hooking CollectionChanged makes sure every card added later gets its alternative
                // forms. Making the collection the panel's DataContext feeds both views' bindings.
                // The value must not be null, because the subscription runs on it.
                this.itemsSource = value;
                this.itemsSource.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Cards_CollectionChanged);
                this.cardsPanel.DataContext = value;
            }
        }
        public AltFormDefViewModelCollection AlternativeFormDefinitions
        {
            get { return this.alternativeFormDefinitions; }
            set
            {
                this.alternativeFormDefinitions = value;
                // Only definitions added after this point get the PropertyChanged hook, which is
                // attached in AlternativeFormDefinitions_CollectionChanged.
                this.alternativeFormDefinitions.CollectionChanged += new NotifyCollectionChangedEventHandler(this.AlternativeFormDefinitions_CollectionChanged);
            }
        }
        public CardEditListDisplayMode DisplayMode
        {
            get { return this.displayMode; }
            set
            {
                // Each view keeps its own SelectedItems. The selection is therefore read from the
                // old view before the switch and put into the new one after it.
                CardViewModel[] selectedCards = this.GetSelectedCards();
                this.displayMode = value;
                this.cardsListBox.Visibility = value == CardEditListDisplayMode.Cards ? Visibility.Visible : Visibility.Collapsed;
                this.cardsGrid.Visibility = value == CardEditListDisplayMode.Grid ? Visibility.Visible : Visibility.Collapsed;
                this.SelectCards(selectedCards);
            }
        }
        public bool HasSelection
        {
            // Counts only the selection of the view that is currently shown.
            get { return this.SelectedItems.Count > 0; }
        }
        public VoiceInfo WordVoice
        {
            get { return (VoiceInfo)GetValue(WordVoiceProperty); }
            set { SetValue(WordVoiceProperty, value); }
        }
        public VoiceInfo TranslationVoice
        {
            get { return (VoiceInfo)GetValue(TranslationVoiceProperty); }
            set { SetValue(TranslationVoiceProperty, value); }
        }
        public CultureInfo WordLanguage
        {
            get { return (CultureInfo)GetValue(WordLanguageProperty); }
            set { SetValue(WordLanguageProperty, value); }
        }
        public CultureInfo TranslationLanguage
        {
            get { return (CultureInfo)GetValue(TranslationLanguageProperty); }
            set { SetValue(TranslationLanguageProperty, value); }
        }
        public ITranslationService TranslationService
        {
            get { return (ITranslationService)GetValue(TranslationServiceProperty); }
            set { SetValue(TranslationServiceProperty, value); }
        }
        public CardTranslationDirection TranslationDirection
        {
            get { return (CardTranslationDirection)GetValue(TranslationDirectionProperty); }
            set { SetValue(TranslationDirectionProperty, value); }
        }
        public CardFonts CardFonts
        {
            get { return (CardFonts)GetValue(CardFontsProperty); }
            set { SetValue(CardFontsProperty, value); }
        }
        private IList SelectedItems
        {
            get
            {
                // The two views share the cards but not their selections, so this returns the
                // selection of the view chosen by displayMode.
                if (this.displayMode == CardEditListDisplayMode.Grid)
                    return this.cardsGrid.SelectedItems;
                else
                    return this.cardsListBox.SelectedItems;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the selected cards in their order in the list.
        /// </summary>
        public CardViewModel[] GetSelectedCards()
        {
            // The set makes each lookup constant-time, and filtering the source keeps list order
            // whatever the click order. For example, selecting card 5 and then card 2 returns
            // cards 2 and 5, in that order. MoveUp and MoveDown depend on this order.
            HashSet<CardViewModel> selectedCards = new HashSet<CardViewModel>(this.SelectedItems.Cast<CardViewModel>());
            return this.itemsSource.Where(card => selectedCards.Contains(card)).ToArray();
        }
        public void SelectCards(CardViewModel[] cards)
        {
            // Replaces the whole selection of the current view. An empty array clears the
            // selection and scrolls nowhere; otherwise the view scrolls to the first card given.
            IList selectedItems = this.SelectedItems;
            selectedItems.Clear();
            foreach (CardViewModel card in cards)
                selectedItems.Add(card);
            if (cards.Length > 0)
                if (this.displayMode == CardEditListDisplayMode.Grid)
                    this.cardsGrid.ScrollIntoView(cards[0]);
                else
                    this.cardsListBox.ScrollIntoView(cards[0]);
        }
        /// <summary>
        /// Numbers the cards by their places in the list.
        /// </summary>
        public void Refresh()
        {
            // Numbering starts at 1, so the first card in the list gets Index 1.
            int index = 1;
            foreach (CardViewModel card in this.itemsSource)
                card.Index = index++;
        }
        /// <summary>
        /// Adds an empty card at the end (after the grid's edit is kept), selects it and, in the cards view, puts the cursor into its word.
        /// </summary>
        public CardViewModel AddCard()
        {
            // Commits the grid row being edited so that its typing is saved before the collection
            // gets the new card.
            this.cardsGrid.CommitEdit(DataGridEditingUnit.Row, true);
            CardViewModel card = new CardViewModel { Word = string.Empty, Translation = string.Empty };
            this.AddCard(card);
            this.SelectCards(new[] { card });
            if (this.displayMode == CardEditListDisplayMode.Cards)
            {
                // Forcing layout creates the new card's container right away. If ContainerFromItem
                // still returns null, focus is left where it is.
                this.cardsListBox.UpdateLayout();
                ListBoxItem item = (ListBoxItem)this.cardsListBox.ItemContainerGenerator.ContainerFromItem(card);
                if (item != null)
                    item.FindVisualChild<TextBox>().Focus();
            }
            return card;
        }
        public void AddCard(CardViewModel card)
        {
            // The card is numbered as the next place before it is added; for example, with 3 cards
            // the new one gets 4. The Add raises CollectionChanged, which gives the card its
            // alternative forms.
            card.Index = this.itemsSource.Count + 1;
            this.itemsSource.Add(card);
        }
        public void DeleteCards()
        {
            // The loop runs over the array copy of the selection, so cards leaving the selection
            // as they are removed don't affect it. Refresh then closes the gaps: deleting card 2
            // of 4 renumbers cards 3 and 4 as 2 and 3.
            foreach (CardViewModel card in this.GetSelectedCards())
                this.itemsSource.Remove(card);
            this.Refresh();
        }
        public void MoveUp()
        {
            CardViewModel[] cards = this.GetSelectedCards();
            // Nothing moves when the first selected card is already at the top. Cards move in list
            // order, so a card never passes another selected one. For example, in [a,b,c,d] with b
            // and d selected, b moves to 0 giving [b,a,c,d], then d moves to 2 giving [b,a,d,c].
            if (cards.Length > 0 && this.itemsSource.IndexOf(cards[0]) > 0)
            {
                foreach (CardViewModel card in cards)
                {
                    int index = this.itemsSource.IndexOf(card);
                    this.itemsSource.Move(index, index - 1);
                }
                this.Refresh();
                // The moved cards are selected again and scrolled into view.
                this.SelectCards(cards);
            }
        }
        public void MoveDown()
        {
            CardViewModel[] cards = this.GetSelectedCards();
            // This mirrors MoveUp. Nothing moves when the last selected card is already at the
            // bottom, and cards move bottom-up. For example, in [a,b,c] with a and b selected, b
            // moves to 2 giving [a,c,b], then a moves to 1 giving [c,a,b].
            if (cards.Length > 0 && this.itemsSource.IndexOf(cards[cards.Length - 1]) < this.itemsSource.Count - 1)
            {
                foreach (CardViewModel card in cards.Reverse())
                {
                    int index = this.itemsSource.IndexOf(card);
                    this.itemsSource.Move(index, index + 1);
                }
                this.Refresh();
                this.SelectCards(cards);
            }
        }
        /// <summary>
        /// Translates the selected cards in the translation direction.
        /// </summary>
        public void TranslateNow()
        {
            // The service is called synchronously once per card, so the wait cursor covers the
            // whole loop. The finally block clears it even when a call fails.
            this.Cursor = Cursors.Wait;
            try
            {
                // Only the source side of the chosen direction is read, and cards whose source
                // text is empty are skipped. A WebException ends the loop at the failing card, and
                // cards translated before it keep their new text.
                foreach (CardViewModel card in this.GetSelectedCards())
                    if (this.TranslationDirection == CardTranslationDirection.WordToTranslation && !string.IsNullOrEmpty(card.Word))
                        card.Translation = this.TranslationService.Translate(card.Word, this.WordLanguage, this.TranslationLanguage);
                    else if (this.TranslationDirection == CardTranslationDirection.TranslationToWord && !string.IsNullOrEmpty(card.Translation))
                        card.Word = this.TranslationService.Translate(card.Translation, this.TranslationLanguage, this.WordLanguage);
            }
            catch (WebException e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                this.Cursor = null;
            }
        }
        public void SpeakCurrentWord()
        {
            // Speaks the speech bar's current text only when there is some.
            if (!string.IsNullOrEmpty(this.wordSpeechBar.TextToSpeak))
                this.wordSpeechBar.Speak(this.wordSpeechBar.TextToSpeak);
        }
        public void SpeakCurrentTranslation()
        {
            if (!string.IsNullOrEmpty(this.translationSpeechBar.TextToSpeak))
                this.translationSpeechBar.Speak(this.translationSpeechBar.TextToSpeak);
        }
        private void UpdateAlternativeFormColumns()
        {
            // The extra columns are dropped and rebuilt from scratch, one for each enabled
            // definition, in definition order. The binding index i counts all definitions, not
            // just the enabled ones, because every card holds one form per definition in the same
            // order. For example, with A disabled and B enabled, the single extra column is headed
            // B and binds AlternativeForms[1].Form.
            while (this.cardsGrid.Columns.Count > CardColumnCount)
                this.cardsGrid.Columns.RemoveAt(CardColumnCount);
            for (int i = 0; i < this.alternativeFormDefinitions.Count; i++)
                if (this.alternativeFormDefinitions[i].IsEnabled)
                    this.cardsGrid.Columns.Add(new DataGridTextColumn
                    {
                        Header = this.alternativeFormDefinitions[i].Name,
                        Binding = new Binding(string.Format("AlternativeForms[{0}].Form", i))
                    });
        }
        #endregion

        #region Message Handlers
        private void Cards_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // NewItems is null for removes and resets. A moved card also appears in NewItems, but
            // it keeps its forms, because UpdateAlternativeForms reuses the forms a card already
            // has.
            if (e.NewItems != null)
                foreach (CardViewModel card in e.NewItems)
                    card.UpdateAlternativeForms(this.alternativeFormDefinitions);
        }
        private void AlternativeFormDefinitions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // New definitions are hooked so that a later rename or enable rebuilds the columns.
            // Any add, remove or move then rebuilds every card's forms to match the new list, and
            // after that the grid columns.
            if (e.NewItems != null)
                foreach (AltFormDefinitionViewModel definition in e.NewItems)
                    definition.PropertyChanged += new PropertyChangedEventHandler(this.AlternativeFormDefinition_PropertyChanged);
            foreach (CardViewModel card in this.itemsSource)
                card.UpdateAlternativeForms(this.alternativeFormDefinitions);
            this.UpdateAlternativeFormColumns();
        }
        private void AlternativeFormDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Name sets a column's header and IsEnabled decides whether the column exists, so any
            // property change rebuilds the columns. The cards' forms need no change, because they
            // follow the definition objects.
            this.UpdateAlternativeFormColumns();
        }
        private void cardsGrid_CopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Asks whether Copy can run as seen from this control, so the answer comes from
            // bindings on this control or its ancestors rather than from the grid. Marking the
            // event handled stops the grid's own answer.
            e.CanExecute = ApplicationCommands.Copy.CanExecute(e.Parameter, this);
            e.Handled = true;
        }
        private void cardsGrid_CopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Re-raises Copy from this control, so the editor's own Copy binding does the copying
            // instead of the grid's built-in copy.
            ApplicationCommands.Copy.Execute(e.Parameter, this);
        }
        private void cardItem_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Editing a card that isn't selected selects it (a click on the card itself selects as usual)
            ListBoxItem item = (ListBoxItem)sender;
            // The check e.NewFocus != item separates an inner text box getting focus from the item
            // itself getting it. Setting SelectedItem replaces any multiple selection with this
            // one card.
            if (!item.IsSelected && e.NewFocus != item)
                this.cardsListBox.SelectedItem = item.DataContext;
        }
        #endregion
    }
}
