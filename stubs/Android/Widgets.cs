// Part of the Mono.Android stand-in: Android.Widget (text views, buttons, check boxes, images, layouts, lists and
// spinners with adapters, tabs, toasts) and Android.Text's text-change event arguments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(Editable editable)
        {
            Editable = editable;
        }

        public Editable Editable { get; }
    }
}

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }

        public virtual void OnInvalidated()
        {
        }
    }
}

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2
    }

    public interface ICheckable
    {
        bool Checked { get; set; }

        void Toggle();
    }

    /// <summary>A toast; Show adds a "Toast" pop-up message to AndroidHost.</summary>
    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.Resources.GetString(resId));

        public void Show()
        {
            AndroidHost.AddPopup(new PopupMessage { Kind = "Toast", Text = text });
        }
    }

    // ================================================================ text

    public class TextView : View
    {
        string text = "";
        Android.Text.ICharSequence formatted;

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        public event EventHandler<Android.Text.TextChangedEventArgs> BeforeTextChanged;

        public event EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged;

        /// <summary>The text; setting a different text raises BeforeTextChanged, TextChanged and AfterTextChanged.</summary>
        public virtual string Text
        {
            get { return text; }
            set { SetTextCore(value ?? "", null); }
        }

        public Android.Text.ICharSequence TextFormatted
        {
            get { return formatted ?? new Android.Text.SpannedString(text); }
            set { SetTextCore(value?.ToString() ?? "", value); }
        }

        void SetTextCore(string value, Android.Text.ICharSequence styled)
        {
            formatted = styled;
            // Setting the same text again raises no events here, whereas Android's setText
            // notifies its text watchers even then.
            if (value == text)
                return;
            var old = text;
            BeforeTextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(old, 0, old.Length, value.Length));
            text = value;
            OnTextChanged(value, 0, old.Length, value.Length);
            TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(value, 0, old.Length, value.Length));
            AfterTextChanged?.Invoke(this, new Android.Text.AfterTextChangedEventArgs(new Android.Text.Editable(value)));
        }

        protected virtual void OnTextChanged(IEnumerable<char> text, int start, int lengthBefore, int lengthAfter)
        {
        }

        public void SetText(string value) => Text = value;

        public void SetText(int resId) => Text = Context.Resources.GetString(resId);

        public string Hint { get; set; }

        public Color CurrentTextColor { get; private set; } = Color.Black;

        public void SetTextColor(Color color) => CurrentTextColor = color;

        public float TextSize { get; set; } = 14;

        /// <summary>
        /// The unit is ignored and the size is kept as given, whereas Android converts it by the
        /// unit and reports TextSize in pixels.
        /// </summary>
        public void SetTextSize(int unit, float size) => TextSize = size;

        /// <summary>
        /// Empty in this stub: the style is not applied, unlike Android, which sets the text color,
        /// size and typeface from it.
        /// </summary>
        public void SetTextAppearance(Context context, int resId)
        {
        }

        public void SetTextAppearance(int resId)
        {
        }

        public Typeface Typeface { get; private set; }

        public TypefaceStyle TypefaceStyle { get; private set; }

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            Typeface = tf;
            TypefaceStyle = style;
        }

        public GravityFlags Gravity { get; set; }

        /// <summary>Input type flags; 0x81 (textPassword) for android:inputType="textPassword".</summary>
        public int InputType { get; set; }

        /// <summary>Stand-in only: true for a password field (the Device should not print its text).</summary>
        public bool IsPassword => (InputType & 0xfff) == 0x81;

        /// <summary>
        /// Empty in this stub, unlike Android, which switches the view between one line and many.
        /// </summary>
        public void SetSingleLine(bool singleLine)
        {
        }

        protected internal override void ApplyLayoutAttributes(AttributeSet attrs)
        {
            base.ApplyLayoutAttributes(attrs);
            var t = attrs.GetAndroid("text");
            if (t != null)
                Text = ResourceTable.Resolve(t);
            var hint = attrs.GetAndroid("hint");
            if (hint != null)
                Hint = ResourceTable.Resolve(hint);
            var inputType = attrs.GetAndroid("inputType");
            // Any inputType that contains Password becomes 0x81 here, so numberPassword also gets
            // 0x81, whereas Android gives it its own value, 0x12.
            if (inputType != null && inputType.IndexOf("Password", StringComparison.OrdinalIgnoreCase) >= 0)
                InputType = 0x81;
            var color = attrs.GetAndroid("textColor");
            if (color != null)
            {
                color = ResourceTable.Resolve(color);
                if (color.StartsWith("#"))
                    SetTextColor(Color.ParseColor(color));
            }
        }

        /// <summary>
        /// A fixed 8 pixels per character of the longest line, at least 20, stand in for Android's
        /// measuring with the real font; for "Hello", 5 * 8 = 40 plus the padding.
        /// </summary>
        protected internal override int WrapWidth(int available) => Math.Min(available, Math.Max(20, (Text ?? "").Split('\n').Max(l => l.Length) * 8 + PaddingLeft + PaddingRight));

        /// <summary>
        /// Each line counts as 20 pixels high here, whatever the text size, whereas Android
        /// measures by the font.
        /// </summary>
        protected internal override int WrapHeight(int available) => Math.Min(available, 20 * Math.Max(1, (Text ?? "").Split('\n').Length) + PaddingTop + PaddingBottom);
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Focusable = true;
        }
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context)
        {
        }

        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }
    }

    /// <summary>A two-state button; a click toggles it and CheckedChange tells the new state.</summary>
    public class CompoundButton : Button, ICheckable
    {
        bool isChecked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                RefreshDrawableState();
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            // This always returns true, whereas Android's CompoundButton returns true only when a
            // click listener handled the click.
            return base.PerformClick() || true;
        }

        protected internal override void ApplyLayoutAttributes(AttributeSet attrs)
        {
            base.ApplyLayoutAttributes(attrs);
            var c = attrs.GetAndroid("checked");
            if (c != null)
                Checked = string.Equals(c, "true", StringComparison.OrdinalIgnoreCase);
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }

        public Switch(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context)
        {
        }

        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    /// <summary>A radio button: a click checks it (it does not uncheck itself).</summary>
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override void Toggle()
        {
            if (!Checked)
                Checked = true;
        }
    }

    // ================================================================ images

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Drawable Drawable { get; private set; }

        public int[] ImageState { get; private set; }

        public virtual void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(bm);

        public virtual void SetImageDrawable(Drawable drawable) => Drawable = drawable;

        public virtual void SetImageResource(int resId) => Drawable = resId == 0 ? null : Context.Resources.GetDrawable(resId);

        /// <summary>
        /// The merge flag is ignored and the given state replaces the old one, whereas Android
        /// merges it with the view's base drawable state when merge is true.
        /// </summary>
        public void SetImageState(int[] state, bool merge) => ImageState = state;

        /// <summary>
        /// Empty in this stub: the scale type is neither kept nor used, unlike Android, where it
        /// sets how the image fits the view.
        /// </summary>
        public void SetScaleType(ScaleType scaleType)
        {
        }

        public enum ScaleType
        {
            Center,
            CenterCrop,
            CenterInside,
            FitCenter,
            FitXy
        }

        protected internal override void ApplyLayoutAttributes(AttributeSet attrs)
        {
            base.ApplyLayoutAttributes(attrs);
            var src = attrs.GetAndroid("src");
            if (src != null)
            {
                try { Drawable = ResourceTable.DrawableFromValue(src); }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Only a BitmapDrawable is drawn, stretched over the whole view, whereas Android draws any
        /// drawable and by default keeps the image's aspect ratio (FitCenter).
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            if (Drawable is BitmapDrawable bd && bd.Bitmap != null && Width > 0 && Height > 0)
                canvas.DrawBitmap(bd.Bitmap, new Rect(0, 0, bd.Bitmap.Width, bd.Bitmap.Height), new Rect(0, 0, Width, Height), null);
        }

        /// <summary>
        /// Without a bitmap the size falls back to a fixed 48 pixels here, whereas Android uses the
        /// drawable's intrinsic size.
        /// </summary>
        protected internal override int WrapWidth(int available) => Math.Min(available, (Drawable as BitmapDrawable)?.Bitmap?.Width ?? 48);

        protected internal override int WrapHeight(int available) => Math.Min(available, (Drawable as BitmapDrawable)?.Bitmap?.Height ?? 48);
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }
    }

    // ================================================================ layouts

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public float Weight { get; set; }

            public GravityFlags Gravity { get; set; }
        }

        /// <summary>Horizontal by default, as on Android.</summary>
        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        protected override bool LaysOutHorizontally => Orientation == Orientation.Horizontal;

        protected internal override void ApplyLayoutAttributes(AttributeSet attrs)
        {
            base.ApplyLayoutAttributes(attrs);
            var o = attrs.GetAndroid("orientation");
            if (o != null)
                Orientation = o == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height)
            {
                Gravity = gravity;
            }

            public GravityFlags Gravity { get; set; }
        }

        protected override bool OverlapsChildren => true;
    }

    /// <summary>Laid out here as a vertical stack (positions relative to siblings are not computed).</summary>
    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            /// <summary>
            /// Empty in this stub: the rules are not recorded, unlike Android, where they place the
            /// child relative to its siblings or its parent.
            /// </summary>
            public void AddRule(int verb)
            {
            }

            public void AddRule(int verb, int anchor)
            {
            }
        }
    }

    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
        }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : base(context)
        {
        }

        public TableRow(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Empty in this stub, unlike Android, which moves the scroll position.
        /// </summary>
        public void ScrollTo(int x, int y)
        {
        }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Space : View
    {
        public Space(Context context) : base(context)
        {
        }

        public Space(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    /// <summary>A group of radio buttons: checking one unchecks the others and raises CheckedChange.</summary>
    public class RadioGroup : LinearLayout
    {
        bool settling;

        public RadioGroup(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public int CheckedRadioButtonId { get; private set; } = -1;

        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            if (child is RadioButton rb)
            {
                if (rb.Id == -1)
                    rb.Id = Android.Content.Res.ResourceTable.IdOf("Id", "radio_" + Guid.NewGuid().ToString("N"));
                rb.CheckedChange += ChildCheckedChange;
                if (rb.Checked)
                    Check(rb.Id);
            }
        }

        void ChildCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (settling || !e.IsChecked)
                return;
            Check(((View)sender).Id);
        }

        public void Check(int id)
        {
            settling = true;
            try
            {
                foreach (var rb in Children.OfType<RadioButton>())
                    rb.Checked = rb.Id == id;
            }
            finally
            {
                settling = false;
            }
            if (CheckedRadioButtonId == id)
                return;
            CheckedRadioButtonId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public void ClearCheck() => Check(-1);
    }

    public class ProgressBar : View
    {
        int progress;

        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Setting Max does not clamp the current progress here, whereas Android lowers the
        /// progress when it is above the new maximum.
        /// </summary>
        public int Max { get; set; } = 100;

        public bool Indeterminate { get; set; }

        public virtual int Progress
        {
            get { return progress; }
            set
            {
                var v = Math.Max(0, Math.Min(Max, value));
                if (v == progress)
                    return;
                progress = v;
                OnProgressChanged(v);
            }
        }

        internal virtual void OnProgressChanged(int value)
        {
        }

        protected internal override void ApplyLayoutAttributes(AttributeSet attrs)
        {
            base.ApplyLayoutAttributes(attrs);
            var max = attrs.GetAndroid("max");
            int m;
            if (max != null && int.TryParse(max, out m))
                Max = m;
            var p = attrs.GetAndroid("progress");
            if (p != null && int.TryParse(p, out m))
                Progress = m;
        }
    }

    public class AbsSeekBar : ProgressBar
    {
        public AbsSeekBar(Context context) : base(context)
        {
        }

        public AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context) : base(context)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }

            public int Progress { get; }

            public bool FromUser { get; }
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        internal override void OnProgressChanged(int value)
        {
            // FromUser is always true here, even for a progress set by code, whereas Android gives
            // false for changes that do not come from the user.
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, value, true));
        }
    }

    // ================================================================ adapters

    public interface IAdapter
    {
        int Count { get; }

        bool HasStableIds { get; }

        bool IsEmpty { get; }

        int ViewTypeCount { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        int GetItemViewType(int position);

        View GetView(int position, View convertView, ViewGroup parent);

        void RegisterDataSetObserver(Android.Database.DataSetObserver observer);

        void UnregisterDataSetObserver(Android.Database.DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();

        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    /// <summary>Adapter base; NotifyDataSetChanged tells the lists and spinners that show it to rebuild their rows.</summary>
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<Android.Database.DataSetObserver> observers = new List<Android.Database.DataSetObserver>();

        protected BaseAdapter()
        {
        }

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public virtual bool HasStableIds => false;

        public virtual bool IsEmpty => Count == 0;

        public virtual int ViewTypeCount => 1;

        public virtual int GetItemViewType(int position) => 0;

        public virtual bool AreAllItemsEnabled() => true;

        public virtual bool IsEnabled(int position) => true;

        public void RegisterDataSetObserver(Android.Database.DataSetObserver observer)
        {
            lock (observers)
                observers.Add(observer);
        }

        public void UnregisterDataSetObserver(Android.Database.DataSetObserver observer)
        {
            lock (observers)
                observers.Remove(observer);
        }

        public virtual void NotifyDataSetChanged()
        {
            List<Android.Database.DataSetObserver> list;
            lock (observers)
                list = observers.ToList();
            foreach (var o in list)
                o.OnChanged();
        }

        public virtual void NotifyDataSetInvalidated()
        {
            List<Android.Database.DataSetObserver> list;
            lock (observers)
                list = observers.ToList();
            foreach (var o in list)
                o.OnInvalidated();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(this[position]);
    }

    /// <summary>Shows each item's ToString in a TextView made from the given layout (whose root, or the view with
    /// the given text view id, must be a TextView).</summary>
    public class ArrayAdapter : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly int textViewResourceId;
        int dropDownResource;
        readonly IList items;

        public ArrayAdapter(Context context, int textViewResourceId) : this(context, textViewResourceId, new ArrayList())
        {
        }

        public ArrayAdapter(Context context, int resource, IList objects) : this(context, resource, 0, objects)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList objects)
        {
            this.context = context;
            this.resource = resource;
            this.textViewResourceId = textViewResourceId;
            dropDownResource = resource;
            items = objects ?? new ArrayList();
        }

        public Context Context => context;

        public override int Count => items.Count;

        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(items[position]);

        public override long GetItemId(int position) => position;

        public void SetDropDownViewResource(int resource) => dropDownResource = resource;

        public void Add(Java.Lang.Object item)
        {
            items.Add(Java.Lang.Object.Unwrap(item));
            NotifyDataSetChanged();
        }

        public void Clear()
        {
            items.Clear();
            NotifyDataSetChanged();
        }

        public override View GetView(int position, View convertView, ViewGroup parent) => Make(resource, position, parent);

        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => Make(dropDownResource, position, parent);

        /// <summary>
        /// The convertView is never reused, and a framework layout (package byte 0x01 in its id)
        /// gives a bare TextView here instead of the inflated framework layout Android would use.
        /// </summary>
        View Make(int layout, int position, ViewGroup parent)
        {
            View view;
            if (layout == 0 || (layout >> 24) == 0x01)
                view = new TextView(context);
            else
                view = LayoutInflater.From(context).Inflate(layout, parent, false);
            var tv = textViewResourceId != 0 ? view.FindViewById<TextView>(textViewResourceId) : view as TextView;
            if (tv == null)
                throw new InvalidOperationException("ArrayAdapter requires the resource ID to be a TextView");
            tv.Text = items[position]?.ToString() ?? "";
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, (IList)objects.ToList())
        {
        }

        public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, objects.ToList())
        {
        }
    }

    // ================================================================ adapter views

    /// <summary>
    /// A view that shows an adapter's items. The stand-in makes one child view per item (GetView) whenever the adapter
    /// is set or tells of a change, so the rows can be read and tapped (PerformItemClick).
    /// </summary>
    public abstract class AdapterView : ViewGroup
    {
        IAdapter adapter;
        readonly Observer observer;
        int selectedPosition = -1;

        protected AdapterView(Context context) : base(context)
        {
            observer = new Observer(this);
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            observer = new Observer(this);
        }

        sealed class Observer : Android.Database.DataSetObserver
        {
            readonly AdapterView owner;

            public Observer(AdapterView owner)
            {
                this.owner = owner;
            }

            public override void OnChanged() => owner.OnDataChanged();

            public override void OnInvalidated() => owner.OnDataChanged();
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id)
            {
            }
        }

        public class ItemLongClickEventArgs : ItemClickEventArgs
        {
            public ItemLongClickEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id)
            {
            }

            public bool Handled { get; set; } = true;
        }

        public class NothingSelectedEventArgs : EventArgs
        {
        }

        public interface IOnItemClickListener
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        public IOnItemClickListener OnItemClickListener { get; set; }

        /// <summary>Stand-in only: the adapter, whatever its interface.</summary>
        public IAdapter RawAdapter
        {
            get { return adapter; }
            protected set
            {
                adapter?.UnregisterDataSetObserver(observer);
                adapter = value;
                adapter?.RegisterDataSetObserver(observer);
                OnDataChanged();
            }
        }

        public int Count => adapter?.Count ?? 0;

        public Java.Lang.Object GetItemAtPosition(int position) => adapter == null || position < 0 || position >= adapter.Count ? null : adapter.GetItem(position);

        public long GetItemIdAtPosition(int position) => adapter == null || position < 0 || position >= adapter.Count ? -1 : adapter.GetItemId(position);

        public int SelectedItemPosition => selectedPosition;

        public Java.Lang.Object SelectedItem => GetItemAtPosition(selectedPosition);

        public View SelectedView => selectedPosition < 0 ? null : GetChildAt(ChildIndexOfPosition(selectedPosition));

        internal virtual int ChildIndexOfPosition(int position) => position;

        /// <summary>Selects a position and raises ItemSelected when it changed.</summary>
        public virtual void SetSelection(int position)
        {
            if (adapter == null || position < -1 || position >= adapter.Count)
                return;
            if (position == selectedPosition)
                return;
            selectedPosition = position;
            OnSelectionChanged();
            if (position < 0)
                NothingSelected?.Invoke(this, new NothingSelectedEventArgs());
            else
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, SelectedView, position, adapter.GetItemId(position)));
        }

        internal virtual void OnSelectionChanged()
        {
        }

        /// <summary>Taps a row: raises ItemClick and the item click listener; true when there was any.</summary>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            bool any = false;
            if (OnItemClickListener != null)
            {
                OnItemClickListener.OnItemClick(this, view, position, id);
                any = true;
            }
            var handlers = ItemClick;
            if (handlers != null)
            {
                handlers(this, new ItemClickEventArgs(this, view, position, id));
                any = true;
            }
            return any;
        }

        /// <summary>Stand-in only: taps the row at a position (PerformItemClick with its view and id).</summary>
        public bool PerformItemClick(int position)
        {
            return PerformItemClick(GetChildAt(ChildIndexOfPosition(position)), position, GetItemIdAtPosition(position));
        }

        public bool PerformItemLongClick(int position)
        {
            var handlers = ItemLongClick;
            if (handlers == null)
                return false;
            var args = new ItemLongClickEventArgs(this, GetChildAt(ChildIndexOfPosition(position)), position, GetItemIdAtPosition(position));
            handlers(this, args);
            return args.Handled;
        }

        /// <summary>Rebuilds the rows from the adapter.</summary>
        protected virtual void OnDataChanged()
        {
            if (adapter == null)
                selectedPosition = -1;
            else if (selectedPosition >= adapter.Count)
                selectedPosition = adapter.Count - 1;
            RebuildRows();
        }

        internal virtual void RebuildRows()
        {
            base.RemoveAllViews();
            if (adapter == null)
                return;
            for (int i = 0; i < adapter.Count; i++)
            {
                var row = adapter.GetView(i, null, this);
                if (row == null)
                    continue;
                if (row.Parent is ViewGroup old)
                    old.RemoveView(row);
                base.AddView(row, -1, row.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            }
            if (Width > 0)
                LayoutChildren();
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual T Adapter
        {
            get { return RawAdapter as T; }
            set { RawAdapter = value; }
        }
    }

    /// <summary>A list with choice state (SetItemChecked, ClearChoices).</summary>
    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        readonly HashSet<int> checkedPositions = new HashSet<int>();

        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ChoiceMode ChoiceMode { get; set; }

        /// <summary>
        /// A choice is recorded even when ChoiceMode is None, whereas Android ignores
        /// SetItemChecked in that mode.
        /// </summary>
        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.Single && value)
                checkedPositions.Clear();
            if (value)
                checkedPositions.Add(position);
            else
                checkedPositions.Remove(position);
            for (int i = 0; i < ChildCount; i++)
                if (GetChildAt(i) is ICheckable c)
                    c.Checked = checkedPositions.Contains(i);
        }

        internal override void RebuildRows()
        {
            base.RebuildRows();
            for (int i = 0; i < ChildCount; i++)
                if (GetChildAt(i) is ICheckable c && checkedPositions.Contains(i))
                    c.Checked = true;
        }

        public bool IsItemChecked(int position) => checkedPositions.Contains(position);

        public int CheckedItemPosition => ChoiceMode == ChoiceMode.Single && checkedPositions.Count > 0 ? checkedPositions.First() : -1;

        public int CheckedItemCount => checkedPositions.Count;

        public void ClearChoices()
        {
            checkedPositions.Clear();
            for (int i = 0; i < ChildCount; i++)
                if (GetChildAt(i) is ICheckable c)
                    c.Checked = false;
        }

        public override bool PerformItemClick(View view, int position, long id)
        {
            if (ChoiceMode == ChoiceMode.Single)
                SetItemChecked(position, true);
            else if (ChoiceMode == ChoiceMode.Multiple)
                SetItemChecked(position, !IsItemChecked(position));
            return base.PerformItemClick(view, position, id);
        }

        protected internal override void ApplyLayoutAttributes(AttributeSet attrs)
        {
            base.ApplyLayoutAttributes(attrs);
            var mode = attrs.GetAndroid("choiceMode");
            if (mode == "singleChoice")
                ChoiceMode = ChoiceMode.Single;
            else if (mode == "multipleChoice")
                ChoiceMode = ChoiceMode.Multiple;
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Empty in this stub, unlike Android, which selects the position and places its row y
        /// pixels from the top.
        /// </summary>
        public void SetSelectionFromTop(int position, int y)
        {
        }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context)
        {
        }

        public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int NumColumns { get; set; }
    }

    /// <summary>A spinner base: shows the selected item's view; when an adapter with items is set, item 0 is selected
    /// (raising ItemSelected soon after, as Android does on the next layout).</summary>
    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(Context context) : base(context)
        {
        }

        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>As Android does on its next layout pass: with items and nothing selected, item 0 gets selected
        /// (ItemSelected raised) on the UI thread after the messages already queued (queued twice over, so that what
        /// the activity's start posts, e.g. a map's ready callback, comes first, as the layout pass comes after it).</summary>
        protected override void OnDataChanged()
        {
            base.OnDataChanged();
            var adapter = RawAdapter;
            if (adapter != null && adapter.Count > 0 && SelectedItemPosition < 0)
                AndroidHost.Post(() => AndroidHost.Post(() =>
                {
                    if (SelectedItemPosition < 0 && RawAdapter == adapter && adapter.Count > 0)
                        SetSelection(0);
                }));
        }

        internal override int ChildIndexOfPosition(int position) => 0;

        internal override void RebuildRows()
        {
            base.RemoveAllViews();
            var adapter = Adapter;
            if (adapter == null || SelectedItemPosition < 0 || SelectedItemPosition >= adapter.Count)
                return;
            var row = adapter.GetView(SelectedItemPosition, null, this);
            if (row != null)
            {
                if (row.Parent is ViewGroup old)
                    old.RemoveView(row);
                AddView(row, -1, row.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            }
        }

        internal override void OnSelectionChanged()
        {
            RebuildRows();
        }

        /// <summary>Stand-in only: the text of each item (the item's ToString), for listing the choices.</summary>
        public IList<string> ItemTexts
        {
            get
            {
                var list = new List<string>();
                var adapter = Adapter;
                if (adapter == null)
                    return list;
                for (int i = 0; i < adapter.Count; i++)
                    list.Add(adapter.GetItem(i)?.ToString() ?? "");
                return list;
            }
        }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Prompt { get; set; }
    }

    // ================================================================ tabs

    public class TabWidget : LinearLayout
    {
        public TabWidget(Context context) : base(context)
        {
        }

        public TabWidget(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    /// <summary>Tabs: each tab's content is an intent (an embedded activity) or a view id. The indicator of each tab
    /// is a TextView added to the TabWidget (@android:id/tabs); tapping it selects the tab.</summary>
    public class TabHost : FrameLayout
    {
        readonly List<TabSpec> tabs = new List<TabSpec>();
        int current = -1;

        public TabHost(Context context) : base(context)
        {
        }

        public TabHost(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal TabActivity Owner { get; set; }

        public class TabChangeEventArgs : EventArgs
        {
            public TabChangeEventArgs(string tabId)
            {
                TabId = tabId;
            }

            public string TabId { get; }
        }

        public event EventHandler<TabChangeEventArgs> TabChanged;

        public class TabSpec : Java.Lang.Object
        {
            internal TabSpec(string tag)
            {
                Tag = tag;
            }

            public string Tag { get; }

            /// <summary>Stand-in only: the indicator label.</summary>
            public string Indicator { get; private set; }

            internal Intent ContentIntent;
            internal int ContentViewId;
            internal Activity Activity;
            internal TextView IndicatorView;

            public TabSpec SetIndicator(string label)
            {
                Indicator = label;
                return this;
            }

            public TabSpec SetContent(Intent intent)
            {
                ContentIntent = intent;
                return this;
            }

            public TabSpec SetContent(int viewId)
            {
                ContentViewId = viewId;
                return this;
            }
        }

        public TabSpec NewTabSpec(string tag) => new TabSpec(tag);

        /// <summary>
        /// Does nothing here; the tab widget and the content frame are looked up each time they are
        /// used. Android's Setup finds them once and throws when the tabs view is missing.
        /// </summary>
        public void Setup()
        {
        }

        /// <summary>Stand-in only: the tabs added so far.</summary>
        public IList<TabSpec> Tabs => tabs.ToList();

        internal IEnumerable<Activity> Activities => tabs.Where(t => t.Activity != null).Select(t => t.Activity).ToList();

        internal Activity CurrentActivity => current >= 0 && current < tabs.Count ? tabs[current].Activity : null;

        public TabWidget TabWidget => FindViewById(Android.Resource.Id.Tabs) as TabWidget;

        public FrameLayout TabContentView => FindViewById(Android.Resource.Id.Tabcontent) as FrameLayout;

        public void AddTab(TabSpec spec)
        {
            tabs.Add(spec);
            int index = tabs.Count - 1;
            // A tab without an indicator shows its tag here and a tab without content is accepted,
            // whereas Android throws when a tab spec has no indicator or no content.
            var indicator = new TextView(Context) { Text = spec.Indicator ?? spec.Tag, Clickable = true };
            indicator.Click += (s, e) => CurrentTab = index;
            spec.IndicatorView = indicator;
            var widget = TabWidget;
            if (widget != null)
                widget.AddView(indicator);
            if (current < 0)
                CurrentTab = 0;
        }

        public int CurrentTab
        {
            get { return current; }
            set { SetCurrentTab(value); }
        }

        public string CurrentTabTag => current >= 0 ? tabs[current].Tag : null;

        public void SetCurrentTabByTag(string tag)
        {
            var i = tabs.FindIndex(t => t.Tag == tag);
            if (i >= 0)
                SetCurrentTab(i);
        }

        public void SetCurrentTab(int index)
        {
            if (index < 0 || index >= tabs.Count || index == current)
                return;
            var frame = TabContentView ?? (FrameLayout)this;
            if (current >= 0)
            {
                var old = tabs[current];
                old.IndicatorView.Selected = false;
                if (old.Activity != null)
                {
                    old.Activity.PerformWindowFocusChanged(false);
                    old.Activity.PerformPause();
                    frame.RemoveView(old.Activity.DecorView);
                }
                else if (old.ContentViewId != 0)
                {
                    var v = FindViewById(old.ContentViewId);
                    if (v != null)
                        v.Visibility = ViewStates.Gone;
                }
            }
            current = index;
            var spec = tabs[index];
            spec.IndicatorView.Selected = true;
            if (spec.ContentIntent != null)
            {
                bool created = spec.Activity == null;
                if (created)
                {
                    spec.Activity = AndroidHost.CreateActivity(spec.ContentIntent.ComponentType, spec.ContentIntent, Owner);
                    spec.Activity.PerformCreate(null);
                    spec.Activity.PerformStart();
                }
                frame.AddView(spec.Activity.DecorView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
                if (Owner == null || Owner.Stage == ActivityStage.Resumed)
                    spec.Activity.PerformResume();
                if (Owner != null && Owner.HasWindowFocus)
                    spec.Activity.PerformWindowFocusChanged(true);
            }
            else if (spec.ContentViewId != 0)
            {
                var v = FindViewById(spec.ContentViewId);
                if (v != null)
                    v.Visibility = ViewStates.Visible;
            }
            if (Owner != null)
                AndroidHost.LayoutActivity(Owner);
            TabChanged?.Invoke(this, new TabChangeEventArgs(spec.Tag));
        }
    }
}
