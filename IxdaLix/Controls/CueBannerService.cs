/*
 * The attached property CueBanner shows its value greyed over a TextBox while the box is empty and
 * has no keyboard focus, as a hint of what belongs in it. The cue is drawn by an adorner that
 * takes no mouse input. Setting a value hooks the box's text and focus events, setting null
 * unhooks them and removes the cue; every change updates the cue at once. A box not yet in a
 * window has no adorner layer; its cue appears when it is loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace IxdaLix.Controls
{
    /// <summary>
    /// Provides the CueBanner attached property for text boxes.
    /// </summary>
    public static class CueBannerService
    {
        public static readonly DependencyProperty CueBannerProperty =
            DependencyProperty.RegisterAttached("CueBanner", typeof(object), typeof(CueBannerService),
            new FrameworkPropertyMetadata(null, CueBannerPropertyChanged));

        public static object GetCueBanner(DependencyObject d)
        {
            return d.GetValue(CueBannerProperty);
        }

        public static void SetCueBanner(DependencyObject d, object value)
        {
            d.SetValue(CueBannerProperty, value);
        }

        private static void CueBannerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = d as TextBox;
            if (textBox == null)
                return;
            if (e.OldValue == null && e.NewValue != null)
            {
                textBox.Loaded += textBox_Changed;
                textBox.TextChanged += textBox_Changed;
                textBox.IsKeyboardFocusWithinChanged += textBox_FocusChanged;
            }
            else if (e.OldValue != null && e.NewValue == null)
            {
                textBox.Loaded -= textBox_Changed;
                textBox.TextChanged -= textBox_Changed;
                textBox.IsKeyboardFocusWithinChanged -= textBox_FocusChanged;
            }
            UpdateCueBanner(textBox);
        }

        private static void textBox_Changed(object sender, RoutedEventArgs e)
        {
            UpdateCueBanner((TextBox)sender);
        }

        private static void textBox_FocusChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateCueBanner((TextBox)sender);
        }

        /// <summary>
        /// Removes the box's cue adorner and adds a new one when the cue should show.
        /// </summary>
        private static void UpdateCueBanner(TextBox textBox)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(textBox);
            if (layer == null)
                return;
            Adorner[] adorners = layer.GetAdorners(textBox);
            if (adorners != null)
                foreach (Adorner adorner in adorners)
                    if (adorner is CueBannerAdorner)
                        layer.Remove(adorner);
            object cueBanner = GetCueBanner(textBox);
            if (cueBanner != null && textBox.Text.Length == 0 && !textBox.IsKeyboardFocusWithin)
                layer.Add(new CueBannerAdorner(textBox, cueBanner));
        }

        /// <summary>
        /// Draws the cue in grey over the text area of a text box.
        /// </summary>
        private class CueBannerAdorner : Adorner
        {
            private readonly ContentPresenter contentPresenter;

            public CueBannerAdorner(TextBox textBox, object cueBanner)
                : base(textBox)
            {
                IsHitTestVisible = false;
                contentPresenter = new ContentPresenter();
                contentPresenter.Content = cueBanner;
                contentPresenter.HorizontalAlignment = HorizontalAlignment.Left;
                contentPresenter.VerticalAlignment = textBox.VerticalContentAlignment;
                contentPresenter.Margin = new Thickness(
                    textBox.BorderThickness.Left + textBox.Padding.Left + 2,
                    textBox.BorderThickness.Top + textBox.Padding.Top,
                    textBox.BorderThickness.Right + textBox.Padding.Right + 2,
                    textBox.BorderThickness.Bottom + textBox.Padding.Bottom);
                TextElement.SetForeground(contentPresenter, Brushes.Gray);
                TextElement.SetFontFamily(contentPresenter, textBox.FontFamily);
                TextElement.SetFontSize(contentPresenter, textBox.FontSize);
                AddVisualChild(contentPresenter);
            }

            protected override int VisualChildrenCount
            {
                get { return 1; }
            }

            protected override Visual GetVisualChild(int index)
            {
                return contentPresenter;
            }

            protected override Size MeasureOverride(Size constraint)
            {
                contentPresenter.Measure(AdornedElement.RenderSize);
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                contentPresenter.Arrange(new Rect(finalSize));
                return finalSize;
            }
        }
    }
}
