/*
 * Two-way converter between the strings "True" and "False" and the display words "Yes" and "No".
 */
using System;
using System.Globalization;
using MvvmCross.Platform.UI;
using MvvmCross.Platform;
using MvvmCross.Plugins.Color;
using Android.Graphics;
using System.Resources;
using MvvmCross.Platform.Converters;
using System.Net.Http;

namespace com.dallanix.torlemex.logbook.Platform.Converters
{
    public class CheckTextValueConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // The comparison is exact and case-sensitive. "true", null or any other string falls
            // through to "N/A".
            if (value == "True")
            {
                return "Yes";
            }
            else if (value == "False") {
                return "No";
            }
            else {
                return "N/A";
            }
        }

        protected override string ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack mirrors Convert. Any text other than "Yes" or "No" goes back to the view
            // model as "N/A", not as a boolean string.
            if (value == "Yes")
            {
                return "True";
            }
            else if (value == "No") {
                return "False";
            }
            else
            {
                return "N/A";
            }
        }
    }
}
