/*
 * Keeps a card's alternative forms keyed by definition, and before adding or setting an entry it
 * registers the definition in the card's deck if the deck lacks it. The deck is read from the card
 * on every call, so a deck assigned after construction is used; while the card has no deck,
 * nothing is registered. Card serialization writes each definition's Index and reads forms back by
 * position in the deck's list, which is why the deck needs to know every key in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanguageCards
{
    /// <summary>
    /// Stores the alternative forms of a Card.
    /// </summary>
    /// <remarks>
    /// It works like a regular Dictionary, except that it also adds the Key to the Card's Deck when Added. This
    /// ensures that the Key will be available later. We need it for other operations (serialization, etc...).
    /// </remarks>
    public class AlternativeFormDictionary : Dictionary<AlternativeFormDefinition, string>
    {
        public AlternativeFormDictionary(Card card)
            : base()
        {
            if (card == null)
            {
                throw new ArgumentNullException("card");
            }

            this.Card = card;
        }

        /// <summary>
        /// Gets the Card this Dictionary belongs to.
        /// </summary>
        public Card Card { get; private set; }

        /// <summary>
        /// Adds the specified key and value to the dictionary.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <param name="value">The value.</param>
        public new void Add(AlternativeFormDefinition definition, string value)
        {
            // Add and the indexer hide the base members rather than override them, so calls made
            // through a Dictionary or IDictionary reference skip this registration.
            if (this.Card.Deck != null && !this.Card.Deck.AlternativeFormDefinitions.Contains(definition))
            {
                this.Card.Deck.AddAlternativeFormDefinition(definition.Name);
            }

            base.Add(definition, value);
        }

        /// <summary>
        /// Gets or sets the value associated with the specified key.
        /// </summary>
        /// <returns>
        /// The value of the key/value pair at the specified index.
        /// </returns>
        /// <param name="definition">The definition of the value to get or set.</param>
        /// <exception cref="T:System.ArgumentNullException">key is null.</exception>
        /// <exception cref="T:System.Collections.Generic.KeyNotFoundException">The property is retrieved and key does not exist in the collection.</exception>
        public new string this[AlternativeFormDefinition definition]
        {
            get
            {
                return base[definition];
            }
            set
            {
                // Same registration as Add, so assigning a value under a new key also records its
                // definition in the deck.
                if (this.Card.Deck != null && !this.Card.Deck.AlternativeFormDefinitions.Contains(definition))
                {
                    this.Card.Deck.AddAlternativeFormDefinition(definition.Name);
                }

                base[definition] = value;
            }
        }
    }
}
