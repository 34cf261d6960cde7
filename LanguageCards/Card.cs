/*
 * Holds one flash card (a foreign word, its translation, a frequency rank and its alternative
 * forms) and reads and writes it as XML through IXmlSerializable. Equality and hashing look only
 * at the word, so two cards with the same word count as equal whatever their translations.
 * Alternative forms are written by their definition's Index and read back by position in the
 * owning deck's definition list, so the deck must be set before reading and its definition order
 * must match between writing and reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.Windows.Markup;
using IxdaLix;

namespace LanguageCards
{
    /// <summary>
    /// Represents a term/title and its translation.
    /// </summary>
    public class Card: IXmlSerializable, IEquatable<Card>
    {
        #region Fields

        private static readonly Regex AltFormRegex = new Regex(@"(?<Name>\w+)\:(?<Forms>[\w,]+)", RegexOptions.Compiled);

        private int frequency;
        private string word;
        private string translation;
        private AlternativeFormDictionary alternativeForms;

        /// <summary>
        /// Scratch map from definition index to form text, used while reading and writing XML;
        /// because of its int keys, a repeated DefIdx makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<int, string> alternativeFormsByID = new Dictionary<int, string>();

        #endregion Fields
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Card class.
        /// </summary>
        public Card() : base()
        {
            // The dictionary holds a reference to this card, not to a deck, so it registers
            // definitions with whatever deck the card has later, set by the other constructor or
            // the Deck property.
            this.alternativeForms = new AlternativeFormDictionary(this);
        }

        /// <summary>
        /// Initializes a new instance of the Card class.
        /// </summary>
        /// <param name="frequency">The index in the ordered list of card. 0 = greatest importance.</param>
        /// <param name="word">The word, in the foreign language.</param>
        /// <param name="translation">The word, in the home language.</param>
        public Card(int frequency, string word, string translation, Deck deck)
            : this()
        {
            this.Frequency = frequency;
            this.Word = word;
            this.Translation = translation;
            this.Deck = deck;
        }

        #endregion Constructors
        #region Properties

        /// <summary>
        /// Gets or sets the word's Frequency. This is its relative place in the importance of words in the language, from 
        /// most important (low Frequency) to least important  (high Frequency).
        /// </summary>
        /// <value>The Frequency</value>
        public int Frequency
        {
            get { return this.frequency; }
            set { this.frequency = value; }
        }

        /// <summary>
        /// Gets or sets the word or term (in the foreign language).
        /// </summary>
        /// <value>The word.</value>
        public string Word
        {
            get
            {
                return this.word;
            }
            // Word has no public setter; outside subclasses it is set only by the constructor or
            // ReadXml, which matters because equality and the hash code depend on it.
            protected set
            {
                this.word = value;
            }
        }

        /// <summary>
        /// Gets or sets the translation or definition.
        /// </summary>
        /// <value>The translation.</value>
        public string Translation 
        {
            get
            {
                return this.translation;
            }
            set
            {
                // Whitespace is trimmed, so "  cat " is stored as "cat"; null stays null rather
                // than becoming an empty string.
                if (value != null)
                {
                    this.translation = value.Trim();
                }
                else
                {
                    this.translation = null;
                }
            }
        }

        /// <summary>
        /// Gets the alternative forms dictionary. This can be modified.
        /// </summary>
        /// <value>The alternative forms.</value>
        public AlternativeFormDictionary AlternativeForms
        {
            get
            {
                return this.alternativeForms;
            }
        }

        /// <summary>
        /// Gets or sets the deck that contains this card. This can be null.
        /// </summary>
        /// <value>The deck.</value>
        public Deck Deck { get; set; }

        #endregion Properties
        #region Methods

        /// <summary>
        /// Determines if the cards' decks are the same culture, based on deck.Culture == deck.Culture;
        /// </summary>
        /// <param name="card1">The card1.</param>
        /// <param name="card2">The card2.</param>
        /// <returns></returns>
        /// <remarks>
        /// Card culture is based on the deck's culture. Since the deck's culture is nullable, so is the card's.
        /// </remarks>
        public static bool HaveSameCulture(Card card1, Card card2)
        {
            // Without both cards and both decks there is no culture to compare, so the result is
            // false.
            if (card1 == null || card2 == null || card1.Deck == null || card2.Deck == null)
            {
                return false;
            }

            // This first test also returns true when both cultures are null.
            if (card1.Deck.Culture == card2.Deck.Culture)
            {
                return true;
            }

            return (card1.Deck.Culture != null && card2.Deck.Culture != null && card1.Deck.Culture.Equals(card2.Deck.Culture));
        }

        public override string ToString()
        {
            return string.Format("Frequency: {0}; Word: {1}", this.Frequency, this.Word);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is Card))
            {
                return false;
            }

            var card = obj as Card;
            return card.Word == this.Word;
        }

        public override int GetHashCode()
        {
            return this.Word.GetHashCode();
        }

        #region IEquatable<Card> Members

        public bool Equals(Card other)
        {
            if (other == null)
            {
                return false;
            }

            return (this.Word == other.Word);
        }

        #endregion

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the object from xml.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void ReadXml(XmlReader reader)
        {
            // Expects the elements in the order WriteXml produces: optional Freq, then Word, any
            // AltForm elements, then Trans; ReadElementString throws if a required element is out
            // of place.
            reader.ReadStartElement(); //<Card>

            // Freq is optional because WriteXml omits a zero frequency; when it is absent the
            // current value stays, which is 0 for a newly constructed card.
            if (reader.Name == "Freq")
            {
                this.Frequency = Convert.ToInt32(reader.ReadElementString("Freq"));
            }
            this.Word = reader.ReadElementString("Word");

            // Both collections are cleared so that reading into a reused card does not mix in
            // forms from earlier data.
            this.alternativeFormsByID.Clear();
            this.AlternativeForms.Clear();

            while (reader.Name == "AltForm")
            {
                // DefIdx is taken from the attribute, then MoveToContent returns the reader to
                // the element so its text can be read, which also advances to the next
                // sibling.
                reader.MoveToAttribute("DefIdx");
                int index = int.Parse(reader.Value);
                reader.MoveToContent();
                string form = reader.ReadElementContentAsString();
                this.alternativeFormsByID.Add(index, form);
            }

            // The forms are always read past, but kept only when a deck is present, because each
            // DefIdx is resolved against the deck's definition list.
            if (this.Deck != null)
            {
                foreach (var kvp in this.alternativeFormsByID)
                {
                    // Each stored index is turned back into a definition by position; for example,
                    // DefIdx 2 selects the third definition in the deck's list, and an index past
                    // the end throws.
                    this.AlternativeForms.Add(this.Deck.AlternativeFormDefinitions.ElementAt(kvp.Key), kvp.Value);
                }
            }

            this.Translation = reader.ReadElementString("Trans");

            reader.ReadEndElement(); //</Card>
        }

        /// <summary>
        /// Writes the object into xml.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void WriteXml(XmlWriter writer)
        {
            if (this.Frequency != 0)
            {
                writer.WriteElementString("Freq", this.Frequency.ToString());
            }
            writer.WriteElementString("Word", this.Word);
            
            if (this.AlternativeForms.Count > 0 && this.Deck != null)
            {
                // Forms are re-keyed by each definition's Index so that ReadXml can map them back
                // by position.
                this.alternativeFormsByID.Clear();
                foreach (var kvp in this.AlternativeForms)
                {
                    alternativeFormsByID.Add(kvp.Key.Index, kvp.Value);
                }

                foreach (var kvp in this.alternativeFormsByID)
                {
                    // Null or empty forms are skipped, so they do not survive a round trip.
                    if (!string.IsNullOrEmpty(kvp.Value))
                    {
                        writer.WriteStartElement("AltForm");
                        writer.WriteAttributeString("DefIdx", kvp.Key.ToString());
                        writer.WriteValue(kvp.Value);
                        writer.WriteEndElement();
                    }
                }
            }

            writer.WriteElementString("Trans", this.Translation);
        }

        #endregion

        #endregion Methods
    }
}
