/*
 * Exposes one bindable string, preset to a greeting, that raises an MvvmCross property-changed
 * notification on every set, even when the value is unchanged.
 */
using MvvmCross.Core.ViewModels;

namespace TorleMex.Mobile.Shared.ViewModels
{
    public class FirstViewModel : MvxViewModel
    {
        public string Hello
        {
            get { return _hello; }
            set
            {
                _hello = value;
                RaisePropertyChanged(() => Hello);
            }
        }

        private string _hello = "Hello MvvmCross";


        public FirstViewModel()
        {
        }
    }
}
