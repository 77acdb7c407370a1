/*
 * Builds the outline of a rounded speech bubble as a WPF Geometry, with a tail pointing down or
 * up, sized to a bound element. A multi-binding supplies height, width, the target Path (for its
 * margins) and a direction string. The size is reduced by the margins and 6 more units, then
 * path-markup commands are concatenated and parsed with Geometry.Parse. ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using System.IO;
using System.Security;
using Microsoft.Win32;
using System.Windows;
using System.Globalization;
using System.Windows.Media;

namespace Zalrevel.Startup
{
    public class BubblePathConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The values must come in the order height, width, Path, direction; any other count,
            // or a value of the wrong type, gives null.
            if (values.Length != 4)
            {
                return null;
            }

            double? height = values[0] as double?;
            double? width = values[1] as double?;
            System.Windows.Shapes.Path path = values[2] as System.Windows.Shapes.Path;
            string geometry = values[3] as string;
            if (!height.HasValue || !width.HasValue || path == null || geometry == null)
            {
                return null;
            }
            string result = "";

            int h = 100;
            int top = 30;
            int round = 10;
            int w;

            // Example: height 130 and width 200 with zero margins give h = 124 and w = 194; a, the
            // body height without the 30-unit tail band, is then 94.
            h = (int)((height - path.Margin.Top - path.Margin.Bottom) - 6);
            w = (int)((width - path.Margin.Left - path.Margin.Right) - 6);

            int a = h - top;
            int b = w;

            string r = round.ToString();

            string arc = "A" + r + "," + r + " ";
            // Down draws the body from 0 to a, with a tail running from x 60 to a tip at (70, a +
            // top), which is the bottom edge, and back to x 30. Up starts the body at y = top and
            // puts the tip at (100, 0).
            if (geometry == "Down")
            {
                result = "M0," + r + " ";
                result += arc + "0 0 1 " + r + ",0 ";
                result += "H" + (b - round) + " ";
                result += arc + "90 0 1 " + b + "," + r + " ";
                result += "V" + (a - round) + " ";
                result += arc + "180 0 1 " + (b - round) + "," + a + " ";
                result += "H" + 60 + " ";
                result += "L" + 70 + "," + (a + top) + " ";
                result += "L" + 30 + "," + a + " ";
                result += "H" + round + " ";
                result += arc + "270 0 1 " + 0 + "," + (a - round) + " ";
                result += "Z";
            }
            else if (geometry == "Up")
            {
                result = "M0," + (round + top) + " ";
                result += arc + "0 0 1 " + r + "," + top + " ";
                result += "H" + 60 + " ";
                result += "L" + 100 + "," + 0 + " ";
                result += "L" + 90 + "," + top + " ";
                result += "H" + (b - round) + " ";
                result += arc + "90 0 1 " + b + "," + (round + top) + " ";
                result += "V" + (h - round) + " ";
                result += arc + "180 0 1 " + (b - round) + "," + h + " ";
                result += "H" + round + " ";
                result += arc + "270 0 1 " + 0 + "," + (h - round) + " ";
                result += "Z";
            }
            return Geometry.Parse(result);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

    }
}
