/*
 * Activity for reviewing a document. It connects the view model to chart rendering, signature
 * images and logo bytes. OnViewModelSet inflates the layout, hands over this activity as Context,
 * assigns the generator's BuildChart as ChartCreator, subscribes SignatureRequest, and encodes a
 * drawable as PNG bytes for the view model. When the view model raises SignatureBytesRequest with
 * points as JSON, the handler redraws them on the on-screen signature pad and returns a JPEG.
 * OnResume deletes the file in FilePath, and OnDestroy unsubscribes and clears Context.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Binding.BindingContext;
using TorleMex.Mobile.Shared;
using TorleMex.Mobile.Shared.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.Net.Http;
using System.Net.Http.Headers;
using Android.Graphics;
using Android.Graphics.Drawables;
using Xamarin.Auth;
using Android.Views;
using Android.Widget;
using com.dallanix.torlemex.logbook.Platform.Controls;
using SignaturePad;
using TorleMex.PDF;
using com.dallanix.torlemex.logbook.Platform.Activities;
using Color = Android.Graphics.Color;
using Newtonsoft.Json;

namespace com.dallanix.torlemex.logbook.Views.Documents
{
    [Activity(Label = "ReviewDocumentView")]
    public class ReviewDocumentView : NotificationMvxActivity
    {
        private SignaturePadView _sp;
        /// <summary>
        /// One chart generator per activity instance; the view model calls it through the
        /// ChartCreator delegate.
        /// </summary>
        PestChartImageGenerator chartGenerator = new PestChartImageGenerator();
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            RequestWindowFeature(WindowFeatures.NoTitle);
            this.SetContentView(Resource.Layout.ReviewDocumentView);
            var vm = ViewModel as ReviewDocumentViewModel;
            vm.Context = this;
            _sp = this.FindViewById<SignaturePadView>(Resource.Id.signaturePad);
            var list = FindViewById<MvvmCross.Binding.Droid.Views.MvxListView>(Resource.Id.list);
            if (list != null)
            {
                list.Adapter = new CheckableMvxAdapter(list, this, (MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext)BindingContext);
            }

            vm.ChartCreator = chartGenerator.BuildChart;

            vm.Context = this;
            vm.SignatureBytesRequest += SignatureRequest;
            // RTImage and DallanixImage are both encoded from the same drawable resource. The
            // quality value 100 has no effect on PNG output.
            var drawable = (BitmapDrawable)Resources.GetDrawable(Resource.Drawable.TorleMex);
            var ms = new MemoryStream();
            drawable.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, ms);
            vm.RTImage = ms.ToArray();
            var drawable2 = (BitmapDrawable)Resources.GetDrawable(Resource.Drawable.TorleMex);
            var ms2 = new MemoryStream();
            drawable2.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, ms2);
            vm.DallanixImage = ms2.ToArray();
        }
        
        /// <summary>
        /// Deserializes the points, rescales them to the pad's current size, loads them into the
        /// visible pad, and renders black on white. The JPEG bytes are put on args for the raiser
        /// to read after the handler returns. The stroke width and colour set here stay on the pad
        /// afterwards.
        /// </summary>
        private void SignatureRequest(object sender, SignatureBytesEventArgs args)
        {
            var points = JsonConvert.DeserializeObject<System.Drawing.PointF[]>(args.SignaturePoints);
            var sSize = new System.Drawing.SizeF(200, 65);

            _sp.StrokeWidth = 3;
            _sp.StrokeColor = Android.Graphics.Color.Black;

            using (var msSig = new MemoryStream())
            {
                // Uses the pad's laid-out pixel size; if called before layout, width and height
                // are 0 and every point collapses to the origin.
                var scaledPoints = ScalePoints(points, _sp.Width, _sp.Height);

                _sp.LoadPoints(scaledPoints);
                var sigImage = _sp.GetImage(foregroundColor: Color.Black, backgroundColor: Color.White, transparent: false, drawPoints: true);
                
                sigImage.Compress(Bitmap.CompressFormat.Jpeg, 95, msSig);
                args.SignatureImage = msSig.ToArray();
            }
        }

        /// <summary>
        /// Finds the largest X and Y, starting from -1, and scales each axis on its own so that the
        /// largest point lands on width or height. The aspect ratio is not kept. For example, max X
        /// 100 with width 400 maps X 25 to 100. An empty array returns empty. If every X is 0, ox
        /// is 0 and each x becomes NaN.
        /// </summary>
        private System.Drawing.PointF[] ScalePoints(System.Drawing.PointF[] points, int width, int height)
        {
            var transXY = new List<System.Drawing.PointF>();

            float ox = -1;
            float oy = -1;

            foreach (var point in points)
            {
                ox = Math.Max(point.X, ox);
                oy = Math.Max(point.Y, oy);
            }

            foreach (var point in points)
            {
                var x = point.X * width / ox;
                var y = point.Y * height / oy;
                transXY.Add(new System.Drawing.PointF(x,y));
            }

            return transXY.ToArray();
        }

        /// <summary>
        /// Deletes the file in FilePath before base.OnResume and then clears FilePath, so it is not
        /// deleted again later.
        /// </summary>
        protected override void OnResume()
        {
            var vm = ViewModel as ReviewDocumentViewModel;
            if (vm.FilePath != null)
            {
                System.IO.File.Delete(vm.FilePath);
                vm.FilePath = null;
            }
            base.OnResume();
        }
        /// <summary>
        /// Unsubscribes first so the view model no longer calls into this destroyed activity, then
        /// drops its Context reference.
        /// </summary>
        protected override void OnDestroy()
        {
            (ViewModel as ReviewDocumentViewModel).SignatureBytesRequest -= SignatureRequest;
            (ViewModel as ReviewDocumentViewModel).Context = null;
            base.OnDestroy();
        }
        /// <summary>
        /// Start runs on every gain of focus.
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
