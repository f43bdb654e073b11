// Stand-in for the MvvmCross 5 Color and Visibility plugins (MvvmCross.Plugins.Color, .Visibility) and their
// platform-neutral value types (MvvmCross.Platform.UI): colour and visibility converters that bindings turn into
// Android colours and view states.
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Plugins;
using MvvmCross.Platform.UI;

namespace MvvmCross.Platform.UI
{
    public enum MvxVisibility
    {
        Visible,
        Collapsed,
        Hidden
    }

    public class MvxColor
    {
        public MvxColor(int red, int green, int blue, int alpha = 255)
        {
            R = red;
            G = green;
            B = blue;
            A = alpha;
        }

        public int R { get; }
        public int G { get; }
        public int B { get; }
        public int A { get; }

        public int ARGB => (A << 24) | (R << 16) | (G << 8) | B;
    }
}

namespace MvvmCross.Plugins.Color
{
    public class PluginLoader : IMvxPluginLoader
    {
        /// <summary>
        /// Loads nothing in this stub, unlike the plugins' own loaders, which load the platform
        /// part of the plugin.
        /// </summary>
        public void EnsureLoaded()
        {
        }
    }

    /// <summary>Turns the MvxColor of Convert into an Android colour.</summary>
    public abstract class MvxColorValueConverter : IMvxValueConverter
    {
        protected abstract MvxColor Convert(object value, object parameter, CultureInfo culture);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var c = Convert(value, parameter, culture);
            return c == null ? (object)null : new Android.Graphics.Color((byte)c.R, (byte)c.G, (byte)c.B, (byte)c.A);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

namespace MvvmCross.Plugins.Visibility
{
    public class PluginLoader : IMvxPluginLoader
    {
        public void EnsureLoaded()
        {
        }
    }

    /// <summary>"Visibility": true or a non-empty value is visible, anything else collapsed.</summary>
    public class MvxVisibilityValueConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-null value that is not a bool counts as visible here, so the number 0 gives
            // Visible, while the plugin's converters treat an int or double at or below zero as
            // false.
            bool visible = value is bool b ? b : value != null;
            return visible ? MvxVisibility.Visible : MvxVisibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>"InvertedVisibility": the opposite of Visibility.</summary>
    public class MvxInvertedVisibilityValueConverter : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool visible = value is bool b ? b : value != null;
            return visible ? MvxVisibility.Collapsed : MvxVisibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
