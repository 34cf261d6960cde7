using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace LanguageCards
{
    /// <summary>
    /// Picks the cards of a game to ask, keeps the scores of each card per level and counts turns and mistakes.
    /// </summary>
    /// <remarks>
    /// A new selector is set up (Initialize) when it is first bound to cards, and again only when it is bound to other
    /// cards, as Game.WrapDeck does when it binds to the deck and then to the card range. A selector read from a game
    /// file keeps its state when it is bound.
    /// </remarks>
    public abstract class CardSelector : IXmlSerializable
    {
        #region Fields

        private readonly Random random = new Random();
        private List<int[]> allScores = new List<int[]>();
        private bool isSetUp;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the cards the selector picks from.
        /// </summary>
        public IList<Card> AllCards { get; private set; }

        /// <summary>
        /// Gets the number of mistakes made on each card.
        /// </summary>
        public CardWeightings Mistakes { get; private set; }

        /// <summary>
        /// Gets the number of answers given.
        /// </summary>
        public int TotalTurns { get; private set; }

        /// <summary>
        /// Gets or sets whether learned cards leave the game instead of going back to the other cards.
        /// </summary>
        public bool DiscardCards { get; set; }

        /// <summary>
        /// Gets the scores of each card (one per level), in the order of AllCards.
        /// </summary>
        protected IList<int[]> AllScores
        {
            get { return this.allScores; }
        }

        /// <summary>
        /// Gets whether the game is over.
        /// </summary>
        public abstract bool IsFinished { get; }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a card was answered correctly.
        /// </summary>
        public event EventHandler<CardSelectorEventArgs> Promotion;

        /// <summary>
        /// Occurs when a card was answered wrongly.
        /// </summary>
        public event EventHandler<CardSelectorEventArgs> Demotion;

        #endregion

        protected CardSelector()
        {
            this.Mistakes = new CardWeightings();
        }

        #region Methods

        /// <summary>
        /// Sets up the selector for the cards in AllCards.
        /// </summary>
        public abstract void Initialize();

        public virtual void BindToCards(IList<Card> cards, CardWeightings weightings)
        {
            bool cardsChanged = this.AllCards != null && !this.AllCards.SequenceEqual(cards);
            this.AllCards = cards;

            if (!this.isSetUp || cardsChanged)
            {
                this.Mistakes = new CardWeightings(cards);
                this.TotalTurns = 0;
                this.isSetUp = true;
                this.Initialize();
            }
            else
            {
                this.Mistakes.BindToCards(cards);
            }
        }

        /// <summary>
        /// Records a correct answer.
        /// </summary>
        public virtual void Promote(Card card)
        {
            this.IncrementTotalTurns();
        }

        /// <summary>
        /// Records a wrong answer.
        /// </summary>
        public virtual void Demote(Card card)
        {
            this.IncrementTotalTurns();
            this.Mistakes[card]++;
        }

        /// <summary>
        /// Gets the next card to ask and adds the other cards to offer to the choices; null when the game is over.
        /// </summary>
        public abstract Card GetNext(ICollection<Card> choices);

        /// <summary>
        /// Gets two lines that describe the score of the card.
        /// </summary>
        public abstract string[] GetScore(Card card);

        public abstract int GetCardsSeen();

        protected void IncrementTotalTurns()
        {
            this.TotalTurns++;
        }

        protected void InitializeScores(int levels)
        {
            this.allScores = new List<int[]>(this.AllCards.Count);
            for (int i = 0; i < this.AllCards.Count; i++)
            {
                this.allScores.Add(new int[levels]);
            }
        }

        protected int IncrementScore(Card card, int level)
        {
            return this.IncrementScore(card, level, 1);
        }

        /// <summary>
        /// Adds the amount to the score of the card and returns the new score.
        /// </summary>
        protected int IncrementScore(Card card, int level, int amount)
        {
            int[] scores = this.allScores[this.AllCards.IndexOf(card)];
            scores[level] += amount;
            return scores[level];
        }

        protected void SetScore(Card card, int level, int score)
        {
            this.allScores[this.AllCards.IndexOf(card)][level] = score;
        }

        protected int GetScore(Card card, int level)
        {
            return this.allScores[this.AllCards.IndexOf(card)][level];
        }

        protected Card RandomCard(IList<Card> cards)
        {
            return cards[this.random.Next(cards.Count)];
        }

        /// <summary>
        /// The game is over when every card has been seen.
        /// </summary>
        protected bool IsEndCondition()
        {
            return this.GetCardsSeen() >= this.AllCards.Count;
        }

        protected void OnPromotion(Card card, bool moved)
        {
            if (this.Promotion != null)
            {
                this.Promotion(this, new CardSelectorEventArgs(card, moved));
            }
        }

        protected void OnDemotion(Card card, bool moved)
        {
            if (this.Demotion != null)
            {
                this.Demotion(this, new CardSelectorEventArgs(card, moved));
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Reads a selector written by Game.WriteXml: an element named by the selector's type.
        /// </summary>
        public static CardSelector Read(XmlReader reader)
        {
            reader.MoveToContent();
            Type type = typeof(CardSelector).Assembly.GetType(typeof(CardSelector).Namespace + "." + reader.LocalName);
            if (type == null || type.IsAbstract || !typeof(CardSelector).IsAssignableFrom(type))
            {
                throw new FileFormatException("Unknown card selector: " + reader.LocalName);
            }

            var cardSelector = (CardSelector)Activator.CreateInstance(type);
            cardSelector.ReadXml(reader);
            return cardSelector;
        }

        #endregion

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            reader.ReadStartElement();
            this.ReadMembers(reader);
            reader.ReadEndElement();
            this.isSetUp = true;
        }

        public void WriteXml(XmlWriter writer)
        {
            this.WriteMembers(writer);
        }

        protected virtual void ReadMembers(XmlReader reader)
        {
            this.TotalTurns = reader.ReadElementContentAsInt("TotalTurns", String.Empty);
            this.DiscardCards = reader.ReadElementContentAsBoolean("DiscardCards", String.Empty);

            // Each card's scores are written as "0,1" and the cards are separated by ";".
            this.allScores = new List<int[]>();
            string scores = reader.ReadElementContentAsString("Scores", String.Empty);
            if (scores != String.Empty)
            {
                foreach (string cardScores in scores.Split(';'))
                {
                    this.allScores.Add(cardScores.Split(',').Select(score => int.Parse(score)).ToArray());
                }
            }

            this.Mistakes = (CardWeightings)new XmlSerializer(typeof(CardWeightings)).Deserialize(reader);
        }

        protected virtual void WriteMembers(XmlWriter writer)
        {
            writer.WriteStartElement("TotalTurns");
            writer.WriteValue(this.TotalTurns);
            writer.WriteEndElement();

            writer.WriteStartElement("DiscardCards");
            writer.WriteValue(this.DiscardCards);
            writer.WriteEndElement();

            writer.WriteElementString("Scores", String.Join(";", this.allScores.Select(cardScores => String.Join(",", cardScores))));

            new XmlSerializer(typeof(CardWeightings)).Serialize(writer, this.Mistakes);
        }

        #endregion
    }

    /// <summary>
    /// Tells which card a selector promoted or demoted and whether it moved it to another set of cards.
    /// </summary>
    public class CardSelectorEventArgs : EventArgs
    {
        public CardSelectorEventArgs(Card card, bool moved)
        {
            this.Card = card;
            this.Moved = moved;
        }

        public Card Card { get; private set; }

        public bool Moved { get; private set; }
    }
}
