/*
 * Pairs a card with the game it belongs to, so that its weighting and mistake count are read live
 * from that game's state. GetCardViews builds one view per card, taken from either the whole deck
 * or the game's own cards, and numbers the views in the order it enumerates them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace LanguageCards
{
    public class GameCardView : ICardView
    {
        // Fields
        private Card card;
        private Game game;
        private int cardIndex;


        public GameCardView(Card card, Game game, int cardIndex)
        {
            this.card = card;
            this.game = game;
            // A negative index makes the view look the card up in the deck's card list, so the
            // stored index is then a deck position.
            if (cardIndex > -1)
            {
                this.cardIndex = cardIndex;
            }
            else
            {
                this.cardIndex = game.Deck.Cards.IndexOf(card);
            }
        }


        public CultureInfo Culture
        {
            get { return game.Culture; }
        }

        public Card Card
        {
            get { return this.card; }
        }

        public Game Game
        {
            get { return this.game; }
        }

        public int Weighting
        {
            get { return this.Game.CardWeightings[this.Card]; }
        }

        public int? Mistakes
        {
            get
            {
                // Mistakes is null, not zero, when the game has no card selector.
                if (this.Game.CardSelector != null)
                {
                    return this.Game.CardSelector.Mistakes[this.Card];
                }
                return null;
            }
        }


        public static IList<ICardView> GetCardViews(Game game, bool wholeDeck)
        {
            List<ICardView> cardViews = new List<ICardView>();
            int index = 0;

            // The index counts positions in whichever list is enumerated, so with wholeDeck false
            // it is the position in game.Cards and not in the deck.
            foreach (Card card in wholeDeck ? game.Deck.Cards : game.Cards)
            {
                cardViews.Add(new GameCardView(card, game, index));
                index++;
            }

            return cardViews;
        }
    }
}
