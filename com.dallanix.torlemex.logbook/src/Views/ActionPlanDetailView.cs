/*
 * Hosts the action plan detail screen. Once the view model is set, it loads the layout, attaches a
 * CheckableMvxAdapter to the list, and hands the view model two PNG byte arrays rendered from a
 * drawable resource. It also passes the view model this activity as its Context. OnDestroy clears
 * that Context, so the view model holds the activity only while it lives. Every window focus gain
 * calls Start.
 */
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using com.dallanix.torlemex.logbook.Platform.Activities;
using MvvmCross.Droid.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using com.dallanix.torlemex.logbook.Platform.Controls;
using TorleMex.Mobile.Shared;
using Android.Content;
using MvvmCross.Droid.Platform;
using MvvmCross.Platform;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "ActionPlanDetailView")]
    public class ActionPlanDetailView : NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_actionplandetailview);

            var listView = FindViewById(Resource.Id.listViewList) as MvxListView;
            if (listView != null)
            {
                listView.Adapter = new CheckableMvxAdapter(listView, this, (IMvxAndroidBindingContext)BindingContext);
            }

            // The view model is expected to be an ActionPlanDetailViewModel; its image and Context
            // properties are filled below.
            ActionPlanDetailViewModel viewmodel = (ViewModel) as ActionPlanDetailViewModel;

            // The drawable is compressed to PNG bytes in memory, and the byte array is what the
            // view model stores.
            var pic = Resources.GetDrawable(Resource.Drawable.signaturedefault);
            var bmpDrawable = pic as BitmapDrawable;
            MemoryStream stream = new MemoryStream();
            bmpDrawable.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);

            viewmodel.RTImage = stream.ToArray();

            // DallanixImage is built from the same signaturedefault resource as RTImage, so both
            // arrays start with identical bytes.
            var dallanixpic = Resources.GetDrawable(Resource.Drawable.signaturedefault);
            var bmdallanixDrawable = dallanixpic as BitmapDrawable;
            MemoryStream dallanixstream = new MemoryStream();
            bmdallanixDrawable.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, dallanixstream);

            viewmodel.DallanixImage = dallanixstream.ToArray();
            // Gives the view model this activity as its Android context; it is released in
            // OnDestroy.
            viewmodel.Context = this;
        }

        /// <summary>
        /// Clearing Context before base teardown stops the view model from keeping a reference to
        /// this finished activity.
        /// </summary>
        protected override void OnDestroy()
        {
            (ViewModel as ActionPlanDetailViewModel).Context = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Start runs again on every focus gain, not only on first display.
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
