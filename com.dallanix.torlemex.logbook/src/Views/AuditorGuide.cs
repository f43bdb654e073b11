/*
 * Shows the auditor guide layout in a title-less activity. All of its setup happens in
 * OnViewModelSet, and the other lifecycle overrides only call the base class.
 */
using Android.App;
using Android.OS;
using com.dallanix.torlemex.logbook.Platform.Activities;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "TorleMex")]
    public class AuditorGuide : NotificationMvxActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // The no-title request has to come before SetContentView, because Android accepts
            // window features only before content is added.
            this.RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

            this.SetContentView(Resource.Layout.AuditorGuideView);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnStart()
        {
            base.OnStart();
        }
    }
}
