/*
 * Wraps another card view for display. Its ICardView members pass straight through, and it adds a
 * fixed index, selection and search-hit flags that raise PropertyChanged when they change, and a
 * map of the card's alternative forms keyed by name. The map is built once in the constructor from
 * the deck's form definitions, so it reflects the card as it was at that moment. Search sets
 * IsSearchResult by matching text, without regard to case, against the word, the translation and
 * each non-null alternative form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using IxdaLix.General;

using LanguageCards;

namespace LanguageCards.UI
{
    class DisplayCardView : ICardView, INotifyPropertyChanged
    {
        private readonly ICardView wrapCardView;
        private readonly int index;
        private readonly Dictionary<string, string> alternativeForms = new Dictionary<string, string>();
        private readonly ReadOnlyDictionary<string, string> readOnlyAlternativeForms;
        private bool isSearchResult;
        private bool isSelected;


        public DisplayCardView(ICardView wrapCardView, int index)
        {
            this.wrapCardView = wrapCardView;
            this.index = index;

            // A card without a deck gets an empty map. Otherwise every definition of the deck gets
            // an entry, null where the card lacks that form, so all views of one deck's cards have
            // the same keys. Two definitions with the same name make Add throw.
            if (wrapCardView.Card.Deck != null)
            {
                foreach (AlternativeFormDefinition alternativeFormDefinition in wrapCardView.Card.Deck.AlternativeFormDefinitions)
                {
                    if (wrapCardView.Card.AlternativeForms.ContainsKey(alternativeFormDefinition))
                        alternativeForms.Add(alternativeFormDefinition.Name,
                            wrapCardView.Card.AlternativeForms[alternativeFormDefinition]);
                    else
                        alternativeForms.Add(alternativeFormDefinition.Name, null);
                }
            }

            // AlternativeForms exposes only this wrapper, so callers cannot change the backing
            // dictionary.
            readOnlyAlternativeForms = new ReadOnlyDictionary<string, string>(alternativeForms);
        }


        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // The event fires only on a real change, so setting the same value again is
                // silent.
                if (value != isSelected)
                {
                    isSelected = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                }
            }
        }

        public int Index
        {
            get { return index; }
        }

        public IDictionary AlternativeForms
        {
            get { return readOnlyAlternativeForms; }
        }

        public bool IsSearchResult
        {
            get { return isSearchResult; }
            set
            {
                if (value != isSearchResult)
                {
                    isSearchResult = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("IsSearchResult"));
                }
            }
        }


        public void Search(string text)
        {
            // Resetting first clears an earlier hit when the new text fails to match. A card that
            // matched before and matches again therefore raises two notifications.
            IsSearchResult = false;
            // Both sides are lowered with the current culture, so "ha" finds "Haus".
            text = text.ToLower();

            if (Card.Word.ToLower().Contains(text) ||
                Card.Translation.ToLower().Contains(text))
            {
                IsSearchResult = true;
            }
            else
            {
                foreach (KeyValuePair<string, string> alternativeFormPair in alternativeForms)
                {
                    // Forms the card lacks are stored as null and are skipped here.
                    if (alternativeFormPair.Value != null &&
                        alternativeFormPair.Value.ToLower().Contains(text))
                    {
                        IsSearchResult = true;
                        break;
                    }
                }
            }
        }

        #region ICardView Members

        public System.Globalization.CultureInfo Culture
        {
            get { return wrapCardView.Culture; }
        }

        public Card Card
        {
            get { return wrapCardView.Card; }
        }

        public int Weighting
        {
            get { return wrapCardView.Weighting; }
        }

        public int? Mistakes
        {
            get { return wrapCardView.Mistakes; }
        }

        #endregion
    }
}
