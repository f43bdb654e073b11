/*
 * Contract for reading the current Wi-Fi BSSID as a string.
 */
namespace TorleMex.Mobile.Shared.Data.Repository
{
    public interface IWiFi
    {
        string GetBSSID();
    }
}
