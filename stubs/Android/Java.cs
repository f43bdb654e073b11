// Stand-in for the Java.Lang and Java.IO types of Mono.Android that the app calls: Java.Lang.Object (base of
// every Android object here) and Java.IO.File.
using System;

namespace Java.Lang
{
    /// <summary>
    /// Base of the Android objects. Dispose only marks the object; values converted from bool or string are kept
    /// so they can be read back.
    /// </summary>
    public class Object : IDisposable
    {
        internal object BoxedValue;

        public IntPtr Handle { get; } = new IntPtr(1);

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            Dispose(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public override string ToString()
        {
            return BoxedValue != null ? BoxedValue.ToString() : base.ToString();
        }

        public override bool Equals(object obj)
        {
            if (BoxedValue != null && obj is Object other)
                return Equals(BoxedValue, other.BoxedValue);
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return BoxedValue != null ? BoxedValue.GetHashCode() : base.GetHashCode();
        }

        public static implicit operator Object(bool value)
        {
            return new Object { BoxedValue = value };
        }

        public static implicit operator Object(string value)
        {
            return value == null ? null : new Object { BoxedValue = value };
        }

        public static implicit operator Object(int value)
        {
            return new Object { BoxedValue = value };
        }

        /// <summary>Wraps any .NET value (what Java.Lang.Object.FromArray/JavaObject would hold).</summary>
        public static Object Wrap(object value)
        {
            return value == null ? null : value as Object ?? new Object { BoxedValue = value };
        }

        /// <summary>The .NET value a wrapped object holds, or the object itself.</summary>
        public static object Unwrap(Object value)
        {
            return value?.BoxedValue ?? value;
        }
    }
}

namespace Java.IO
{
    /// <summary>A file path, as java.io.File.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path;
        }

        public File(File dir, string name)
        {
            Path = System.IO.Path.Combine(dir.Path, name);
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public string Name => System.IO.Path.GetFileName(Path);

        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

        public bool IsReadable { get; private set; } = true;

        public bool SetReadable(bool readable)
        {
            IsReadable = readable;
            return Exists();
        }

        public bool Delete()
        {
            if (!System.IO.File.Exists(Path))
                return false;
            System.IO.File.Delete(Path);
            return true;
        }

        public bool Mkdirs()
        {
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }

        public override string ToString() => Path;
    }
}

namespace Java.Util
{
    /// <summary>Present so the namespace exists (the app imports it but uses nothing from it).</summary>
    public sealed class UUID : Java.Lang.Object
    {
        readonly System.Guid value;

        UUID(System.Guid value)
        {
            this.value = value;
        }

        public static UUID RandomUUID() => new UUID(System.Guid.NewGuid());

        public override string ToString() => value.ToString();
    }
}

namespace Org.Json
{
    /// <summary>Present so the namespace exists (the app imports it but uses nothing from it).</summary>
    public class JSONObject : Java.Lang.Object
    {
    }
}
