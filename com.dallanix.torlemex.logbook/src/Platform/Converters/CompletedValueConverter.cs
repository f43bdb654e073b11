/*
 * Maps a bool to an opaque colour: false gives black, true gives full green (0, 255, 0).
 */
using System;
using System.Globalization;
using Android.Graphics;
using MvvmCross.Platform;
using MvvmCross.Platform.UI;
using MvvmCross.Plugins.Color;

namespace com.dallanix.torlemex.logbook.Platform.Converters
{
    public class CompletedValueConverter : MvxColorValueConverter
    {

        protected override MvxColor Convert(object value, object parameter, CultureInfo culture)
        {
            // The value is unboxed as bool, so null or a non-bool value throws.
            if (!(bool)value)
            {
                return new MvxColor(0, 0, 0, 255);
            }
            else {
                return new MvxColor(0, 255, 0, 255);
            }
        }
    }
}
