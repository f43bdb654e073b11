/*
 * List view with a write-only SelectedItems property, so a binding can push a selection into the
 * list's checked positions.
 */
using System;
using System.Collections;
using System.Linq;
using Android.Content;
using Android.Util;
using MvvmCross.Binding.Droid.Views;

namespace com.dallanix.torlemex.logbook.Platform.Controls
{
	public class MvxSelectableListView : MvxListView
	{
		public MvxSelectableListView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public MvxSelectableListView(Context context, IAttributeSet attrs, IMvxAdapter adapter)
			: base(context, attrs, adapter)
		{
		}

		public IList SelectedItems
		{
			set
			{
				// Every item in the adapter's source is checked exactly when the assigned list
				// contains it. For example, items [A, B, C] with value [C] leave positions 0 and 1
				// unchecked and check position 2.
				var allItems = Adapter.ItemsSource.Cast<object>().ToList();

				foreach (var item in allItems)
				{
					var index = allItems.IndexOf(item);
					var isChecked = value.Contains(item);

					SetItemChecked(index, isChecked);
				}
			}
		}
	}
}
