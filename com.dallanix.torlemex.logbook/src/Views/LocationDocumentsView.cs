/*
 * Documents screen that hides the title bar and loads the LocationDocuments layout once the view
 * model is set, then calls the view model's Start each time the window gains focus.
 */
using Android.OS;
using MvvmCross.Droid.Views;
using Android.App;
using Android.Views;
using com.dallanix.torlemex.logbook.Platform.Activities;

namespace com.dallanix.torlemex.logbook.Views
{
	[Activity(Label = "Documents")]
	public class LocationDocumentsView : NotificationMvxActivity
	{
		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.LocationDocuments);
		}
		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);
			if (hasFocus)
			{
				ViewModel.Start();
			}
		}
	}
}
