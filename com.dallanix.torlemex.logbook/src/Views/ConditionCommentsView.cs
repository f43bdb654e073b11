/*
 * Shows the condition comments screen. After the view model is set, it hides the title bar, loads
 * the ConditionComments layout and puts a CheckableMvxAdapter on the list when one exists, then
 * restarts the view model on every focus gain.
 */
using Android.OS;
using MvvmCross.Droid.Views;
using Android.App;
using Android.Views;
using TorleMex.Mobile.Shared.ViewModels;
using com.dallanix.torlemex.logbook.Platform.Activities;
using com.dallanix.torlemex.logbook.Platform.Controls;

namespace com.dallanix.torlemex.logbook.Views
{
	[Activity(Label = "ConditionComments")]
	public class ConditionCommentsView : NotificationMvxActivity
	{
		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.ConditionComments);
			// CheckableMvxAdapter replaces the default adapter only when the layout has an MvxListView
			// with this id.
			if (FindViewById(Resource.Id.list_view) is MvvmCross.Binding.Droid.Views.MvxListView listView)
			{
				// The adapter is built with this activity's binding context, so its rows bind
				// through the same context as the rest of the screen.
				listView.Adapter = new CheckableMvxAdapter(listView, this, (MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext)BindingContext);
			}
		}

		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);
			if (hasFocus)
			{
				// Focus returns after dialogs or other screens close, so Start can run many times
				// over the activity's life and not only once.
				ViewModel.Start();
			}
		}
	}
}
