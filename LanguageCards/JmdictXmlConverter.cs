/*
 * Converts a JMdict XML dictionary stream into a Japanese Deck, with one card for each entry that
 * has English glosses. Convert reads the file one entry element at a time and loads each entry
 * into a small XmlDocument. From it, Convert takes the sequence number, the first kanji, the first
 * reading and the glosses. ReadEntrySensesByLanguage groups the glosses by xml:lang. English
 * becomes the card's answer, and AddAlternativeSensesToCard stores every other language as an
 * alternative form, with one form definition per language shared across the whole deck. The
 * collected cards go through DictionaryConverter.CombineLikeCards before they are added to the
 * deck.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows.Markup;
using System.Text.RegularExpressions;
using IxdaLix.General;

namespace LanguageCards
{
    public class JmdictXmlConverter : IDictionaryConverter
    {
        /// <summary>
        /// Each read builds a new one-element array, and Japanese is the only culture it offers.
        /// </summary>
        public CultureInfo[] Cultures
        {
            get
            {
                return new CultureInfo[]
                    {
                        new CultureInfo("ja")
                    };
            }
        }

        /// <summary>
        /// Excludes entries whose English translation contains a capital letter.
        /// </summary>
        public bool ExcludeProperNouns { get; set; }

        /// <summary>
        /// An XmlException from reading or parsing is rethrown as FileFormatException. Other
        /// exceptions pass through unchanged, such as the FormatException from int.Parse on a
        /// non-numeric ent_seq.
        /// </summary>
        public Deck Convert(CultureInfo culture, Stream inStream, Encoding encoding)
        {
            try
            {
                StreamReader streamReader;
                // With no encoding given, the reader detects it from a byte order mark and
                // otherwise falls back to UTF-8.
                if (encoding != null)
                    streamReader = new StreamReader(inStream, encoding);
                else
                    streamReader = new StreamReader(inStream, true);

                // Disposing the StreamReader also closes inStream, so the caller's stream can't be
                // used after Convert returns.
                using (streamReader)
                {
                    // DTD processing is allowed so that a document carrying its own DTD can be
                    // read. The null XmlResolver keeps the reader from fetching any external
                    // resource the document names.
                    using (XmlReader xmlReader = XmlReader.Create(streamReader, new XmlReaderSettings() { ProhibitDtd = false, XmlResolver = null }))
                    {
                        Deck deck = new Deck(culture);
                        AlternativeFormDefinition kanji = deck.AddAlternativeFormDefinition("Kanji");
                        AlternativeFormDefinition reading = deck.AddAlternativeFormDefinition("Reading Element");
                        XmlLanguage englishXmlLang = XmlLanguage.GetLanguage("en");
                        // This map lives for the whole conversion, so each gloss language gets
                        // exactly one form definition in the deck, created when the first entry
                        // using that language is met.
                        var alternativeTranslationFormsByXmlLang = new Dictionary<XmlLanguage, AlternativeFormDefinition>();
                        List<Card> entryCards = new List<Card>();

                        // The first ReadToFollowing only moves into the root. The loop below then
                        // walks the entry elements that are its children.
                        xmlReader.ReadToFollowing("JMdict");
                        if (xmlReader.ReadToFollowing("entry"))  // start
                        {
                            do
                            {
                                //get the xml for this entry so it can be converted to a document class which is easier to use
                                XmlDocument entryDoc = new XmlDocument();
                                // ReadOuterXml also advances the reader past this entry, leaving
                                // it where ReadToNextSibling can find the next one.
                                entryDoc.LoadXml(xmlReader.ReadOuterXml());

                                //read key properties
                                int id = int.Parse(entryDoc.SelectSingleNode("/entry/ent_seq").InnerText);
                                // SelectSingleNode returns only the first match, so an entry with
                                // several kanji or reading elements keeps just the first of each.
                                // The kanji may be absent, which leaves entryKanji null.
                                XmlNode kanjiNode = entryDoc.SelectSingleNode("/entry/k_ele/keb");
                                string entryKanji = kanjiNode != null ? kanjiNode.InnerText : null;
                                string entryReading = entryDoc.SelectSingleNode("/entry/r_ele/reb").InnerText;
                                var entrySensesByXmlLang = ReadEntrySensesByLanguage(entryDoc);

                                // An entry with glosses only in other languages yields no card.
                                // With ExcludeProperNouns on, an entry is also skipped when any
                                // ASCII capital appears in its joined English text, so "Tokyo" is
                                // dropped while "to eat" is kept.
                                if (entrySensesByXmlLang.ContainsKey(englishXmlLang))  // english translation is the main translation
                                {
                                    // Add the entry as new card.
                                    if (!ExcludeProperNouns || !ExcludeProperNounsRegex.IsMatch(entrySensesByXmlLang[englishXmlLang]))
                                    {
                                        // The question side shows the kanji when there is one and
                                        // falls back to the reading for kana-only entries.
                                        Card card = new Card(id, entryKanji ?? entryReading, entrySensesByXmlLang[englishXmlLang], deck);
                                        card.AlternativeForms[kanji] = entryKanji;
                                        card.AlternativeForms[reading] = entryReading;
                                        AddAlternativeSensesToCard(entrySensesByXmlLang, card, alternativeTranslationFormsByXmlLang, deck);
                                        entryCards.Add(card);
                                    }
                                }

                            } while (xmlReader.ReadToNextSibling("entry"));
                        }

                        // Cards are added only after all entries are read, so CombineLikeCards
                        // sees the full list at once.
                        deck.AddRange(DictionaryConverter.CombineLikeCards(entryCards));

                        return deck;
                    }
                }
            }
            catch (XmlException xe)
            {
                throw new FileFormatException("The dictionary isn't in JMdict XML format or the encoding is incorrect.", xe);
            }
        }

        /// <summary>
        /// Reads an entry's senses and structures them by language. Within each language the senses should be ordered by their priority.
        /// </summary>
        /// <param name="entryDoc">The entry document.</param>
        /// <returns></returns>
        private static Dictionary<XmlLanguage, string> ReadEntrySensesByLanguage(XmlDocument entryDoc)
        {
            // Glosses from every sense element are gathered in document order, so the order of the
            // senses carries into the joined text.
            XmlNodeList glossNodes = entryDoc.SelectNodes("/entry/sense/gloss");
            var sensesByLanguage = new Dictionary<XmlLanguage, string>(glossNodes.Count);

            foreach (XmlNode glossNode in glossNodes)
            {
                XmlLanguage glossLang;

                // A gloss without an xml:lang attribute counts as English.
                if (glossNode.Attributes["xml:lang"] != null)
                    glossLang = XmlLanguage.GetLanguage(glossNode.Attributes["xml:lang"].Value);
                else
                    glossLang = XmlLanguage.GetLanguage("en");  // default language is english

                // Add gloss to language-sorted dictionary.
                if (sensesByLanguage.ContainsKey(glossLang))
                {
                    // Further glosses in the same language are appended. For example, "to eat"
                    // followed by "to consume" becomes "to eat / to consume".
                    sensesByLanguage[glossLang] += " / " + glossNode.InnerText;
                }
                else
                {
                    sensesByLanguage.Add(glossLang, glossNode.InnerText);
                }
            }

            return sensesByLanguage;
        }

        /// <summary>
        /// Adds the translations/senses not in English as alternative answer forms of the card.
        /// Important: This is the main translation must be english translation.
        /// </summary>
        /// <param name="sensesByLanguage">The senses by language.</param>
        /// <param name="card">The card.</param>
        /// <param name="deck">The deck.</param>
        private static void AddAlternativeSensesToCard(Dictionary<XmlLanguage, string> sensesByLanguage, Card card, Dictionary<XmlLanguage, AlternativeFormDefinition> alternativeTranslationForms, Deck deck)
        {
            foreach (var senseByLanguage in sensesByLanguage)
            {
                // English is already the card's main answer, so it is skipped here.
                if (senseByLanguage.Key.IetfLanguageTag != "en")
                {
                    if (!alternativeTranslationForms.ContainsKey(senseByLanguage.Key))
                    {
                        // Get name of alternative translation form based on language of gloss element.
                        string alternativeTranslationName;
                        try
                        {
                            // The form is named after the language's English name. If
                            // CultureInfoHelper throws InvalidOperationException, the raw language
                            // tag becomes the name instead.
                            alternativeTranslationName = CultureInfoHelper.GetCulture(senseByLanguage.Key).EnglishName;
                        }
                        catch (InvalidOperationException)
                        {
                            alternativeTranslationName = senseByLanguage.Key.IetfLanguageTag;
                        }

                        // Add new alternative translation form based on language.
                        alternativeTranslationForms.Add(senseByLanguage.Key, deck.AddAlternativeFormDefinition(alternativeTranslationName));
                    }
                    // Each language key appears once per entry, so this single assignment stores
                    // all of that language's joined glosses for the card.
                    card.AlternativeForms[alternativeTranslationForms[senseByLanguage.Key]] = senseByLanguage.Value;
                }
            }
        }

        /// <summary>
        /// Matches only the ASCII capitals A to Z, and one capital anywhere in the English text is
        /// enough. It is static and compiled because it runs once per English-bearing entry.
        /// </summary>
        private static readonly Regex ExcludeProperNounsRegex = new Regex("[A-Z]", RegexOptions.Compiled);

        public override string ToString()
        {
            return "JMdict XML Dictionary";
        }
    }
}
