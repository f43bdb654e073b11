// Part of the Mono.Android stand-in: Android.Content.Res. Resources are read from the app's own files under
// AndroidHost.ResourceRoot (Resources/layout, drawable*, values; Assets/) and named through the app's Resource
// class (found by reflection).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    /// <summary>
    /// The app's resources by name and id: the Resource class of the app (nested Layout, Id, Drawable, Attribute,
    /// String, ... classes) gives the ids; the files under AndroidHost.ResourceRoot give the content. Public so the
    /// binding side can resolve "@layout/..." and "@id/..." references too.
    /// </summary>
    public static class ResourceTable
    {
        static readonly object gate = new object();
        static Type resourceClass;
        static readonly Dictionary<string, Dictionary<int, string>> namesById = new Dictionary<string, Dictionary<int, string>>();
        static readonly Dictionary<string, Dictionary<string, int>> idsByName = new Dictionary<string, Dictionary<string, int>>();
        static Dictionary<string, string> values;
        static Dictionary<string, Dictionary<string, int>> attrEnums;
        static Dictionary<string, List<string>> styleables;
        static int nextDynamicId = 0x7f800000;

        static readonly Dictionary<string, string> kindByRefType = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "id", "Id" }, { "layout", "Layout" }, { "drawable", "Drawable" }, { "attr", "Attribute" },
            { "string", "String" }, { "color", "Color" }, { "dimen", "Dimension" }, { "style", "Style" },
            { "integer", "Integer" }, { "bool", "Boolean" }, { "xml", "Xml" }, { "raw", "Raw" },
            { "mipmap", "Mipmap" }, { "anim", "Animation" }, { "menu", "Menu" }, { "array", "Array" }
        };

        internal static void Reset()
        {
            lock (gate)
            {
                values = null;
                attrEnums = null;
                styleables = null;
            }
        }

        /// <summary>The app's Resource class: AndroidHost.ResourceClass, else the type named "Resource" with a nested
        /// "Layout" class in AndroidHost.AppAssembly.</summary>
        public static Type ResourceClass
        {
            get
            {
                if (AndroidHost.ResourceClass != null)
                    return AndroidHost.ResourceClass;
                if (resourceClass == null && AndroidHost.AppAssembly != null)
                {
                    Type[] types;
                    try { types = AndroidHost.AppAssembly.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    resourceClass = types.FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
                }
                return resourceClass;
            }
        }

        static Type KindClass(string kind, bool framework)
        {
            var owner = framework ? typeof(Android.Resource) : ResourceClass;
            return owner?.GetNestedType(kind, BindingFlags.Public | BindingFlags.NonPublic);
        }

        static void Load(string kind, bool framework)
        {
            string key = (framework ? "android:" : "") + kind;
            if (namesById.ContainsKey(key) && !(unloaded.Contains(key) && ResourceClass != null))
                return;
            unloaded.Remove(key);
            var byId = new Dictionary<int, string>();
            var byName = new Dictionary<string, int>(StringComparer.Ordinal);
            var cls = KindClass(kind, framework);
            if (cls != null)
            {
                foreach (var f in cls.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (f.FieldType != typeof(int))
                        continue;
                    int v = (int)f.GetValue(null);
                    if (!byId.ContainsKey(v))
                        byId[v] = f.Name;
                    byName[f.Name] = v;
                }
            }
            namesById[key] = byId;
            idsByName[key] = byName;
            // Without a Resource class yet, read the class again once one is known (AppAssembly set later).
            if (cls == null && !framework && ResourceClass == null)
                unloaded.Add(key);
        }

        static readonly HashSet<string> unloaded = new HashSet<string>();

        /// <summary>Name of a resource id of the given kind ("Layout", "Id", "Drawable", "Attribute", "String", ...),
        /// from the app's Resource class (or Android.Resource for framework ids 0x01xxxxxx); null when unknown.</summary>
        public static string NameOf(string kind, int id)
        {
            lock (gate)
            {
                bool framework = (id >> 24) == 0x01;
                Load(kind, framework);
                string name;
                if (namesById[(framework ? "android:" : "") + kind].TryGetValue(id, out name))
                    return framework ? "android:" + name : name;
                return null;
            }
        }

        /// <summary>Id of a named resource of the kind; 0 when the app's Resource class has no such name. Ids
        /// ("Id") unknown to the Resource class get a made-up id, the same for each use of the name.</summary>
        public static int IdOf(string kind, string name, bool framework = false)
        {
            lock (gate)
            {
                Load(kind, framework);
                var map = idsByName[(framework ? "android:" : "") + kind];
                int id;
                if (map.TryGetValue(name, out id))
                    return id;
                var ci = map.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
                if (ci != null)
                    return map[ci];
                if (kind == "Id")
                {
                    id = nextDynamicId++;
                    map[name] = id;
                    namesById[(framework ? "android:" : "") + kind][id] = name;
                    return id;
                }
                return 0;
            }
        }

        /// <summary>Resolves a reference such as "@+id/name", "@id/name", "@android:id/tabhost", "@layout/name" or
        /// "@drawable/name" to its id; 0 when it is not a known reference.</summary>
        public static int ResolveId(string reference)
        {
            if (string.IsNullOrEmpty(reference) || (reference[0] != '@' && reference[0] != '?'))
                return 0;
            var r = reference.Substring(1);
            if (r.StartsWith("+"))
                r = r.Substring(1);
            bool framework = false;
            if (r.StartsWith("android:"))
            {
                framework = true;
                r = r.Substring("android:".Length);
            }
            int slash = r.IndexOf('/');
            if (slash < 0)
                return 0;
            string kind;
            if (!kindByRefType.TryGetValue(r.Substring(0, slash), out kind))
                return 0;
            return IdOf(kind, r.Substring(slash + 1), framework);
        }

        /// <summary>Path of the resource file Resources/&lt;folder&gt;[-qualifiers]/&lt;name&gt;.&lt;ext&gt; (names compared without
        /// case, as the build lower-cases them); null when there is none.</summary>
        public static string FindResourceFile(string folder, string name, params string[] extensions)
        {
            var res = FindChildDirectory(AndroidHost.ResourceRoot, "Resources");
            if (res == null || name == null)
                return null;
            var dirs = Directory.GetDirectories(res)
                .Where(d => string.Equals(System.IO.Path.GetFileName(d), folder, StringComparison.OrdinalIgnoreCase)
                    || System.IO.Path.GetFileName(d).StartsWith(folder + "-", StringComparison.OrdinalIgnoreCase))
                .OrderBy(d => d.Length);
            foreach (var dir in dirs)
            {
                foreach (var file in Directory.GetFiles(dir))
                {
                    var fn = System.IO.Path.GetFileNameWithoutExtension(file);
                    var ext = System.IO.Path.GetExtension(file);
                    if (string.Equals(fn, name, StringComparison.OrdinalIgnoreCase)
                        && (extensions.Length == 0 || extensions.Any(x => string.Equals(x, ext, StringComparison.OrdinalIgnoreCase))))
                        return file;
                }
            }
            return null;
        }

        /// <summary>Path of the layout file for a Resource.Layout id; throws Resources.NotFoundException when missing.</summary>
        public static string LayoutPath(int layoutId)
        {
            var name = NameOf("Layout", layoutId);
            if (name == null)
                throw new Resources.NotFoundException("Resource ID #0x" + layoutId.ToString("x") + " is no Resource.Layout constant");
            var path = FindResourceFile("layout", name, ".xml", ".axml");
            if (path == null)
                throw new Resources.NotFoundException("Layout file " + name + ".xml not found under " +
                    System.IO.Path.Combine(AndroidHost.ResourceRoot, "Resources", "layout"));
            return path;
        }

        /// <summary>Path of an asset (Assets/&lt;path&gt;); null when missing.</summary>
        public static string FindAsset(string path)
        {
            var assets = FindChildDirectory(AndroidHost.ResourceRoot, "Assets");
            if (assets == null)
                return null;
            var full = System.IO.Path.Combine(assets, path.TrimStart('/').Replace('/', System.IO.Path.DirectorySeparatorChar));
            if (File.Exists(full))
                return full;
            var dir = System.IO.Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
                return null;
            return Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(System.IO.Path.GetFileName(f), System.IO.Path.GetFileName(full), StringComparison.OrdinalIgnoreCase));
        }

        static string FindChildDirectory(string parent, string name)
        {
            if (parent == null || !Directory.Exists(parent))
                return null;
            return Directory.GetDirectories(parent).FirstOrDefault(d => string.Equals(System.IO.Path.GetFileName(d), name, StringComparison.OrdinalIgnoreCase));
        }

        static void LoadValues()
        {
            if (values != null)
                return;
            values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            attrEnums = new Dictionary<string, Dictionary<string, int>>(StringComparer.OrdinalIgnoreCase);
            styleables = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            var res = FindChildDirectory(AndroidHost.ResourceRoot, "Resources");
            if (res == null)
                return;
            foreach (var dir in Directory.GetDirectories(res).Where(d => string.Equals(System.IO.Path.GetFileName(d), "values", StringComparison.OrdinalIgnoreCase)))
            {
                foreach (var file in Directory.GetFiles(dir, "*.xml"))
                {
                    XDocument doc;
                    try { doc = XDocument.Load(file); }
                    catch (Exception) { continue; }
                    foreach (var e in doc.Root.Elements())
                    {
                        var name = (string)e.Attribute("name");
                        if (name == null)
                            continue;
                        var type = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                        if (type == "declare-styleable")
                        {
                            var names = new List<string>();
                            foreach (var attr in e.Elements("attr"))
                            {
                                ReadAttr(attr);
                                var an = (string)attr.Attribute("name");
                                if (an != null)
                                    names.Add(an.StartsWith("android:") ? an.Substring("android:".Length) : an);
                            }
                            styleables[name] = names;
                            continue;
                        }
                        if (type == "attr")
                        {
                            ReadAttr(e);
                            continue;
                        }
                        values[type + "/" + name] = e.Value;
                    }
                }
            }
        }

        static void ReadAttr(XElement attr)
        {
            var name = (string)attr.Attribute("name");
            var items = attr.Elements().Where(x => x.Name.LocalName == "enum" || x.Name.LocalName == "flag").ToList();
            if (name == null || items.Count == 0)
                return;
            var map = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (var item in items)
                map[(string)item.Attribute("name")] = ParseInt((string)item.Attribute("value"));
            attrEnums[name] = map;
        }

        internal static int ParseInt(string s)
        {
            s = s.Trim();
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return int.Parse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return int.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>Value of a values resource ("string", "color", "dimen", "integer", "bool") by name; null when missing.</summary>
        public static string GetValue(string type, string name)
        {
            lock (gate)
            {
                LoadValues();
                string v;
                return values.TryGetValue(type + "/" + name, out v) ? v : null;
            }
        }

        /// <summary>Attribute names of a &lt;declare-styleable&gt; of values/*.xml in file order; null when not declared.</summary>
        public static IList<string> GetStyleableAttributes(string styleableName)
        {
            lock (gate)
            {
                LoadValues();
                List<string> list;
                return styleables.TryGetValue(styleableName, out list) ? list.ToList() : null;
            }
        }

        /// <summary>Name of the field of the app's Resource.Styleable class that holds this very array; null when none.</summary>
        public static string StyleableNameOf(int[] attrs)
        {
            var cls = ResourceClass?.GetNestedType("Styleable", BindingFlags.Public | BindingFlags.NonPublic);
            if (cls == null || attrs == null)
                return null;
            foreach (var f in cls.GetFields(BindingFlags.Public | BindingFlags.Static))
                if (f.FieldType == typeof(int[]) && ReferenceEquals(f.GetValue(null), attrs))
                    return f.Name;
            return null;
        }

        /// <summary>Id of "name" ("type/name", "@type/name" or "package:type/name" also work) of the resource type
        /// ("layout", "id", "drawable", ...); 0 when the app's Resource class has none (as Resources.GetIdentifier).</summary>
        public static int GetIdentifier(string name, string defType)
        {
            if (string.IsNullOrEmpty(name))
                return 0;
            var n = name.TrimStart('@', '+');
            var colon = n.IndexOf(':');
            if (colon >= 0)
                n = n.Substring(colon + 1);
            var slash = n.IndexOf('/');
            var type = defType;
            if (slash >= 0)
            {
                type = n.Substring(0, slash);
                n = n.Substring(slash + 1);
            }
            string kind;
            if (type == null || !kindByRefType.TryGetValue(type, out kind))
                return 0;
            lock (gate)
            {
                Load(kind, false);
                var map = idsByName[kind];
                int id;
                if (map.TryGetValue(n, out id))
                    return id;
                var ci = map.Keys.FirstOrDefault(k => string.Equals(k, n, StringComparison.OrdinalIgnoreCase));
                return ci != null ? map[ci] : 0;
            }
        }

        /// <summary>Value of an enum or flag name of a declared attr (attrs.xml); null when not declared.</summary>
        public static int? GetAttrEnum(string attrName, string value)
        {
            lock (gate)
            {
                LoadValues();
                Dictionary<string, int> map;
                if (!attrEnums.TryGetValue(attrName, out map))
                    return null;
                int total = 0;
                foreach (var part in value.Split('|'))
                {
                    int v;
                    if (!map.TryGetValue(part.Trim(), out v))
                        return null;
                    total |= v;
                }
                return total;
            }
        }

        /// <summary>Resolves "@string/x", "@color/x", "@dimen/x", "@integer/x", "@bool/x" to their values (followed
        /// through further references); any other text is returned as it is.</summary>
        public static string Resolve(string raw)
        {
            for (int i = 0; i < 8 && raw != null && raw.StartsWith("@") && raw.Contains("/"); i++)
            {
                var r = raw.Substring(1);
                if (r.StartsWith("android:"))
                    return raw;
                var slash = r.IndexOf('/');
                var type = r.Substring(0, slash);
                if (type != "string" && type != "color" && type != "dimen" && type != "integer" && type != "bool")
                    return raw;
                var v = GetValue(type, r.Substring(slash + 1));
                if (v == null)
                    return raw;
                raw = v;
            }
            return raw;
        }

        /// <summary>Reads a drawable resource: a bitmap file becomes a BitmapDrawable, a colour a ColorDrawable,
        /// any other (XML) drawable a plain Drawable. Null when the file is missing.</summary>
        public static Drawable LoadDrawable(string name)
        {
            if (name == null)
                return null;
            var file = FindResourceFile("drawable", name, ".png", ".jpg", ".jpeg", ".gif", ".webp", ".bmp")
                ?? FindResourceFile("mipmap", name, ".png", ".jpg", ".jpeg", ".gif", ".webp", ".bmp");
            if (file != null)
            {
                var bytes = File.ReadAllBytes(file);
                var bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                return bitmap == null ? new Drawable() : new BitmapDrawable(bitmap) { Name = name };
            }
            file = FindResourceFile("drawable", name, ".xml");
            return file == null ? null : new Drawable { Name = name };
        }

        /// <summary>Reads a drawable given by an attribute value: "@drawable/x", "@mipmap/x", "@color/x" or "#rrggbb".</summary>
        public static Drawable DrawableFromValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            var resolved = Resolve(value);
            if (resolved.StartsWith("#"))
                return new ColorDrawable(Color.ParseColor(resolved));
            if (resolved.StartsWith("@drawable/") || resolved.StartsWith("@mipmap/"))
                return LoadDrawable(resolved.Substring(resolved.IndexOf('/') + 1));
            return null;
        }
    }

    /// <summary>The app's resources (drawables, strings, display metrics).</summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Shared = new Resources();

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        public DisplayMetrics DisplayMetrics => new DisplayMetrics
        {
            Density = AndroidHost.Density,
            WidthPixels = AndroidHost.ScreenWidth,
            HeightPixels = AndroidHost.ScreenHeight,
            DensityDpi = (int)(160 * AndroidHost.Density)
        };

        /// <summary>
        /// Only drawable and mipmap folders are searched, and the folder with the shortest name
        /// wins rather than the best match for the device configuration as in Android. An XML
        /// drawable gives a plain Drawable here, whereas Android inflates it into its real drawable
        /// type.
        /// </summary>
        public Drawable GetDrawable(int id)
        {
            var name = ResourceTable.NameOf("Drawable", id);
            var d = ResourceTable.LoadDrawable(name);
            if (d == null)
                throw new NotFoundException("Drawable resource #0x" + id.ToString("x") + (name == null ? "" : " (" + name + ")") + " not found");
            return d;
        }

        /// <summary>
        /// The theme argument is ignored in this stub, so this behaves exactly like
        /// GetDrawable(id). Android applies the theme when it inflates the drawable.
        /// </summary>
        public Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);

        /// <summary>The app's Resource.&lt;defType&gt;.&lt;name&gt; id; 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage) => ResourceTable.GetIdentifier(name, defType);

        /// <summary>
        /// Only these six kinds are searched, so an id of any other kind, such as a dimen or style,
        /// throws NotFoundException here. Android returns the entry name for a resource of any
        /// type.
        /// </summary>
        public string GetResourceEntryName(int resid)
        {
            foreach (var kind in new[] { "Id", "Layout", "Drawable", "String", "Attribute", "Color" })
            {
                var n = ResourceTable.NameOf(kind, resid);
                if (n != null)
                    return n;
            }
            throw new NotFoundException("Unable to find resource ID #0x" + resid.ToString("x"));
        }

        /// <summary>
        /// Values come only from a folder named exactly values, so qualified folders such as
        /// values-land are never read. Android picks among them by the current configuration.
        /// </summary>
        public string GetString(int id)
        {
            var name = ResourceTable.NameOf("String", id);
            var v = name == null ? null : ResourceTable.GetValue("string", name);
            if (v == null)
                throw new NotFoundException("String resource #0x" + id.ToString("x") + " not found");
            return v;
        }

        public Color GetColor(int id)
        {
            var name = ResourceTable.NameOf("Color", id);
            var v = name == null ? null : ResourceTable.Resolve(ResourceTable.GetValue("color", name));
            if (v == null)
                throw new NotFoundException("Color resource #0x" + id.ToString("x") + " not found");
            return Color.ParseColor(v);
        }

        /// <summary>A theme: reads styled attributes from a view's XML attributes.</summary>
        public class Theme : Java.Lang.Object
        {
            readonly Context context;

            internal Theme(Context context)
            {
                this.context = context;
            }

            /// <summary>
            /// defStyleAttr and defStyleRes are ignored, and values come only from the attribute
            /// set, never from the theme or a style. Android falls back to the default style and
            /// the theme for attributes the set does not give.
            /// </summary>
            public TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
            {
                var names = new string[attrs.Length];
                var vals = new string[attrs.Length];
                var styleable = ResourceTable.StyleableNameOf(attrs);
                var declared = styleable == null ? null : ResourceTable.GetStyleableAttributes(styleable);
                for (int i = 0; i < attrs.Length; i++)
                {
                    var name = ResourceTable.NameOf("Attribute", attrs[i]);
                    if (name == null && declared != null && i < declared.Count)
                        name = declared[i];
                    bool framework = (attrs[i] >> 24) == 0x01;
                    if (name != null && name.StartsWith("android:"))
                        name = name.Substring("android:".Length);
                    names[i] = name;
                    vals[i] = name == null || set == null ? null : AttributeLookup.ByLocalName(set, name, framework);
                }
                return new TypedArray(context, names, vals);
            }

            public TypedArray ObtainStyledAttributes(int[] attrs)
            {
                return ObtainStyledAttributes(null, attrs, 0, 0);
            }
        }
    }

    static class AttributeLookup
    {
        /// <summary>The attribute with the local name; for an app attribute one with another prefix than "android" is
        /// preferred (an app attr "text" is not android:text), for a framework one the "android" prefix.</summary>
        internal static string ByLocalName(Android.Util.IAttributeSet set, string localName, bool framework)
        {
            string fallback = null;
            for (int i = 0; i < set.AttributeCount; i++)
            {
                var n = set.GetAttributeName(i);
                var colon = n.IndexOf(':');
                var local = colon < 0 ? n : n.Substring(colon + 1);
                if (!string.Equals(local, localName, StringComparison.OrdinalIgnoreCase))
                    continue;
                bool android = colon > 0 && n.Substring(0, colon) == "android";
                if (android == framework)
                    return set.GetAttributeValue(i);
                if (fallback == null)
                    fallback = set.GetAttributeValue(i);
            }
            return fallback;
        }
    }

    /// <summary>Attribute values picked for a styleable (ObtainStyledAttributes), by index.</summary>
    public class TypedArray : Java.Lang.Object
    {
        readonly Context context;
        readonly string[] names;
        readonly string[] values;

        internal TypedArray(Context context, string[] names, string[] values)
        {
            this.context = context;
            this.names = names;
            this.values = values;
        }

        public int Length() => values.Length;

        public bool HasValue(int index) => index >= 0 && index < values.Length && values[index] != null;

        string Raw(int index) => HasValue(index) ? ResourceTable.Resolve(values[index]) : null;

        public string GetString(int index) => Raw(index);

        public string GetText(int index) => Raw(index);

        public bool GetBoolean(int index, bool defValue)
        {
            var v = Raw(index);
            bool b;
            return v != null && bool.TryParse(v, out b) ? b : defValue;
        }

        public int GetInteger(int index, int defValue)
        {
            var v = Raw(index);
            if (v == null)
                return defValue;
            try { return ResourceTable.ParseInt(v); }
            catch (FormatException) { }
            return ResourceTable.GetAttrEnum(names[index], v) ?? defValue;
        }

        public int GetInt(int index, int defValue) => GetInteger(index, defValue);

        public float GetFloat(int index, float defValue)
        {
            var v = Raw(index);
            float f;
            return v != null && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : defValue;
        }

        public Color GetColor(int index, int defValue)
        {
            var v = Raw(index);
            if (v == null || !v.StartsWith("#"))
                return new Color(defValue);
            return Color.ParseColor(v);
        }

        public float GetDimension(int index, float defValue)
        {
            var v = Raw(index);
            return v == null ? defValue : Android.Views.View.ParseDimension(v, defValue);
        }

        /// <summary>
        /// The dimension is truncated toward zero here. Android rounds it to the nearest pixel and
        /// makes any non-zero size at least one pixel.
        /// </summary>
        public int GetDimensionPixelSize(int index, int defValue) => (int)GetDimension(index, defValue);

        public int GetResourceId(int index, int defValue)
        {
            var v = HasValue(index) ? values[index] : null;
            var id = v == null ? 0 : ResourceTable.ResolveId(v);
            return id == 0 ? defValue : id;
        }

        public Drawable GetDrawable(int index)
        {
            return ResourceTable.DrawableFromValue(HasValue(index) ? values[index] : null);
        }

        /// <summary>
        /// Empty in this stub, so the array stays usable after the call. Android returns it to a
        /// pool, and later calls on a recycled array throw.
        /// </summary>
        public void Recycle()
        {
        }
    }

    /// <summary>The app's assets (Assets/ under AndroidHost.ResourceRoot).</summary>
    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        /// <summary>
        /// When the exact path is missing, the file name is matched without regard to case, which
        /// Android's asset manager does not do. A missing asset throws
        /// System.IO.FileNotFoundException here rather than the Java exception type Android raises.
        /// </summary>
        public Stream Open(string fileName)
        {
            var path = ResourceTable.FindAsset(fileName);
            if (path == null)
                throw new FileNotFoundException("Asset not found: " + fileName);
            return File.OpenRead(path);
        }

        public string[] List(string path)
        {
            var asset = ResourceTable.FindAsset(path);
            var dir = System.IO.Path.Combine(AndroidHost.ResourceRoot, "Assets", path);
            return Directory.Exists(dir) ? Directory.GetFileSystemEntries(dir).Select(global::System.IO.Path.GetFileName).ToArray() : new string[0];
        }
    }
}
