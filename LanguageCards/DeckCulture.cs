using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace LanguageCards
{
    public class DeckCulture : IComparable<DeckCulture>
    {
        /// <summary>
        /// Gets or sets the culture.
        /// </summary>
        /// <value>The culture.</value>
        public CultureInfo Culture { get; private set; }

        /// <summary>
        /// Gets the display name of the culture.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName { get { return GetCultureDisplayName(this.Culture); } }

        /// <summary>
        /// Represents the unknow culture value.
        /// </summary>
        public const string UnknownDisplayName = "Unknown";

        /// <summary>
        /// Gets a value indicating whether this culture is unknown.
        /// </summary>
        /// <value><c>true</c> if this culture is unknown; otherwise, <c>false</c>.</value>
        public bool IsUnknown { get { return IsUnknownCulture(this.Culture); } }

        public DeckCulture(CultureInfo culture)
        {
            this.Culture = culture;
        }

        public override string ToString()
        {
            return DisplayName;
        }

        public override bool Equals(object obj)
        {
            if (obj != null && obj is DeckCulture)
            {
                DeckCulture loc = (DeckCulture)obj;
                return (loc.Culture == null && this.Culture == null) ||
                    (loc.Culture != null && loc.Culture.Equals(this.Culture));
            }
            return false;
        }

        public override int GetHashCode()
        {
            if (this.IsUnknown)
                return 0;
            return this.Culture.GetHashCode();
        }

        /// <summary>
        /// Indicates if the culture is unknown.
        /// </summary>
        /// <param name="culture">The culture to check.</param>
        /// <returns>True if the culture is unknow.</returns>
        public static bool IsUnknownCulture(CultureInfo culture)
        {
            return culture == null || culture.Name == string.Empty;
        }

        /// <summary>
        /// Gets the display name of the specified culture.
        /// </summary>
        /// <param name="culture">The culture to get the display name for.</param>
        /// <returns>The display name of the culture.</returns>
        public static string GetCultureDisplayName(CultureInfo culture)
        {
            if (IsUnknownCulture(culture))
                return UnknownDisplayName;
            return culture.EnglishName;
        }

        /// <summary>
        /// Gets the cultures used in the application.
        /// </summary>
        /// <param name="includeUnknownCulture">if set to <c>true</c> [include unknown culture].</param>
        /// <returns>The cultures used in the application.</returns>
        public static IList<DeckCulture> GetAll(bool includeUnknownCulture)
        {
            List<DeckCulture> deckCultures = new List<DeckCulture>();
            if (includeUnknownCulture)
                deckCultures.Add(new DeckCulture(new CultureInfo("")));
            deckCultures.AddRange(
                CultureInfo.GetCultures(CultureTypes.NeutralCultures).Where(neutralCulture =>   // In the neutral culture
                neutralCulture.Name != "").        // That isn't the unknown culture
                    OrderBy(neutralCulture => GetCultureDisplayName(neutralCulture)).    // Order by displayname.
                Select(neutralCulture => new DeckCulture(neutralCulture)).ToArray());
            return deckCultures;
        }

        /// <summary>
        /// Gets the display cultures for the specified languages.
        /// </summary>
        /// <param name="cultures">The cultures.</param>
        /// <returns>The display cultures for the specified languages.</returns>
        public static DeckCulture[] GetDeckCultures(IEnumerable<CultureInfo> cultures)
        {
            if(cultures == null)
                throw new ArgumentNullException("cultures");
            List<DeckCulture> displayCultures = new List<DeckCulture>();
            foreach (CultureInfo culture in cultures)
            {
                displayCultures.Add(new DeckCulture(culture));
            }
            return displayCultures.ToArray();
        }

        public int CompareTo(DeckCulture other)
        {
            if (other == null)
            {
                return 1;
            }
            if ((this.IsUnknown && other.IsUnknown))
            {
                return 0;
            }
            if ((this.IsUnknown && !other.IsUnknown))
            {
                return -1;
            }
            if ((!this.IsUnknown && other.IsUnknown))
            {
                return 1;
            }
            return this.DisplayName.CompareTo(other.DisplayName);
        }
    }
}
