using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace LanguageCards
{
    /// <summary>
    /// Converts a dictionary file into a deck.
    /// </summary>
    public interface IDictionaryConverter
    {
        /// <summary>
        /// Gets the cultures of the dictionaries the converter reads.
        /// </summary>
        CultureInfo[] Cultures { get; }

        /// <summary>
        /// Gets or sets whether entries that look like proper nouns are left out.
        /// </summary>
        bool ExcludeProperNouns { get; set; }

        /// <summary>
        /// Converts the dictionary in the stream; a null encoding is detected from the stream.
        /// </summary>
        /// <exception cref="FileFormatException">The stream does not hold a dictionary the converter reads.</exception>
        Deck Convert(CultureInfo culture, Stream inStream, Encoding encoding);
    }
}
