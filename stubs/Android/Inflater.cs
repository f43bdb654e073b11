// Part of the Mono.Android stand-in: Android.Views.LayoutInflater. Reads the app's Resources/layout XML files
// (the file name is the Resource.Layout constant's name), makes views by element name, gives them ids through
// Resource.Id and keeps each element's XML attributes on the view (View.Attributes).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Android.Views
{
    /// <summary>Arguments of LayoutInflater.ViewInflated: a view made from a layout element, after its attributes
    /// were applied and its children added.</summary>
    public class ViewInflatedEventArgs : EventArgs
    {
        public ViewInflatedEventArgs(View view, AttributeSet attributes, LayoutInflater inflater)
        {
            View = view;
            Attributes = attributes;
            Inflater = inflater;
        }

        public View View { get; }

        public AttributeSet Attributes { get; }

        public LayoutInflater Inflater { get; }
    }

    /// <summary>Makes view trees from the app's layout files.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        static readonly List<Func<string, Context, IAttributeSet, View>> viewFactories = new List<Func<string, Context, IAttributeSet, View>>();

        public LayoutInflater(Context context)
        {
            Context = context;
        }

        protected LayoutInflater(LayoutInflater original, Context newContext)
        {
            Context = newContext;
            Factory = original.Factory;
        }

        public Context Context { get; }

        /// <summary>Makes a view for an element name, or returns null to leave it to the next factory.</summary>
        public interface IFactory
        {
            View OnCreateView(string name, Context context, IAttributeSet attrs);
        }

        /// <summary>This inflater's factory, asked first for every element.</summary>
        public IFactory Factory { get; set; }

        /// <summary>
        /// Stand-in hook for every inflater: factories asked (in order, after the inflater's own Factory) for each
        /// element name, e.g. to make Mvx* elements. Return null to pass.
        /// </summary>
        public static void AddViewFactory(Func<string, Context, IAttributeSet, View> factory)
        {
            lock (gate)
                viewFactories.Add(factory);
        }

        /// <summary>Stand-in hook: raised by any inflater for each view it made from a layout element (children
        /// first), e.g. to read local:MvxBind.</summary>
        public static event EventHandler<ViewInflatedEventArgs> ViewInflated;

        /// <summary>Raised by this inflater for each view it made (after the static ViewInflated).</summary>
        public event EventHandler<ViewInflatedEventArgs> Inflated;

        public static LayoutInflater From(Context context)
        {
            return (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
        }

        public virtual LayoutInflater CloneInContext(Context newContext)
        {
            return new LayoutInflater(this, newContext);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            return InflateFile(ResourceTable.LayoutPath(resource), root, attachToRoot);
        }

        /// <summary>Inflates a layout file given by path.</summary>
        public View InflateFile(string path, ViewGroup root, bool attachToRoot)
        {
            var doc = XDocument.Load(path);
            var element = doc.Root;
            // A root <merge> without a root, or with attachToRoot false, throws
            // InvalidOperationException in this stub, where Android throws InflateException with
            // the same message.
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true (" + path + ")");
                InflateChildren(element, root, path);
                return root;
            }
            var view = CreateFromElement(element, root, path);
            if (view == null)
                throw new InvalidOperationException("Layout " + path + " has no view at its root");
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        void InflateChildren(XElement element, ViewGroup parent, string path)
        {
            foreach (var childElement in element.Elements())
            {
                var child = CreateFromElement(childElement, parent, path);
                if (child == null)
                    continue;
                if (parent == null)
                    continue;
                if (child.Parent == null)
                    parent.AddView(child);
            }
        }

        static AttributeSet ReadAttributes(XElement element, string path)
        {
            var attrs = new AttributeSet { ElementName = element.Name.LocalName, LayoutFile = path };
            foreach (var a in element.Attributes())
            {
                if (a.IsNamespaceDeclaration)
                    continue;
                string name = a.Name.LocalName;
                string uri = null;
                if (a.Name.Namespace != XNamespace.None)
                {
                    uri = a.Name.NamespaceName;
                    var prefix = element.GetPrefixOfNamespace(a.Name.Namespace);
                    if (prefix != null)
                        name = prefix + ":" + name;
                }
                attrs.Add(name, a.Value, uri);
            }
            return attrs;
        }

        View CreateFromElement(XElement element, ViewGroup parent, string path)
        {
            var name = element.Name.LocalName;
            var attrs = ReadAttributes(element, path);

            switch (name)
            {
                // The requestFocus and tag elements make nothing and change nothing in this stub,
                // where Android requests focus for the enclosing view or sets a keyed tag on it.
                case "requestFocus":
                case "tag":
                    return null;
                case "include":
                    return Include(element, attrs, parent, path);
                case "fragment":
                    return CreateFragment(attrs, parent);
                case "view":
                    name = attrs.Get("class") ?? name;
                    break;
            }

            var view = CreateView(name, attrs);
            if (view.Attributes == null)
                view.Attributes = attrs;
            view.ApplyLayoutAttributes(attrs);
            if (view is ViewGroup group)
                InflateChildren(element, group, path);
            view.OnFinishInflate();
            RaiseInflated(view, attrs);
            return view;
        }

        void RaiseInflated(View view, AttributeSet attrs)
        {
            var args = new ViewInflatedEventArgs(view, attrs, this);
            ViewInflated?.Invoke(this, args);
            Inflated?.Invoke(this, args);
        }

        View Include(XElement element, AttributeSet attrs, ViewGroup parent, string path)
        {
            var layout = attrs.Get("layout");
            var id = ResourceTable.ResolveId(layout);
            var file = id != 0 ? ResourceTable.LayoutPath(id)
                : ResourceTable.FindResourceFile("layout", layout?.Substring(layout.IndexOf('/') + 1), ".xml", ".axml");
            if (file == null)
                throw new Resources.NotFoundException("Included layout " + layout + " not found (" + path + ")");
            var doc = XDocument.Load(file);
            if (doc.Root.Name.LocalName == "merge")
            {
                InflateChildren(doc.Root, parent, file);
                return null;
            }
            var view = CreateFromElement(doc.Root, parent, file);
            // Of the include element's own attributes, only android:id and a visibility of "gone"
            // reach the included view here. Android also applies "visible" and "invisible", and it
            // uses the include's layout_width and layout_height for the view's layout parameters.
            var idAttr = attrs.GetAndroid("id");
            if (idAttr != null)
                view.Id = ResourceTable.ResolveId(idAttr);
            var vis = attrs.GetAndroid("visibility");
            if (vis == "gone")
                view.Visibility = ViewStates.Gone;
            return view;
        }

        View CreateFragment(AttributeSet attrs, ViewGroup parent)
        {
            var className = attrs.GetAndroid("name") ?? attrs.Get("class");
            var type = ResolveViewType(className, typeof(Android.App.Fragment));
            if (type == null)
                throw new InvalidOperationException("Fragment class " + className + " not found");
            var fragment = (Android.App.Fragment)Activator.CreateInstance(type);
            var id = ResourceTable.ResolveId(attrs.GetAndroid("id"));
            var activity = Context as Activity;
            fragment.Attach(activity, id);
            var view = fragment.PerformCreateView(this, parent) ?? new Android.Widget.FrameLayout(Context);
            if (view.Attributes == null)
                view.Attributes = attrs;
            view.ApplyLayoutAttributes(attrs);
            if (id != 0)
                view.Id = id;
            activity?.FragmentManager.Add(fragment);
            RaiseInflated(view, attrs);
            return view;
        }

        /// <summary>Makes the view for an element name: this inflater's Factory, then the registered view factories,
        /// then the class found by <see cref="ResolveViewType(string, Type)"/> built with (Context, IAttributeSet) or
        /// (Context).</summary>
        public View CreateView(string name, AttributeSet attrs)
        {
            var view = Factory?.OnCreateView(name, Context, attrs);
            if (view != null)
                return view;
            List<Func<string, Context, IAttributeSet, View>> factories;
            lock (gate)
                factories = viewFactories.ToList();
            foreach (var f in factories)
            {
                view = f(name, Context, attrs);
                if (view != null)
                    return view;
            }
            var type = ResolveViewType(name, typeof(View));
            // An element naming an unknown class throws InvalidOperationException in this stub,
            // where Android throws InflateException.
            if (type == null)
                throw new InvalidOperationException("Binary XML file " + attrs?.LayoutFile + ": Error inflating class " + name + " (no such view class)");
            return Construct(type, Context, attrs);
        }

        /// <summary>Builds a view of a type with its (Context, IAttributeSet) constructor, else (Context).</summary>
        public static View Construct(Type type, Context context, IAttributeSet attrs)
        {
            var withAttrs = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
            try
            {
                // Android makes inflated views only through the (Context, AttributeSet)
                // constructor, while this stub falls back to a (Context) constructor. An exception
                // thrown inside either constructor is rethrown as itself here, not wrapped in
                // InflateException as Android does.
                if (withAttrs != null)
                    return (View)withAttrs.Invoke(new object[] { context, attrs });
                var plain = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context) }, null);
                if (plain == null)
                    throw new InvalidOperationException("View class " + type.FullName + " has no (Context, IAttributeSet) or (Context) constructor");
                var view = (View)plain.Invoke(new object[] { context });
                view.Attributes = attrs as AttributeSet;
                return view;
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        static readonly Dictionary<string, Type> javaNames = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "com.google.android.gms.maps.MapFragment", typeof(Android.Gms.Maps.MapFragment) },
            { "com.google.android.gms.maps.SupportMapFragment", typeof(Android.Gms.Maps.MapFragment) },
            { "com.google.android.gms.maps.MapView", typeof(Android.Gms.Maps.MapView) },
            { "WebView", typeof(Android.Webkit.WebView) },
        };

        /// <summary>
        /// The class for an element name: a bare widget name ("TextView", "View", "WebView") from Android.Widget,
        /// Android.Views or Android.Webkit; a dotted name by full .NET name compared without case (so
        /// "com.dallanix.x.RTImageButton", "signaturepad.SignaturePadView", "android.widget.TextView" work), else by
        /// its last part. Only subclasses of <paramref name="baseType"/> count. Null when none.
        /// </summary>
        public static Type ResolveViewType(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            lock (gate)
            {
                Type t;
                var key = baseType.FullName + "|" + name;
                if (typeCache.TryGetValue(key, out t))
                    return t;
                t = FindType(name, baseType);
                typeCache[key] = t;
                return t;
            }
        }

        static Type FindType(string name, Type baseType)
        {
            Type known;
            if (javaNames.TryGetValue(name, out known) && baseType.IsAssignableFrom(known))
                return known;
            var candidates = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); }
                    catch (Exception) { return new Type[0]; }
                })
                .Where(x => x.IsClass && !x.IsAbstract && baseType.IsAssignableFrom(x))
                .ToList();
            var dotted = name.Replace('$', '+');
            if (name.IndexOf('.') < 0)
            {
                foreach (var ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
                {
                    var hit = candidates.FirstOrDefault(x => x.FullName == ns + name);
                    if (hit != null)
                        return hit;
                }
                // A bare name with no match in these three namespaces falls back to any class of
                // that simple name in any loaded assembly. Android tries only the android.widget,
                // android.webkit, android.app and android.view packages.
                return candidates.FirstOrDefault(x => x.Name == name);
            }
            // Android loads a dotted name only as an exact, case-sensitive class name. This stub
            // also accepts a case-insensitive match and, failing that, any class whose last name
            // part matches.
            var exact = candidates.FirstOrDefault(x => x.FullName == dotted)
                ?? candidates.FirstOrDefault(x => string.Equals(x.FullName, dotted, StringComparison.OrdinalIgnoreCase));
            if (exact != null)
                return exact;
            if (name.StartsWith("android.", StringComparison.OrdinalIgnoreCase))
            {
                var last = name.Substring(name.LastIndexOf('.') + 1);
                var hit = candidates.FirstOrDefault(x => x.FullName.StartsWith("Android.", StringComparison.Ordinal) && x.Name == last);
                if (hit != null)
                    return hit;
            }
            var simple = name.Substring(name.LastIndexOf('.') + 1);
            return candidates.FirstOrDefault(x => x.Name == simple);
        }
    }
}
