using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using IxdaLix.General;

namespace LanguageCards
{
    public class NestedWorkingSet : WorkingSet
    {
        #region Fields

        /// <summary>
        /// The maximum score a card can have in the outer circle.
        /// </summary>
        public const int OuterMaxScore = 3;

        /// <summary>
        /// The default ratio used to generate the outer size.
        /// </summary>
        public const double DefaultOuterSizeRatio = 0.2;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the outer size of the circles.
        /// </summary>
        /// <value>The outer size.</value>
        public int OuterSize { get; private set; }

        #endregion

        #region Accessors

        private ReferenceList<Card> OuterCards
        {
            get
            {
                this.outerCards.ReferencedList = this.AllCards;
                return this.outerCards;
            }
        }

        private ReferenceList<Card> outerCards = new ReferenceList<Card>();

        #endregion

        private readonly Random random = new Random();

        /// <summary>
        /// Initializes a new instance of the <see cref="NestedWorkingSet"/> class with no working set size or outer size specified.
        /// </summary>
        public NestedWorkingSet()
        {
            this.OuterSize = -1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NestedWorkingSet"/> class with the specified inner and outer size.
        /// </summary>
        /// <param name="innerSize">Size of the inner.</param>
        /// <param name="outerSize">Size of the outer.</param>
        public NestedWorkingSet(int innerSize, int outerSize)
            : base(innerSize)
        {
            if (outerSize <= innerSize)
            {
                throw new ArgumentOutOfRangeException("outerSize");
            }
            this.OuterSize = outerSize;
        }

        public override void Initialize()
        {
            // Set smart values for WorkingSetSize and OuterSize if they are not already set.
            if (this.OuterSize == -1)
            {
                this.OuterSize = (int)(DefaultOuterSizeRatio * this.AllCards.Count);
                if (this.OuterSize <= DefaultWorkingSetSize)
                {
                    this.OuterSize = this.AllCards.Count - 1;
                }
            }

            this.WorkingCards = new ReferenceList<Card>();
            this.outerCards = new ReferenceList<Card>();
            this.OtherCards = new ReferenceList<Card>();

            // Build a list of cards that are not in either circle.
            for (int i = 0; i < this.AllCards.Count; i++)
            {
                this.OtherCards.Dereferenced.Add(this.AllCards[i]);
            }

            this.InitializeScores(2);

            // Grab a random set of sayings to be in the outer list.
            for (int i = 0; i < this.OuterSize; i++)
            {
                Card card = this.RandomCard(this.OtherCards.Dereferenced);
                this.OuterCards.Dereferenced.Add(card);
                this.OtherCards.Dereferenced.Remove(card);
            }

            // Randomly grab some to be in the working list.
            for (int i = 0; i < this.WorkingSetSize; i++)
            {
                Card card = outerCards.Dereferenced[random.Next(this.outerCards.Count)];
                while (this.WorkingCards.Dereferenced.Contains(card))
                {
                    card = outerCards.Dereferenced[random.Next(this.outerCards.Count)];
                }
                this.WorkingCards.Dereferenced.Add(card);
                this.ChoiceCards.Dereferenced.Add(card);
            }
        }

        public override void BindToCards(IList<Card> cards, CardWeightings weightings)
        {
            if (cards.Count <= this.OuterSize)
            {
                throw new ArgumentException("You need to select more cards to play a game.");
            }

            base.BindToCards(cards, weightings);
        }

        public override void Promote(Card card)
        {
            this.IncrementTotalTurns();
            int score = IncrementScore(card, 0);
            if (score == MaxScore)
            {
                // Promote the saying to the outer circle.
                if (this.IncrementScore(card, 1) == OuterMaxScore)
                {
                    this.ReplaceOuterCard(card);
                }
                
                // Replace the working saying with another saying from the inner circle.
                this.ReplaceInnerCard(card);
                this.OnPromotion(card, true);
                return;
            }
            this.OnPromotion(card, false);
        }

        /// <summary>
        /// Replaces the inner card.
        /// </summary>
        /// <param name="card">The card.</param>
        private Card ReplaceInnerCard(Card card)
        {
            // Remove card from working cards and select a random outer card to replace it.
            this.WorkingCards.Dereferenced.Remove(card);

            if (!this.DiscardCards || this.OuterCards.Count > this.WorkingCards.Count)
            {
                this.ChoiceCards.Dereferenced.Remove(card);
                Card outerCard = this.OuterCards.Dereferenced[random.Next(this.OuterCards.Count)];
                while (this.WorkingCards.Dereferenced.Contains(outerCard))
                {
                    outerCard = this.OuterCards.Dereferenced[random.Next(this.OuterCards.Count)];
                }

                this.WorkingCards.Dereferenced.Add(outerCard);
                this.ChoiceCards.Dereferenced.Add(outerCard);
                this.SetScore(outerCard, 0, 0);

                return outerCard;
            }

            return null;
        }

        /// <summary>
        /// Replaces the outer card.
        /// </summary>
        /// <param name="card">The card.</param>
        private Card ReplaceOuterCard(Card card)
        {
            this.OuterCards.Dereferenced.Remove(card);
            if (!this.DiscardCards)
            {
                this.OtherCards.Dereferenced.Add(card);
            }

            if (this.OtherCards.Count > 0)
            {
                Card otherCard = RandomCard(this.OtherCards.Dereferenced);
                this.OuterCards.Dereferenced.Add(otherCard);
                this.OtherCards.Dereferenced.Remove(otherCard);
                this.SetScore(otherCard, 1, 0);

                return otherCard;
            }

            return null;
        }

        public override string[] GetScore(Card card)
        {
            int[] scores = this.AllScores[this.AllCards.IndexOf(card)];
            string cardScore = String.Format("Card score: {0} | {1}", scores[0], scores[1]);
            string cardsSeen = String.Format("Cards seen: {0} / {1}", SeenCards.Count, this.AllCards.Count);
            return new string[] { cardScore, cardsSeen };
        }

        public override string ToString()
        {
            return "Nested working set";
        }

        protected override void ReadMembers(XmlReader reader)
        {
            base.ReadMembers(reader);

            this.OuterSize = reader.ReadElementContentAsInt("OuterSize", String.Empty);

            reader.ReadStartElement("OuterCards");
            XmlSerializer referenceListSerializer = new XmlSerializer(typeof(ReferenceList<Card>));
            this.outerCards = (ReferenceList<Card>)referenceListSerializer.Deserialize(reader);
            reader.ReadEndElement();  //cards end tag
        }

        protected override void WriteMembers(XmlWriter writer)
        {
            base.WriteMembers(writer);

            writer.WriteStartElement("OuterSize");
            writer.WriteValue(this.OuterSize);
            writer.WriteEndElement();

            writer.WriteStartElement("OuterCards");
            XmlSerializer referenceListSerializer = new XmlSerializer(typeof(ReferenceList<Card>));
            referenceListSerializer.Serialize(writer, this.outerCards);
            writer.WriteEndElement();
        }
    }
}
