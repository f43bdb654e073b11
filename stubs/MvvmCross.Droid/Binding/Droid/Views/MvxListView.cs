// Stand-in for MvvmCross 5's bindable list, spinner and radio group (MvvmCross.Binding.Droid.Views): ItemsSource
// with the local:MvxItemTemplate layout, ItemClick command, SelectedItem (two-way).
using System;
using System.Collections;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace MvvmCross.Binding.Droid.Views
{
    public class MvxListView : ListView
    {
        object selectedItem;

        public MvxListView(Context context, IAttributeSet attrs)
            : this(context, attrs, new MvxAdapter(context))
        {
        }

        public MvxListView(Context context, IAttributeSet attrs, IMvxAdapter adapter)
            : base(context, attrs)
        {
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            if (adapter != null)
            {
                adapter.ItemTemplateId = itemTemplateId;
                Adapter = adapter;
            }
            base.ItemClick += OnItemClick;
        }

        /// <summary>A new adapter takes over the items and template of the one before.</summary>
        public new IMvxAdapter Adapter
        {
            get { return base.Adapter as IMvxAdapter; }
            set
            {
                var existing = Adapter;
                if (existing == value)
                    return;
                if (existing != null && value != null)
                {
                    value.ItemTemplateId = existing.ItemTemplateId;
                    value.ItemsSource = existing.ItemsSource;
                }
                base.Adapter = value;
            }
        }

        public IEnumerable ItemsSource
        {
            get { return Adapter?.ItemsSource; }
            set { if (Adapter != null) Adapter.ItemsSource = value; }
        }

        public int ItemTemplateId
        {
            get { return Adapter?.ItemTemplateId ?? 0; }
            set { if (Adapter != null) Adapter.ItemTemplateId = value; }
        }

        public new ICommand ItemClick { get; set; }

        /// <summary>
        /// Nothing in this stub runs this command on a long press. MvvmCross's MvxListView runs it
        /// with the pressed item.
        /// </summary>
        public ICommand ItemLongClick { get; set; }

        /// <summary>The item last tapped (bindable both ways).</summary>
        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (Equals(selectedItem, value))
                    return;
                selectedItem = value;
                var position = Adapter?.GetPosition(value) ?? -1;
                if (position >= 0)
                    SetItemChecked(position, true);
                else
                    ClearChoices();
            }
        }

        public event EventHandler SelectedItemChanged;

        void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var item = Adapter?.GetRawItem(e.Position);
            if (!Equals(selectedItem, item))
            {
                selectedItem = item;
                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
            }
            var command = ItemClick;
            if (command != null && command.CanExecute(item))
                command.Execute(item);
        }
    }

    public class MvxSpinner : Spinner
    {
        object selectedItem;

        public MvxSpinner(Context context, IAttributeSet attrs)
            : this(context, attrs, new MvxAdapter(context))
        {
        }

        public MvxSpinner(Context context, IAttributeSet attrs, IMvxAdapter adapter)
            : base(context, attrs)
        {
            if (adapter != null)
            {
                adapter.ItemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
                adapter.DropDownItemTemplateId = MvxAttributeHelpers.ReadDropDownListItemTemplateId(context, attrs);
                Adapter = adapter;
            }
            ItemSelected += OnItemSelected;
        }

        public new IMvxAdapter Adapter
        {
            get { return base.Adapter as IMvxAdapter; }
            set
            {
                var existing = Adapter;
                if (existing == value)
                    return;
                if (existing != null && value != null)
                {
                    value.ItemTemplateId = existing.ItemTemplateId;
                    value.ItemsSource = existing.ItemsSource;
                }
                base.Adapter = value;
            }
        }

        public IEnumerable ItemsSource
        {
            get { return Adapter?.ItemsSource; }
            set
            {
                if (Adapter == null)
                    return;
                Adapter.ItemsSource = value;
                var position = Adapter.GetPosition(selectedItem);
                if (position >= 0)
                    SetSelection(position);
            }
        }

        public ICommand HandleItemSelected { get; set; }

        /// <summary>The item picked (bindable both ways).</summary>
        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                var position = Adapter?.GetPosition(value) ?? -1;
                if (position >= 0 && position != SelectedItemPosition)
                    SetSelection(position);
            }
        }

        public event EventHandler SelectedItemChanged;

        void OnItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var item = Adapter?.GetRawItem(e.Position);
            if (Equals(item, selectedItem))
                return;
            selectedItem = item;
            SelectedItemChanged?.Invoke(this, EventArgs.Empty);
            var command = HandleItemSelected;
            if (command != null && command.CanExecute(item))
                command.Execute(item);
        }
    }

    /// <summary>
    /// Only the RadioGroup constructor is kept here. MvvmCross's MvxRadioGroup also has
    /// ItemsSource, ItemTemplateId and an adapter, and this stub has none of them.
    /// </summary>
    public class MvxRadioGroup : RadioGroup
    {
        public MvxRadioGroup(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }
}
