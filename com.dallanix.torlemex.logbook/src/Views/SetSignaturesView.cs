/*
 * Lets a client and an auditor each sign on their own pad, and moves both signatures between the
 * pads and the view model as JSON arrays of points. OnViewModelSet inflates the layout, finds both
 * pads, loads any stored signatures, and then subscribes to SaveSignature and PropertyChanged;
 * OnDestroy removes both handlers. Both pads must be found before the first load or before either
 * handler runs.
 */
namespace com.dallanix.torlemex.logbook.Views
{
    using Android.App;
    using Android.OS;
    using com.dallanix.torlemex.logbook.Platform.Activities;
    using MvvmCross.Core.ViewModels;
    using Newtonsoft.Json;
    using TorleMex.Mobile.Shared;
    using System.ComponentModel;

    [Activity(Label = "SetSignatures")]
    public class SetSignaturesView : NotificationMvxActivity
    {
        private SignaturePad.SignaturePadView _clientSignature;

        private SignaturePad.SignaturePadView _auditorSignature;

        public SetSignaturesViewModel SetSignaturesViewModel
        {
            get
            {
                return this.ViewModel as SetSignaturesViewModel;
            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            this.RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            this.SetContentView(Resource.Layout.SetSignaturesView);
            _clientSignature = this.FindViewById<SignaturePad.SignaturePadView>(Resource.Id.clientSignature);
            // Both pads must exist in the SetSignaturesView layout, because FindViewById returns
            // null for a missing id.
            _auditorSignature = this.FindViewById<SignaturePad.SignaturePadView>(Resource.Id.auditorSignature);

            ProcessSignatures();

            this.SetSignaturesViewModel.SaveSignature += SaveSignatures;
            this.SetSignaturesViewModel.PropertyChanged += PropertyChanged;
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
            // Only a Signatures change reloads the pads; other property names are ignored.
            if (args.PropertyName == "Signatures")
            {
                this.ProcessSignatures();
            }
        }

        private void SaveSignatures(object sender, SignatureEventArgs args)
        {
            // Writes both pads' points into the event args as JSON, the same form
            // ProcessSignatures parses, so a saved signature can be loaded back.
            args.ClientSignature = JsonConvert.SerializeObject(this._clientSignature.Points);
            args.AuditorSignature = JsonConvert.SerializeObject(this._auditorSignature.Points);
        }

        private void ProcessSignatures()
        {
            // Each signature loads independently: a blank one leaves its pad as it is, while the
            // other still loads.
            if (!string.IsNullOrWhiteSpace(this.SetSignaturesViewModel.ClientSignature))
            {
                this._clientSignature.LoadPoints(JsonConvert.DeserializeObject<System.Drawing.PointF[]>(this.SetSignaturesViewModel.ClientSignature));
            }
            if (!string.IsNullOrWhiteSpace(this.SetSignaturesViewModel.AuditorSignature))
            {
                this._auditorSignature.LoadPoints(JsonConvert.DeserializeObject<System.Drawing.PointF[]>(this.SetSignaturesViewModel.AuditorSignature));
            }
        }


        protected override void OnDestroy()
        {
            // Removing both handlers stops the view model from calling into this activity after it
            // is destroyed.
            this.SetSignaturesViewModel.SaveSignature -= SaveSignatures;
            this.SetSignaturesViewModel.PropertyChanged -= PropertyChanged;
            base.OnDestroy();
        }

    }
}
