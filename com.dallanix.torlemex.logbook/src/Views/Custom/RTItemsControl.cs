/*
 * Vertical container that inflates one child for each item in ItemsSource from the ItemTemplateId
 * layout. Each child gets its own binding context with the item as its data context. With the
 * attribute constructor, the template id comes from the XML attributes; the context-only
 * constructor leaves it at 0. Every set of ItemsSource rebuilds all children.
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
    public class RTItemsControl : LinearLayout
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

        int _itemTemplateId;

        StateListDrawable sl;

        public RTItemsControl(Context context)
            : base(context)
        {
            Initialize();
        }

        public RTItemsControl(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            _attrs = attrs;
            // The template id is read before Initialize so the id is already in place for any
            // build.
            ItemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            Initialize();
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

        /// <summary>
        /// Changing the template id does not rebuild the children; it takes effect on the next
        /// ItemsSource set.
        /// </summary>
        public int ItemTemplateId
        {
            get { return _itemTemplateId; }
            set { _itemTemplateId = value; }
        }
   
        protected override void DrawableStateChanged()
        {
            base.DrawableStateChanged();
        }

        private void Initialize()
        {
            BuildControl();
        }

        private void BuildControl()
        {
            var inflater = Context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            // A null source clears all children.
            if (_itemsSource == null)
            {
                RemoveAllViews();
                return;
            }

            // If the host is not an MvxActivity, the method returns before RemoveAllViews, so the
            // existing children stay.
            var activity = Context as MvxActivity;
                if (activity == null)
                    return;

            RemoveAllViews();

            foreach (var item in ItemsSource)
            {
                var itemBindingContext = new MvxAndroidBindingContext(Context, activity, item);
                // Inflated with attachToRoot false and then added, so children follow item order.
                var itemView = itemBindingContext.BindingInflate(ItemTemplateId, this, false);
                AddView(itemView);
            }
        }
    }
}
