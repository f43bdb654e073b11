/*
 * Converter that returns the same image path "/OK24.png" whatever the bool value is.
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
    public class CheckValueConverter : MvxValueConverter<bool, string>
    {
        protected override string Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return "/OK24.png";
        }
    }
}
