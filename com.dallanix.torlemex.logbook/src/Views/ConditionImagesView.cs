/*
 * Activity that shows the condition images view model as a list. Once its view model is set, it
 * hides the title bar, inflates the layout and gives the list a CheckableMvxAdapter that uses the
 * activity's binding context. Every time the window regains focus, it calls ViewModel.Start again,
 * for example after a dialog closes or when returning from another screen.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Binding.BindingContext;
using TorleMex.Mobile.Shared;
using TorleMex.Mobile.Shared.ViewModels;

using System.Net.Http;
using System.Net.Http.Headers;
using Android.Graphics;
using Xamarin.Auth;
using Android.Views;
using Android.Widget;
using com.dallanix.torlemex.logbook.Platform.Controls;
using SignaturePad;
using TorleMex.PDF;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using System.Net.Http;
using Android.Net;
using com.dallanix.torlemex.logbook.Platform.Activities;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "ConditionImages")]
    public class ConditionImagesView : NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // Android requires window features to be requested before SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);
            this.SetContentView(Resource.Layout.ConditionImagesView);
            var list = FindViewById<MvvmCross.Binding.Droid.Views.MvxListView>(Resource.Id.list);
            if (list != null)
            {
                // The adapter is attached only when the layout contains a list with this id.
                list.Adapter = new CheckableMvxAdapter(list,this,(MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext)BindingContext);
            }       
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
