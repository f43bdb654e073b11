/*
 * Tab-host version of the notification base activity. It binds notification text, duration and the
 * two notification flags to NotificationMvxViewModel. Setting a flag shows or dismisses an AndHUD
 * overlay with the current text. There is no error flag, so the sticky notification is always the
 * plain HUD. On a finishing destroy, a view model implementing IClean gets CleanUp.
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
	public class NotificationMvxTabActivity : MvxTabActivity
	{
		TimeSpan _notificationTimeSpan = TimeSpan.FromSeconds(3);
		string _notificationText = "Processing...";

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			Bind();
		}

		protected override void OnDestroy()
		{
            // Cleanup happens only when the activity is finishing, not when it is destroyed for
            // recreation.
            if (ViewModel is IClean && this.IsFinishing == true)
            {
                Mvx.Trace("*** Disposing Viewmodel {0} ***", ViewModel.GetType().FullName);
                (ViewModel as IClean).CleanUp();
            }
			base.OnDestroy();
		}

		public void Bind()
		{
			// The binding set is built through its constructor with this activity as target. Its
			// bindings work the same way as in the extension-method form.
			var set = new MvxFluentBindingDescriptionSet<NotificationMvxTabActivity, NotificationMvxViewModel>(this);

			set.Bind(this)
			   .For(v => v.NotificationText)
			   .To(vm => vm.NotificationText);

			set.Bind(this)
			   .For(v => v.NotificationTimeSpan)
			   .To(vm => vm.NotificationTimeSpan);

			set.Bind(this)
			   .For(v => v.NeedsMomentaryNotification)
			   .To(vm => vm.NeedsMomentaryNotification);

			set.Bind(this)
			   .For(v => v.NeedsStickyNotification)
				.To(vm => vm.NeedsStickyNotification);

			// Apply activates all four bindings; without it the setters below never fire.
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
				// Only true shows the success HUD; it disappears by itself after
				// NotificationTimeSpan.
				if (value == true)
				{
					AndHUD.Shared.ShowSuccess(this, NotificationText, MaskType.Black, NotificationTimeSpan);
				}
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
				// True shows a HUD with no timeout; false is the only thing that removes it.
				if (value == true)
				{
					AndHUD.Shared.Show(this, NotificationText, -1, MaskType.Black, null, null, true);
				}
				else
				{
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
