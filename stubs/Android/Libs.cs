// Stand-ins for the small Android libraries the app calls: SignaturePad (SignaturePadView), AndHUD (pop-ups),
// Xamarin.Auth (Account), Plugin.DeviceInfo (CrossDeviceInfo), ModernHttpClient (NativeMessageHandler, handing on
// to HttpClientHandler) and Xamarin.Essentials' SecureStorage (a file in the app's data folder, since the real
// package throws off-device).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Color = Android.Graphics.Color;

namespace SignaturePad
{
    /// <summary>
    /// A signature pad. Points holds every stroke's points, strokes separated by PointF.Empty. Stand-in only:
    /// AddStroke signs as a finger would.
    /// </summary>
    public class SignaturePadView : Android.Widget.RelativeLayout
    {
        readonly List<PointF[]> strokes = new List<PointF[]>();

        public SignaturePadView(Context context) : base(context)
        {
        }

        public SignaturePadView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>Wrapping, the pad (its drawing canvas fills it) takes the height left to it, as the control does.</summary>
        protected internal override int WrapHeight(int available) => available;

        public float StrokeWidth { get; set; } = 2f;

        public Color StrokeColor { get; set; } = Color.Black;

        public Color BackgroundColor { get; set; } = Color.White;

        public event EventHandler StrokeCompleted;

        public event EventHandler Cleared;

        public bool IsBlank => strokes.Count == 0;

        /// <summary>Stand-in only: the strokes, each its points.</summary>
        public IList<PointF[]> Strokes => strokes.ToList();

        public PointF[] Points
        {
            get
            {
                var list = new List<PointF>();
                foreach (var s in strokes)
                {
                    if (list.Count > 0)
                        list.Add(PointF.Empty);
                    list.AddRange(s);
                }
                return list.ToArray();
            }
        }

        /// <summary>Replaces the drawing with the points (strokes separated by PointF.Empty).</summary>
        public void LoadPoints(PointF[] loadedPoints)
        {
            strokes.Clear();
            if (loadedPoints == null)
                return;
            var current = new List<PointF>();
            foreach (var p in loadedPoints)
            {
                if (p.IsEmpty)
                {
                    if (current.Count > 0)
                        strokes.Add(current.ToArray());
                    current.Clear();
                }
                else
                    current.Add(p);
            }
            if (current.Count > 0)
                strokes.Add(current.ToArray());
        }

        /// <summary>Stand-in only: draws one stroke through the points and raises StrokeCompleted.</summary>
        public void AddStroke(params PointF[] points)
        {
            if (points == null || points.Length == 0)
                return;
            strokes.Add(points.ToArray());
            StrokeCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            strokes.Clear();
            Cleared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The signature as a bitmap of the pad's size (or, before layout, of the points' extent): the background
        /// colour unless transparent, then the strokes in the foreground colour when drawPoints.
        /// </summary>
        public Bitmap GetImage(Color foregroundColor, Color backgroundColor, bool transparent, bool drawPoints)
        {
            var all = strokes.SelectMany(s => s).ToList();
            int w = Width > 0 ? Width : (all.Count > 0 ? (int)Math.Ceiling(all.Max(p => p.X) + StrokeWidth + 1) : 1);
            int h = Height > 0 ? Height : (all.Count > 0 ? (int)Math.Ceiling(all.Max(p => p.Y) + StrokeWidth + 1) : 1);
            var bitmap = Bitmap.CreateBitmap(Math.Max(1, w), Math.Max(1, h), Bitmap.Config.Argb8888);
            using (var canvas = new Canvas(bitmap))
            {
                if (!transparent)
                    canvas.DrawColor(backgroundColor);
                if (drawPoints)
                {
                    var paint = new Paint { AntiAlias = true, Color = foregroundColor, StrokeWidth = StrokeWidth };
                    foreach (var s in strokes)
                        canvas.DrawPolyline(s, paint);
                }
            }
            return bitmap;
        }

        public Bitmap GetImage(Color strokeColor, Color fillColor) => GetImage(strokeColor, fillColor, false, true);
    }
}

namespace AndroidHUD
{
    public enum MaskType
    {
        None = 1,
        Clear = 2,
        Black = 3
    }

    /// <summary>Progress, success and error pop-ups, kept as AndroidHost pop-up messages ("Progress", "Success",
    /// "Error"). A pop-up with a timeout closes after it; a tap (AndroidHost.TapPopup) runs the click action.</summary>
    public class AndHUD
    {
        static readonly AndHUD shared = new AndHUD();

        public static AndHUD Shared => shared;

        static readonly string[] kinds = { "Progress", "Success", "Error" };

        void Open(string kind, string status, TimeSpan? timeout, Action clickCallback)
        {
            Dismiss();
            var message = new PopupMessage { Kind = kind, Text = status, IsOpen = true };
            if (clickCallback != null)
                message.OnButton = _ => clickCallback();
            else
                message.OnButton = _ => message.IsOpen = false;
            AndroidHost.AddPopup(message);
            if (timeout.HasValue)
            {
                Timer timer = null;
                timer = new Timer(_ =>
                {
                    message.IsOpen = false;
                    timer?.Dispose();
                }, null, timeout.Value, Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>
        /// In this stub progress, maskType, centered and cancelCallback are ignored and context is
        /// unused. AndHUD itself shows a progress figure for a progress of zero or more and masks
        /// the screen by mask type.
        /// </summary>
        public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null, bool centered = true, Action cancelCallback = null)
        {
            Open("Progress", status, timeout, clickCallback);
        }

        public void ShowSuccess(Context context, string status = null, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null, Action cancelCallback = null)
        {
            Open("Success", status, timeout, clickCallback);
        }

        public void ShowError(Context context, string status = null, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null, Action cancelCallback = null)
        {
            Open("Error", status, timeout, clickCallback);
        }

        public void ShowToast(Context context, string status, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, bool centered = true, Action clickCallback = null, Action cancelCallback = null)
        {
            Open("Toast", status, timeout ?? TimeSpan.FromSeconds(2), clickCallback);
        }

        public void Dismiss(Context context = null)
        {
            foreach (var kind in kinds)
                AndroidHost.ClosePopups(kind);
        }
    }
}

namespace Xamarin.Auth
{
    /// <summary>An account: a user name and string properties.</summary>
    public class Account
    {
        public Account() : this("", new Dictionary<string, string>())
        {
        }

        public Account(string username) : this(username, new Dictionary<string, string>())
        {
        }

        public Account(string username, IDictionary<string, string> properties)
        {
            Username = username;
            Properties = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
        }

        public string Username { get; set; }

        public Dictionary<string, string> Properties { get; }

        /// <summary>The account as one line: "__username__=name&amp;key=value...", each part URL-escaped.</summary>
        public string Serialize()
        {
            var parts = new List<string> { "__username__=" + Uri.EscapeDataString(Username ?? "") };
            parts.AddRange(Properties.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? "")));
            return string.Join("&", parts);
        }

        public static Account Deserialize(string serializedString)
        {
            var account = new Account();
            foreach (var part in (serializedString ?? "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = part.IndexOf('=');
                var key = Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq));
                var value = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1));
                if (key == "__username__")
                    account.Username = value;
                else
                    account.Properties[key] = value;
            }
            return account;
        }

        public override string ToString() => "[Account: Username=" + Username + "]";
    }
}

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Unknown,
        Android,
        iOS,
        WindowsPhone,
        Windows,
        WindowsTablet,
        WindowsPhoneRT,
        Tizen,
        UWP,
        macOS,
        tvOS,
        watchOS
    }

    public interface IDeviceInfo
    {
        string Id { get; }

        string Model { get; }

        string Version { get; }

        Platform Platform { get; }

        string Manufacturer { get; }

        string DeviceName { get; }
    }
}

namespace Plugin.DeviceInfo
{
    using Plugin.DeviceInfo.Abstractions;

    public static class CrossDeviceInfo
    {
        sealed class StandIn : IDeviceInfo
        {
            /// <summary>
            /// Id is a fixed string in this stub, unlike the plugin, which returns the device's
            /// Android ID.
            /// </summary>
            public string Id => "stand-in";

            public string Model => Android.OS.Build.Model;

            public string Version => Android.OS.Build.VERSION.Release;

            public Platform Platform => Platform.Android;

            public string Manufacturer => Android.OS.Build.Manufacturer;

            public string DeviceName => Android.OS.Build.Product;
        }

        static readonly IDeviceInfo current = new StandIn();

        public static IDeviceInfo Current => current;

        public static bool IsSupported => true;
    }
}

namespace ModernHttpClient
{
    /// <summary>Hands on to HttpClientHandler; each request in flight counts as work for AndroidHost.WaitForIdle.</summary>
    public class NativeMessageHandler : HttpClientHandler
    {
        public NativeMessageHandler()
        {
        }

        /// <summary>
        /// Both flags are ignored and every request goes through HttpClientHandler, unlike
        /// ModernHttpClient, which sends requests through OkHttp.
        /// </summary>
        public NativeMessageHandler(bool throwOnCaptiveNetwork, bool customSSLVerification)
        {
        }

        public bool DisableCaching { get; set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (DisableCaching && request.Headers.CacheControl == null)
                request.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
            AndroidHost.BeginWork();
            try
            {
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                AndroidHost.EndWork();
            }
        }
    }
}

namespace Xamarin.Essentials
{
    /// <summary>Secure storage kept in a file of the app's data folder (AndroidHost.DataDirectory). The tasks are
    /// complete when returned, so blocking on them is safe on the UI thread.</summary>
    public static class SecureStorage
    {
        static readonly object gate = new object();

        /// <summary>The file holding the entries: DataDirectory/.xamarin_essentials_securestorage.</summary>
        public static string FilePath => Path.Combine(AndroidHost.DataDirectory, ".xamarin_essentials_securestorage");

        /// <summary>
        /// Entries are kept as base64 text without encryption here, unlike Xamarin.Essentials,
        /// which encrypts each value with a key from the Android KeyStore before keeping it in
        /// shared preferences.
        /// </summary>
        static Dictionary<string, string> Read()
        {
            var map = new Dictionary<string, string>();
            if (!File.Exists(FilePath))
                return map;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var tab = line.IndexOf('\t');
                if (tab <= 0)
                    continue;
                try
                {
                    map[Encoding.UTF8.GetString(Convert.FromBase64String(line.Substring(0, tab)))] =
                        Encoding.UTF8.GetString(Convert.FromBase64String(line.Substring(tab + 1)));
                }
                catch (FormatException)
                {
                }
            }
            return map;
        }

        static void Write(Dictionary<string, string> map)
        {
            Directory.CreateDirectory(AndroidHost.DataDirectory);
            File.WriteAllLines(FilePath, map.Select(kv =>
                Convert.ToBase64String(Encoding.UTF8.GetBytes(kv.Key)) + "\t" + Convert.ToBase64String(Encoding.UTF8.GetBytes(kv.Value ?? ""))));
        }

        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            lock (gate)
            {
                string v;
                return Task.FromResult(Read().TryGetValue(key, out v) ? v : null);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            lock (gate)
            {
                var map = Read();
                map[key] = value;
                Write(map);
            }
            return Task.FromResult(true);
        }

        public static bool Remove(string key)
        {
            lock (gate)
            {
                var map = Read();
                if (!map.Remove(key))
                    return false;
                Write(map);
                return true;
            }
        }

        public static void RemoveAll()
        {
            lock (gate)
            {
                if (File.Exists(FilePath))
                    File.Delete(FilePath);
            }
        }
    }
}
