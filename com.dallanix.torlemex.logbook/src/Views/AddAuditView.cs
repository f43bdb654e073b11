/*
 * Hosts the add-audit screen. After the view model is set, it loads the untitled layout and
 * replaces the list adapter with a CheckableMvxAdapter when the list is present. The view model's
 * Start runs on every window focus gain.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using com.dallanix.torlemex.logbook.Platform.Activities;
using MvvmCross.Droid.Views;
using TorleMex.Mobile.Shared;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using com.dallanix.torlemex.logbook.Platform.Controls;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "AddAudit")]
    public class AddAuditView : NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_addaudit);

            // A missing id or a plain ListView gives null here, leaving the default adapter in
            // use.
            var listView = FindViewById(Resource.Id.listViewList) as MvxListView;
            if (listView != null)
            {
                listView.Adapter = new CheckableMvxAdapter(listView, this, (IMvxAndroidBindingContext)BindingContext);
            }
        }

        /// <summary>
        /// Called again whenever focus returns, so Start is not a one-time initialization.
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
