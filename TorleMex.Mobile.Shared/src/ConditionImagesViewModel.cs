/*
 * Loads the images of one facility condition from the server and exposes them for binding. Init
 * stores the condition, then runs LoadData through RetryRunner.Run up to three times and stops at
 * the first attempt that returns true. LoadData shows a sticky "Loading..." notification, requests
 * JSON from the condition images endpoint and deserializes it into Images; when it fails, it
 * records the exception text in _error. If every attempt fails, Init shows that text as a
 * momentary notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.V3.Mobile;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using System;
using System.Net.Http;

namespace TorleMex.Mobile.Shared
{
    public class ConditionImagesViewModel : NotificationMvxViewModel
    {
        IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;

        private FacilityCondition _condition;
        private ObservableCollection<ConditionComment> _comments;
        IServerCalls _serverCalls;

        public ConditionImagesViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IServerCalls serverCalls)
        {
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _serverCalls = serverCalls;
        }

        /// <summary>
        /// Init is async void, so callers cannot await it, and Images stays null until an attempt
        /// succeeds.
        /// </summary>
        public async void Init(FacilityCondition condition)
        {
            _condition = condition;

            // The identity test b => b treats LoadData's bool as the success flag, so after three
            // failures Run returns the last false.
            bool success = await RetryRunner.Run(3, LoadData, b => b);

            // _error is only set in LoadData's catch block, and each failure overwrites it, so
            // this shows the message from the final attempt.
            if (!success && _error != "")
            {
                ShowMomentaryNotification(_error);
            }
        }

        private string _error = "";
        private async Task<bool> LoadData()
        {
            var ret = false;
            try
            {
                NotificationText = "Loading...";
                // The sticky notification is cleared after each attempt, whether it succeeded
                // or failed.
                NeedsStickyNotification = true;

                var uri = _serverCalls.BuildUri($"api/Condition/Images?conditionId={_condition.Id}");

                var json = await _serverCalls.GetStringAsync(uri, HttpMethod.Get, null);
                Images = JsonConvert.DeserializeObject<List<ConditionImage>>(json);

                NeedsStickyNotification = false;
                ret = true;
            }
            catch (Exception e)
            {
                NeedsStickyNotification = false;
                // If there is an inner exception, its message is appended after a CRLF so that
                // both lines appear in the notification.
                _error = e.Message;

                if (e.InnerException != null) _error += "\r\n" + e.InnerException.Message;
            }

            return ret;
        }

        private List<ConditionImage> _images;
        public List<ConditionImage> Images
        {
            get { return _images; }
            set
            {
                _images = value;
                // The list is replaced as a whole rather than changed in place, so this
                // notification is what makes bound views refresh.
                RaisePropertyChanged(() => Images);
            }
        }

        /// <summary>
        /// This expression-bodied property creates a new MvxCommand on every get.
        /// </summary>
        public ICommand GoBack => new MvxCommand(() =>
        {
            Close(this);
        });
    }
}
