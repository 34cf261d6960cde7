/*
 * A WPF font dialog: a list of the installed font families, a list of the typefaces (weight and
 * style) of the selected family, and a size box. Choosing another family keeps the typeface that
 * best matches the one selected before. OK takes the choice only when the size is a positive
 * number and a family is selected, and closes with DialogResult true; Cancel closes with false.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace IxdaLix.Dialogs
{
    /// <summary>
    /// Lets the user pick a font family, typeface and size.
    /// </summary>
    public class FontDialog : Window
    {
        private readonly ListBox familyList = new ListBox();
        private readonly ListBox typefaceList = new ListBox();
        private readonly TextBox sizeBox = new TextBox();

        public FontDialog()
        {
            Title = "Font";
            Width = 480;
            Height = 360;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = false;

            foreach (FontFamily family in Fonts.SystemFontFamilies.OrderBy(family => family.Source))
                familyList.Items.Add(family);
            familyList.SelectionChanged += familyList_SelectionChanged;
            FrameworkElementFactory typefaceText = new FrameworkElementFactory(typeof(TextBlock));
            MultiBinding typefaceName = new MultiBinding { StringFormat = "{0} {1}" };
            typefaceName.Bindings.Add(new Binding("Weight"));
            typefaceName.Bindings.Add(new Binding("Style"));
            typefaceText.SetBinding(TextBlock.TextProperty, typefaceName);
            typefaceList.ItemTemplate = new DataTemplate { VisualTree = typefaceText };
            SelectedFontSize = 12;

            Grid grid = new Grid { Margin = new Thickness(8) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            AddToGrid(grid, new Label { Content = "Font:" }, 0, 0);
            AddToGrid(grid, new Label { Content = "Style:" }, 0, 1);
            AddToGrid(grid, new Label { Content = "Size:" }, 0, 2);
            AddToGrid(grid, familyList, 1, 0);
            AddToGrid(grid, typefaceList, 1, 1);
            sizeBox.VerticalAlignment = VerticalAlignment.Top;
            AddToGrid(grid, sizeBox, 1, 2);

            Button okButton = new Button { Content = "OK", IsDefault = true, Width = 75, Margin = new Thickness(4) };
            okButton.Click += okButton_Click;
            Button cancelButton = new Button { Content = "Cancel", IsCancel = true, Width = 75, Margin = new Thickness(4) };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancelButton);
            Grid.SetColumnSpan(buttons, 3);
            AddToGrid(grid, buttons, 2, 0);
            Content = grid;
        }

        private static void AddToGrid(Grid grid, UIElement element, int row, int column)
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            grid.Children.Add(element);
        }

        /// <summary>
        /// The selected family; setting a family that is not installed adds it to the list.
        /// </summary>
        public FontFamily SelectedFontFamily
        {
            get { return (FontFamily)familyList.SelectedItem; }
            set
            {
                FontFamily family = familyList.Items.Cast<FontFamily>()
                    .FirstOrDefault(candidate => candidate.Source == value.Source);
                if (family == null)
                {
                    family = value;
                    familyList.Items.Insert(0, family);
                }
                familyList.SelectedItem = family;
                familyList.ScrollIntoView(family);
            }
        }

        /// <summary>
        /// The selected typeface of the family, or a normal one when the family lists none.
        /// </summary>
        public FamilyTypeface SelectedFamilyTypeface
        {
            get { return (FamilyTypeface)typefaceList.SelectedItem ?? new FamilyTypeface(); }
        }

        public double SelectedFontSize
        {
            get { return double.Parse(sizeBox.Text, CultureInfo.CurrentCulture); }
            set { sizeBox.Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        /// <summary>
        /// Selects the typeface of the selected family that best matches the style and weight:
        /// the same style comes first, then the nearest weight.
        /// </summary>
        public void SetSelectedFamilyTypeface(FontStyle style, FontWeight weight)
        {
            FamilyTypeface best = typefaceList.Items.Cast<FamilyTypeface>()
                .OrderBy(typeface => typeface.Style == style ? 0 : 1)
                .ThenBy(typeface => Math.Abs(typeface.Weight.ToOpenTypeWeight() - weight.ToOpenTypeWeight()))
                .FirstOrDefault();
            typefaceList.SelectedItem = best;
        }

        private void familyList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FamilyTypeface previous = SelectedFamilyTypeface;
            typefaceList.Items.Clear();
            if (SelectedFontFamily != null)
                foreach (FamilyTypeface typeface in SelectedFontFamily.FamilyTypefaces)
                    typefaceList.Items.Add(typeface);
            SetSelectedFamilyTypeface(previous.Style, previous.Weight);
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            double size;
            if (familyList.SelectedItem == null)
                familyList.Focus();
            else if (double.TryParse(sizeBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out size) && size > 0)
                DialogResult = true;
            else
                sizeBox.Focus();
        }
    }
}
