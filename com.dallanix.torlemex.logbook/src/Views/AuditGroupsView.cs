/*
 * Hosts the audit question-groups tab. After the layout loads, it puts a CheckableMvxAdapter on
 * the list, built on this activity's binding context. The Back key runs the parent audit view
 * model's GoBack command instead of finishing the activity. Every window focus gain calls the view
 * model's Start.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using com.dallanix.torlemex.logbook.Platform.Activities;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Views;
using com.dallanix.torlemex.logbook.Platform.Controls;
using TorleMex.Mobile.Shared;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "AuditTab")]
    public class AuditGroupsView : NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_auditgroupsview);

            // Only an MvxListView under this id gets the checkable adapter; otherwise the default
            // adapter remains.
            var listView = FindViewById(Resource.Id.listViewList) as MvxListView;
            if (listView != null)
            {
                listView.Adapter = new CheckableMvxAdapter(listView, this, (IMvxAndroidBindingContext)BindingContext);
            }
        }

        /// <summary>
        /// Consumes Back by returning true, so the hosting tab activity is not popped by Android's
        /// default handling.
        /// </summary>
        public override bool OnKeyDown(Android.Views.Keycode keyCode, Android.Views.KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                (ViewModel as AuditGroupsViewModel).AuditViewModel.GoBack.Execute(null);
                return true;
            }
            else
                return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Focus returns on tab switches too, so Start reruns whenever this tab is shown again.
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
