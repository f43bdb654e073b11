/*
 * Lets a view model show a sticky notification and close it again.
 */
namespace TorleMex.Mobile.Shared
{
    public interface INotificationMvxViewModel
	{
        void ShowStickyNotification(string text);
        void CloseStickyNotifcation();
	}
}
