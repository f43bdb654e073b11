/*
 * Runs the audits screen and renders stored signatures to images on request from the
 * LocationAuditsViewModel. OnViewModelSet loads the layout with its signature pad and list
 * adapter. It then gives the view model a chart-to-image callback, Context, two logo PNGs and a
 * SignatureBytesRequest subscription. SignatureRequest parses JSON points, stretches them onto the
 * pad, redraws the pad and returns a JPEG through the event args. OnDestroy undoes the callback,
 * Context and subscription in that order before the base teardown.
 */
using System;
using System.Drawing;
using System.IO;
using Android.OS;
using MvvmCross.Droid.Views;
using Android.App;
using TorleMex.Mobile.Shared;
using Newtonsoft.Json;
using SignaturePad;
using com.dallanix.torlemex.logbook.Platform.Activities;
using com.dallanix.torlemex.logbook.Platform.Controls;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views;
using TorleMex.Mobile.Shared.ViewModels;
using TorleMex.PDF;
using Bitmap = Android.Graphics.Bitmap;
using Color = Android.Graphics.Color;
using PointF = System.Drawing.PointF;

namespace com.dallanix.torlemex.logbook.Views
{
	[Activity(Label = "Audits")]
	public class LocationAuditsView : NotificationMvxActivity
	{
		/// <summary>
		/// The on-screen signature pad, reused as a canvas: each SignatureRequest clears it and
		/// draws the requested signature on it.
		/// </summary>
		private SignaturePad.SignaturePadView _sp;

		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.LocationAudit);
			_sp = FindViewById<SignaturePadView>(Resource.Id.signature_pad);
			_sp.BackgroundColor = Color.White;
			if (FindViewById(Resource.Id.list_view) is MvvmCross.Binding.Droid.Views.MvxListView listView)
			{
				listView.Adapter = new CheckableMvxAdapter(listView, this, (MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext)BindingContext);
			}

			var auditsVm
				= ViewModel as LocationAuditsViewModel;

			auditsVm.ChartCreator =
				new BuildChartHandler(chartGenerator.BuildChart); //This will call the event handler in PestChartImageGenerator.BuildChart(...) to convert the control to a graphic

			auditsVm.Context = this;

			// Paired with the unsubscribe in OnDestroy so the view model no longer calls this
			// activity's handler after destruction.
			auditsVm.SignatureBytesRequest += SignatureRequest;

			var bitmapDrawable = Resources.GetDrawable(Resource.Drawable.RT_Logo_Relaxed_SMALL) as BitmapDrawable;

			var stream = new MemoryStream();
			bitmapDrawable.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);

			auditsVm.RTImage = stream.ToArray();

			var dallanixDrawable = Resources.GetDrawable(Resource.Drawable.RT_Logo_Relaxed_SMALL) as BitmapDrawable;

			var dallanixStream = new MemoryStream();
			dallanixDrawable.Bitmap.Compress(Bitmap.CompressFormat.Png, 100, dallanixStream);

			auditsVm.DallanixImage = dallanixStream.ToArray();
		}

		private void SignatureRequest(object sender, SignatureBytesEventArgs args)
		{
			// SignaturePoints is a JSON array of points in the coordinate space they were recorded
			// in.
			var points = JsonConvert.DeserializeObject<PointF[]>(args.SignaturePoints);

			var destSize = new SizeF(200, 65);

			_sp.StrokeWidth = 3;

			_sp.StrokeColor = Color.Black;

			byte[] img = null;
			using (var stream = new MemoryStream())
			{
				// Points are stretched to the pad's current pixel size; if the pad has not been
				// laid out yet, Width and Height are 0 and every point lands at the origin.
				var newPoints = ScalePoints(points, _sp.Width, _sp.Height);
				// Clearing first makes the image contain only the loaded signature and none of the
				// strokes already on the pad.
				_sp.Clear();
				_sp.LoadPoints(newPoints);
				// The pad is rendered to a bitmap and JPEG-encoded at quality 95; the bytes reach
				// the requester through args.SignatureImage.
				_sp.GetImage(Color.Black, Color.White, false, true).Compress(Bitmap.CompressFormat.Jpeg, 95, stream);
				img = stream.ToArray();
			}

			args.SignatureImage = img;
		}

		/// <summary>
		/// Scales a list of points from one width/height to another width/height.  
		/// </summary>
		/// <returns>The points.</returns>
		/// <param name="points">List of points to be converted.</param>
		/// <param name="width">Destination width.</param>
		/// <param name="height">Destination height.</param>
		private PointF[] ScalePoints(PointF[] points, int width, int height)
		{
			var newPoints = new System.Collections.Generic.List<PointF>();
			// Source size is the largest X and Y among the points; starting at -1 lets any
			// non-negative coordinate replace it, and an empty array returns empty.
			var src = new SizeF(-1, -1); //source points		
			foreach (var p in points)
			{
				src.Width = Math.Max(p.X, src.Width);
				src.Height = Math.Max(p.Y, src.Height);
			}

			foreach (var p in points)
			{
				// Each axis is scaled on its own, so aspect ratio is not kept: with max (100, 50)
				// into 200x65, point (50, 25) becomes (100, 32.5); if every X is 0 the new X
				// values are NaN.
				var newX = p.X * width / src.Width;
				var newY = p.Y * height / src.Height;
				newPoints.Add(new PointF(newX, newY));
			}

			return newPoints.ToArray();
		}

		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);
			if (hasFocus)
			{
				ViewModel.Start();
			}
		}

		protected override void OnDestroy()
		{
			var auditsVm = ViewModel as LocationAuditsViewModel;

			// Detaches every hook set in OnViewModelSet so the view model holds no reference to
			// this activity or its generator.
			auditsVm.ChartCreator = null;
			auditsVm.Context = null;
			auditsVm.SignatureBytesRequest -= SignatureRequest;

			base.OnDestroy();
		}

		/// <summary>
		/// Initialized with the instance, before OnViewModelSet wraps BuildChart in the handler.
		/// </summary>
		private PestChartImageGenerator chartGenerator = new PestChartImageGenerator();
	}
}
