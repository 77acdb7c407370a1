/*
 * Turns a string, bool or uint binding value into Visible or Collapsed, with optional inversion
 * through the converter parameter. Any other value type returns DependencyProperty.UnsetValue, so
 * the binding falls back. ConvertBack throws.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Zalrevel.Startup
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool blnInvert = false;
            string parameterString = parameter as string;
            // Any parameter starting with neg, in any letter case, inverts the result.
            if (parameterString != null && parameterString.ToLower().StartsWith("neg"))
            {
                blnInvert = true;
            }

            bool? blnResult = null;
            if (value is string)
            {
                blnResult = !string.IsNullOrEmpty((string)value);
            }
            if (value is bool)
            {
                blnResult = (bool)value;
            }
            if (value is UInt32)
            {
                blnResult = ((UInt32)value != 0);
            }

            if (blnResult.HasValue)
            {
                // A result equal to the invert flag collapses: true with no parameter shows, true
                // with "negate" collapses, and an empty string with "Neg" shows.
                if (blnResult.Value == blnInvert)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }

            return DependencyProperty.UnsetValue;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
