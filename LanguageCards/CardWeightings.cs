/*
 * Keeps one number per card in a list in card order, with a dictionary from each card to its slot
 * that BindToCards rebuilds. Numbers read from XML stay unbound until BindToCards is called with
 * the same number of cards. Written XML is the numbers joined by commas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace LanguageCards
{
    /// <summary>
    /// Holds a number for each card of a list, such as its weighting or its mistakes.
    /// </summary>
    public class CardWeightings : IXmlSerializable
    {
        private readonly List<int> weightings = new List<int>();
        private Dictionary<Card, int> cardIndices = new Dictionary<Card, int>();

        public CardWeightings()
        {
        }

        public CardWeightings(IList<Card> cards)
            : this(cards, new int[cards.Count])
        {
        }

        public CardWeightings(IList<Card> cards, IList<int> weightings)
        {
            // The numbers are stored before binding so that BindToCards checks their count against
            // the cards.
            this.weightings.AddRange(weightings);
            this.BindToCards(cards);
        }

        /// <summary>
        /// Gets or sets the number of a card; a card that is not in the list has 0.
        /// </summary>
        public int this[Card card]
        {
            get
            {
                int index;
                return this.cardIndices.TryGetValue(card, out index) ? this.weightings[index] : 0;
            }
            set
            {
                // Setting a card that is not bound throws KeyNotFoundException from the
                // dictionary, unlike the getter, which returns 0.
                this.weightings[this.cardIndices[card]] = value;
            }
        }

        /// <summary>
        /// Binds the numbers to the cards, in order; numbers that were never set are 0.
        /// </summary>
        public void BindToCards(IList<Card> cards)
        {
            // An empty list, whether fresh or read from empty XML, is padded with zeros. Otherwise
            // the counts must match: "2,0,1" binds three cards to 2, 0 and 1 but throws with four
            // cards.
            if (this.weightings.Count == 0)
            {
                this.weightings.AddRange(new int[cards.Count]);
            }
            if (this.weightings.Count != cards.Count)
            {
                throw new ArgumentException("The number of weightings does not match the number of cards.");
            }

            this.cardIndices = new Dictionary<Card, int>(cards.Count);
            for (int i = 0; i < cards.Count; i++)
            {
                // A card listed twice maps to its last position.
                this.cardIndices[cards[i]] = i;
            }
        }

        public IList<int> GetWeightings(IEnumerable<Card> cards)
        {
            return cards.Select(card => this[card]).ToList();
        }

        public IList<int> GetAllWeightings()
        {
            return this.weightings.AsReadOnly();
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            string weightings = reader.ReadElementContentAsString();
            // Clearing leaves the old card dictionary in place until BindToCards runs again. An
            // entry that is not a number makes int.Parse throw.
            this.weightings.Clear();
            if (weightings != String.Empty)
            {
                this.weightings.AddRange(weightings.Split(',').Select(weighting => int.Parse(weighting)));
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteString(String.Join(",", this.weightings));
        }

        #endregion
    }
}
