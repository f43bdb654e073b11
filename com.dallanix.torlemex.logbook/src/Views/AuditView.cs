/*
 * Shows the audit screen. Once MvvmCross sets the view model, it inflates the audit layout and
 * gives the list a CheckableMvxAdapter tied to this activity's binding context, and it restarts
 * the view model each time the window gains focus.
 */
using Android.App;
using Android.OS;
using Android.Views;
using com.dallanix.torlemex.logbook.Platform.Activities;
using MvvmCross.Droid.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using com.dallanix.torlemex.logbook.Platform.Controls;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "Audit")]
    public class AuditView : NotificationMvxActivity
    {
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Window feature first, then the layout, then the custom list adapter.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_audit);

            var listView = FindViewById(Resource.Id.listViewList) as MvxListView;
            // If the layout has no MvxListView with id listViewList, the as-cast yields null and
            // no adapter is set.
            if (listView != null)
            {
                listView.Adapter = new CheckableMvxAdapter(listView, this, (IMvxAndroidBindingContext)BindingContext);
            }
        }

        /// <summary>
        /// Reloads the audit list whenever the window regains focus.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            if (hasFocus)
            {
                // Focus also comes back after a dialog or another activity closes, so Start runs
                // again then, not only on first display.
                ViewModel.Start();
            }
        }
    }
}
