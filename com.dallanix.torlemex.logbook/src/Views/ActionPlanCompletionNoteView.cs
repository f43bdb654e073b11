/*
 * Hosts the action plan completion note screen. After MvvmCross sets the view model, it loads the
 * untitled layout. Every window focus gain calls Start, so view model initialization reruns after
 * dialogs or returning from other screens.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using com.dallanix.torlemex.logbook.Platform.Activities;
using MvvmCross.Droid.Views;
using MvvmCross.Binding.Droid.Views;
using com.dallanix.torlemex.logbook.Platform.Controls;
using TorleMex.Mobile.Shared;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "ActionPlanCompletionNoteViewModel")]
    public class ActionPlanCompletionNoteView : NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // Must come before SetContentView; Android rejects feature requests once content
            // exists.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_actionplancompletionnoteview);
        }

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
