/*
 * Activity that shows a bound document list for ProgramDocumentsViewModel. Setup runs when the
 * view model is set: title removal, layout inflation, a Context handoff to the view model and a
 * checkable list adapter, in that order. Returning to the screen deletes any temporary file
 * recorded in FilePath. Every window focus gain calls Start again, and destruction clears the
 * Context reference.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Binding.BindingContext;
using TorleMex.Mobile.Shared.ViewModels;
using System.Net.Http;
using System.Net.Http.Headers;
using Android.Graphics;
using Xamarin.Auth;
using Android.Views;
using Android.Widget;
using com.dallanix.torlemex.logbook.Platform.Controls;
using SignaturePad;
using System.IO;
using Android.Graphics.Drawables;
using com.dallanix.torlemex.logbook.Platform.Activities;
using Utilities = com.dallanix.torlemex.logbook.Platform.Utilities;
using Android.Runtime;

namespace com.dallanix.torlemex.logbook.Views.Documents
{
    [Activity(Label = "ProgramDocuments")]
    public class ProgramDocumentsView : NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // Must precede SetContentView, because window features cannot be requested once
            // content is set.
            RequestWindowFeature(WindowFeatures.NoTitle);
            this.SetContentView(Resource.Layout.ProgramDocumentsView);
            (ViewModel as ProgramDocumentsViewModel).Context = this;
            var list = FindViewById<MvvmCross.Binding.Droid.Views.MvxListView>(Resource.Id.list);
            // If the layout has no list with this id, the screen still loads without an adapter.
            if (list != null)
            {
                // Rows are bound through the activity's binding context passed to the adapter.
                list.Adapter = new CheckableMvxAdapter(list, this, (MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext)BindingContext);
            }    
        }
        protected override void OnResume()
        {
            var vm = ViewModel as ProgramDocumentsViewModel;
            // A file left from an earlier open or share is deleted when the user returns, then the
            // path is cleared.
            if (vm.FilePath != null)
            {
                // Deleting a path that is already gone does not throw in File.Delete, so a missing
                // file does not stop the resume.
                System.IO.File.Delete(vm.FilePath);
                vm.FilePath = null;
            }
            base.OnResume();
        }
        protected override void OnDestroy()
        {
            (ViewModel as ProgramDocumentsViewModel).Context = null;
            base.OnDestroy();
        }
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            // Focus returns after dialogs and other activities, so Start can run many times and
            // reload the list each time.
            if (hasFocus)
            {
                ViewModel.Start();
            }
        }
    }

}
