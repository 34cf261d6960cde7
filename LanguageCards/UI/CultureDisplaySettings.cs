using System.Globalization;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Media;
using IxdaLix.General;

namespace LanguageCards.UI
{
	/// <summary>
	/// The fonts and the enabled alternative forms with which the cards of one culture are shown, kept in the
	/// user's isolated storage. A culture without its own fonts uses those of the invariant culture.
	/// </summary>
	public class CultureDisplaySettings : CultureSettings
	{
		public const string Filename = "CultureDisplaySettings.xml";

		internal const double DefaultSmallFontSize = 16;
		internal const double DefaultLargeFontSize = 32;

		private const string EnabledAlternativeFormsName = "EnabledAlternativeForms";

		static CultureDisplaySettings()
		{
			CultureSetting.RegisterSerializeAsXml(EnabledAlternativeFormsName, typeof(AlternativeFormKeyCollection));
		}

		/// <param name="culture">The culture; null for the invariant culture.</param>
		public CultureDisplaySettings(CultureInfo culture)
			: base(culture, Filename, IsolatedStorageFile.GetUserStoreForAssembly())
		{
		}

		/// <summary>
		/// Reads the settings of <paramref name="culture"/> (null for the invariant culture) from the user's isolated storage.
		/// </summary>
		public static CultureDisplaySettings GetIsolatedSettings(CultureInfo culture)
		{
			return new CultureDisplaySettings(culture);
		}

		#region Fonts

		public FontFamily LargeViewFontFamily
		{
			get { return GetValue("LargeViewFontFamily", SystemFonts.MessageFontFamily); }
			set { SetValue("LargeViewFontFamily", value); }
		}

		public FontStyle LargeViewFontStyle
		{
			get { return GetValue("LargeViewFontStyle", FontStyles.Normal); }
			set { SetValue("LargeViewFontStyle", value); }
		}

		public FontWeight LargeViewFontWeight
		{
			get { return GetValue("LargeViewFontWeight", FontWeights.Normal); }
			set { SetValue("LargeViewFontWeight", value); }
		}

		public double LargeViewFontSize
		{
			get { return GetValue("LargeViewFontSize", DefaultLargeFontSize); }
			set { SetValue("LargeViewFontSize", value); }
		}

		public FontFamily SmallViewFontFamily
		{
			get { return GetValue("SmallViewFontFamily", SystemFonts.MessageFontFamily); }
			set { SetValue("SmallViewFontFamily", value); }
		}

		public FontStyle SmallViewFontStyle
		{
			get { return GetValue("SmallViewFontStyle", FontStyles.Normal); }
			set { SetValue("SmallViewFontStyle", value); }
		}

		public FontWeight SmallViewFontWeight
		{
			get { return GetValue("SmallViewFontWeight", FontWeights.Normal); }
			set { SetValue("SmallViewFontWeight", value); }
		}

		public double SmallViewFontSize
		{
			get { return GetValue("SmallViewFontSize", DefaultSmallFontSize); }
			set { SetValue("SmallViewFontSize", value); }
		}

		/// <summary>
		/// Drops this culture's own fonts, so that it uses those of the invariant culture again
		/// (or the built-in defaults, for the invariant culture).
		/// </summary>
		public void ResetFontsToDefault()
		{
			AlternativeFormKeyCollection enabledAlternativeForms
				= HasValue(EnabledAlternativeFormsName, typeof(AlternativeFormKeyCollection), true) ? EnabledAlternativeForms : null;
			Clear();
			if (enabledAlternativeForms != null)
				EnabledAlternativeForms = enabledAlternativeForms;
		}

		/// <summary>
		/// Gives the control (or a CardFonts set) the fonts of the culture: the large view font to the word, the small one to the rest.
		/// </summary>
		public void Update(ICardControl control)
		{
			control.LargeFontFamily = LargeViewFontFamily;
			control.LargeFontStyle = LargeViewFontStyle;
			control.LargeFontWeight = LargeViewFontWeight;
			control.LargeFontSize = LargeViewFontSize;
			control.SmallFontFamily = SmallViewFontFamily;
			control.SmallFontStyle = SmallViewFontStyle;
			control.SmallFontWeight = SmallViewFontWeight;
			control.SmallFontSize = SmallViewFontSize;
		}

		#endregion

		/// <summary>
		/// The alternative forms shown with the cards of the culture; never null.
		/// </summary>
		public AlternativeFormKeyCollection EnabledAlternativeForms
		{
			get { return GetValue(EnabledAlternativeFormsName, (AlternativeFormKeyCollection)null) ?? new AlternativeFormKeyCollection(); }
			set { SetValue(EnabledAlternativeFormsName, value); }
		}
	}
}
