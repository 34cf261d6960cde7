/*
 * Wraps a culture for the culture list, showing the invariant culture as "Default Fonts" and any
 * other culture as its English name followed by "Fonts".
 */
using System.Globalization;

namespace LanguageCards.UI
{
	internal class DisplayCulture
	{
		public readonly CultureInfo Culture;

		public DisplayCulture(CultureInfo culture)
		{
			Culture = culture;
		}

		public bool IsDefault
		{
			get { return Culture.Equals(CultureInfo.InvariantCulture); }
		}

		public override string ToString()
		{
			return IsDefault ? "Default Fonts" : string.Format("{0} Fonts", Culture.EnglishName);
		}
	}
}
