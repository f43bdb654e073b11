/*
 * Login screen activity that loads the untitled authorization layout once the view model is set;
 * it is not the launcher, so SplashScreen starts the app.
 */
using Android.App;
using Android.OS;
using Android.Views;
using com.dallanix.torlemex.logbook.Platform.Activities;
using MvvmCross.Droid.Views;

namespace com.dallanix.torlemex.logbook.Views
{
	[Activity(Label = "Login", MainLauncher = false)]
	public class AuthorizeView : NotificationMvxActivity
	{
		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.activity_auth);
		}
	}
}
