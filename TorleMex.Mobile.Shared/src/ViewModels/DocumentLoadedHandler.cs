/*
 * Sets the handler signature for events that carry DocumentLoadedEventArgs along with their
 * sender.
 */
namespace TorleMex.Mobile.Shared.ViewModels
{
    public delegate void DocumentLoadedHandler(object sender, DocumentLoadedEventArgs e);
}
