/*
 * Holds notification state that a view can bind to. A sticky notice stays up while
 * NeedsStickyNotification is true. A momentary notice raises NeedsMomentaryNotification together
 * with a display duration. Both kinds share NotificationText. Each setter raises its change every
 * time, even when the value is unchanged.
 */
using System;
using MvvmCross.Core.ViewModels;

namespace TorleMex.Mobile.Shared
{
    public class TabNotificationMvxViewModel : MvxViewModel
    {
        bool _needsStickyNotification = false;

        public TabNotificationMvxViewModel()
        {
        }
        public void ShowStickyNotification(string text)
        {
            NotificationText = text;
            NeedsStickyNotification = true;
        }
        /// <summary>
        /// A sticky notice stays shown until this is set false, for example through
        /// CloseStickyNotifcation.
        /// </summary>
        public bool NeedsStickyNotification
        {
            get
            {
                return _needsStickyNotification;
            }
            set
            {
                _needsStickyNotification = value;
                RaisePropertyChanged(() => NeedsStickyNotification);
            }
        }

        public void CloseStickyNotifcation()
        {
            NeedsStickyNotification = false;
        }


        /// <summary>
        /// The default duration is three seconds.
        /// </summary>
        public void ShowMomentaryNotification(string text)
        {
            ShowMomentaryNotification(text, new TimeSpan(0, 0, 3));
        }
        /// <summary>
        /// Text and duration are set before the flag, so bindings see both when the flag change
        /// fires; this class never resets the flag to false.
        /// </summary>
        public void ShowMomentaryNotification(string text, TimeSpan ts)
        {
            NotificationText = text;
            NotificationTimeSpan = ts;
            NeedsMomentaryNotification = true;
        }

        bool _needsMomentaryNotification = false;
        public bool NeedsMomentaryNotification
        {
            get
            {
                return _needsMomentaryNotification;
            }
            set
            {
                _needsMomentaryNotification = value;
                RaisePropertyChanged(() => NeedsMomentaryNotification);
            }
        }

        TimeSpan _notificationTimeSpan;
        public TimeSpan NotificationTimeSpan
        {
            get
            {
                return _notificationTimeSpan;
            }
            set
            {
                _notificationTimeSpan = value;
                RaisePropertyChanged(() => NotificationTimeSpan);
            }
        }

        /// <summary>
        /// Reads "Processing..." until a notification supplies its own text.
        /// </summary>
        string _notificationText = "Processing...";
        public string NotificationText
        {
            get
            {
                return _notificationText;
            }
            set
            {
                _notificationText = value;
                RaisePropertyChanged(() => NotificationText);
            }
        }
    }
}
