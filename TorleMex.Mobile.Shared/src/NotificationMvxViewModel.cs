/*
 * Base view model that keeps notification state as bindable properties: text, error flag, display
 * duration, and separate sticky and momentary flags. The show methods set the text and error flag
 * before turning on a Needs flag, so a view reacting to that flag change reads the new values.
 * AuthorizeAndContinue asks the injected authorizer and then does one of three things: it runs the
 * caller's callback, shows the returned error for seven seconds, or navigates to the authorize
 * view model.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using TorleMex.Mobile.Shared.ViewModels;

namespace TorleMex.Mobile.Shared
{
    public abstract class NotificationMvxViewModel : MvxViewModel, INotificationMvxViewModel
    {
        private readonly IAuthorizer _auth;

        public delegate void ContinueHandler();

        public NotificationMvxViewModel()
        {
        }

        public NotificationMvxViewModel(IAuthorizer auth)
        {
            _auth = auth;
     
        }

        public void ShowStickyNotification(string text)
        {
            NotificationText = text;
            IsError = false;
            NeedsStickyNotification = true;
        }

        public void ShowStickyErrorNotification(string text)
        {
            NotificationText = text;
            IsError = true;
            NeedsStickyNotification = true;
        }

        /// <summary>
        /// Returns true on every path, so the result says nothing about authorization. Callers
        /// learn the outcome only through the callback, the notification or the navigation.
        /// </summary>
        public async Task<bool> AuthorizeAndContinue(ContinueHandler continueHandler)
        {
            var isAuthorized = await _auth.IsAuthorized();

            // ReturnedValue is checked before Error, so a successful result that also carries an
            // error still runs the callback.
            if (isAuthorized.ReturnedValue)
            {
                //Do whatever was supposed to be done before we got stopped
                continueHandler();
            }
            else if (isAuthorized.Error != null)
            {
                ShowMomentaryNotification(isAuthorized.Error, TimeSpan.FromSeconds(7));
            }
            else
            {
                // For some reason we're not authorized anymore - we better show the authorize page
                ShowViewModel<AuthorizeViewModel>();
            }
            return true;
        }

        private bool _needsStickyNotification;
        public bool NeedsStickyNotification
        {
            get { return _needsStickyNotification; }
            // Like every setter here, this raises PropertyChanged on each assignment, even when
            // the value is unchanged.
            set
            {
                _needsStickyNotification = value;
                RaisePropertyChanged(() => NeedsStickyNotification);
            }
        }

        public void CloseStickyNotifcation()
        {
            // Clearing IsError here means a later notification does not inherit the error styling.
            IsError = false;
            NeedsStickyNotification = false;
        }

        public void ShowMomentaryNotification(string text)
        {
            IsError = false;
            // Passes on to the overload with a default of three seconds.
            ShowMomentaryNotification(text, TimeSpan.FromSeconds(3));
        }

        public void ShowMomentaryNotification(string text, TimeSpan ts)
        {
            IsError = false;
            NotificationText = text;
            NotificationTimeSpan = ts;
            // Set last, so a view bound to this flag sees the text and duration already updated.
            NeedsMomentaryNotification = true;
        }

        private bool _needsMomentaryNotification;
        public bool NeedsMomentaryNotification
        {
            get { return _needsMomentaryNotification; }
            set
            {
                _needsMomentaryNotification = value;
                RaisePropertyChanged(() => NeedsMomentaryNotification);
            }
        }

        private bool _isError;
        public bool IsError
        {
            get { return _isError; }
            set
            {
                _isError = value;
                RaisePropertyChanged(() => IsError);
            }
        }

        private TimeSpan _notificationTimeSpan;
        public TimeSpan NotificationTimeSpan
        {
            get { return _notificationTimeSpan; }
            set
            {
                _notificationTimeSpan = value;
                RaisePropertyChanged(() => NotificationTimeSpan);
            }
        }


        /// <summary>
        /// Shown if the view displays the text before any show method has run.
        /// </summary>
        private string _notificationText = "Processing...";
        public string NotificationText
        {
            get { return _notificationText; }
            set
            {
                _notificationText = value;
                RaisePropertyChanged(() => NotificationText);
            }
        }
    }
}
