/*
 * Lets a reviewer view and sign on a single signature pad, and passes that signature to and from
 * the view model as a JSON array of points. OnViewModelSet inflates the layout, finds the pad,
 * loads any stored signature, and then subscribes to the view model's SaveSignature and
 * PropertyChanged events. The pad must be found before either handler runs.
 */
namespace com.dallanix.torlemex.logbook.Views
{
    using Android.App;
    using Android.OS;
    using com.dallanix.torlemex.logbook.Platform.Activities;
    using MvvmCross.Core.ViewModels;
    using Newtonsoft.Json;
    using System.ComponentModel;
    using TorleMex.Mobile.Shared;

    [Activity(Label = "MapReviewer")]
    public class MapReviewView : NotificationMvxActivity
    {
        private SignaturePad.SignaturePadView _auditorSignature;

        public MapReviewViewModel MapReviewViewModel
        {
            get
            {
                return this.ViewModel as MapReviewViewModel;
            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            this.RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            this.SetContentView(Resource.Layout.SetReviewerSignaturesView);
            // This must follow SetContentView, or FindViewById returns null and the later loads
            // and saves have no pad to work on.
            _auditorSignature = this.FindViewById<SignaturePad.SignaturePadView>(Resource.Id.auditorSignature);

            ProcessSignatures();

            this.MapReviewViewModel.SaveSignature += SaveSignatures;
            this.MapReviewViewModel.PropertyChanged += PropertyChanged;
        }


        private int ConvertPixelsToDp(float pixelValue)
        {
            return (int)(pixelValue / this.Resources.DisplayMetrics.Density);
        }

        private int ConvertDpToPixels(float dpValue)
        {
            return (int)(dpValue * this.Resources.DisplayMetrics.Density);
        }

        protected override void OnStart()
        {
            base.OnStart();

        }

        private void PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // A Signatures change reloads the stored signature into the pad; changes to any other
            // property are ignored.
            if (args.PropertyName == "Signatures")
            {
                this.ProcessSignatures();
            }
        }

        private void SaveSignatures(object sender, SignatureEventArgs args)
        {
            // Fills the event args with the pad's points serialized as JSON, which is the same
            // form ProcessSignatures reads back.
            args.AuditorSignature = JsonConvert.SerializeObject(this._auditorSignature.Points);
        }

        private void ProcessSignatures()
        {
            // A null, empty or whitespace string leaves the pad as it is. Any other text must
            // deserialize to a PointF array.
            if (!string.IsNullOrWhiteSpace(this.MapReviewViewModel.ReviewerSignature))
            {
                this._auditorSignature.LoadPoints(JsonConvert.DeserializeObject<System.Drawing.PointF[]>(this.MapReviewViewModel.ReviewerSignature));
            }
        }


        protected override void OnDestroy()
        {
            this.MapReviewViewModel.PropertyChanged -= PropertyChanged;
            base.OnDestroy();
        }

    }
}
