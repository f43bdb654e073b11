/*
 * Shows a service order in a title-less activity and prepares its view model. It stores the logo
 * drawable as PNG bytes in both image properties and hands the activity over as Context, which
 * OnDestroy clears so the view model does not keep the destroyed activity. The view model is
 * started each time the window gains focus.
 */
using Android.Graphics.Drawables;
using System.IO;
using Android.Graphics;
using com.dallanix.torlemex.logbook.Platform.Activities;
using Android.App;
using TorleMex.Mobile.Shared;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "ServiceOrder")]
    public class ServiceOrderView : NotificationMvxActivity
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            this.RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);

            this.SetContentView(Resource.Layout.OrderView);

            var model = this.ViewModel as ServiceOrderViewModel;

            // The drawable is cast to BitmapDrawable so that its Bitmap can be compressed. The two
            // properties receive separate byte arrays from separate streams.
            var drawable = this.Resources.GetDrawable(Resource.Drawable.rt_logo) as BitmapDrawable;
            var stream = new MemoryStream();
            drawable.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            model.RTImage = stream.ToArray();

            drawable = this.Resources.GetDrawable(Resource.Drawable.rt_logo) as BitmapDrawable;
            var stream2 = new MemoryStream();
            drawable.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream2);
            model.DallanixImage = stream2.ToArray();

            (this.ViewModel as ServiceOrderViewModel).Context = this;
        }

        protected override void OnDestroy()
        {
            (this.ViewModel as ServiceOrderViewModel).Context = null;
            base.OnDestroy();
        }


        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            if (hasFocus)
                this.ViewModel.Start();
        }
    }
}
