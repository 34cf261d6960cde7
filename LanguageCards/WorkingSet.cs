/*
 * Runs a drill over a bound list of cards by keeping a small working set in play and rotating
 * cards through it by score. Initialize moves every card into OtherCards and then draws
 * WorkingSetSize of them at random into WorkingCards and ChoiceCards. GetNext quizzes a random
 * working card and offers the other choice cards as alternatives. Promote raises a card's score
 * and, at MaxScore, swaps it for a fresh random card from OtherCards, while Demote lowers the
 * score down to MinScore. Initialize reads AllCards, so the card list has to be in place before it
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Collections;
using System.Xml.Schema;
using System.Xml;
using IxdaLix.General;

namespace LanguageCards
{
    public class WorkingSet : CardSelector
    {
        #region Fields

        /// <summary>
        /// The default working set size.
        /// </summary>
        public const int DefaultWorkingSetSize = 10;

        /// <summary>
        /// The maximum score for a card.
        /// </summary>
        public const int MaxScore = 3;

        /// <summary>
        /// The minimum score for a card.
        /// </summary>
        public const int MinScore = -1;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the working set size.
        /// </summary>
        /// <value>The working set size.</value>
        public int WorkingSetSize { get; private set; }

        /// <summary>
        /// Each of these getters re-points its list at the current AllCards before returning it.
        /// This way, lists assigned through setters or deserialized into the backing fields resolve
        /// against the bound cards on first access.
        /// </summary>
        protected ReferenceList<Card> WorkingCards
        {
            get
            {
                this.workingCards.ReferencedList = this.AllCards;
                return this.workingCards;
            }
            set { this.workingCards = value; }
        }

        protected ReferenceList<Card> OtherCards
        {
            get
            {
                this.otherCards.ReferencedList = this.AllCards;
                return this.otherCards;
            }
            set { this.otherCards = value; }
        }

        protected ReferenceList<Card> ChoiceCards
        {
            get
            {
                this.choiceCards.ReferencedList = this.AllCards;
                return this.choiceCards;
            }
            set { this.choiceCards = value; }
        }

        protected ReferenceList<Card> SeenCards
        {
            get
            {
                this.seenCards.ReferencedList = this.AllCards;
                return this.seenCards;
            }
            set { this.seenCards = value; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkingSet"/> class with the default working set size.
        /// </summary>
        public WorkingSet()
            : this(DefaultWorkingSetSize) { }

        /// <summary>
        /// The backing fields start empty. ReadMembers replaces them directly without going through
        /// the property getters.
        /// </summary>
        private ReferenceList<Card> workingCards = new ReferenceList<Card>();
        private ReferenceList<Card> otherCards = new ReferenceList<Card>();
        private ReferenceList<Card> choiceCards = new ReferenceList<Card>();
        private ReferenceList<Card> seenCards = new ReferenceList<Card>();

        private readonly Random random = new Random();
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkingSet"/> class with the specified working set size.
        /// </summary>
        /// <param name="workingSetSize">Size of the working set.</param>
        public WorkingSet(int workingSetSize)
        {
            // Sizes of 4 or less are rejected, so the smallest working set is 5 cards.
            if (workingSetSize <= 4)
            {
                throw new ArgumentOutOfRangeException("workingSetSize");
            }

            this.WorkingSetSize = workingSetSize;
        }

        public override void Initialize()
        {
            // Sets up one score slot per card. Slot 0 is the only slot this class reads or writes.
            this.InitializeScores(1);

            for (int i = 0; i < this.AllCards.Count; i++)
            {
                this.OtherCards.Dereferenced.Add(this.AllCards[i]);
            }

            // Each draw removes the card from OtherCards, so no card enters the working set twice.
            for (int i = 0; i < this.WorkingSetSize; i++)
            {
                Card card = this.RandomCard(this.OtherCards.Dereferenced);
                this.WorkingCards.Dereferenced.Add(card);
                this.ChoiceCards.Dereferenced.Add(card);
                this.OtherCards.Dereferenced.Remove(card);
            }
        }

        public override void BindToCards(IList<Card> cards, CardWeightings weightings)
        {
            // At least WorkingSetSize + 1 cards are required, for example 11 for the default size
            // of 10, so a card is left in OtherCards to swap in after filling.
            if (cards.Count <= this.WorkingSetSize)
            {
                throw new ArgumentException("You need to select more cards to play a game.");
            }

            base.BindToCards(cards, weightings);
        }

        public override void Promote(Card card)
        {
            base.Promote(card);

            // IncrementScore returns the new value, which is compared exactly with MaxScore.
            // Starting from 0, three correct answers reach 3, and each miss through Demote in
            // between adds one more answer needed.
            int score = this.IncrementScore(card, 0);
            if (score == MaxScore)
            {
                // When discarding and nothing is left to draw, the mastered card leaves
                // WorkingCards but stays in ChoiceCards, so it can still appear as a wrong choice.
                // Once WorkingCards is empty, IsFinished becomes true.
                if (this.DiscardCards && this.OtherCards.Count == 0)
                {
                    this.WorkingCards.Dereferenced.Remove(card);
                }
                else
                {
                    this.ReplaceCard(card);
                }

                this.OnPromotion(card, true);
                return;
            }
            this.OnPromotion(card, false);
        }

        private void ReplaceCard(Card card)
        {
            this.WorkingCards.Dereferenced.Remove(card);
            this.ChoiceCards.Dereferenced.Remove(card);

            // Without discarding, the mastered card goes back into the pool before the draw, so it
            // may be picked again straight away.
            if (!this.DiscardCards)
            {
                this.OtherCards.Dereferenced.Add(card);
            }

            Card newCard = this.RandomCard(this.OtherCards.Dereferenced);
            this.OtherCards.Dereferenced.Remove(newCard);

            this.WorkingCards.Dereferenced.Add(newCard);
            this.ChoiceCards.Dereferenced.Add(newCard);
            // The newcomer's slot 0 is reset to 0, whatever score it kept from an earlier turn in
            // the set.
            this.SetScore(newCard, 0, 0);
        }

        public override void Demote(Card card)
        {
            base.Demote(card);

            // Scores never drop below MinScore: a card at -1 stays at -1 after another miss.
            // OnDemotion is always raised with false.
            if (this.GetScore(card, 0) > MinScore)
            {
                this.IncrementScore(card, 0, -1);
            }
            this.OnDemotion(card, false);
        }

        public override Card GetNext(ICollection<Card> choices)
        {
            if (!this.IsFinished)
            {
                Card correctCard;
                // The answer is drawn uniformly from WorkingCards. The caller's choices collection
                // is only added to, so whatever it already held stays in it.
                correctCard = this.WorkingCards.Dereferenced[random.Next(this.WorkingCards.Count)];

                // Every choice card except the answer is offered, so the number of alternatives
                // follows the size of ChoiceCards.
                foreach (Card card in this.ChoiceCards.Dereferenced)
                {
                    if (card != correctCard)
                        choices.Add(card);
                }

                // SeenCards records each card once, which gives the distinct count reported by
                // GetScore and GetCardsSeen.
                if (!this.SeenCards.Dereferenced.Contains(correctCard))
                {
                    this.SeenCards.Dereferenced.Add(correctCard);
                }

                return correctCard;
            }
            // A finished set returns null instead of a card.
            return null;
        }

        public override string[] GetScore(Card card)
        {
            // Produces two display lines, for example "Card score: 2" and "Cards seen: 7 / 40".
            string cardScore = String.Format("Card score: {0}", this.GetScore(card, 0));
            string cardsSeen = String.Format("Cards seen: {0} / {1}", SeenCards.Count, this.AllCards.Count);
            return new string[] { cardScore, cardsSeen };
        }

        public override int GetCardsSeen()
        {
            return SeenCards.Count;
        }

        public override string ToString()
        {
            return "Single working set";
        }

        public override bool IsFinished
        {
            get
            {
                // The set is finished when the working set has run dry or when the base class's
                // end condition holds.
                return this.WorkingCards.Count == 0 || IsEndCondition();
            }
        }

        /// <summary>
        /// Elements must be read in the order WriteMembers writes them: WorkingSetSize, then
        /// WorkingCards, OtherCards, ChoiceCards and SeenCards, with each list wrapped in its own
        /// named element.
        /// </summary>
        protected override void ReadMembers(XmlReader reader)
        {
            base.ReadMembers(reader);

            this.WorkingSetSize = reader.ReadElementContentAsInt("WorkingSetSize", String.Empty);
            XmlSerializer referenceListSerializer = new XmlSerializer(typeof(ReferenceList<Card>));

            reader.ReadStartElement("WorkingCards");
            this.workingCards = (ReferenceList<Card>)referenceListSerializer.Deserialize(reader);
            reader.ReadEndElement();  //cards end tag

            reader.ReadStartElement("OtherCards");
            this.otherCards = (ReferenceList<Card>)referenceListSerializer.Deserialize(reader);
            reader.ReadEndElement();  //cards end tag

            reader.ReadStartElement("ChoiceCards");
            this.choiceCards = (ReferenceList<Card>)referenceListSerializer.Deserialize(reader);
            reader.ReadEndElement();  //cards end tag

            reader.ReadStartElement("SeenCards");
            this.seenCards = (ReferenceList<Card>)referenceListSerializer.Deserialize(reader);
            reader.ReadEndElement();  //cards end tag
        }

        protected override void WriteMembers(XmlWriter writer)
        {
            base.WriteMembers(writer);

            writer.WriteStartElement("WorkingSetSize");
            writer.WriteValue(WorkingSetSize);
            writer.WriteEndElement();

            XmlSerializer referenceListSerializer = new XmlSerializer(typeof(ReferenceList<Card>));

            writer.WriteStartElement("WorkingCards");
            // Serializing through the properties re-points each list at AllCards before it is
            // written.
            referenceListSerializer.Serialize(writer, this.WorkingCards);
            writer.WriteEndElement();

            writer.WriteStartElement("OtherCards");
            referenceListSerializer.Serialize(writer, this.OtherCards);
            writer.WriteEndElement();

            writer.WriteStartElement("ChoiceCards");
            referenceListSerializer.Serialize(writer, this.ChoiceCards);
            writer.WriteEndElement();

            writer.WriteStartElement("SeenCards");
            referenceListSerializer.Serialize(writer, this.SeenCards);
            writer.WriteEndElement();
        }
    }
}
