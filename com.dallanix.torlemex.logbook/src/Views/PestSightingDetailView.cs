/*
 * Shows the pest sighting detail layout without a title bar and starts the view model each time
 * the window gains focus, so Start can run more than once.
 */
using Android.App;
using com.dallanix.torlemex.logbook.Platform.Activities;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "PestSightingDetailView")]
    public class PestSightingDetailView : NotificationMvxActivity
    {

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            this.RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

            this.SetContentView(Resource.Layout.PestSightingDetailView);

        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            if (hasFocus)
                this.ViewModel.Start();
        }
    }
}
