/*
 * Hosts the action item completion note screen. Once MvvmCross attaches the view model, it loads
 * the layout without a title bar. Every time the window regains focus, it calls the view model's
 * Start again.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using com.dallanix.torlemex.logbook.Platform.Activities;
using MvvmCross.Droid.Views;
using TorleMex.Mobile.Shared;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "ActionItemCompletionNoteView")]
    public class ActionItemCompletionNoteView : NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // Android requires window features to be requested before content is set, so this must
            // precede SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_actionitemcompletionnoteview);
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            // Runs on every focus gain, including returns from dialogs or other activities, so
            // Start repeats each time.
            if (hasFocus)
            {
                ViewModel.Start();
            }
        }
    }
}
