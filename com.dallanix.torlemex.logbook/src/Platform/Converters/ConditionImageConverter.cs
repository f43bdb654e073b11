/*
 * Converter that treats the string as a URL, downloads it and decodes the bytes into a Bitmap.
 */
using System;
using System.Globalization;
using Android.Graphics;
using MvvmCross.Platform.Converters;
using System.Net.Http;

namespace com.dallanix.torlemex.logbook.Platform.Converters
{
    public class ConditionImageConverter : MvxValueConverter<string, Bitmap>
    {
        protected override Bitmap Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            using (var httpClient = new HttpClient())
            {
                // The Result calls block the binding's thread until the whole response body has
                // arrived. A failed request surfaces as an AggregateException.
                var bytes = httpClient.GetAsync(value).Result.Content.ReadAsByteArrayAsync().Result;
                return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
            }
        }
    }
}
