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
			// Despite the name this is not inverted: true shows the view, false collapses it.
			return value ? MvxVisibility.Visible : MvxVisibility.Collapsed;
		}
	}
}
