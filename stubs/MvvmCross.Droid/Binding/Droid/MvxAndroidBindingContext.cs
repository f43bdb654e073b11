// Stand-in for MvvmCross 5's Android binding context (MvvmCross.Binding.Droid.BindingContext): inflates a layout
// and binds the local:MvxBind attribute of every view it made to the context's data context.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.Views;

namespace MvvmCross.Binding.Droid.BindingContext
{
    public interface IMvxAndroidBindingContext : IMvxBindingContext, IMvxLayoutInflaterHolder
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        View BindingInflate(int resourceId, ViewGroup viewGroup);

        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }

    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        public const string AppNamespace = "http://schemas.android.com/apk/res-auto";

        [ThreadStatic]
        static Stack<MvxAndroidBindingContext> inflating;

        [ThreadStatic]
        static Stack<List<KeyValuePair<View, string>>> collecting;

        static MvxAndroidBindingContext()
        {
            LayoutInflater.ViewInflated += OnViewInflated;
        }

        readonly Context context;

        public MvxAndroidBindingContext(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null)
            : base(source)
        {
            this.context = context;
            LayoutInflaterHolder = layoutInflaterHolder;
        }

        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        public LayoutInflater LayoutInflater => LayoutInflaterHolder?.LayoutInflater ?? LayoutInflater.From(context);

        /// <summary>The context whose layout is being inflated on this thread (lists made by it take it).</summary>
        public static MvxAndroidBindingContext Current => inflating != null && inflating.Count > 0 ? inflating.Peek() : null;

        static void OnViewInflated(object sender, ViewInflatedEventArgs e)
        {
            if (collecting == null || collecting.Count == 0)
                return;
            var bind = e.Attributes?.GetAttributeValue(AppNamespace, "MvxBind");
            if (!string.IsNullOrWhiteSpace(bind))
                collecting.Peek().Add(new KeyValuePair<View, string>(e.View, bind));
        }

        public View BindingInflate(int resourceId, ViewGroup viewGroup)
        {
            return BindingInflate(resourceId, viewGroup, viewGroup != null);
        }

        /// <summary>Inflates the layout, then binds each view's local:MvxBind (in layout order, once all views exist).</summary>
        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            if (inflating == null)
            {
                inflating = new Stack<MvxAndroidBindingContext>();
                collecting = new Stack<List<KeyValuePair<View, string>>>();
            }
            var found = new List<KeyValuePair<View, string>>();
            inflating.Push(this);
            collecting.Push(found);
            View view;
            try
            {
                view = LayoutInflater.Inflate(resourceId, viewGroup, attachToRoot);
            }
            finally
            {
                collecting.Pop();
                inflating.Pop();
            }
            // Bindings are applied here only once the whole layout has been inflated, whereas
            // MvvmCross binds each view as its inflater factory creates it during inflation.
            foreach (var pair in found)
                Bind(pair.Key, pair.Value);
            return view;
        }
    }
}
