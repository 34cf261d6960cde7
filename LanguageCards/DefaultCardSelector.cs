/*
 * Asks the cards of AllCards in random order, each card at most once, with up to four other cards
 * offered beside it. Initialize sets one score per card and a list of unseen card indices. GetNext
 * draws from that list and removes what it draws, and the game is finished once the cards seen
 * reach the card count. Promote and Demote move the single score up or down by one and raise their
 * events with moved false. Saved state adds the unseen list after the base members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using IxdaLix.General;

namespace LanguageCards
{
    /// <summary>
    /// The selector a deck gets when it is opened as a game: it asks every card once, in random order, so it works
    /// with a deck of any size.
    /// </summary>
    public class DefaultCardSelector : CardSelector
    {
        private const int Choices = 4;
        private ReferenceList<Card> unseenCards = new ReferenceList<Card>();
        private readonly Random random = new Random();

        public override void Initialize()
        {
            // There is only one level, so the score is right answers minus wrong ones: two right
            // and one wrong give 1.
            this.InitializeScores(1);
            this.unseenCards = new ReferenceList<Card>(this.AllCards);
            this.unseenCards.AddAll();
        }

        public override void Promote(Card card)
        {
            base.Promote(card);
            this.IncrementScore(card, 0);
            this.OnPromotion(card, false);
        }

        public override void Demote(Card card)
        {
            base.Demote(card);
            this.IncrementScore(card, 0, -1);
            this.OnDemotion(card, false);
        }

        public override Card GetNext(ICollection<Card> choices)
        {
            // Returning here keeps GetNext from drawing out of an empty unseen list.
            if (this.IsFinished)
            {
                return null;
            }

            // The list holds the indices of the unseen cards, so a card is taken out by its position.
            int position = this.random.Next(this.unseenCards.Count);
            Card card = this.AllCards[this.unseenCards[position]];
            this.unseenCards.RemoveAt(position);

            // The Count - 1 bound lets the redraw loop end: with three cards only two others
            // exist, so two are added, not four.
            for (int i = 0; i < Choices && i < this.AllCards.Count - 1; i++)
            {
                Card choice;
                do
                {
                    choice = this.RandomCard(this.AllCards);
                } while (choices.Contains(choice) || choice == card);

                choices.Add(choice);
            }

            return card;
        }

        public override string[] GetScore(Card card)
        {
            string cardScore = String.Format("Card score: {0}", this.GetScore(card, 0));
            string cardsSeen = String.Format("Cards seen: {0} / {1}", this.GetCardsSeen(), this.AllCards.Count);
            return new string[] { cardScore, cardsSeen };
        }

        public override int GetCardsSeen()
        {
            // With 10 cards and 7 still unseen this gives 3, shown as "Cards seen: 3 / 10".
            return this.AllCards.Count - this.unseenCards.Count;
        }

        public override bool IsFinished
        {
            get { return this.IsEndCondition(); }
        }

        protected override void ReadMembers(XmlReader reader)
        {
            base.ReadMembers(reader);

            reader.ReadStartElement("UnseenCards");
            this.unseenCards = (ReferenceList<Card>)new XmlSerializer(typeof(ReferenceList<Card>)).Deserialize(reader);
            reader.ReadEndElement();
        }

        protected override void WriteMembers(XmlWriter writer)
        {
            base.WriteMembers(writer);

            writer.WriteStartElement("UnseenCards");
            new XmlSerializer(typeof(ReferenceList<Card>)).Serialize(writer, this.unseenCards);
            writer.WriteEndElement();
        }
    }
}
