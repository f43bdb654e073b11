/*
 * Base MvvmCross activity that mirrors notification state from its view model onto AndHUD
 * overlays. OnCreate binds five activity properties to the matching properties of
 * NotificationMvxViewModel. The setters of NeedsMomentaryNotification and NeedsStickyNotification
 * act as triggers: each setter shows or dismisses a HUD using whatever NotificationText,
 * NotificationTimeSpan and IsError hold at that moment. On a finishing destroy, a view model
 * implementing IClean is cleaned up.
 */
using Android.App;
using Android.OS;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Views;
using TorleMex.Mobile.Shared;
using System;
using AndroidHUD;
using MvvmCross.Platform;

namespace com.dallanix.torlemex.logbook.Platform.Activities
{
	public class NotificationMvxActivity : MvxActivity
	{
		/// <summary>
		/// How long the momentary success HUD stays up. It starts at 3 seconds until the binding
		/// supplies another value.
		/// </summary>
		TimeSpan _notificationTimeSpan = TimeSpan.FromSeconds(3);
		/// <summary>
		/// Text shown in every HUD until the view model pushes its own.
		/// </summary>
		string _notificationText = "Processing...";
        /// <summary>
        /// Selects the error branch of the sticky setter, so it must be set before
        /// NeedsStickyNotification turns true.
        /// </summary>
        bool _isError = false;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			Bind();
		}

		protected override void OnDestroy()
		{
            // IsFinishing is false when Android destroys the activity only to recreate it, for
            // example on rotation. The view model is cleaned up only when the activity is really
            // closing.
            if (ViewModel is IClean && this.IsFinishing == true)
            {
                Mvx.Trace("*** Disposing Viewmodel {0} ***", ViewModel.GetType().FullName);
                (ViewModel as IClean).CleanUp();
            }
			base.OnDestroy();
		}

		public void Bind()
		{
			// Each Bind pairs an activity property (For) with the view-model property of the same
			// name (To).
			var set = this.CreateBindingSet<NotificationMvxActivity, NotificationMvxViewModel>();

			set.Bind(this)
			   .For(v => v.NotificationText)
			   .To(vm => vm.NotificationText);

            set.Bind(this)
                .For(v => v.IsError)
                .To(vm => vm.IsError);

            set.Bind(this)
			   .For(v => v.NotificationTimeSpan)
			   .To(vm => vm.NotificationTimeSpan);

			set.Bind(this)
			   .For(v => v.NeedsMomentaryNotification)
               .To(vm => vm.NeedsMomentaryNotification);

			set.Bind(this)
			   .For(v => v.NeedsStickyNotification)
				.To(vm => vm.NeedsStickyNotification);

			// None of the bindings above take effect until Apply is called.
			set.Apply();
		}

		public bool NeedsMomentaryNotification
		{
			get
			{
				return true;
            }
			set
			{
				// A false value does nothing here, because the success HUD closes itself after
				// NotificationTimeSpan.
				if (value == true)
				{
					AndHUD.Shared.ShowSuccess(this, NotificationText, MaskType.Black, NotificationTimeSpan);
				}
			}
		}

        public bool IsError
        {
            get
            {
                return _isError;
            }
            set
            {
                _isError = value;
            }
        }

		public bool NeedsStickyNotification
		{
			get
			{
				return true;
			}
			set
			{
				if (value == true)
				{
                    // Errors get a HUD with a fixed 7-second timeout instead of
                    // NotificationTimeSpan. Its callback dismisses the HUD.
                    if (IsError)
                    {
                        AndHUD.Shared.ShowError(this, NotificationText, MaskType.Black, TimeSpan.FromSeconds(7), () =>
                        {
                            AndHUD.Shared.Dismiss();
                        }, null);
                    }
                    else {
                        // No timeout is passed, so this HUD stays up until the flag is set back to
                        // false.
                        AndHUD.Shared.Show(this, NotificationText, -1, MaskType.Black, null, null, true);
                    }
				}
				else
				{
					// Dismiss closes whichever HUD is currently showing, including a momentary
					// one.
					AndHUD.Shared.Dismiss();
				}
			}
		}

		public TimeSpan NotificationTimeSpan
		{
			get { return _notificationTimeSpan; }
			set { _notificationTimeSpan = value; }
		}

		public string NotificationText
		{
			get { return _notificationText; }
			set { _notificationText = value; }
		}
	}
}
