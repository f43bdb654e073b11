/*
 * Shows the auditor guide thresholds layout in a title-less activity and starts the view model on
 * every gain of window focus, so Start may run several times.
 */
using Android.App;
using com.dallanix.torlemex.logbook.Platform.Activities;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "ThresholdActivityView")]
    public class ThresholdActivityView : NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            this.RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

            this.SetContentView(Resource.Layout.AuditorGuideThresholds);
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            if (hasFocus)
                this.ViewModel.Start();
        }
    }
}
