/*
 * Reads culture information for speech voices and language tags. VoiceInfoComparer orders voices
 * so that those in a chosen culture come after all others. CultureInfoHelper builds a lookup of
 * every known culture by its three-letter ISO language name on first use and keeps it for later
 * calls. The XmlLanguage extension uses that lookup first and falls back to the language's
 * equivalent culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Speech.Synthesis;

namespace IxdaLix.General
{
    /// <summary>
    /// Sorts nulls first, then voices outside Culture, then voices in Culture; within each of those
    /// groups, voices sort by name. Used with an ascending sort, the matching voices therefore end
    /// up last.
    /// </summary>
    internal class VoiceInfoComparer : IComparer<VoiceInfo>
    {
        public CultureInfo Culture { get; private set; }

        public VoiceInfoComparer(CultureInfo culture)
        {
            Culture = culture;
        }
        #region IComparer<VoiceInfo> Members

        public int Compare(VoiceInfo x, VoiceInfo y)
        {
            if (x == null && y != null)
            {
                return -1;
            }
            if (x != null && y == null)
            {
                return 1;
            }
            if (x == null && y == null)
            {
                return 0;
            }
            // Only one voice is in the target culture, so culture alone decides the order, ranking
            // that voice higher.
            if (x.Culture.Equals(Culture) && !y.Culture.Equals(Culture))
            {
                return 1;
            }
            if (!x.Culture.Equals(Culture) && y.Culture.Equals(Culture))
            {
                return -1;
            }
            // Both voices are in the target culture or both are outside it, so names decide with a
            // culture-sensitive string comparison.
            return x.Name.CompareTo(y.Name);
        }

        #endregion
    }

    public static class CultureInfoHelper
    {
        private static Dictionary<string, List<CultureInfo>> culturesByThreeLetterISO = null;

        public static CultureInfo GetCultureInfoByThreeLetterISOLanguageName(string isoLanguageName)
        {
            // The cache is built on the first call only and is reused by every later call.
            if (culturesByThreeLetterISO == null)
            {
                Dictionary<string, List<CultureInfo>> result = new Dictionary<string, List<CultureInfo>>();
                // Several cultures share one three-letter name, for example a neutral language and
                // its regional variants, so each key collects a list in the order GetCultures
                // returns them.
                foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
                {
                    if (!(result.ContainsKey(culture.ThreeLetterISOLanguageName)))
                    {
                        result.Add(culture.ThreeLetterISOLanguageName, new List<CultureInfo>(new CultureInfo[] { culture }));
                    }
                    else
                    {
                        result[culture.ThreeLetterISOLanguageName].Add(culture);
                    }
                }
                culturesByThreeLetterISO = result;
            }
            if (culturesByThreeLetterISO.ContainsKey(isoLanguageName))
            {
                // Returns only the first culture gathered under the name; the lists are never
                // empty because each one starts with a culture.
                return culturesByThreeLetterISO[isoLanguageName][0];
            }
            else
            {
                return null;
            }
        }

        public static CultureInfo GetCulture(this System.Windows.Markup.XmlLanguage xmlLanguage)
        {
            if (xmlLanguage == null)
            {
                throw new ArgumentNullException("xmlLanguage");
            }
            // The IETF tag is used as a three-letter key here; when it matches no key, the lookup
            // returns null and the next step falls back.
            CultureInfo culture = GetCultureInfoByThreeLetterISOLanguageName(xmlLanguage.IetfLanguageTag);
            if (culture == null)
            {
                culture = xmlLanguage.GetEquivalentCulture();
            }
            return culture;
        }
    }
}
