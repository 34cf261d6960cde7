using System.Windows;
using System.Windows.Media;

namespace LanguageCards.UI
{
	/// <summary>
	/// A control that shows cards: the small font is for translations, choices and forms, the large font for the word.
	/// </summary>
	public interface ICardControl
	{
		FontFamily SmallFontFamily { get; set; }
		FontStyle SmallFontStyle { get; set; }
		FontWeight SmallFontWeight { get; set; }
		double SmallFontSize { get; set; }
		FontFamily LargeFontFamily { get; set; }
		FontStyle LargeFontStyle { get; set; }
		FontWeight LargeFontWeight { get; set; }
		double LargeFontSize { get; set; }
	}
}
