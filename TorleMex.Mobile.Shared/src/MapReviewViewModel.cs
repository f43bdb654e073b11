/*
 * Records that a location's map was reviewed by posting a MapHistory to the server with the
 * reviewer's name, signature and the current time. Init supplies the location, and both upload
 * commands read its Id. UploadMapHistory uses the bound ReviewerSignature. UploadMapHistoryAndroid
 * instead gets the signature from the view through the SaveSignature event and closes the screen
 * after posting. Both commands show a sticky notification while saving and report the result with
 * a momentary one.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.V3.Activity;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Utilities;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Model.Mapping;

namespace TorleMex.Mobile.Shared
{
    public class MapReviewViewModel : NotificationMvxViewModel
    {
        IMvxMessenger _messenger;
        IUpdatingRepository _updatingRepository;
        IPlatformUtilities _utils;
        IServerCalls _serverCalls;

        Location _location;
        MapHierarchy _mapDetail;

        public MapReviewViewModel(IMvxMessenger messenger,
        IUpdatingRepository updatingRepository,
        IServerCalls serverCalls,
        IPlatformUtilities utils)
        {
            _serverCalls = serverCalls;
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _utils = utils;
        }

        public void Init(Location location)
        {
            // The sticky notification is opened and closed around a single assignment, so it
            // appears only briefly.
            ShowStickyNotification("Processing...");
            _location = location;
            CloseStickyNotifcation();
        }

        /// <summary>
        /// Raised only by the Android upload; the handler is expected to write the signature into
        /// the AuditorSignature of the args it receives.
        /// </summary>
        public event SignatureRequestHandler SaveSignature;

        #region Parameters

        private string reviewerName = "";
        private string reviewerSignature;

        public string ReviewerName
        {
            get
            {
                return reviewerName;
            }

            set
            {
                reviewerName = value;
                RaisePropertyChanged(() => ReviewerName);
                // CanSave depends on the name, so each name change also raises it.
                RaisePropertyChanged(() => CanSave);
            }
        }

        public string ReviewerSignature
        {
            get
            {
                return reviewerSignature;
            }

            set
            {
                reviewerSignature = value;
                RaisePropertyChanged(() => ReviewerSignature);
                RaisePropertyChanged(() => CanSave);
            }
        }

        public bool CanSave
        {
            // Only the name decides: an empty name disables saving and any other value enables it,
            // whatever the signature holds.
            get { return reviewerName != string.Empty; }
        }

        #endregion

        #region Commands

        public ICommand GoBack
        {
            get { return new MvxCommand(() => Close(this)); }
        }

        public ICommand UploadMapHistory
        {
            get { return new MvxCommand(async () =>
                {
                    NotificationText = "Saving...";
                    NeedsStickyNotification = true;
                    try
                    {
                        var history = new MapHistory();
                        history.FacilityId = _location.Id;
                        history.ReviewerName = reviewerName;
                        history.ReviewerSignature = reviewerSignature;
                        // MapDate is the device's local time at the moment the command runs.
                        history.MapDate = DateTime.Now;

                        // The boolean result picks the message. A thrown exception skips both
                        // messages, and the code only clears the sticky notification.
                        bool success = await _serverCalls.PostAsync<MapHistory>("api/MapV1/MapHistory/", history);
                        if (success)
                        {
                            ShowMomentaryNotification("Plan Completed");
                        }
                        else
                        {
                            ShowMomentaryNotification("Unable to Complete Plan");
                        }
                    }
                    catch(Exception ex)
                    { }
                    CloseStickyNotifcation();
                });
            }
        }

		public ICommand UploadMapHistoryAndroid
		{
			get
			{
				return new MvxCommand(async () =>
					{
						NotificationText = "Saving...";
						NeedsStickyNotification = true;
						try
						{
							// With no SaveSignature handler subscribed, the command posts nothing
							// and only clears the notification.
							if (SaveSignature != null)
							{
								ShowStickyNotification("Creating Version..");
								// Awaited: the outer CloseStickyNotifcation runs once this work
								// ends. Exceptions inside this task are caught by the surrounding
								// try.
								await Task.Run(async () => 
									{
										// The args start with nulls. Raising the event runs the
										// handler before the next line, and the handler fills in
										// the signature.
										var signatureArgs = new SignatureEventArgs(null, null);
										SaveSignature(this, signatureArgs);

										// A blank signature, or the literal "[]", counts as
										// unsigned. The command then stops without posting and
										// leaves the screen open.
										if(string.IsNullOrWhiteSpace(signatureArgs.AuditorSignature) || signatureArgs.AuditorSignature == "[]")
										{
											ShowMomentaryNotification("Please sign in the box...");
											return;
										}
										var history = new MapHistory();
										history.FacilityId = _location.Id;
										history.ReviewerName = reviewerName;
										history.ReviewerSignature = signatureArgs.AuditorSignature;
										history.MapDate = DateTime.Now;

										bool success = await _serverCalls.PostAsync<MapHistory>("api/MapV1/MapHistory/", history);
										if (success)
										{
											ShowMomentaryNotification("Version Created");
										}
										else
										{
											ShowMomentaryNotification("Unable to Create Version");
										}
										// After a post, the screen closes whether the post
										// succeeded or failed.
										CloseStickyNotifcation();
										Close(this);
									});
							}
						}
						catch (Exception ex)
						{
						}
						CloseStickyNotifcation();
					});
			}
		}

        #endregion
    }
}
