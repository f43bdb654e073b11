/*
 * Shows a location's action plans: once the view model is set it hides the title bar, loads the
 * LocationActionPlans layout and gives its list a CheckableMvxAdapter.
 */
using Android.OS;
using MvvmCross.Droid.Views;
using Android.App;
using com.dallanix.torlemex.logbook.Platform.Activities;
using com.dallanix.torlemex.logbook.Platform.Controls;
using Android.Views;

namespace com.dallanix.torlemex.logbook.Views
{
	[Activity(Label = "ActionPlan")]
	public class LocationActionPlansView : NotificationMvxActivity
	{
		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.LocationActionPlans);

			if (FindViewById(Resource.Id.list_view) is MvvmCross.Binding.Droid.Views.MvxListView listView)
			{
				listView.Adapter = new CheckableMvxAdapter(listView, this, (MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext)BindingContext);
			}
		}

		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);
			if (hasFocus)
			{
				// Runs on every focus gain, so the view model restarts whenever the user comes
				// back to this screen.
				ViewModel.Start();
			}
		}
	}
}
