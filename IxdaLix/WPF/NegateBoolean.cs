/*
 * Binding converter that inverts a boolean in both directions, so a flag can drive an opposite
 * property, such as enabling a control while the flag is false.
 */
using System;
using System.Windows.Data;

namespace IxdaLix.WPF
{
    /// <summary>
    /// Provides an IValueConverter that negates a boolean value.
    /// </summary>
public class NegateBoolean : IValueConverter
    {
        #region IValueConverter
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-bool value throws on the cast.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }
        #endregion // IValueConverter
    }
}
