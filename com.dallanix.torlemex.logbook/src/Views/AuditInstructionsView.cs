/*
 * Hosts the audit instructions tab. It loads the untitled layout once the view model is set, and
 * it calls Start each time the window gains focus. Unlike the sibling audit tabs, it leaves Back
 * key handling to the base activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using com.dallanix.torlemex.logbook.Platform.Activities;
using MvvmCross.Droid.Views;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "AuditTab")]
    public class AuditInstructionsView : NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_auditsinstructionview);
        }

        /// <summary>
        /// Start repeats on each focus gain, such as when switching back to this tab.
        /// </summary>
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
