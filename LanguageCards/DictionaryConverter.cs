/*
 * Merges cards that share a word into one card per word, joining their translations and
 * alternative forms with a fixed delimiter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;
using IxdaLix;

namespace LanguageCards
{
    /// <summary>
    /// Tool to combine Cards that share the same word.
    /// </summary>
    public static class DictionaryConverter
    {
        public const string DuplicateCardDelimiter = " ALSO ";

        public static ICollection<Card> CombineLikeCards(IList<Card> cards)
        {
            // The first card seen for each word is kept and changed in place, so the caller's card
            // objects are modified.
            var result = new Dictionary<string,Card>(cards.Count);
            
            foreach(var c in cards)
            {
                if (!result.ContainsKey(c.Word))
                {
                    result.Add(c.Word, c);
                    continue;
                }

                var like = result[c.Word];
                // For example, translations "bank" then "shore" become "bank ALSO shore".
                like.Translation = like.Translation + DictionaryConverter.DuplicateCardDelimiter + c.Translation;
                foreach (var key in c.AlternativeForms.Keys)
                {
                    string likeForm;
                    like.AlternativeForms.TryGetValue(key, out likeForm);

                    // When both cards have a form under the key, the forms are joined; when only
                    // the later card has one, it is copied over; an empty later form leaves the
                    // kept card unchanged.
                    if (!string.IsNullOrEmpty(likeForm) && !string.IsNullOrEmpty(c.AlternativeForms[key]))
                    {
                        like.AlternativeForms[key] = likeForm + DictionaryConverter.DuplicateCardDelimiter + c.AlternativeForms[key];
                    }
                    else if (!string.IsNullOrEmpty(c.AlternativeForms[key]))
                    {
                        like.AlternativeForms[key] = c.AlternativeForms[key];
                    }
                }
            }

            return result.Values;
        }
    }

}
