/*
 * Converter that turns a list of questions into a count suffix for display.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics;
using MvvmCross.Platform;
using MvvmCross.Platform.UI;
using MvvmCross.Plugins.Color;
using MvvmCross.Platform.Converters;
using System.Net.Http;
using TorleMex.Mobile.Model.Audit;

namespace com.dallanix.torlemex.logbook.Platform.Converters
{
    public class QuestionCountValueConverter : MvxValueConverter<List<Question>, string>
    {
        protected override string Convert(List<Question> value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null list shows as zero, so callers never get an empty suffix.
            if (value == null)
            {
                return " (0)";
            }
            else
            {
                // The result starts with a space so it can be appended to a title. For example, 5
                // questions give " (5)".
                return String.Format(" ({0})", value.Count);
            }
        }
    }
}
