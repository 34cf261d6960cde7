/*
 * Holds eight dependency properties, a family, style, weight and size for each of a small and a
 * large font. XAML elements and other CardFonts instances can bind to these properties and follow
 * their changes. BindTo links every property of one instance to the matching property of another,
 * so several displays can share one set of fonts.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace LanguageCards.UI
{
	/// <summary>
	/// The fonts of a card display, kept as a resource that the display's elements bind to.
	/// The small font is for translations, choices and forms, the large font for the word.
	/// </summary>
	public class CardFonts : DependencyObject, ICardControl
	{
		/// <summary>
		/// Families default to the system message font, and sizes default to the
		/// CultureDisplaySettings values. Each registered name must equal its CLR property name,
		/// because BindTo uses the registered name as the binding path.
		/// </summary>
		public static readonly DependencyProperty SmallFontFamilyProperty = DependencyProperty.Register(
			"SmallFontFamily", typeof(FontFamily), typeof(CardFonts), new PropertyMetadata(SystemFonts.MessageFontFamily));
		public static readonly DependencyProperty SmallFontStyleProperty = DependencyProperty.Register(
			"SmallFontStyle", typeof(FontStyle), typeof(CardFonts), new PropertyMetadata(FontStyles.Normal));
		public static readonly DependencyProperty SmallFontWeightProperty = DependencyProperty.Register(
			"SmallFontWeight", typeof(FontWeight), typeof(CardFonts), new PropertyMetadata(FontWeights.Normal));
		public static readonly DependencyProperty SmallFontSizeProperty = DependencyProperty.Register(
			"SmallFontSize", typeof(double), typeof(CardFonts), new PropertyMetadata(CultureDisplaySettings.DefaultSmallFontSize));
		public static readonly DependencyProperty LargeFontFamilyProperty = DependencyProperty.Register(
			"LargeFontFamily", typeof(FontFamily), typeof(CardFonts), new PropertyMetadata(SystemFonts.MessageFontFamily));
		public static readonly DependencyProperty LargeFontStyleProperty = DependencyProperty.Register(
			"LargeFontStyle", typeof(FontStyle), typeof(CardFonts), new PropertyMetadata(FontStyles.Normal));
		public static readonly DependencyProperty LargeFontWeightProperty = DependencyProperty.Register(
			"LargeFontWeight", typeof(FontWeight), typeof(CardFonts), new PropertyMetadata(FontWeights.Normal));
		public static readonly DependencyProperty LargeFontSizeProperty = DependencyProperty.Register(
			"LargeFontSize", typeof(double), typeof(CardFonts), new PropertyMetadata(CultureDisplaySettings.DefaultLargeFontSize));

		public CardFonts()
		{
		}

		/// <summary>
		/// The accessors go through GetValue and SetValue. A value set here and a value supplied by
		/// a binding therefore act on the same property.
		/// </summary>
		public FontFamily SmallFontFamily
		{
			get { return (FontFamily)GetValue(SmallFontFamilyProperty); }
			set { SetValue(SmallFontFamilyProperty, value); }
		}

		public FontStyle SmallFontStyle
		{
			get { return (FontStyle)GetValue(SmallFontStyleProperty); }
			set { SetValue(SmallFontStyleProperty, value); }
		}

		public FontWeight SmallFontWeight
		{
			get { return (FontWeight)GetValue(SmallFontWeightProperty); }
			set { SetValue(SmallFontWeightProperty, value); }
		}

		public double SmallFontSize
		{
			get { return (double)GetValue(SmallFontSizeProperty); }
			set { SetValue(SmallFontSizeProperty, value); }
		}

		public FontFamily LargeFontFamily
		{
			get { return (FontFamily)GetValue(LargeFontFamilyProperty); }
			set { SetValue(LargeFontFamilyProperty, value); }
		}

		public FontStyle LargeFontStyle
		{
			get { return (FontStyle)GetValue(LargeFontStyleProperty); }
			set { SetValue(LargeFontStyleProperty, value); }
		}

		public FontWeight LargeFontWeight
		{
			get { return (FontWeight)GetValue(LargeFontWeightProperty); }
			set { SetValue(LargeFontWeightProperty, value); }
		}

		public double LargeFontSize
		{
			get { return (double)GetValue(LargeFontSizeProperty); }
			set { SetValue(LargeFontSizeProperty, value); }
		}

		/// <summary>
		/// Binds each font of this set to the same font of <paramref name="source"/>.
		/// </summary>
		public void BindTo(CardFonts source, BindingMode mode)
		{
			// Lists all eight properties; a font property added to the class stays unbound unless
			// it is also added here.
			foreach (DependencyProperty property in new[] {
				SmallFontFamilyProperty, SmallFontStyleProperty, SmallFontWeightProperty, SmallFontSizeProperty,
				LargeFontFamilyProperty, LargeFontStyleProperty, LargeFontWeightProperty, LargeFontSizeProperty })
			{
				// SetBinding replaces any earlier binding on the property, so calling BindTo again
				// moves this set to the new source. OneWay copies source changes into this set,
				// and TwoWay also writes changes made here back to the source.
				BindingOperations.SetBinding(this, property, new Binding(property.Name) { Source = source, Mode = mode });
			}
		}
	}
}
