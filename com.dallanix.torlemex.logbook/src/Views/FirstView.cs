/*
 * Loading screen that hides the title bar, shows the FirstView layout once the view model is set,
 * and calls the view model's Start each time the window gains focus.
 */
using MvvmCross.Droid.Views;
using Android.App;
using Android.Views;

namespace com.dallanix.torlemex.logbook.Views
{
	[Activity(Label = "Loading. Please wait...")]
	public class FirstView : MvxActivity
	{
		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.FirstView);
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
