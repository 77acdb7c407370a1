/*
 * Binding converter that picks one entry from a comma- or semicolon-separated ConverterParameter
 * list, chosen by the bound value; it works one way only.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Zalrevel.Startup
{
    public class StringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string[] strings = (parameter as string).Split(new char[] { ',', ';' });
            if (strings.Length == 0)
            {
                return null;
            }
            // True picks entry 0 and false picks entry 1; uint and int values are used directly as
            // the index, and any other value keeps index 0. Out-of-range indexes are clamped: with
            // "Off;Low;High", 5 gives High and -1 gives Off.
            int index = 0;
            if (value is bool)
            {
                if ((bool)value)
                {
                    index = 0;
                }
                else
                {
                    index = 1;
                }
            }
            else if (value is UInt32)
            {
                index = (int)(uint)value;
            }
            else if (value is Int32)
            {
                index = (int)value;
            }
            if (index >= strings.Length)
            {
                index = strings.Length - 1;
            }
            if (index < 0)
            {
                index = 0;
            }
            return strings[index];
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
