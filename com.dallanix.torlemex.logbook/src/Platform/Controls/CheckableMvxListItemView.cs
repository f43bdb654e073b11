/*
 * MvvmCross list row that implements ICheckable. The owning list view can set, read and toggle a
 * checked flag on it. The flag lives only in this view instance.
 */
using System;
using Android.Content;
using MvvmCross.Binding.Droid.Views;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace com.dallanix.torlemex.logbook.Platform.Controls
{
	internal class CheckableMvxListItemView : MvxListItemView, ICheckable
	{
		/// <summary>
		/// Backing flag for Checked and Toggle. It starts false.
		/// </summary>
		bool mChecked;
		private static readonly int[] CHECKED_STATE_SET = { Android.Resource.Attribute.StateChecked };

		public CheckableMvxListItemView(Context context, IMvxLayoutInflaterHolder layoutInflater, object dataContext, ViewGroup parent, int templateId)
			: base(context, layoutInflater, dataContext, parent, templateId)
		{
		}

		public bool Checked
		{
			get
			{
				return mChecked;
			}

			set
			{
				mChecked = value;
			}
		}

		public void Toggle()
		{
			// Flips the flag, so two calls restore the original state.
			mChecked = !mChecked;
		}
	}
}
