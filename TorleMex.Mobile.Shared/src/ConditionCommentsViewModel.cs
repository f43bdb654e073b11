/*
 * Shows and adds comments for one facility condition. Init loads the facility's stored site or
 * device condition list, keeps the entry whose Id matches, and Comments reads and writes that
 * entry's list. Save appends a new comment, posts it to the server, then writes the whole
 * condition list back to local storage. If any step throws, the comment is taken out again and a
 * short message is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Data.Storage.Items;

namespace TorleMex.Mobile.Shared
{
    public class ConditionCommentsViewModel : NotificationMvxViewModel
    {
        private IMvxMessenger _messenger;
        private IUpdatingRepository _updatingRepository;

        /// <summary>
        /// Set by Init. Its Id selects the stored entry and becomes each new comment's ConditionId,
        /// and its FacilityId keys every repository read and write.
        /// </summary>
        private FacilityCondition _condition;

        private ObservableCollection<ConditionComment> _comments;

        private IServerCalls _serverCalls;

        private DeviceConditionItem _deviceConditionItem;
        /// <summary>
        /// The facility's full device list, kept so Save can store it with the edited entry inside.
        /// It stays null for site conditions, and Save relies on that.
        /// </summary>
        private List<DeviceCondition> _deviceConditions;

        private SiteConditionItem _siteConditionItem;
        /// <summary>
        /// The site counterpart, set only when ConditionType is "Site".
        /// </summary>
        private List<SiteCondition> _siteConditions;

        private SiteCondition _siteCondition;
        private DeviceCondition _deviceCondition;

        private string _comment;

        public ConditionCommentsViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IServerCalls serverCalls)
        {
            _updatingRepository = updatingRepository;
            _messenger = messenger;
            _serverCalls = serverCalls;
        }

        /// <summary>
        /// This is async void, so views can bind before the load ends. Until then Comments returns
        /// an empty list that belongs to no condition.
        /// </summary>
        public async void Init(FacilityCondition condition)
        {
            this._condition = condition;
            
            var ps = new List<KeyValuePair<string, string>>();
            ps.Add(new KeyValuePair<string, string>("facilityId", condition.FacilityId.ToString()));  

            // Only the exact string "Site" takes this branch; any other ConditionType, including
            // null, is loaded as a device condition.
            if (this._condition.ConditionType == "Site")
            {
                this._siteConditionItem = await this._updatingRepository.GetObjectByFacilityId<SiteConditionItem>(condition.FacilityId);

                this._siteConditions = this._siteConditionItem.DeserializeData<List<SiteCondition>>();
       
                this._siteConditionItem.Data = null;

                this._siteCondition = this._siteConditions.Where(w => w.Id == condition.Id).FirstOrDefault();
                
                // Ensures Save's Add has a list to work on.
                if(this._siteCondition.Comments == null)
                {
                    this._siteCondition.Comments = new List<ConditionComment>();
                }
            }
            else
            {
                this._deviceConditionItem = await this._updatingRepository.GetObjectByFacilityId<DeviceConditionItem>(condition.FacilityId);

                this._deviceConditions = this._deviceConditionItem.DeserializeData<List<DeviceCondition>>();
       
                this._deviceConditionItem.Data = null;

                this._deviceCondition = this._deviceConditions.Where(w => w.Id == condition.Id).FirstOrDefault();

                if(this._deviceCondition.Comments == null)
                {
                    this._deviceCondition.Comments = new List<ConditionComment>();
                }
            }

            // Notifies only after the await, because earlier reads saw neither condition set.
            RaisePropertyChanged(() => Comments);
        }

        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                RaisePropertyChanged(() => Comment);
                RaisePropertyChanged(() => CanSave);
            }
        }

        public List<ConditionComment> Comments { 
            
            get
            { 
                // The device condition is checked first; Init sets only one of the two.
                if(_deviceCondition != null)
                {
                    return _deviceCondition.Comments;
                }
                else if(_siteCondition != null)
                {
                    return _siteCondition.Comments;
                }
                // A new list on every read, not stored anywhere.
                return new List<ConditionComment>();
            }
            
            set {

                // With no device condition the value goes to the site condition.
                if(_deviceCondition != null)
                {
                    _deviceCondition.Comments = value;
                }
                else
                    _siteCondition.Comments = value;
            
            }
        }

        public bool CanSave
        {
            // False for null, empty or whitespace-only text. The Comment setter raises this
            // property so the save state follows typing.
            get { return (!String.IsNullOrWhiteSpace(this.Comment)); }
        }

        public ICommand Save
        {
            get
            {
                return  new MvxCommand(async () =>
                    {

                        this.NotificationText = "Saving...";
                        this.NeedsStickyNotification = true;

                        ConditionComment comment = new ConditionComment();
                        comment.Id = Guid.NewGuid();
                        comment.Comment = this.Comment;
                        comment.AddedDate = DateTime.Now;

                        comment.ConditionId = this._condition.Id;
                        comment.CreatedBy = Guid.Empty;
                
                        // Add changes the loaded condition's own list, which sits inside the list
                        // stored below.
                        this.Comments.Add(comment);
                
                        // The copy gives bindings a new list instance. It is assigned back into
                        // the condition, so the stored list still holds the new comment.
                        this.Comments = new List<ConditionComment>(Comments);

                        try
                        {
                        // Uses one endpoint for both site and device conditions. If this throws,
                        // no local write happens.
                        await this._serverCalls.PostObject<ConditionComment, String>("api/DeviceConditionV1", comment);
                
                
                        // Only the device branch of Init sets _deviceConditions, so whether it is
                        // null decides which list is written.
                        if(this._deviceConditions != null)
                        {   
                            await this._updatingRepository.UpdateFacilityData<DeviceConditionItem, List<DeviceCondition>>(this._condition.FacilityId, this._deviceConditions);
                        }
                        else
                        {
                            await this._updatingRepository.UpdateFacilityData<SiteConditionItem, List<SiteCondition>>(this._condition.FacilityId, this._siteConditions);
                        }

                        this.RaisePropertyChanged(()=> Comments);

                        // Clearing the text also makes CanSave false through the Comment setter.
                        this.Comment = "";
                        this.NeedsStickyNotification = false;
                        }
                        catch (Exception)
                        {
                            // Runs whether the post or the local write failed, and removes the
                            // added comment from the condition's current list.
                            this.Comments.Remove(comment);
                            this.RaisePropertyChanged(()=> Comments);
                            this.NeedsStickyNotification = false;
                            this.ShowMomentaryNotification("Could not save comment.");
                        }
                    });
            }
        }

        public ICommand GoBack
        {
            get
            {
                return new MvxCommand(() =>
                {
                    Close(this);
                });
            }
        }
    }
}
