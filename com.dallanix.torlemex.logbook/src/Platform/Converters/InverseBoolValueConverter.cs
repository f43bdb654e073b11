/*
 * One-way converter that returns the logical negation of a bool.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace com.dallanix.torlemex.logbook.Platform.Converters
{
	public class InverseBoolValueConverter : MvxValueConverter<bool, bool>
	{
		protected override bool Convert(bool value, Type targetType, object parameter, CultureInfo culture)
		{
			return !value;
		}
	}
}
