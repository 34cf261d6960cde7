/*
 * Lets the user pick a culture and choose large-view and small-view fonts for it. One
 * CultureDisplaySettings object is shared by all the handlers. Changing the selected culture
 * points the settings at that culture and copies its fonts into the two preview controls. The font
 * buttons write the dialog's choice to both the preview and the settings, and Save persists them.
 * OK and Cancel pass the click on to the hosting Windows Forms dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IxdaLix.Dialogs;
using System.Globalization;
using LanguageCards.Properties;

namespace LanguageCards.UI
{
	/// <summary>
	/// Interaction logic for CultureFontsConfig.xaml
	/// </summary>
	public partial class CultureFontsConfig
	{
		#region Fields

		/// <summary>
		/// Created with a null culture; culture_SelectionChanged assigns the selected culture
		/// before reading fonts from it.
		/// </summary>
		private readonly CultureDisplaySettings settings = new CultureDisplaySettings(null);

		#endregion

		#region Constructors

		public CultureFontsConfig()
		{
			InitializeComponent();

			LoadCultures();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns the culture of the selected list item. Setting null selects the first item (the
		/// invariant, default-fonts entry), and a culture that is not in the list leaves the
		/// selection as it was.
		/// </summary>
		public CultureInfo SelectedCulture
		{
			get { return (culture.SelectedItem as DisplayCulture).Culture; }
			set
			{
				if (value == null)
				{
					culture.SelectedIndex = 0;
				}
				else
				{
					foreach (DisplayCulture displayCulture in culture.Items)
					{
						if (displayCulture.Culture.Equals(value))
						{
							culture.SelectedItem = displayCulture;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Copied onto each FontDialog that this control opens.
		/// </summary>
		public bool Topmost { get; set; }

		#endregion

		#region Methods

		public void Save()
		{
			settings.Save();
		}

		#endregion

		#region Event Handlers

		#region Initialization

		/// <summary>
		/// Fills the list with the invariant culture first, then every neutral culture other than
		/// it sorted by display name, and selects the invariant entry.
		/// </summary>
		private void LoadCultures()
		{
			culture.Items.Clear();

			var cultures = from c in CultureInfo.GetCultures(CultureTypes.NeutralCultures)
						   where !c.Equals(CultureInfo.InvariantCulture)
						   orderby c.DisplayName
						   select new DisplayCulture(c);

			culture.Items.Add(new DisplayCulture(CultureInfo.InvariantCulture));
			foreach (DisplayCulture c in cultures)
			{
				culture.Items.Add(c);
			}
			culture.SelectedIndex = 0;
		}

		#endregion

		#region Set Font Click Handlers

		private void setLargeFont_Click(object sender, RoutedEventArgs e)
		{
			// The dialog starts from the preview's current font. Only an accepted dialog
			// (ShowDialog returning true) changes anything; a null result counts as false.
			FontDialog dialog = new FontDialog { Topmost = this.Topmost };
			dialog.SelectedFontFamily = largeViewFont.FontFamily;
			dialog.SelectedFontSize = largeViewFont.FontSize;
			dialog.SetSelectedFamilyTypeface(largeViewFont.FontStyle, largeViewFont.FontWeight);

			if (dialog.ShowDialog().GetValueOrDefault(false))
			{
				largeViewFont.FontFamily = dialog.SelectedFontFamily;
				largeViewFont.FontStyle = dialog.SelectedFamilyTypeface.Style;
				largeViewFont.FontWeight = dialog.SelectedFamilyTypeface.Weight;
				largeViewFont.FontSize = dialog.SelectedFontSize;

				// Written to the settings as well as the preview, so that Save stores the choice
				// under the culture the settings currently point at.
				settings.LargeViewFontFamily = dialog.SelectedFontFamily;
				settings.LargeViewFontStyle = dialog.SelectedFamilyTypeface.Style;
				settings.LargeViewFontWeight = dialog.SelectedFamilyTypeface.Weight;
				settings.LargeViewFontSize = dialog.SelectedFontSize;
			}
		}

		/// <summary>
		/// Same steps as setLargeFont_Click, applied to the small-view preview and the small-view
		/// settings.
		/// </summary>
		private void setSmallFont_Click(object sender, RoutedEventArgs e)
		{
			FontDialog dialog = new FontDialog { Topmost = this.Topmost };
			dialog.SelectedFontFamily = smallViewFont.FontFamily;
			dialog.SelectedFontSize = smallViewFont.FontSize;
			dialog.SetSelectedFamilyTypeface(smallViewFont.FontStyle, smallViewFont.FontWeight);

			if (dialog.ShowDialog().GetValueOrDefault(false))
			{
				smallViewFont.FontFamily = dialog.SelectedFontFamily;
				smallViewFont.FontStyle = dialog.SelectedFamilyTypeface.Style;
				smallViewFont.FontWeight = dialog.SelectedFamilyTypeface.Weight;
				smallViewFont.FontSize = dialog.SelectedFontSize;

				settings.SmallViewFontFamily = dialog.SelectedFontFamily;
				settings.SmallViewFontStyle = dialog.SelectedFamilyTypeface.Style;
				settings.SmallViewFontWeight = dialog.SelectedFamilyTypeface.Weight;
				settings.SmallViewFontSize = dialog.SelectedFontSize;
			}
		}

		#endregion

		#region General Change Handlers

		/// <summary>
		/// Points the shared settings at the newly selected culture and then reloads both previews
		/// from it. Reset is disabled for the invariant entry, which the list shows as the default
		/// fonts.
		/// </summary>
		private void culture_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			settings.Culture = (culture.SelectedItem as DisplayCulture).Culture;

			largeViewFont.FontFamily = settings.LargeViewFontFamily;
			largeViewFont.FontStyle = settings.LargeViewFontStyle;
			largeViewFont.FontWeight = settings.LargeViewFontWeight;
			largeViewFont.FontSize = settings.LargeViewFontSize;

			smallViewFont.FontFamily = settings.SmallViewFontFamily;
			smallViewFont.FontStyle = settings.SmallViewFontStyle;
			smallViewFont.FontWeight = settings.SmallViewFontWeight;
			smallViewFont.FontSize = settings.SmallViewFontSize;

			resetToDefault.IsEnabled = !settings.Culture.Equals(CultureInfo.InvariantCulture);
		}

		private void resetToDefault_Click(object sender, RoutedEventArgs e)
		{
			// The previews are refreshed from the settings afterwards so that they show the reset
			// values.
			settings.ResetFontsToDefault();

			largeViewFont.FontFamily = settings.LargeViewFontFamily;
			largeViewFont.FontStyle = settings.LargeViewFontStyle;
			largeViewFont.FontWeight = settings.LargeViewFontWeight;
			largeViewFont.FontSize = settings.LargeViewFontSize;

			smallViewFont.FontFamily = settings.SmallViewFontFamily;
			smallViewFont.FontStyle = settings.SmallViewFontStyle;
			smallViewFont.FontWeight = settings.SmallViewFontWeight;
			smallViewFont.FontSize = settings.SmallViewFontSize;
		}

		#endregion

		#region OK and Cancel

		private void ok_Click(object sender, RoutedEventArgs e)
		{
			ClickHostButton(true);
		}

		private void cancel_Click(object sender, RoutedEventArgs e)
		{
			ClickHostButton(false);
		}

		/// <summary>
		/// Clicks the OK (accept) or Cancel button of the Windows Forms dialog whose ElementHost holds this
		/// control, so that the dialog saves (OptionsDialog's OK calls Save) or restores its settings and closes.
		/// </summary>
		private void ClickHostButton(bool accept)
		{
			// Walks from this WPF control's window handle to the Windows Forms control that
			// contains it and then to its form. If any step finds nothing, or the form has no such
			// button, the click does nothing.
			var source = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
			System.Windows.Forms.Control host = source != null ? System.Windows.Forms.Control.FromChildHandle(source.Handle) : null;
			System.Windows.Forms.Form form = host != null ? host.FindForm() : null;
			if (form != null)
			{
				System.Windows.Forms.IButtonControl button = accept ? form.AcceptButton : form.CancelButton;
				if (button != null)
				{
					button.PerformClick();
				}
			}
		}

		#endregion

		#endregion
	}
}
