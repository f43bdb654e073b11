/*
 * An MvvmCross binding converter that shows DateTime values in the device's local time zone and
 * turns edited values back into UTC.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace TorleMex.Mobile.Shared
{
    public class LocalTimeConverter : MvxValueConverter<DateTime, DateTime>
    {
        protected override DateTime Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value whose Kind is Unspecified is treated as UTC here, and one already Local
            // comes back unchanged.
            return value.ToLocalTime();
        }

        protected override DateTime ConvertBack(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            // Here an Unspecified value is treated as local time before it is shifted to UTC.
            return value.ToUniversalTime();
        }
    }
}
