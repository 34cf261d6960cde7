/*
 * Carries one card between the deck model, the editor views and the clipboard. FromCard and
 * FromClipboard keep the forms they find, by definition name, in loadedAlternativeForms. Those
 * forms become AlternativeFormViewModel objects only when UpdateAlternativeForms is called with
 * the list's definitions, which CardEditList does as cards are added. ToCard writes back only the
 * forms that are not empty and whose definition the deck has. Every setter raises PropertyChanged,
 * and an edit to any form's text is raised as a change of AlternativeForms.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace LanguageCards.UI.DeckEditor
{
    /// <summary>
    /// A card being edited: its number in the list, frequency, word, translation and one alternative form
    /// for each alternative form definition of the list.
    /// </summary>
    public class CardViewModel : INotifyPropertyChanged
    {
        #region Constants/Fields
        /// <summary>
        /// The clipboard format under which CopyToClipboard stores the cards as string arrays and
        /// FromClipboard reads them back.
        /// </summary>
        private const string ClipboardFormat = "LCCards";
        private int index;
        private int frequency;
        private string word;
        private string translation;
        /// <summary>
        /// Starts as an empty array so that UpdateAlternativeForms can search it before any forms
        /// exist.
        /// </summary>
        private AlternativeFormViewModel[] alternativeForms = new AlternativeFormViewModel[0];
        // Forms by definition name as they were loaded or pasted, given to the definitions of that name
        private readonly Dictionary<string, string> loadedAlternativeForms = new Dictionary<string, string>();
        #endregion

        #region Properties
        public int Index
        {
            get { return this.index; }
            set
            {
                this.index = value;
                this.OnPropertyChanged("Index");
            }
        }
        public int Frequency
        {
            get { return this.frequency; }
            set
            {
                this.frequency = value;
                this.OnPropertyChanged("Frequency");
            }
        }
        public string Word
        {
            get { return this.word; }
            set
            {
                this.word = value;
                this.OnPropertyChanged("Word");
            }
        }
        public string Translation
        {
            get { return this.translation; }
            set
            {
                this.translation = value;
                this.OnPropertyChanged("Translation");
            }
        }
        public AlternativeFormViewModel[] AlternativeForms
        {
            get { return this.alternativeForms; }
            private set
            {
                this.alternativeForms = value;
                this.OnPropertyChanged("AlternativeForms");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Methods
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public static CardViewModel FromCard(Card card, int index)
        {
            CardViewModel cardViewModel = new CardViewModel
            {
                Index = index,
                Frequency = card.Frequency,
                Word = card.Word,
                Translation = card.Translation
            };
            // Forms are keyed only by definition name; when two definitions share a name, the
            // later form wins. A form waits here until a definition of that name is given, so a
            // form whose definition the editor lacks is never shown and ToCard leaves it out.
            foreach (KeyValuePair<AlternativeFormDefinition, string> alternativeForm in card.AlternativeForms)
                cardViewModel.loadedAlternativeForms[alternativeForm.Key.Name] = alternativeForm.Value;
            return cardViewModel;
        }
        public Card ToCard(Deck deck)
        {
            Card card = new Card(this.Frequency, this.Word, this.Translation, deck);

            // Keep the forms of the definitions the deck has (the enabled ones)
            foreach (AlternativeFormViewModel alternativeForm in this.AlternativeForms)
            {
                // Editor definitions and deck definitions are different objects, so they are
                // matched by name. An empty or null form is not stored on the card.
                AlternativeFormDefinition definition = deck.AlternativeFormDefinitions.FirstOrDefault(
                    deckDefinition => deckDefinition.Name == alternativeForm.Definition.Name);
                if (definition != null && !string.IsNullOrEmpty(alternativeForm.Form))
                    card.AlternativeForms.Add(definition, alternativeForm.Form);
            }
            return card;
        }
        /// <summary>
        /// Gives the card one alternative form for each definition, in their order; the forms of definitions
        /// the card already has are kept.
        /// </summary>
        public void UpdateAlternativeForms(IEnumerable<AltFormDefinitionViewModel> definitions)
        {
            // Forms are matched to definitions by object identity, so a renamed definition keeps
            // its form. A definition seen for the first time takes its form from
            // loadedAlternativeForms under its current name. Forms of definitions no longer listed
            // are dropped: forms for [A, B] given [B, C] become [B's form, a new form for C].
            this.AlternativeForms = definitions.Select(definition =>
                this.AlternativeForms.FirstOrDefault(alternativeForm => alternativeForm.Definition == definition)
                ?? this.CreateAlternativeForm(definition)).ToArray();
        }
        private AlternativeFormViewModel CreateAlternativeForm(AltFormDefinitionViewModel definition)
        {
            string form;
            // A name with no loaded form leaves the form null.
            this.loadedAlternativeForms.TryGetValue(definition.Name, out form);
            AlternativeFormViewModel alternativeForm = new AlternativeFormViewModel(definition) { Form = form };
            // Reports an edit to the form as a change of AlternativeForms on the card, so
            // listeners of the card hear it.
            alternativeForm.PropertyChanged += delegate { this.OnPropertyChanged("AlternativeForms"); };
            return alternativeForm;
        }
        /// <summary>
        /// Frequency is written in the invariant culture, so FromClipboard can parse it whatever
        /// the user's culture. For example, a card 3, "Hund", "dog" with a form named Plural gives
        /// ["3", "Hund", "dog", "Plural", "Hunde"].
        /// </summary>
        public static void CopyToClipboard(CardViewModel[] cards)
        {
            // Each card as frequency, word, translation, then the name and form of each alternative form
            Clipboard.SetData(ClipboardFormat, cards.Select(card =>
                new[] { card.Frequency.ToString(CultureInfo.InvariantCulture), card.Word, card.Translation }
                .Concat(card.AlternativeForms.SelectMany(alternativeForm => new[] { alternativeForm.Definition.Name, alternativeForm.Form }))
                .ToArray()).ToArray());
        }
        public static CardViewModel[] FromClipboard()
        {
            // Expects the clipboard to hold data in ClipboardFormat, with fields in the order
            // CopyToClipboard writes them.
            return ((string[][])Clipboard.GetData(ClipboardFormat)).Select(fields =>
            {
                CardViewModel card = new CardViewModel
                {
                    Frequency = int.Parse(fields[0], CultureInfo.InvariantCulture),
                    Word = fields[1],
                    Translation = fields[2]
                };
                // Fields from index 3 on are read as name and form pairs, and an odd trailing
                // field is ignored. With 6 fields, one pair is read from fields 3 and 4, and field
                // 5 is skipped.
                for (int i = 3; i + 1 < fields.Length; i += 2)
                    card.loadedAlternativeForms[fields[i]] = fields[i + 1];
                return card;
            }).ToArray();
        }
        #endregion
    }

    /// <summary>
    /// The form of a card under one alternative form definition.
    /// </summary>
    public class AlternativeFormViewModel : INotifyPropertyChanged
    {
        private string form;

        public AlternativeFormViewModel(AltFormDefinitionViewModel definition)
        {
            this.Definition = definition;
        }

        /// <summary>
        /// The definition is fixed for the form's lifetime, because UpdateAlternativeForms matches
        /// forms to definitions by reference.
        /// </summary>
        public AltFormDefinitionViewModel Definition { get; private set; }
        public string Form
        {
            get { return this.form; }
            set
            {
                this.form = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Form"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class CardViewModelCollection : ObservableCollection<CardViewModel>
    {
    }
}
