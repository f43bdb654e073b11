/*
 * Logging contract. Messages and exceptions can be logged and optionally sent; SendLog sends a
 * file.
 */
using System;
using System.Threading.Tasks;

namespace TorleMex.Mobile.Shared
{
    public interface ILogger
    {
		Task<bool> SendLog (string file);
        Task<bool> LogString(string message, bool send);
        Task<bool> LogException(string message, Exception ex, bool send);
    }
}
