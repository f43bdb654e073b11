/*
 * Sets up the location name search screen in OnCreate rather than OnViewModelSet, loading the
 * layout and putting a CheckableMvxAdapter on its list; unlike most of these screens it does not
 * restart the view model on focus changes.
 */
using Android.OS;
using MvvmCross.Droid.Views;
using Android.App;
using Android.Views;
using com.dallanix.torlemex.logbook.Platform.Activities;
using com.dallanix.torlemex.logbook.Platform.Controls;

namespace com.dallanix.torlemex.logbook.Views
{
	[Activity(Label = "View for NameSearchView")]
	public class LocationNameSearchView : NotificationMvxActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.LocationNameSearch);
			// The layout must contain an MvxListView with id list_view; otherwise the as-cast
			// gives null and setting Adapter throws NullReferenceException.
			var listView =
				this.FindViewById(Resource.Id.list_view) as MvvmCross.Binding.Droid.Views.MvxListView; // get the MvxListView control on your view
			listView.Adapter = new CheckableMvxAdapter(listView, this, (MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext)BindingContext); // set the adapter on the MvxListView control
		}
	}
}
