/*
 * Sets up the location conditions screen. After the view model is set, it loads the layout and
 * adapters for the status and conditions lists when each exists. It then gives the
 * LocationConditionsViewModel this activity as Context and two PNG encodings of the logo drawable.
 * Each focus gain restarts the view model.
 */
using System.IO;
using Android.OS;
using MvvmCross.Droid.Views;
using Android.App;
using com.dallanix.torlemex.logbook.Platform.Activities;
using com.dallanix.torlemex.logbook.Platform.Controls;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views;
using TorleMex.Mobile.Shared.ViewModels;

namespace com.dallanix.torlemex.logbook.Views
{
	[Activity(Label = "Conditions")]
	public class LocationConditionsView : NotificationMvxActivity
	{
		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.LocationConditions);
			// Each list is given its own CheckableMvxAdapter only if its view is present in the layout.
			if (FindViewById(Resource.Id.status_list) is MvvmCross.Binding.Droid.Views.MvxListView listView)
			{
				listView.Adapter = new CheckableMvxAdapter(listView, this, (MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext)BindingContext);
			}

			if (FindViewById(Resource.Id.LocationConditionsList) is MvvmCross.Binding.Droid.Views.MvxListView listView2)
			{
				listView2.Adapter = new CheckableMvxAdapter(listView2, this, (MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext)BindingContext);
			}
			
			// ViewModel must be a LocationConditionsViewModel; otherwise the cast gives null and
			// setting Context throws NullReferenceException.
			var conditionsVm = ViewModel as LocationConditionsViewModel;

			conditionsVm.Context = this;

			var bitmapDrawable = Resources.GetDrawable(Resource.Drawable.RT_Logo_Relaxed_SMALL) as BitmapDrawable;

			MemoryStream stream = new MemoryStream();
			// The drawable's bitmap is encoded as PNG into memory; the quality argument has no
			// effect for PNG.
			bitmapDrawable.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);

			conditionsVm.RTImage = stream.ToArray();

			var dallanixDrawable = Resources.GetDrawable(Resource.Drawable.RT_Logo_Relaxed_SMALL) as BitmapDrawable;

			MemoryStream dallanixStream = new MemoryStream();
			dallanixDrawable.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, dallanixStream);

			// DallanixImage is filled from the same drawable as RTImage, so the two arrays hold
			// identical PNG bytes.
			conditionsVm.DallanixImage = dallanixStream.ToArray();
		}

		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);
			if (hasFocus)
			{
				// Start runs on every focus gain, so returning from another screen or dialog
				// restarts the view model.
				ViewModel.Start();
			}
		}
	}
}
