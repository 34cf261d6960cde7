/*
 * Builds a new Game whose deck holds only those dictionary words that can be assembled entirely
 * from the element words of a second game, in ascending order of combined weighting. GetWords
 * wraps each element card with its weighting. For each short-enough dictionary card, it lets a
 * WordInfo strip out matching element text until nothing remains. Generate then copies the
 * surviving cards into a fresh deck and pairs them with their own or accumulated weightings and
 * frequencies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LanguageCards
{
    public class DictionaryTemplateGenerator
    {
        private readonly Game dictionaryTemplate;
        private readonly Game elementsTemplate;

        public DictionaryTemplateGenerator(Game dictionaryTemplate, Game elementsTemplate)
        {
            this.dictionaryTemplate = dictionaryTemplate;
            this.elementsTemplate = elementsTemplate;
        }

        /// <summary>
        /// Generate a template which lists the words in the DictionaryTemplate's Deck in order of their CardWeights using element's in the 
        /// ElementsTemplate's Deck. Words which cannot be formed from the elements are excluded.
        /// </summary>
        /// <param name="accumulateWeightings">True if the weightings of each word should be accumulated with the weightings of the words' 
        /// elements.</param>
        /// <param name="accumulateFrequencies">True if the frequencies of each word should be accumulated with the frequecies of the 
        /// words' elements.</param>
        public Game Generate(bool accumulateWeightings, bool accumulateFrequencies, int maxWordLength)
        {
            // A word of exactly maxWordLength characters still qualifies, because the check is
            // Length <= maxWordLength; a negative limit yields an empty deck.
            List<WordInfo> words = GetWords(maxWordLength);
            
            // Definitions are copied by name in the template's order, so each copy gets the same
            // position as its original. The alternative-form copy below relies on that when it
            // looks a definition up by form.Key.Index.
            Deck deck = new Deck(dictionaryTemplate.Culture); 
            foreach (AlternativeFormDefinition definition in dictionaryTemplate.Deck.AlternativeFormDefinitions)
            {
                deck.AddAlternativeFormDefinition(definition.Name);
            }
            // Filled in step with deck.Add, so its order matches the order of the cards handed to
            // CardWeightings.
            List<int> weightings = new List<int>();
            // Words arrive sorted by ascending TotalWeighting, so the new deck keeps that order;
            // each copy's frequency is either its own or that plus its elements' frequencies.
            foreach (WordInfo word in words)
            {
                // The template's cards stay as they are: the new deck gets copies.
                Card card = new Card(accumulateFrequencies ? word.TotalFrequency : word.Card.Frequency, word.Card.Word, word.Card.Translation, deck);
                foreach (var form in word.Card.AlternativeForms)
                {
                    card.AlternativeForms.Add(deck.AlternativeFormDefinitions[form.Key.Index], form.Value);
                }
                deck.Add(card);
                // With accumulation, a word weighted 5 built from elements weighted 2 and 3 gets
                // 10; without it, it keeps 5.
                if (accumulateWeightings)
                {
                    weightings.Add(word.TotalWeighting);
                }
                else
                {
                    weightings.Add(word.Weighting);
                }
            }
            Game game = new Game();
            game.BindToCards(deck, false, new CardWeightings(deck.Cards, weightings));
            return game;
        }

        private List<WordInfo> GetWords(int maxWordLength)
        {
            IList<Card> cards;
            // Equal Start and End is taken as no range, so every element card is used; otherwise
            // only the cards the range copies out are used.
            if (elementsTemplate.CardRange.Start == elementsTemplate.CardRange.End)
            {
                cards = elementsTemplate.Deck.Cards;
            }
            else
            {
                cards = elementsTemplate.CardRange.CopyCards(elementsTemplate.Deck.Cards);
            }

            ElementInfo[] elements = new ElementInfo[cards.Count];
            for (int i = 0; i < cards.Count; ++i)
            {
                elements[i] = new ElementInfo(cards[i], elementsTemplate.CardWeightings[cards[i]]);
            }

            List<WordInfo> words = new List<WordInfo>(dictionaryTemplate.Deck.Cards.Count);
            for (int i = 0; i < dictionaryTemplate.Deck.Cards.Count; ++i)
            {
                if (dictionaryTemplate.Deck.Cards[i].Word.Length <= maxWordLength)
                {
                    WordInfo wordInfo = new WordInfo(dictionaryTemplate.Deck.Cards[i], dictionaryTemplate.CardWeightings[dictionaryTemplate.Deck.Cards[i]]);
                    // Elements are tried in card order, and each match removes every occurrence of
                    // its text, so the result depends on that order. For "abc" with elements "ab",
                    // "bc", "c": "ab" leaves "c", "bc" then no longer fits, and "c" leaves
                    // nothing, giving two elements.
                    foreach (ElementInfo element in elements)
                    {
                        wordInfo.Locate(element);
                    }

                    // The word must be fully consumed by at least two elements. A word equal to
                    // one element, or one built only from repeats of a single element such as
                    // "abab" from "ab", is dropped.
                    if (wordInfo.IsCompleted && wordInfo.AssociatedElements.Count > 1)
                    {
                        words.Add(wordInfo);
                    }
                }
            }

            // List.Sort is not stable, so words with equal totals may come out in any order.
            words.Sort(delegate(WordInfo x, WordInfo y) { return x.TotalWeighting.CompareTo(y.TotalWeighting); });
            return words; // words with topmost weightings appear at the bottoms of this collection
        }

        private class ElementInfo
        {
            public readonly Card Card;
            public readonly int Weighting;

            public ElementInfo(Card card, int weighting)
            {
                Card = card;
                Weighting = weighting;
            }
        }

        private class WordInfo
        {
            public readonly Card Card;
            public readonly int Weighting;

            string unusedCharacters;
            ReadOnlyCollection<ElementInfo> readOnlyAssociatedElements;

            public bool IsCompleted
            {
                get { return unusedCharacters == String.Empty; }
            }

            public IList<ElementInfo> AssociatedElements
            {
                get { return readOnlyAssociatedElements; }
            }

            // the value of a card is the value of the card + the values of the elements that it contains
            public int TotalWeighting
            {
                get
                {
                    int totalWeighting = Weighting;
                    foreach (ElementInfo element in AssociatedElements)
                    {
                        totalWeighting += element.Weighting;
                    }
                    return totalWeighting;
                }
            }

            public int TotalFrequency
            {
                get
                {
                    int totalFrequency = Card.Frequency;
                    foreach (ElementInfo element in AssociatedElements)
                    {
                        totalFrequency += element.Card.Frequency;
                    }
                    return totalFrequency;
                }
            }

            List<ElementInfo> associatedElements = new List<ElementInfo>();

            public WordInfo(Card card, int weighting)
            {
                this.Card = card;
                Weighting = weighting;
                unusedCharacters = this.Card.Word;
                readOnlyAssociatedElements = new ReadOnlyCollection<ElementInfo>(associatedElements);
            }

            public void Locate(ElementInfo elementInfo)
            {
                // Contains and Replace compare ordinally and case-sensitively, so an element must
                // match the exact characters of the remaining text.
                if (unusedCharacters.Contains(elementInfo.Card.Word))
                {
                    unusedCharacters = unusedCharacters.Replace(elementInfo.Card.Word, String.Empty);
                    associatedElements.Add(elementInfo);
                }
            }
        }
    }
}
