using System;
using System.Globalization;

namespace LanguageCards.Translation
{
    /// <summary>
    /// Translates text from one language into another.
    /// </summary>
    public interface ITranslationService
    {
        /// <summary>
        /// Returns the translation of the text, or an empty string when there is none.
        /// </summary>
        string Translate(string inputText, CultureInfo fromLanguage, CultureInfo toLanguage);
    }
}
