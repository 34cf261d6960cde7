/*
 * Defines the read-only view of a card with its culture, weighting and optional mistake count,
 * plus extension methods that project a sequence of views into lists of their cards or weightings,
 * keeping the sequence order.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LanguageCards
{
    public interface ICardView
    {
        CultureInfo Culture { get; }
        Card Card { get; }
        int Weighting { get; }
        int? Mistakes { get; }
    }


    public static class CardView
    {
        public static IList<Card> GetCards(this IEnumerable<ICardView> cardViews)
        {
            return cardViews.Select(cardView => cardView.Card).ToList();
        }

        public static IList<int> GetWeightings(this IEnumerable<ICardView> cardViews)
        {
            return cardViews.Select(cardView => cardView.Weighting).ToList();
        }
    }
}
