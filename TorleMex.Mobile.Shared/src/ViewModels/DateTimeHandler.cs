/*
 * Sets the handler signature for events that carry DateTimeEventArgs along with their sender.
 */
namespace TorleMex.Mobile.Shared.ViewModels
{
    public delegate void DateTimeHandler(object sender, DateTimeEventArgs e);
}
