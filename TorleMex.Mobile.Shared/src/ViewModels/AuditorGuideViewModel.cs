using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using TorleMex.Mobile.Model;

namespace TorleMex.Mobile.Shared.ViewModels
{
    /// <summary>
    /// The auditor guide for a location; the view shows its text, and GoBack closes it.
    /// </summary>
    public class AuditorGuideViewModel : NotificationMvxViewModel
    {
        public Location Location { get; private set; }

        public void Init(Location location)
        {
            Location = location;
        }

        public ICommand GoBack
        {
            get { return new MvxCommand(() => Close(this)); }
        }
    }
}
