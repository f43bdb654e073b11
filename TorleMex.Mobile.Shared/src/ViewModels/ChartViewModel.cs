/*
 * Exposes a settable logbook view model and device type string, without raising change
 * notifications.
 */
namespace TorleMex.Mobile.Shared.ViewModels
{
    public class ChartViewModel : NotificationMvxViewModel
    {
        public ChartViewModel()
        {
        }

        public LogbookViewModel LogbookViewModel { get; set; }

        public string DeviceType { get; set; }
    }
}
