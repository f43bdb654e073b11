/*
 * Sets up the location activity screen and supplies its LocationActivityViewModel with platform
 * resources. After the view model is set, it loads the layout and attaches a CheckableMvxAdapter
 * to the list if present. It then hands the view model a chart-to-image callback, two PNG
 * encodings of the logo drawable and this activity as Context. OnDestroy clears Context again, and
 * each focus gain restarts the view model.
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
using TorleMex.PDF;

namespace com.dallanix.torlemex.logbook.Views
{
	[Activity(Label = "LocationActivity")]
	public class LocationActivityView : NotificationMvxActivity
	{
		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.LocationActivity);

			if (FindViewById(Resource.Id.list_view) is MvvmCross.Binding.Droid.Views.MvxListView listView)
			{
				listView.Adapter = new CheckableMvxAdapter(listView, this, (MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext)BindingContext);
			}

			// ViewModel must be a LocationActivityViewModel; for any other type the as-cast yields
			// null and the assignments below throw NullReferenceException.
			var activityVm =
				ViewModel as LocationActivityViewModel;

			activityVm.ChartCreator =
				new BuildChartHandler(chartGenerator.BuildChart); //This will call the event handler in PestChartImageGenerator.BuildChart(...) to convert the control to a graphic

			var bitmapDrawable = Resources.GetDrawable(Resource.Drawable.RT_Logo_Relaxed_SMALL) as BitmapDrawable;

			var stream = new MemoryStream();
			// PNG is lossless, so Android ignores the quality argument of 100; the full encoded
			// bytes are copied out by ToArray.
			bitmapDrawable.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);

			activityVm.RTImage = stream.ToArray();

			// The same drawable is encoded a second time for DallanixImage, so both byte arrays
			// hold the same logo.
			var dallanixDrawable = Resources.GetDrawable(Resource.Drawable.RT_Logo_Relaxed_SMALL) as BitmapDrawable;

			var dallanixStream = new MemoryStream();
			dallanixDrawable.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, dallanixStream);

			activityVm.DallanixImage = dallanixStream.ToArray();

			activityVm.Context = this;
		}

		protected override void OnDestroy()
		{
			var activityVm = ViewModel as LocationActivityViewModel;

			// Clearing Context stops the view model from keeping a reference to this activity
			// after it is destroyed.
			activityVm.Context = null;

			base.OnDestroy();
		}

		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);
			if (hasFocus)
			{
				ViewModel.Start();
			}
		}

		/// <summary>
		/// A field initializer runs before any constructor body, so the generator already exists
		/// when OnViewModelSet builds the BuildChartHandler from it.
		/// </summary>
		private PestChartImageGenerator chartGenerator = new PestChartImageGenerator();
	}
}
