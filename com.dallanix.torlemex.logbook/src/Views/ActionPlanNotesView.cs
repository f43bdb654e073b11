/*
 * Shows the action plan notes list. After the layout loads, it installs a CheckableMvxAdapter on
 * the list using this activity's binding context. Each time the window gains focus, it calls the
 * view model's Start.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using com.dallanix.torlemex.logbook.Platform.Activities;
using MvvmCross.Droid.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using com.dallanix.torlemex.logbook.Platform.Controls;
using TorleMex.Mobile.Shared;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "ActionPlanNotesView")]
    public class ActionPlanNotesView : NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_actionplannotesview);

            // If no MvxListView has this id, the adapter swap is skipped and the list keeps its
            // default adapter.
            var listView = FindViewById(Resource.Id.listViewList) as MvxListView;
            if (listView != null)
            {
                listView.Adapter = new CheckableMvxAdapter(listView, this, (IMvxAndroidBindingContext)BindingContext);
            }
        }

        /// <summary>
        /// Repeats Start on every regained focus, so view model loading reruns on each return to
        /// this screen.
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
