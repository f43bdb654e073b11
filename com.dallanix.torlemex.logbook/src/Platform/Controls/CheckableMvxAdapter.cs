/*
 * List adapter whose row views can carry a checked state. Every row is created as a
 * CheckableMvxListItemView. Replacing ItemsSource first clears the owning list's checked
 * positions.
 */
using System.Collections;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

namespace com.dallanix.torlemex.logbook.Platform.Controls
{
	internal class CheckableMvxAdapter : MvxAdapter
	{
		private readonly Context _context;
		private readonly IMvxAndroidBindingContext _bindingContext;
		private MvxListView _list;

		public CheckableMvxAdapter(MvxListView list, Context context, IMvxAndroidBindingContext bindingContext)
			: base(context, bindingContext)
		{
			// The list is kept so the ItemsSource setter can clear its choices.
			_list = list;
			_context = context;
			_bindingContext = bindingContext;
		}

		protected override IMvxListItemView CreateBindableView(object dataContext, ViewGroup parent, int templateId)
		{
			// Rows implement ICheckable, so the list view can apply its checked state to each row
			// it builds.
			return new CheckableMvxListItemView(_context, _bindingContext.LayoutInflaterHolder, dataContext, parent, templateId);
		}

		protected override View GetView(int position, View convertView, ViewGroup parent, int templateId)
		{
			return base.GetView(position, convertView, parent, templateId);
		}

		public override IEnumerable ItemsSource
		{
			get
			{
				return base.ItemsSource;
			}

			set
			{
				// Checked state is stored by position. Clearing it before swapping the items stops
				// old selections from landing on new items at the same indexes.
				_list.ClearChoices();
				base.ItemsSource = value;
			}
		}
	}
}
