// Stand-in for MvvmCross 5's list adapter and item views (MvvmCross.Binding.Droid.Views): one bound item view per
// item of ItemsSource, inflated from the list's item template with the item as its data context.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;

namespace MvvmCross.Binding.Droid.Views
{
    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }

    public interface IMvxAdapter : IListAdapter, ISpinnerAdapter
    {
        IEnumerable ItemsSource { get; set; }

        int ItemTemplateId { get; set; }

        int DropDownItemTemplateId { get; set; }

        object GetRawItem(int position);

        int GetPosition(object value);
    }

    public interface IMvxListItemView
    {
        int TemplateId { get; }

        View Content { get; }

        object DataContext { get; set; }
    }

    public class MvxAdapter : BaseAdapter, IMvxAdapter
    {
        IEnumerable itemsSource;
        INotifyCollectionChanged subscribed;

        public MvxAdapter(Context context) : this(context, MvxAndroidBindingContext.Current
            ?? ((context as IMvxBindingContextOwner)?.BindingContext as IMvxAndroidBindingContext))
        {
        }

        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        {
            Context = context;
            BindingContext = bindingContext;
        }

        public Context Context { get; }

        public IMvxAndroidBindingContext BindingContext { get; }

        public int ItemTemplateId { get; set; }

        public int DropDownItemTemplateId { get; set; }

        public virtual IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (ReferenceEquals(itemsSource, value))
                    return;
                if (subscribed != null)
                    subscribed.CollectionChanged -= OnCollectionChanged;
                itemsSource = value;
                subscribed = value as INotifyCollectionChanged;
                if (subscribed != null)
                    subscribed.CollectionChanged += OnCollectionChanged;
                NotifyDataSetChanged();
            }
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Android.App.AndroidHost.IsUiThread)
                NotifyDataSetChanged();
            else
                Android.App.AndroidHost.Post(NotifyDataSetChanged);
        }

        public override int Count => itemsSource == null ? 0 : itemsSource.Cast<object>().Count();

        public virtual object GetRawItem(int position)
        {
            return itemsSource?.Cast<object>().ElementAtOrDefault(position);
        }

        public virtual int GetPosition(object value)
        {
            if (itemsSource == null)
                return -1;
            int i = 0;
            foreach (var item in itemsSource)
            {
                if (Equals(item, value))
                    return i;
                i++;
            }
            return -1;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return Java.Lang.Object.Wrap(GetRawItem(position));
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent, ItemTemplateId);
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent, DropDownItemTemplateId != 0 ? DropDownItemTemplateId : ItemTemplateId);
        }

        protected virtual View GetView(int position, View convertView, ViewGroup parent, int templateId)
        {
            // When ItemsSource is null this stub still builds a row, with a null data context,
            // unlike MvvmCross, which logs an error and returns null from GetView.
            var source = GetRawItem(position);
            return GetBindableView(convertView, source, parent, templateId);
        }

        protected virtual View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            if (convertView is IMvxListItemView existing && existing.TemplateId == templateId)
            {
                existing.DataContext = dataContext;
                return convertView;
            }
            return CreateBindableView(dataContext, parent, templateId) as View;
        }

        protected virtual IMvxListItemView CreateBindableView(object dataContext, ViewGroup parent, int templateId)
        {
            return new MvxListItemView(Context, BindingContext?.LayoutInflaterHolder, dataContext, parent, templateId);
        }
    }

    /// <summary>A list row: the item template inflated and bound to the item (no template: the item's text).</summary>
    public class MvxListItemView : FrameLayout, IMvxListItemView, IMvxBindingContextOwner
    {
        readonly MvxAndroidBindingContext bindingContext;
        readonly TextView plain;

        public MvxListItemView(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, ViewGroup parent, int templateId)
            : base(context)
        {
            TemplateId = templateId;
            bindingContext = new MvxAndroidBindingContext(context, layoutInflaterHolder, dataContext);
            if (templateId != 0)
                Content = bindingContext.BindingInflate(templateId, this, false);
            else
            {
                plain = new TextView(context);
                Content = plain;
            }
            AddView(Content);
            DataContext = dataContext;
        }

        public int TemplateId { get; }

        public View Content { get; }

        public IMvxBindingContext BindingContext
        {
            get { return bindingContext; }
            // Assigning a binding context does nothing in this stub, unlike MvvmCross, whose list
            // item view throws because its binding context is read-only.
            set { }
        }

        public object DataContext
        {
            get { return bindingContext.DataContext; }
            set
            {
                bindingContext.DataContext = value;
                if (plain != null)
                    plain.Text = value?.ToString() ?? "";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                bindingContext.Dispose();
            base.Dispose(disposing);
        }
    }

    public static class MvxAttributeHelpers
    {
        /// <summary>The layout id written in local:MvxItemTemplate ("@layout/Item_X"), or 0.</summary>
        public static int ReadListItemTemplateId(Context context, Android.Util.IAttributeSet attrs)
        {
            return ReadTemplateId(context, attrs, "MvxItemTemplate");
        }

        public static int ReadDropDownListItemTemplateId(Context context, Android.Util.IAttributeSet attrs)
        {
            return ReadTemplateId(context, attrs, "MvxDropDownItemTemplate");
        }

        static int ReadTemplateId(Context context, Android.Util.IAttributeSet attrs, string name)
        {
            var value = attrs?.GetAttributeValue(MvxAndroidBindingContext.AppNamespace, name);
            if (string.IsNullOrEmpty(value))
                return 0;
            return Android.Content.Res.ResourceTable.ResolveId(value.StartsWith("@") ? value : "@layout/" + value);
        }
    }
}
