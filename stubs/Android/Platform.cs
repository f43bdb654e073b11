// Part of the Mono.Android stand-in: Android.OS, Android.Net, Android.Net.Wifi, Android.Runtime, Android.Manifest,
// Android.Resource (framework ids and attributes), Android.Text, Android.Util, and the namespaces the app imports
// without using anything from them (Android.Accounts, Android.Telephony).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;

namespace Android.OS
{
    /// <summary>
    /// Imitates Android platform classes for running without a device. Bundle is a plain
    /// dictionary, and Build and the network and Wi-Fi managers report fixed values or those set on
    /// AndroidHost. Environment maps external storage to a host folder, Html reduces markup to
    /// plain text, and Log writes to standard error.
    /// </summary>
    public interface IParcelable
    {
    }

    /// <summary>A key/value bag (saved state, intent extras).</summary>
    public class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            if (other != null)
                foreach (var kv in other.map)
                    map[kv.Key] = kv.Value;
        }

        internal void Put(string key, object value) => map[key] = value;

        public object Get(string key)
        {
            object v;
            return map.TryGetValue(key, out v) ? v : null;
        }

        public bool ContainsKey(string key) => map.ContainsKey(key);

        public ICollection<string> KeySet() => map.Keys.ToList();

        public bool IsEmpty => map.Count == 0;

        public int Size() => map.Count;

        public void Remove(string key) => map.Remove(key);

        public void PutString(string key, string value) => map[key] = value;

        public string GetString(string key) => Get(key) as string;

        public void PutInt(string key, int value) => map[key] = value;

        public int GetInt(string key) => Get(key) is int i ? i : 0;

        public void PutLong(string key, long value) => map[key] = value;

        public long GetLong(string key) => Get(key) is long l ? l : 0;

        public void PutBoolean(string key, bool value) => map[key] = value;

        public bool GetBoolean(string key) => Get(key) is bool b && b;

        public void PutParcelable(string key, IParcelable value) => map[key] = value;

        public Java.Lang.Object GetParcelable(string key) => Get(key) as Java.Lang.Object;
    }

    public static class Build
    {
        public static string Product => AndroidHost.Product;

        public static string Model => "Android stand-in";

        public static string Manufacturer => "stand-in";

        public static class VERSION
        {
            /// <summary>
            /// The release and SDK level are fixed, while the real Build.VERSION reports those of
            /// the device.
            /// </summary>
            public static string Release => "9";

            public static int SdkInt => 28;
        }
    }

    /// <summary>Public external storage, kept under AndroidHost.ExternalStorageDirectory.</summary>
    public static class Environment
    {
        public static string DirectoryDownloads => "Download";

        public static string DirectoryDocuments => "Documents";

        public static string DirectoryPictures => "Pictures";

        static string Root => AndroidHost.ExternalStorageDirectory ?? System.IO.Path.Combine(AndroidHost.DataDirectory, "external");

        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                // Both this property and GetExternalStoragePublicDirectory create the folder on
                // each call, while the real methods only return the path, which may not exist yet.
                System.IO.Directory.CreateDirectory(Root);
                return new Java.IO.File(Root);
            }
        }

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var dir = System.IO.Path.Combine(Root, type ?? "");
            System.IO.Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }
    }
}

namespace Android.Net
{
    /// <summary>A URI. <see cref="LocalPath"/> (stand-in only) is the file it stands for, when it is a file or a
    /// FileProvider content URI.</summary>
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string text;

        protected Uri(string text, string localPath)
        {
            this.text = text;
            LocalPath = localPath;
        }

        public string LocalPath { get; }

        public string Scheme
        {
            get
            {
                var i = text.IndexOf(':');
                return i < 0 ? null : text.Substring(0, i);
            }
        }

        public string Path
        {
            get
            {
                System.Uri u;
                // AbsolutePath keeps percent escapes, so a%20b stays encoded, while the real
                // getPath decodes it to a b.
                return System.Uri.TryCreate(text, UriKind.Absolute, out u) ? u.AbsolutePath : text;
            }
        }

        public static Uri Parse(string uriString)
        {
            string local = null;
            if (uriString.StartsWith("file://"))
                local = System.Uri.UnescapeDataString(uriString.Substring("file://".Length));
            return new Uri(uriString, local);
        }

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri("file://" + file.AbsolutePath, file.AbsolutePath);
        }

        internal static Uri Content(string authority, Java.IO.File file)
        {
            return new Uri("content://" + authority + "/files/" + System.Uri.EscapeDataString(file.Name), file.AbsolutePath);
        }

        public override string ToString() => text;
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1
    }

    public class NetworkInfo : Java.Lang.Object
    {
        readonly bool connected;

        internal NetworkInfo(bool connected)
        {
            this.connected = connected;
        }

        public bool IsConnected => connected;

        public State GetState() => connected ? State.Connected : State.Disconnected;

        public enum State
        {
            Connecting,
            Connected,
            Suspended,
            Disconnecting,
            Disconnected,
            Unknown
        }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo GetNetworkInfo(ConnectivityType type)
        {
            // Mobile always reads as disconnected, and only Wi-Fi follows
            // AndroidHost.WifiConnected.
            return new NetworkInfo(type == ConnectivityType.Wifi ? AndroidHost.WifiConnected : false);
        }

        /// <summary>
        /// Never null here, even with no Wi-Fi, while the real property is null when no network is
        /// active.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo => new NetworkInfo(AndroidHost.WifiConnected);
    }
}

namespace Android.Net.Wifi
{
    public class WifiInfo : Java.Lang.Object
    {
        public string BSSID => AndroidHost.WifiBssid;

        public string SSID => "\"stand-in\"";
    }

    public class WifiManager : Java.Lang.Object
    {
        public WifiInfo ConnectionInfo => new WifiInfo();

        public bool IsWifiEnabled => AndroidHost.WifiConnected;
    }
}

namespace Android.Runtime
{
    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    /// <summary>Unhandled exceptions of the UI thread are raised here first (AndroidHost's loop).</summary>
    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static void Raise(RaiseThrowableEventArgs args)
        {
            var handlers = UnhandledExceptionRaiser;
            if (handlers == null)
                return;
            foreach (EventHandler<RaiseThrowableEventArgs> h in handlers.GetInvocationList())
            {
                try { h(null, args); }
                catch (Exception) { }
            }
        }
    }

    /// <summary>The designer's static constructors call this; resource ids need no update off-device.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessLocationExtraCommands = "android.permission.ACCESS_LOCATION_EXTRA_COMMANDS";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string AccessWifiState = "android.permission.ACCESS_WIFI_STATE";
            public const string Internet = "android.permission.INTERNET";
            public const string UseCredentials = "android.permission.USE_CREDENTIALS";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    /// <summary>Framework resources (ids 0x01xxxxxx), as layouts name them with "@android:...".</summary>
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int StateFocused = 0x0101009c;
            public const int StateEnabled = 0x0101009e;
            public const int StateChecked = 0x010100a0;
            public const int StatePressed = 0x010100a7;
            public const int StateSelected = 0x010100a1;
            public const int DisableDependentsState = 0x010101ed;
            public const int Text = 0x0101014f;
            public const int TextColor = 0x01010098;
            public const int Src = 0x01010119;
        }

        public sealed class Id
        {
            public const int Background = 0x01020000;
            public const int Content = 0x01020002;
            public const int Empty = 0x01020004;
            public const int List = 0x0102000a;
            public const int Tabcontent = 0x01020011;
            public const int Tabhost = 0x01020012;
            public const int Tabs = 0x01020013;
            public const int Text1 = 0x01020014;
            public const int Text2 = 0x01020015;
        }

        public sealed class Layout
        {
            public const int SimpleListItem1 = 0x01090003;
            public const int SimpleSpinnerItem = 0x01090008;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
        }

        public sealed class Style
        {
            public const int TextAppearanceLarge = 0x01030042;
            public const int TextAppearanceMedium = 0x01030044;
            public const int TextAppearanceSmall = 0x01030046;
        }
    }
}

namespace Android.Text
{
    public interface ICharSequence
    {
        string ToString();
    }

    /// <summary>Styled text; here the plain text of the HTML it came from.</summary>
    public interface ISpanned : ICharSequence
    {
    }

    public class SpannedString : Java.Lang.Object, ISpanned
    {
        readonly string text;

        public SpannedString(string text)
        {
            this.text = text ?? "";
        }

        public override string ToString() => text;
    }

    [Flags]
    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        ModeCompact = 63
    }

    public static class Html
    {
        /// <summary>Turns HTML into its text: line breaks for br/p/div/li, tags dropped, entities decoded.</summary>
        public static ISpanned FromHtml(string source)
        {
            if (source == null)
                return new SpannedString("");
            var s = Regex.Replace(source, @"<\s*(br|/p|/div|/li|/h\d|/tr)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"<[^>]*>", "");
            s = System.Net.WebUtility.HtmlDecode(s);
            return new SpannedString(s.Trim());
        }

        public static ISpanned FromHtml(string source, FromHtmlOptions flags) => FromHtml(source);
    }

    public class Editable : Java.Lang.Object, ICharSequence
    {
        readonly string text;

        internal Editable(string text)
        {
            this.text = text ?? "";
        }

        public override string ToString() => text;
    }

    public interface IEditable : ICharSequence
    {
    }
}

namespace Android.Util
{
    /// <summary>The XML attributes of a view in a layout file.</summary>
    public interface IAttributeSet
    {
        int AttributeCount { get; }

        /// <summary>Qualified name as written, e.g. "android:id" or "local:MvxBind".</summary>
        string GetAttributeName(int index);

        string GetAttributeValue(int index);

        /// <summary>Value by namespace URI and local name (null when absent).</summary>
        string GetAttributeValue(string namespaceUri, string name);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }

        public int DensityDpi { get; set; }

        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        /// <summary>
        /// Same as Density, whereas the real value also applies the user's font size setting.
        /// </summary>
        public float ScaledDensity => Density;
    }

    public static class Log
    {
        /// <summary>
        /// Each method here returns 0, while the real Log methods return the number of bytes
        /// written.
        /// </summary>
        public static int Debug(string tag, string msg) { Console.Error.WriteLine("D/" + tag + ": " + msg); return 0; }

        public static int Info(string tag, string msg) { Console.Error.WriteLine("I/" + tag + ": " + msg); return 0; }

        public static int Warn(string tag, string msg) { Console.Error.WriteLine("W/" + tag + ": " + msg); return 0; }

        public static int Error(string tag, string msg) { Console.Error.WriteLine("E/" + tag + ": " + msg); return 0; }
    }
}

namespace Android.Accounts
{
    /// <summary>Present so the namespace exists (the app imports it but uses nothing from it).</summary>
    public class AccountManager : Java.Lang.Object
    {
    }
}

namespace Android.Telephony
{
    /// <summary>Present so the namespace exists (the app imports it but uses nothing from it).</summary>
    public class TelephonyManager : Java.Lang.Object
    {
    }
}
