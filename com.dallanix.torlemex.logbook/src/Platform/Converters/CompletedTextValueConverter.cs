/*
 * Maps a bool to an opaque text colour: false gives white (255, 255, 255), true gives black.
 */
using System;
using System.Globalization;
using Android.Graphics;
using MvvmCross.Platform;
using MvvmCross.Platform.UI;
using MvvmCross.Plugins.Color;

namespace com.dallanix.torlemex.logbook.Platform.Converters
{
    public class CompletedTextValueConverter : MvxColorValueConverter
    {

        protected override MvxColor Convert(object value, object parameter, CultureInfo culture)
        {
            // Unboxing requires a bool. A null value throws a NullReferenceException, and any
            // other type throws an InvalidCastException.
            if (!(bool)value)
            {
                return new MvxColor(255, 255, 255, 255);
            }
            else {
                return new MvxColor(0, 0, 0, 255);
            }
        }
    }
}
