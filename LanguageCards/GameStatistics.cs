/*
 * Derives statistics for one game from its card selector: cards seen, mistaken and correct, each
 * as a count and as a ratio over all cards, plus mistakes per turn. Initialize takes a snapshot of
 * the per-card mistake counts for the deck into an array, while every other property queries the
 * selector afresh on each read. AggregateCardViews merges the card views of several games that
 * share a culture into one view per card, summing the weightings and mistakes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LanguageCards
{
    public class GameStatistics
    {
        private Game game;
        private int[] allMistakes;


        public GameStatistics(Game game)
        {
            this.game = game;
            Initialize();
        }


        public void Initialize()
        {
            // The array always has one entry per deck card; without a selector every entry is
            // zero.
            if (game.CardSelector != null)
                allMistakes = game.CardSelector.Mistakes.GetWeightings(game.Deck.Cards).ToArray();
            else
                allMistakes = new int[game.Deck.Cards.Count];
        }


        public CultureInfo Culture
        {
            get { return game.Culture; }
        }

        /// <summary>
        /// From here on the properties read game.CardSelector with no null check, so they need a
        /// game that has a selector.
        /// </summary>
        public int CardsSeen
        {
            get { return game.CardSelector.GetCardsSeen(); }
        }

        public int TotalCards
        {
            get { return game.CardSelector.AllCards.Count; }
        }

        public float Progress
        {
            // Float division, e.g. 15 cards seen of 60 gives 0.25.
            get { return (float)CardsSeen / (float)TotalCards; }
        }

        public int TotalMistakes
        {
            get { return game.CardSelector.Mistakes.GetAllWeightings().Sum(); }
        }

        public int MistakenCards
        {
            get { return game.CardSelector.Mistakes.GetAllWeightings().Count(mistakes => mistakes > 0); }
        }

        public float MistakenPercent
        {
            get { return (float)MistakenCards / (float)TotalCards; }
        }

        public int CorrectCards
        {
            // This assumes every mistaken card has been seen, e.g. 20 seen with 5 mistaken gives
            // 15 correct.
            get { return CardsSeen - MistakenCards; }
        }

        public float CorrectPercent
        {
            get { return (float)CorrectCards / (float)TotalCards; }
        }

        public int TotalTurns
        {
            get { return game.CardSelector.TotalTurns; }
        }

        /// <summary>
        /// Mistakes per turn, e.g. 6 mistakes over 30 turns gives 0.2.
        /// </summary>
        public float MistakenTurnsPercent
        {
            get { return (float)TotalMistakes / (float)TotalTurns; }
        }

        public int[] AllMistakes
        {
            get { return allMistakes; }
        }

        public IList<ICardView> GetCardViews()
        {
            // Passing false limits the views to the game's own cards rather than the whole deck.
            return GameCardView.GetCardViews(game, false);
        }

        #region Static methods

        public static IList<ICardView> AggregateCardViews(IEnumerable<GameStatistics> gameStatistics)
        {
            CultureInfo culture = null;
            List<ICardView> gameCardViews = new List<ICardView>();

            foreach (GameStatistics gameItem in gameStatistics)
            {
                // The first game fixes the culture; any later game with a different culture makes
                // the whole result null, and no partial list is returned.
                if (culture == null)
                    culture = gameItem.Culture;
                else if (!gameItem.Culture.Equals(culture))
                    return null;

                gameCardViews.AddRange(gameItem.GetCardViews());
            }

            // Views are grouped by Card, so a card in two games with weightings 2 and 3 and
            // mistakes 1 and null becomes one view with weighting 5 and mistakes 1.
            IEnumerable<ICardView> aggregated =
                from cardView in gameCardViews
                group cardView by cardView.Card into cardViewGroup
                select new { cardViewGroup, weighting = cardViewGroup.Sum(cardView => cardView.Weighting) } into weighted
                select new { weighted, mistakes = weighted.cardViewGroup.Sum(cardView => cardView.Mistakes ?? 0) } into totals
                select new AggregatedCardView(culture,
                    totals.weighted.cardViewGroup.Key,
                    totals.weighted.weighting,
                    totals.mistakes);

            return aggregated.ToList();
        }

        #endregion

        /// <summary>
        /// A card view holding totals fixed at construction; unlike GameCardView it does not read
        /// any game again.
        /// </summary>
        private class AggregatedCardView : ICardView
        {
            private CultureInfo culture;
            private Card card;
            private int weighting;
            private int mistakes;

            public AggregatedCardView(CultureInfo culture, Card card, int weighting, int mistakes)
            {
                this.culture = culture;
                this.card = card;
                this.weighting = weighting;
                this.mistakes = mistakes;
            }

            public CultureInfo Culture
            {
                get { return culture; }
            }

            public Card Card
            {
                get { return card; }
            }

            public int Weighting
            {
                get { return weighting; }
            }

            public int? Mistakes
            {
                get { return mistakes; }
            }
        }
    }
}
