// Part of the Mono.Android stand-in: Android.Content (Context, Intent, flags), Android.Content.PM (package
// manager, permissions) and Android.Content.Res (resources, themes, typed arrays read from the app's own
// Resources folder and Resource class).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
        Append = 32768
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        NoHistory = 0x40000000,
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
        SingleTop = 0x20000000,
        ClearWhenTaskReset = 0x80000
    }

    /// <summary>Android context: system services, resources, files and starting activities.</summary>
    public class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string WifiService = "wifi";
        public const string LayoutInflaterService = "layout_inflater";
        public const string WindowService = "window";
        public const string InputMethodService = "input_method";

        Android.Views.LayoutInflater inflater;
        Resources.Theme theme;

        public virtual Resources Resources => Resources.Shared;

        public virtual Resources.Theme Theme => theme ?? (theme = new Resources.Theme(this));

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual string PackageName => PackageManager.AppPackageName;

        public virtual Context ApplicationContext => AndroidHost.Application;

        public virtual Java.IO.File FilesDir
        {
            get
            {
                Directory.CreateDirectory(AndroidHost.DataDirectory);
                return new Java.IO.File(AndroidHost.DataDirectory);
            }
        }

        public virtual Java.IO.File CacheDir
        {
            get
            {
                var dir = Path.Combine(AndroidHost.DataDirectory, "cache");
                Directory.CreateDirectory(dir);
                return new Java.IO.File(dir);
            }
        }

        /// <summary>
        /// The window and input_method names return null in this stub, unlike Android, which
        /// returns the window manager and the input method manager for them.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService:
                    return new Android.Net.ConnectivityManager();
                case WifiService:
                    return new Android.Net.Wifi.WifiManager();
                case LayoutInflaterService:
                    return inflater ?? (inflater = new Android.Views.LayoutInflater(this));
                default:
                    return null;
            }
        }

        public virtual void StartActivity(Intent intent)
        {
            AndroidHost.StartActivity(this, intent);
        }

        public virtual void StartActivity(Type activityType)
        {
            StartActivity(new Intent(this, activityType));
        }

        public virtual Stream OpenFileOutput(string name, FileCreationMode mode)
        {
            var path = GetFileStreamPath(name).Path;
            return new FileStream(path, mode == FileCreationMode.Append ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }

        public virtual Stream OpenFileInput(string name)
        {
            return File.OpenRead(GetFileStreamPath(name).Path);
        }

        /// <summary>
        /// A name holding a path separator is simply combined into the path here, while Android
        /// throws IllegalArgumentException for it.
        /// </summary>
        public virtual Java.IO.File GetFileStreamPath(string name)
        {
            return new Java.IO.File(Path.Combine(FilesDir.Path, name));
        }

        public virtual string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        public virtual Android.Content.Res.AssetManager Assets => Android.Content.Res.AssetManager.Instance;
    }

    /// <summary>
    /// The base context is only stored: the inherited members do not forward to it, unlike Android,
    /// where a ContextWrapper passes its calls on to its base context.
    /// </summary>
    public class ContextWrapper : Context
    {
        public ContextWrapper()
        {
        }

        public ContextWrapper(Context baseContext)
        {
            BaseContext = baseContext;
        }

        public Context BaseContext { get; }
    }

    public class ContextThemeWrapper : ContextWrapper
    {
    }

    /// <summary>An intent: the activity class to start (ComponentType) or an action for another app.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>
        /// The package context is ignored here; Android takes the package name of the component
        /// from it.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        public Intent(Intent other)
        {
            Action = other.Action;
            ComponentType = other.ComponentType;
            Flags = other.Flags;
            Data = other.Data;
            Type = other.Type;
            Extras = new Bundle(other.Extras);
        }

        public string Action { get; set; }

        /// <summary>The activity class this intent starts (stand-in for its ComponentName).</summary>
        public Type ComponentType { get; set; }

        public ActivityFlags Flags { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; set; }

        public Bundle Extras { get; private set; } = new Bundle();

        public Intent SetClass(Context packageContext, Type type)
        {
            ComponentType = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        /// <summary>
        /// Setting the data leaves Type as it is in this stub, while Android's setData clears any
        /// type set before.
        /// </summary>
        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        /// <summary>
        /// Setting the type leaves Data as it is here, while Android's setType clears any data set
        /// before.
        /// </summary>
        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value) { Extras.Put(name, value); return this; }

        public Intent PutExtra(string name, int value) { Extras.Put(name, value); return this; }

        public Intent PutExtra(string name, long value) { Extras.Put(name, value); return this; }

        public Intent PutExtra(string name, bool value) { Extras.Put(name, value); return this; }

        public Intent PutExtra(string name, IParcelable value) { Extras.Put(name, value); return this; }

        public Intent PutExtra(string name, Bundle value) { Extras.Put(name, value); return this; }

        public Intent PutExtras(Bundle extras)
        {
            foreach (var key in extras.KeySet())
                Extras.Put(key, extras.Get(key));
            return this;
        }

        public bool HasExtra(string name) => Extras.ContainsKey(name);

        public string GetStringExtra(string name) => Extras.GetString(name);

        public int GetIntExtra(string name, int defaultValue) => Extras.ContainsKey(name) ? Extras.GetInt(name) : defaultValue;

        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.ContainsKey(name) ? Extras.GetBoolean(name) : defaultValue;

        public Java.Lang.Object GetParcelableExtra(string name) => Extras.Get(name) as Java.Lang.Object;

        public Bundle GetBundleExtra(string name) => Extras.Get(name) as Bundle;

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras.Put(ExtraIntent, target);
            chooser.Extras.Put(ExtraTitle, title);
            return chooser;
        }

        /// <summary>One line telling what the intent asks for (used for the pop-up of an external intent).</summary>
        public string Describe()
        {
            if (Action == ActionChooser && Extras.Get(ExtraIntent) is Intent inner)
                return "Chooser \"" + Extras.GetString(ExtraTitle) + "\": " + inner.Describe();
            var parts = new List<string>();
            parts.Add(ComponentType != null ? ComponentType.Name : (Action ?? "(no action)"));
            if (Data != null)
                parts.Add(Data.ToString() + (Data.LocalPath != null ? " = " + Data.LocalPath : ""));
            if (Type != null)
                parts.Add("(" + Type + ")");
            if (Extras.Get(ExtraStream) is Android.Net.Uri stream)
                parts.Add("stream " + stream + (stream.LocalPath != null ? " = " + stream.LocalPath : ""));
            return string.Join(" ", parts);
        }

        public override string ToString() => Describe();
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 16,
        KeyboardHidden = 32,
        Orientation = 128,
        ScreenLayout = 256,
        ScreenSize = 1024
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        Sensor = 4
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public string VersionName { get; set; }

        public int VersionCode { get; set; }
    }

    /// <summary>Reports the app's package with <see cref="AndroidHost.VersionName"/>.</summary>
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        internal static string AppPackageName
        {
            get
            {
                var ns = ResourceTable.ResourceClass?.Namespace;
                return ns ?? "app";
            }
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }

        /// <summary>
        /// Any package name gets an answer here, with version code 1, while Android throws
        /// NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            return new PackageInfo { PackageName = packageName, VersionName = AndroidHost.VersionName, VersionCode = 1 };
        }
    }
}
