/*
 * Shows the action item notes list bound to its view model. After the layout loads, it swaps the
 * list's adapter for a CheckableMvxAdapter built on this activity's binding context. Every window
 * focus gain calls the view model's Start.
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
    [Activity(Label = "ActionItemNotesView")]
    public class ActionItemNotesView : NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_actionItemnotesview);

            // The as-cast yields null if the id is absent or is not an MvxListView; the default
            // adapter then stays in place.
            var listView = FindViewById(Resource.Id.listViewList) as MvxListView;
            if (listView != null)
            {
                listView.Adapter = new CheckableMvxAdapter(listView, this, (IMvxAndroidBindingContext)BindingContext);
            }
        }

        /// <summary>
        /// Start is called on each focus gain, so it runs again whenever the user comes back to
        /// this window.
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
