/*
 * Lists pest sightings in a title-less activity. It replaces the list's adapter with a
 * CheckableMvxAdapter bound through this activity's binding context, and starts the view model
 * whenever the window gains focus.
 */
using Android.App;
using Android.Views;
using com.dallanix.torlemex.logbook.Platform.Activities;
using com.dallanix.torlemex.logbook.Platform.Controls;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "Orders")]
    public class PestSightingView : NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            this.RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

            this.SetContentView(Resource.Layout.PestSightingsList);

            var pestTable = FindViewById(Resource.Id.pestTable) as MvxListView;
            // If pestTable is missing or is not an MvxListView, the cast gives null and the list
            // keeps its default adapter.
            if (pestTable != null)
            {
                pestTable.Adapter = new CheckableMvxAdapter(pestTable, this, (IMvxAndroidBindingContext)this.BindingContext);
            }
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            if (hasFocus)
                this.ViewModel.Start();
        }
    }
}
