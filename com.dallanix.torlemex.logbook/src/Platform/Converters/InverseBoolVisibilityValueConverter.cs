/*
 * Converts a bound boolean to MvvmCross visibility with the sense inverted, so true collapses the
 * bound element and false shows it.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.UI;

namespace com.dallanix.torlemex.logbook.Platform.Converters
{
	public class InverseBoolVisibilityValueConverter : MvxValueConverter<bool, MvxVisibility>
	{
		protected override MvxVisibility Convert(bool value, Type targetType, object parameter, CultureInfo culture)
		{
			return value ? MvxVisibility.Collapsed : MvxVisibility.Visible;
		}
	}
}
