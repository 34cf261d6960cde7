/*
 * Selects cards at random for a game. Each pick comes from the cards not yet used, and the
 * caller's choices collection gets up to four other random cards added to it. Every time one of
 * the three reference lists is read, its ReferencedList is set to AllCards before it is returned,
 * so each list follows the selector's current card list. Reading or writing XML and asking
 * IsFinished all throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using IxdaLix.General;

namespace LanguageCards
{
    public class RandomSelector : CardSelector
    {
        // Fields
        private const int Choices = 4;
        private ReferenceList<Card> usedCards = new ReferenceList<Card>();
        private ReferenceList<Card> unusedCards = new ReferenceList<Card>();
        private ReferenceList<Card> seenCards = new ReferenceList<Card>();
        private readonly Random random = new Random();


        public ReferenceList<Card> UsedCards
        {
            get
            {
                usedCards.ReferencedList = AllCards;
                return usedCards;
            }
        }

        public ReferenceList<Card> UnusedCards
        {
            get
            {
                unusedCards.ReferencedList = AllCards;
                return unusedCards;
            }
        }

        public ReferenceList<Card> SeenCards
        {
            get
            {
                seenCards.ReferencedList = AllCards;
                return seenCards;
            }
        }


        public override void Initialize()
        {
            InitializeScores(1);

            // Every card starts out in the unused list.
            for (int i = 0; i < AllCards.Count; i++)
                UnusedCards.Dereferenced.Add(AllCards[i]);
        }

        public override Card GetNext(ICollection<Card> choices)
        {
            if (IsEndCondition() || UnusedCards.Count == 0)
                return null;

            Card card = UnusedCards.Dereferenced[random.Next(UnusedCards.Count)];

            // Distractors are capped at Choices and at one fewer than the card count, because the
            // picked card is excluded. With 3 cards that gives 2 distractors. Each draw retries
            // until it finds a card that is neither already in choices nor the answer.
            for (int i = 0; i < Choices && i < AllCards.Count - 1; i++)
            {
                Card choice;
                do
                {
                    choice = AllCards[random.Next(AllCards.Count)];
                } while (choices.Contains(choice) || choice == card);

                // Choices are appended to the caller's collection; existing entries are kept and
                // are never drawn again.
                choices.Add(choice);
            }

            return card;
        }

        public override string[] GetScore(Card card)
        {
            string message = string.Format("Card score: {0}", GetScore(card, 0));
            // The first line uses the base GetScore with 0 as its second argument; the second
            // counts used cards against all cards.
            string message2 = string.Format("Cards seen: {0} / {1}", UsedCards.Count, AllCards.Count);
            return new string[] { message, message2 };
        }

        public override int GetCardsSeen()
        {
            // Seen is measured by the used list, not by SeenCards.
            return UsedCards.Count;
        }

        protected override void ReadMembers(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        protected override void WriteMembers(XmlWriter writer)
        {
            throw new NotSupportedException();
        }

        public override bool IsFinished
        {
            get { throw new NotSupportedException(); }
        }
    }
}
