using System.Windows.Data;
using System.Windows;
using System.Globalization;
using System;

namespace IxdaLix.WPF
{
    /// <summary>
    /// Convert an object to a visibility. Non-null translates to visible.
    /// </summary>
    public class ObjectToVisibility : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert to a visibility.
            bool collapse;
            if (parameter != null)
            {
                // A parameter given in markup arrives as a string such as "True".
                collapse = System.Convert.ToBoolean(parameter);
            }
            else
            {
                collapse = false;
            }
            Visibility visibility = Visibility.Visible;
            try
            {
                if (value != null)
                {
                    visibility = Visibility.Visible;
                }
                else
                {
                    visibility = collapse ? Visibility.Collapsed : Visibility.Hidden;
                }
            }
            catch (Exception)
            {
            }
            return visibility;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
        #endregion
    }
}
