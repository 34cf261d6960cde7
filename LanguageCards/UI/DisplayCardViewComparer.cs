/*
 * Orders display card views by the field that Compare selects, and negates the result when
 * Ascending is false; both the generic and the non-generic comparer interfaces lead to the same
 * method. A null view sorts before a non-null one before the direction is applied. Sorting by
 * alternative form needs the AlternativeForm name set beforehand, or it throws
 * InvalidOperationException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using LanguageCards;

namespace LanguageCards.UI
{
    /// <summary>
    /// What DisplayCardViewComparer sorts by; Index (the default) keeps the deck order.
    /// </summary>
    public enum DisplayCardViewCompare
    {
        Index = 0,
        Frequency,
        Word,
        Translation,
        AlternativeForm,
        Mistakes,
        Weighting,
        SearchResult
    }

    class DisplayCardViewComparer : IComparer, IComparer<DisplayCardView>
    {
        /// <summary>
        /// A new comparer starts on Index, the enum's zero value, and in ascending order.
        /// </summary>
        public DisplayCardViewCompare Compare { get; set; }
        public bool Ascending { get; set; }
        public string AlternativeForm { get; set; }


        public DisplayCardViewComparer()
        {
            Ascending = true;
        }


        #region IComparer Members

        int IComparer.Compare(object x, object y)
        {
            // Any argument that is not a DisplayCardView fails the cast with InvalidCastException.
            return ((IComparer<DisplayCardView>)this).Compare((DisplayCardView)x, (DisplayCardView)y);
        }

        #endregion

        #region IComparer<DisplayCardView> Members

        int IComparer<DisplayCardView>.Compare(DisplayCardView x, DisplayCardView y)
        {
            int compared;

            if (x != null && y != null)
            {
                switch (Compare)
                {
                    case DisplayCardViewCompare.Index:
                        compared = x.Index.CompareTo(y.Index);
                        break;
                    case DisplayCardViewCompare.Frequency:
                        compared = x.Card.Frequency.CompareTo(y.Card.Frequency);
                        break;
                    case DisplayCardViewCompare.Word:
                        // string.CompareTo compares culture-sensitively, so the order follows the
                        // current culture's rules.
                        compared = x.Card.Word.CompareTo(y.Card.Word);
                        break;
                    case DisplayCardViewCompare.Translation:
                        compared = x.Card.Translation.CompareTo(y.Card.Translation);
                        break;
                    case DisplayCardViewCompare.AlternativeForm:
                        if (AlternativeForm == null)
                            throw new InvalidOperationException("No alternative form specified.");
                        // The static string.Compare puts a null form before any string, so cards
                        // lacking the form come first when ascending.
                        compared = string.Compare((string)x.AlternativeForms[AlternativeForm],
                            (string)y.AlternativeForms[AlternativeForm]);
                        break;
                    case DisplayCardViewCompare.Mistakes:
                        // A view with no mistake count is ranked as zero mistakes.
                        compared = (x.Mistakes ?? 0).CompareTo(y.Mistakes ?? 0);
                        break;
                    case DisplayCardViewCompare.Weighting:
                        compared = x.Weighting.CompareTo(y.Weighting);
                        break;
                    case DisplayCardViewCompare.SearchResult:
                        // When ascending, search hits sort ahead of non-hits.
                        if (x.IsSearchResult == y.IsSearchResult)
                            compared = 0; // Maintain original order.
                        else if (!x.IsSearchResult && y.IsSearchResult)
                            compared = 1;
                        else
                            compared = -1;
                        break;
                    default:
                        throw new InvalidOperationException("Invalid compare value.");
                }
            }
            else if (x == null && y == null)
            {
                compared = 0;
            }
            else if (x == null)
            {
                compared = -1;
            }
            else
            {
                compared = 1;
            }

            // Negating also flips null handling, so a descending sort puts null views last. For
            // example, 3 against 5 by weighting gives -1 ascending and 1 descending.
            if (!Ascending)
                compared = -compared;

            return compared;
        }

        #endregion
    }
}
