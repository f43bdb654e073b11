/*
 * MvvmCross value converter that turns a bound string of HTML markup into Android styled text with
 * Html.FromHtml, so a text binding shows formatting instead of raw tags.
 */
using System;
using System.Globalization;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;

using MvvmCross.Binding;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Exceptions;

namespace com.dallanix.torlemex.logbook
{
	public class FromHtmlValueConverter : MvxValueConverter<string>
	{
		protected override object Convert (string value, Type targetType, object parameter,
			CultureInfo culture)
		{


			return Html.FromHtml (value);

		}
	}
}
