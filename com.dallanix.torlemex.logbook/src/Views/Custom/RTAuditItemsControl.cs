/*
 * Vertical container that inflates one bound child view for each audit question in ItemsSource.
 * The layout for each child is chosen by the question's TypeName. Every set of ItemsSource
 * rebuilds from scratch: old children are removed, their binding contexts are disposed, and a new
 * MvxAndroidBindingContext is created for each child and kept so it can be disposed on the next
 * rebuild or in Dispose. Nothing is inflated unless the view's Context is an MvxActivity. Items
 * that are not a Question, or whose TypeName matches none of the three names, get no view.
 */
using System.Collections;
using System.Collections.Generic;
using MvvmCross.Droid.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Util;
using Android.Graphics.Drawables;
using Android.Graphics;

namespace com.dallanix.torlemex.logbook.Views.Custom
{
    public class RTAuditItemsControl : LinearLayout
    {
        View v;
        ImageView i;
        int _textPos;
        string _text;
        Drawable _src;
        Drawable _srcDisabled;
        IAttributeSet _attrs;
        bool _showText = true;
        IEnumerable _itemsSource;

        StateListDrawable sl;
        /// <summary>
        /// Holds one binding context for each inflated child, in the order the children were added.
        /// </summary>
        List<MvxAndroidBindingContext> _bindingContexts = new List<MvxAndroidBindingContext>();

        public RTAuditItemsControl(Context context)
            : base(context)
        {
            Initialize();
        }

        public RTAuditItemsControl(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            _attrs = attrs;
            Initialize();
        }

        /// <summary>
        /// Releases every per-item binding context before the base view is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_bindingContexts != null)
            {
                foreach (var b in _bindingContexts)
                {
                    b.Dispose();
                }

                _bindingContexts.Clear();
            }

            base.Dispose(disposing);
        }


        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                BuildControl();
            }
        }
   
        protected override void DrawableStateChanged()
        {
            base.DrawableStateChanged();
        }

        /// <summary>
        /// Runs from the constructors while ItemsSource is still null, so at that point it only
        /// clears.
        /// </summary>
        private void Initialize()
        {
            BuildControl();
        }

        private void BuildControl()
        {
            var inflater = Context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            // Children and contexts are cleared before the null check, so setting ItemsSource to
            // null leaves the control empty.
            RemoveAllViews();
 
            foreach (var b in _bindingContexts)
            {

                b.Dispose();
            }

            _bindingContexts.Clear();

            if (_itemsSource == null)
                return;

            // When the host is not an MvxActivity, the control stays empty because the old
            // children have already been removed.
            var activity = Context as MvxActivity;
            if (activity == null)
                return;

            foreach (var item in ItemsSource)
            {
                var question = item as TorleMex.Mobile.Model.Audit.Question;
                if (question != null)
                {

                    // The comparisons are exact and case-sensitive. The three names differ, so
                    // each question gets at most one view.
                    if (question.TypeName == "Numeric")
                    { 
                        var itemBindingContext = new MvxAndroidBindingContext(Context, activity, item);
                        _bindingContexts.Add(itemBindingContext);
                        // The view is inflated with attachToRoot false and then added explicitly,
                        // which keeps it in the same order as the items.
                        var itemView = itemBindingContext.BindingInflate(Resource.Layout.CtrlAuditItemNumeric, this, false);
                        AddView(itemView);
                    }
                    if(question.TypeName == "Yes/No")
                    {
                        var itemBindingContext = new MvxAndroidBindingContext(Context, activity, item);
                        _bindingContexts.Add(itemBindingContext);
                        var itemView = itemBindingContext.BindingInflate(Resource.Layout.CtrlAuditItemYesNo, this, false);
                        AddView(itemView);
                    }
                    if (question.TypeName == "Free Form Text")
                    {
                        var itemBindingContext = new MvxAndroidBindingContext(Context, activity, item);
                        _bindingContexts.Add(itemBindingContext);
                        var itemView = itemBindingContext.BindingInflate(Resource.Layout.CtrlAuditItemFreeForm, this, false);
                        AddView(itemView);
                    }
                }       
            }
        }
    }
}
