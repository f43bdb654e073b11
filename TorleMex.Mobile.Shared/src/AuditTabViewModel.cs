/*
 * Backs the tabbed audit screen: AuditTabViewModel extends AuditViewModel and exposes child view
 * models for groups, detail, notes and instructions. Each child holds a back-reference to the tab
 * and sends its sticky-notification calls to the tab's NotificationText and
 * NeedsStickyNotification, so all tabs share one notification state. The detail, notes and
 * instructions children also hand out the tab's GoBack command.
 */
using System.Diagnostics.CodeAnalysis;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Utilities;

namespace TorleMex.Mobile.Shared
{
    [ExcludeFromCodeCoverage]
    public class AuditTabViewModel : AuditViewModel
    {
        public AuditTabViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository, IPlatformUtilities utils)
            : base(messenger, updatingRepository, utils)
        {

        }

        /// <summary>
        /// Adds nothing to the base start-up; it only calls base.Start.
        /// </summary>
        public override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Each read of these properties returns a new child bound to this tab, so a child keeps no
        /// state between reads. Callers that need the same instance must keep their own reference.
        /// </summary>
        public AuditGroupsViewModel Groups
        {
            get
            {
                return new AuditGroupsViewModel() { AuditViewModel = this };
            }
        }

        public AuditDetailViewModel Detail
        {
            get
            {
                return new AuditDetailViewModel() { AuditViewModel = this };
            }
        }

        public AuditNotesViewModel Notes
        {
            get
            {
                return new AuditNotesViewModel() { AuditViewModel = this };
            }
        }

        public AuditInstructionsViewModel Instructions
        {
            get
            {
                return new AuditInstructionsViewModel() { AuditViewModel = this };
            }
        }
    }

    [ExcludeFromCodeCoverage]
    public class AuditGroupsViewModel : MvvmCross.Core.ViewModels.MvxViewModel, INotificationMvxViewModel
    {
        /// <summary>
        /// This must be set before any notification method is called, because those methods use it
        /// without a null check.
        /// </summary>
        public AuditTabViewModel AuditViewModel { get; set; }

        #region INotificationMvxViewModel

        public void ShowStickyNotification(string text)
        {
            // The text is written before the flag is raised, so the flag change finds the new text
            // already in place.
            AuditViewModel.NotificationText = text;
            AuditViewModel.NeedsStickyNotification = true;
        }

        public void CloseStickyNotifcation()
        {
            // Closing only clears the flag; NotificationText keeps its last value until the next
            // ShowStickyNotification.
            AuditViewModel.NeedsStickyNotification = false;
        }

        #endregion
    }

    [ExcludeFromCodeCoverage]
    public class AuditDetailViewModel : MvvmCross.Core.ViewModels.MvxViewModel, INotificationMvxViewModel
    {
        public AuditTabViewModel AuditViewModel { get; set; }

        #region INotificationMvxViewModel

        public void ShowStickyNotification(string text)
        {
            AuditViewModel.NotificationText = text;
            AuditViewModel.NeedsStickyNotification = true;
        }

        public void CloseStickyNotifcation()
        {
            AuditViewModel.NeedsStickyNotification = false;
        }
        #endregion
        /// <summary>
        /// Returns the tab's own command, so going back from this child behaves like going back
        /// from the tab.
        /// </summary>
        public System.Windows.Input.ICommand GoBack
        {
            get
            {
                return AuditViewModel.GoBack;
            }
        }
    }

    [ExcludeFromCodeCoverage]
    public class AuditNotesViewModel : MvvmCross.Core.ViewModels.MvxViewModel, INotificationMvxViewModel
    {
        public AuditTabViewModel AuditViewModel { get; set; }

        #region INotificationMvxViewModel

        public void ShowStickyNotification(string text)
        {
            AuditViewModel.NotificationText = text;
            AuditViewModel.NeedsStickyNotification = true;
        }

        public void CloseStickyNotifcation()
        {
            AuditViewModel.NeedsStickyNotification = false;
        }

        #endregion

        /// <summary>
        /// Forwards to the tab's GoBack, the same way the detail child does.
        /// </summary>
        public System.Windows.Input.ICommand GoBack
        {
            get
            {
                return AuditViewModel.GoBack;
            }
        }

    }

    [ExcludeFromCodeCoverage]
    public class AuditInstructionsViewModel : MvvmCross.Core.ViewModels.MvxViewModel, INotificationMvxViewModel
    {
        public AuditTabViewModel AuditViewModel { get; set; }

        #region INotificationMvxViewModel

        public void ShowStickyNotification(string text)
        {
            AuditViewModel.NotificationText = text;
            AuditViewModel.NeedsStickyNotification = true;
        }

        public void CloseStickyNotifcation()
        {
            AuditViewModel.NeedsStickyNotification = false;
        }

        #endregion


        /// <summary>
        /// Forwards to the tab's GoBack; this relies on AuditViewModel having been set.
        /// </summary>
        public System.Windows.Input.ICommand GoBack
        {
            get
            {
                return AuditViewModel.GoBack;
            }
        }

    }
}
