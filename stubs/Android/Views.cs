// Part of the Mono.Android stand-in: Android.Views (View, ViewGroup, layout parameters, keys, window features).
// Views keep the XML attributes they were inflated from (Attributes) and a simple layout pass gives them sizes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        FillHorizontal = 7,
        FillVertical = 112,
        Fill = 119
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
        Enter = 66,
        Menu = 82
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            X = x;
            Y = y;
        }

        public MotionEventActions Action { get; }

        public float X { get; }

        public float Y { get; }

        public float GetX() => X;

        public float GetY() => Y;
    }

    public interface IViewParent
    {
        IViewParent Parent { get; }
    }

    /// <summary>The XML attributes of one layout element, by qualified name ("android:id", "local:MvxBind").</summary>
    public class AttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
        readonly Dictionary<string, string> prefixToUri = new Dictionary<string, string>();

        public AttributeSet()
        {
        }

        /// <summary>Element name as written in the layout ("TextView", "Mvx.MvxListView", "com.x.MyView").</summary>
        public string ElementName { get; set; }

        /// <summary>The layout file it came from.</summary>
        public string LayoutFile { get; set; }

        public void Add(string qualifiedName, string value, string namespaceUri = null)
        {
            items.Add(new KeyValuePair<string, string>(qualifiedName, value));
            var colon = qualifiedName.IndexOf(':');
            if (colon > 0 && namespaceUri != null)
                prefixToUri[qualifiedName.Substring(0, colon)] = namespaceUri;
        }

        /// <summary>Every attribute, qualified name to value.</summary>
        public IDictionary<string, string> ToDictionary()
        {
            var d = new Dictionary<string, string>();
            foreach (var kv in items)
                d[kv.Key] = kv.Value;
            return d;
        }

        public int AttributeCount => items.Count;

        public string GetAttributeName(int index) => items[index].Key;

        public string GetAttributeValue(int index) => items[index].Value;

        public string GetAttributeValue(string namespaceUri, string name)
        {
            foreach (var kv in items)
            {
                var colon = kv.Key.IndexOf(':');
                var local = colon < 0 ? kv.Key : kv.Key.Substring(colon + 1);
                if (local != name)
                    continue;
                if (namespaceUri == null)
                    return kv.Value;
                string uri;
                if (colon > 0 && prefixToUri.TryGetValue(kv.Key.Substring(0, colon), out uri) && uri == namespaceUri)
                    return kv.Value;
            }
            return null;
        }

        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

        /// <summary>Value of an android: attribute (by the android namespace, or the prefix "android"); null when absent.</summary>
        public string GetAndroid(string name)
        {
            foreach (var kv in items)
            {
                var colon = kv.Key.IndexOf(':');
                if (colon < 0 || kv.Key.Substring(colon + 1) != name)
                    continue;
                var prefix = kv.Key.Substring(0, colon);
                string uri;
                if (prefix == "android" || (prefixToUri.TryGetValue(prefix, out uri) && uri == AndroidNamespace))
                    return kv.Value;
            }
            return null;
        }

        /// <summary>Value by local name whatever the prefix ("MvxBind" finds "local:MvxBind"); null when absent.</summary>
        public string Get(string localName)
        {
            foreach (var kv in items)
            {
                var colon = kv.Key.IndexOf(':');
                var local = colon < 0 ? kv.Key : kv.Key.Substring(colon + 1);
                if (string.Equals(local, localName, StringComparison.OrdinalIgnoreCase))
                    return kv.Value;
            }
            return null;
        }
    }

    /// <summary>A view: id, visibility, click, tag, state, size, and the XML attributes it was inflated from.</summary>
    public class View : Java.Lang.Object, IViewParent
    {
        bool enabled = true;
        bool selected;
        bool pressed;
        ViewStates visibility = ViewStates.Visible;
        IOnClickListener clickListener;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            Attributes = attrs as AttributeSet;
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public Context Context { get; }

        public virtual int Id { get; set; } = -1;

        /// <summary>Stand-in only: the id's name ("main_changelist"), from the Resource class or the layout.</summary>
        public string IdName
        {
            get
            {
                if (Id == -1)
                    return null;
                var n = Android.Content.Res.ResourceTable.NameOf("Id", Id);
                return n;
            }
        }

        /// <summary>Stand-in only: the XML attributes of the layout element this view was made from (null for views
        /// made in code).</summary>
        public AttributeSet Attributes { get; internal set; }

        public Java.Lang.Object Tag { get; set; }

        readonly Dictionary<int, Java.Lang.Object> keyedTags = new Dictionary<int, Java.Lang.Object>();

        public Java.Lang.Object GetTag(int key)
        {
            Java.Lang.Object o;
            return keyedTags.TryGetValue(key, out o) ? o : null;
        }

        public void SetTag(int key, Java.Lang.Object tag) => keyedTags[key] = tag;

        public virtual ViewStates Visibility
        {
            get { return visibility; }
            set { visibility = value; }
        }

        public virtual bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value)
                    return;
                enabled = value;
                RefreshDrawableState();
            }
        }

        public virtual bool Selected
        {
            get { return selected; }
            set
            {
                if (selected == value)
                    return;
                selected = value;
                RefreshDrawableState();
            }
        }

        public virtual bool Pressed
        {
            get { return pressed; }
            set
            {
                if (pressed == value)
                    return;
                pressed = value;
                RefreshDrawableState();
            }
        }

        public bool Clickable { get; set; }

        public bool LongClickable { get; set; }

        public bool Focusable { get; set; }

        public bool DuplicateParentStateEnabled { get; set; }

        public bool DrawingCacheEnabled { get; set; }

        public string ContentDescription { get; set; }

        public Drawable Background { get; set; }

        public float Alpha { get; set; } = 1f;

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public IViewParent Parent { get; internal set; }

        public View RootView
        {
            get
            {
                View v = this;
                while (v.Parent is View p)
                    v = p;
                return v;
            }
        }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetBackgroundColor(Color color)
        {
            Background = new ColorDrawable(color);
        }

        public void SetBackgroundResource(int resId)
        {
            Background = resId == 0 ? null : Context.Resources.GetDrawable(resId);
        }

        public void SetBackgroundDrawable(Drawable d) => Background = d;

        // ------------------------------------------------------------ click

        public event EventHandler Click;

        public event EventHandler<LongClickEventArgs> LongClick;

        public class LongClickEventArgs : EventArgs
        {
            public bool Handled { get; set; } = true;
        }

        public void SetOnClickListener(IOnClickListener listener)
        {
            clickListener = listener;
            Clickable = true;
        }

        /// <summary>Runs the click listener and Click handlers; true when there was any.</summary>
        public virtual bool PerformClick()
        {
            // The listener and the Click handlers both run here; in Xamarin.Android, Click is
            // carried by the view's single click listener, so setting either one replaces the
            // other.
            bool any = false;
            if (clickListener != null)
            {
                clickListener.OnClick(this);
                any = true;
            }
            var handlers = Click;
            if (handlers != null)
            {
                handlers(this, EventArgs.Empty);
                any = true;
            }
            return any;
        }

        public virtual bool PerformLongClick()
        {
            var handlers = LongClick;
            if (handlers == null)
                return false;
            var args = new LongClickEventArgs();
            handlers(this, args);
            return args.Handled;
        }

        /// <summary>Stand-in only: true when this view and all its parents are visible.</summary>
        public bool IsShown
        {
            // A view with no parent still counts as shown here; Android's IsShown is false for a
            // view that is not attached to a window.
            get
            {
                View v = this;
                while (v != null)
                {
                    if (v.Visibility != ViewStates.Visible)
                        return false;
                    v = v.Parent as View;
                }
                return true;
            }
        }

        // ------------------------------------------------------------ state

        protected virtual void DrawableStateChanged()
        {
        }

        public void RefreshDrawableState()
        {
            DrawableStateChanged();
            if (this is ViewGroup g)
                foreach (var child in g.Children)
                    if (child.DuplicateParentStateEnabled)
                        child.RefreshDrawableState();
        }

        public int[] GetDrawableState()
        {
            var source = this;
            if (DuplicateParentStateEnabled && Parent is View p)
                source = p;
            // Only the enabled, pressed, selected and checked states are reported; Android also
            // adds others, such as focused and window-focused.
            var states = new List<int>();
            if (source.Enabled)
                states.Add(Android.Resource.Attribute.StateEnabled);
            if (source.Pressed)
                states.Add(Android.Resource.Attribute.StatePressed);
            if (source.Selected)
                states.Add(Android.Resource.Attribute.StateSelected);
            if (source is Android.Widget.ICheckable c && c.Checked)
                states.Add(Android.Resource.Attribute.StateChecked);
            return states.ToArray();
        }

        // ------------------------------------------------------------ size and drawing

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public int Right => Left + Width;

        public int Bottom => Top + Height;

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Keeps only the size part (low 30 bits) of each spec, whatever its mode, and the base
            // OnMeasure adds nothing; Android's default onMeasure gives the suggested minimum size
            // for an UNSPECIFIED spec.
            MeasuredWidth = widthMeasureSpec & 0x3fffffff;
            MeasuredHeight = heightMeasureSpec & 0x3fffffff;
            OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
        }

        protected void SetMeasuredDimension(int width, int height)
        {
            MeasuredWidth = width;
            MeasuredHeight = height;
        }

        /// <summary>Places the view; a ViewGroup then lays out its children (see LayoutChildren).</summary>
        public void Layout(int l, int t, int r, int b)
        {
            // A change of position alone also counts as a change, and OnSizeChanged always gets 0
            // for the old width and height; Android calls onSizeChanged only when the size itself
            // changes and passes the previous size.
            bool changed = l != Left || t != Top || r - l != Width || b - t != Height;
            Left = l;
            Top = t;
            Width = Math.Max(0, r - l);
            Height = Math.Max(0, b - t);
            OnLayout(changed, l, t, r, b);
            if (changed)
                OnSizeChanged(Width, Height, 0, 0);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        /// <summary>
        /// Empty here: ForceLayout, RequestLayout, Invalidate and PostInvalidate schedule nothing,
        /// so no layout or drawing pass follows them as it would on Android; sizes change only when
        /// Layout is called.
        /// </summary>
        public void ForceLayout()
        {
        }

        public void RequestLayout()
        {
        }

        public void Invalidate()
        {
        }

        public void PostInvalidate()
        {
        }

        /// <summary>Set for view groups: with no background, OnDraw is skipped until SetWillNotDraw(false).</summary>
        internal bool willNotDraw;

        public void SetWillNotDraw(bool willNotDraw) => this.willNotDraw = willNotDraw;

        /// <summary>Draws the background colour, then OnDraw (the widgets here draw nothing of their own).</summary>
        public virtual void Draw(Canvas canvas)
        {
            // Only a ColorDrawable background is painted; any other background drawable is kept
            // but not drawn, unlike Android, which draws every background.
            if (Background is ColorDrawable cd)
                canvas.DrawColor(cd.Color);
            if (!willNotDraw || Background != null)
                OnDraw(canvas);
            DispatchDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void DispatchDraw(Canvas canvas)
        {
        }

        Bitmap drawingCache;

        /// <summary>A bitmap of the view's size with the view drawn into it.</summary>
        public Bitmap GetDrawingCache(bool autoScale)
        {
            // Builds a fresh bitmap on each call, whether or not DrawingCacheEnabled is set,
            // ignores autoScale and gives at least 1 by 1 pixels; Android builds the cache only
            // when the drawing cache is enabled and gives null for a view with no size.
            drawingCache = Bitmap.CreateBitmap(Math.Max(1, Width), Math.Max(1, Height), Bitmap.Config.Argb8888);
            using (var c = new Canvas(drawingCache))
            {
                c.DrawColor(Color.White);
                Draw(c);
            }
            return drawingCache;
        }

        public Bitmap DrawingCache => drawingCache;

        // ------------------------------------------------------------ lookup

        public View FindViewById(int id)
        {
            return FindViewTraversal(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            var v = FindViewTraversal(id);
            if (v == null)
                return null;
            if (v is T t)
                return t;
            throw new InvalidCastException("View " + (v.IdName ?? id.ToString()) + " is " + v.GetType().FullName + ", not " + typeof(T).FullName);
        }

        internal virtual View FindViewTraversal(int id)
        {
            return Id == id ? this : null;
        }

        /// <summary>Called by the inflater after the element's children were added.</summary>
        protected internal virtual void OnFinishInflate()
        {
        }

        /// <summary>Applies the standard android: attributes of a layout element (called by the inflater).</summary>
        protected internal virtual void ApplyLayoutAttributes(AttributeSet attrs)
        {
            var id = attrs.GetAndroid("id");
            if (id != null)
            {
                var value = Android.Content.Res.ResourceTable.ResolveId(id);
                if (value != 0)
                    Id = value;
            }
            var vis = attrs.GetAndroid("visibility");
            if (vis == "gone")
                Visibility = ViewStates.Gone;
            else if (vis == "invisible")
                Visibility = ViewStates.Invisible;
            var en = attrs.GetAndroid("enabled");
            if (en != null)
                Enabled = !string.Equals(en, "false", StringComparison.OrdinalIgnoreCase);
            var clickable = attrs.GetAndroid("clickable");
            if (clickable != null)
                Clickable = string.Equals(clickable, "true", StringComparison.OrdinalIgnoreCase);
            var desc = attrs.GetAndroid("contentDescription");
            if (desc != null)
                ContentDescription = Android.Content.Res.ResourceTable.Resolve(desc);
            var tag = attrs.GetAndroid("tag");
            if (tag != null)
                Tag = Android.Content.Res.ResourceTable.Resolve(tag);
            var bg = attrs.GetAndroid("background");
            if (bg != null)
            {
                try { Background = Android.Content.Res.ResourceTable.DrawableFromValue(bg); }
                catch (Exception) { }
            }
            var w = attrs.GetAndroid("layout_width");
            var h = attrs.GetAndroid("layout_height");
            if (w != null || h != null)
            {
                var lp = new ViewGroup.LayoutParams(ParseSize(w), ParseSize(h));
                var weight = attrs.GetAndroid("layout_weight");
                if (weight != null)
                {
                    float wt;
                    float.TryParse(weight, NumberStyles.Float, CultureInfo.InvariantCulture, out wt);
                    lp = new Android.Widget.LinearLayout.LayoutParams(lp.Width, lp.Height, wt);
                }
                LayoutParameters = lp;
            }
        }

        static int ParseSize(string v)
        {
            if (v == null || v == "wrap_content")
                return ViewGroup.LayoutParams.WrapContent;
            if (v == "match_parent" || v == "fill_parent")
                return ViewGroup.LayoutParams.MatchParent;
            return (int)ParseDimension(v, ViewGroup.LayoutParams.WrapContent);
        }

        /// <summary>Pixels of a dimension such as "12dp", "10px", "14sp" or "@dimen/x".</summary>
        public static float ParseDimension(string value, float defValue)
        {
            value = Android.Content.Res.ResourceTable.Resolve(value);
            var num = new string(value.TakeWhile(ch => char.IsDigit(ch) || ch == '.' || ch == '-').ToArray());
            float f;
            if (!float.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                return defValue;
            var unit = value.Substring(num.Length);
            // Only dp, dip and sp are scaled, and sp by the density alone with no font scale; any
            // other unit, such as pt, in or mm, is taken as pixels, unlike Android, which converts
            // them.
            if (unit == "dp" || unit == "dip" || unit == "sp")
                f *= Android.App.AndroidHost.Density;
            return f;
        }

        /// <summary>Size this view asks for when its layout parameters say wrap_content (leaf views).</summary>
        protected internal virtual int WrapWidth(int available) => Math.Min(available, 100);

        protected internal virtual int WrapHeight(int available) => Math.Min(available, 40);

        public override string ToString()
        {
            return GetType().Name + (IdName != null ? " #" + IdName : "");
        }
    }

    /// <summary>A view holding child views; lays them out in a simple stack (vertical unless a horizontal
    /// LinearLayout).</summary>
    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
            willNotDraw = true;
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            willNotDraw = true;
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
            willNotDraw = true;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
            {
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }

        /// <summary>Stand-in only: the children in order.</summary>
        public IList<View> Children => children.ToList();

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public int IndexOfChild(View child) => children.IndexOf(child);

        public virtual void AddView(View child) => AddView(child, -1, child.LayoutParameters);

        public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters);

        public virtual void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));

        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child == null)
                throw new ArgumentNullException(nameof(child));
            // Throws InvalidOperationException with Android's message; on a device the same case
            // surfaces as Java.Lang.IllegalStateException.
            if (child.Parent != null)
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (@params != null)
                child.LayoutParameters = @params;
            if (index < 0 || index > children.Count)
                children.Add(child);
            else
                children.Insert(index, child);
            child.Parent = this;
            OnViewAdded(child);
            ChildViewAdded?.Invoke(this, new ChildViewAddedEventArgs(this, child));
        }

        public class ChildViewAddedEventArgs : EventArgs
        {
            public ChildViewAddedEventArgs(View parent, View child)
            {
                Parent = parent;
                Child = child;
            }

            public View Parent { get; }

            public View Child { get; }
        }

        public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;

        public virtual void OnViewAdded(View child)
        {
        }

        public virtual void OnViewRemoved(View child)
        {
        }

        public virtual void RemoveView(View child)
        {
            if (children.Remove(child))
            {
                child.Parent = null;
                OnViewRemoved(child);
            }
        }

        public virtual void RemoveViewAt(int index)
        {
            var child = children[index];
            children.RemoveAt(index);
            child.Parent = null;
            OnViewRemoved(child);
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in children.ToList())
                RemoveView(child);
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in children.ToList())
            {
                var v = child.FindViewTraversal(id);
                if (v != null)
                    return v;
            }
            return null;
        }

        protected virtual bool LaysOutHorizontally => false;

        /// <summary>True for frames: every child starts at the top left corner.</summary>
        protected virtual bool OverlapsChildren => false;

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            LayoutChildren();
        }

        /// <summary>A simple layout: children stacked (horizontally for a horizontal LinearLayout); match_parent takes the
        /// parent's size, a fixed size is kept, wrap_content takes what the child asks for.</summary>
        internal void LayoutChildren()
        {
            int x = PaddingLeft, y = PaddingTop;
            int innerW = Math.Max(0, Width - PaddingLeft - PaddingRight);
            int innerH = Math.Max(0, Height - PaddingTop - PaddingBottom);
            foreach (var child in children.ToList())
            {
                if (child.Visibility == ViewStates.Gone)
                    continue;
                var lp = child.LayoutParameters ?? new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
                int availW = LaysOutHorizontally ? Math.Max(0, innerW - (x - PaddingLeft)) : innerW;
                int availH = LaysOutHorizontally ? innerH : Math.Max(0, innerH - (y - PaddingTop));
                // Margins, gravity and layout_weight are not used here, so a weighted LinearLayout
                // child gets no extra space, unlike in Android's layouts.
                int w = lp.Width == LayoutParams.MatchParent ? availW : lp.Width >= 0 ? lp.Width : child.WrapWidth(availW);
                int h = lp.Height == LayoutParams.MatchParent ? (availH > 0 ? availH : innerH) : lp.Height >= 0 ? lp.Height : child.WrapHeight(availH > 0 ? availH : innerH);
                child.Layout(x, y, x + w, y + h);
                if (OverlapsChildren)
                    continue;
                if (LaysOutHorizontally)
                    x += w;
                else
                    y += h;
            }
        }

        protected internal override int WrapWidth(int available)
        {
            if (children.Count == 0)
                return 0;
            var sizes = children.Where(c => c.Visibility != ViewStates.Gone).Select(c => c.LayoutParameters != null && c.LayoutParameters.Width >= 0 ? c.LayoutParameters.Width : c.WrapWidth(available));
            return Math.Min(available, LaysOutHorizontally && !OverlapsChildren ? sizes.Sum() : sizes.DefaultIfEmpty(0).Max());
        }

        protected internal override int WrapHeight(int available)
        {
            if (children.Count == 0)
                return 0;
            var sizes = children.Where(c => c.Visibility != ViewStates.Gone).Select(c => c.LayoutParameters != null && c.LayoutParameters.Height >= 0 ? c.LayoutParameters.Height : c.WrapHeight(available));
            return Math.Min(available, LaysOutHorizontally || OverlapsChildren ? sizes.DefaultIfEmpty(0).Max() : sizes.Sum());
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            foreach (var child in children.ToList())
            {
                if (child.Visibility != ViewStates.Visible)
                    continue;
                canvas.Save();
                canvas.Translate(child.Left, child.Top);
                child.Draw(canvas);
                canvas.Restore();
            }
        }
    }
}
