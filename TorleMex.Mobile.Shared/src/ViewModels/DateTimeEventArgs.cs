using System;

namespace TorleMex.Mobile.Shared.ViewModels
{
    /// <summary>
    /// Event arguments carrying a date and time.
    /// </summary>
    public class DateTimeEventArgs : EventArgs
    {
        /// <summary>
        /// The date and time of the event.
        /// </summary>
        public DateTime Date { get; set; }

    }

}
