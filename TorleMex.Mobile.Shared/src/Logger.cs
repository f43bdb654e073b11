/*
 * Builds error reports as form-encoded UTF-8 bodies and posts them to the logging service. When
 * sending is skipped or fails, the body is saved in a file under the database path instead.
 * SendLog later re-sends such a file and deletes it once the server accepts it. Every send goes
 * through RetryRunner.ReRunOnException with a count of three, and SendToServer turns every failure
 * into false.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Server;
using TorleMex.Mobile.Shared.Utilities;

namespace TorleMex.Mobile.Shared
{
    public class Logger : ILogger
    {
        private IDeviceInfo _deviceInfo;
        private IPlatformUtilities _storage;
        private ICredentialStore _credentialStore;
        private IHttpClient _httpClient;

        public Logger(IDeviceInfo deviceInfo, IPlatformUtilities storage, ICredentialStore credentialStore, IHttpClient httpClient)
        {
            _deviceInfo = deviceInfo;
            _storage = storage;
            _credentialStore = credentialStore;
            _httpClient = httpClient;
        }

        /// <summary>
        /// The file is deleted only when the server returned a success status, so a failed send
        /// leaves it for a later try.
        /// </summary>
        public async Task<bool> SendLog(string file)
        {
            var data = _storage.ReadFile(file);
            var ret = await RetryRunner.ReRunOnException<bool, byte[]>(3, SendToServer, (b) => b.ReturnedValue, data);
            if (ret.ReturnedValue)
            {
                _storage.Delete(file);
            }

            return ret.ReturnedValue;
        }

        public virtual async Task<bool> LogString(string message, bool send)
        {
            return await LogException(message, null, send);
        }

        /// <summary>
        /// The result is true on every normal return, so callers learn nothing about delivery; with
        /// send false the report is only written to disk.
        /// </summary>
        public async Task<bool> LogException(string message, System.Exception ex, bool send)
        {
            var data = CreateBody(message, ex);
            if (!send)
            {
                SaveExceptionFile(data);
            }
            else
            {
                var ret = await RetryRunner.ReRunOnException<bool, byte[]>(3, SendToServer, (b) => b.ReturnedValue, data);
                if (!ret.ReturnedValue)
                {
                    SaveExceptionFile(data);
                }
            }

            return true;
        }

        private void SaveExceptionFile(byte[] data)
        {
            if (data != null)
            {
                var d = _storage.GetDatabasePath();
                // Each file name is a fixed prefix followed by the local date and time down to the
                // second.
                _storage.SaveFile(Path.Combine(d, DateTime.Now.ToString("RTEX_yyyyMMdd_hhmmss")), data);
            }
        }

        /// <summary>
        /// Produces key=value pairs joined by &amp;; for example, message "a b" gives
        /// ErrorMessage=a%20b. Message, user name and exception text are escaped. A null message
        /// becomes empty, a missing user name becomes Unknown and a missing exception becomes none.
        /// </summary>
        private byte[] CreateBody(string message, System.Exception ex)
        {
            if (message == null)
            {
                message = "";
            }

            var sb = new StringBuilder("ErrorMessage=");
            sb.Append(Uri.EscapeDataString(message));
            sb.AppendFormat("&UserEmail={0}", Uri.EscapeDataString(_credentialStore.Username ?? "Unknown"));

            sb.Append("&Ex=");
            if (ex == null)
            {
                sb.Append("none");
            }
            else
            {
                var lasts = new StringBuilder();
                WalkException(lasts, ex);
                sb.Append(Uri.EscapeDataString(lasts.ToString()));
            }

            sb.Append("&DeviceModel=");
            sb.Append(_deviceInfo.Model ?? "Unknown");

            sb.Append("&DevicePlatform=");
            sb.Append(_deviceInfo.Platform);

            sb.Append("&DeviceVersion=");
            sb.Append(_deviceInfo.Version ?? "Unknown");

            sb.Append("&ProgramVersion=");
            sb.Append(_storage.GetVersion() ?? "Unknown");

            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        private async Task<bool> SendToServer(byte[] data)
        {
            try
            {
                var c = new ByteArrayContent(data);
                c.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                c.Headers.ContentType.CharSet = "UTF-8";

                // The base address comes from the LOGBOOK_BASE_URI environment variable when it is
                // set, with api/Error appended.
                var req = new HttpRequestMessage(HttpMethod.Post, (Environment.GetEnvironmentVariable("LOGBOOK_BASE_URI") ?? "https://logbook.example/") + "api/Error");
                req.Content = c;
                var b = await _httpClient.SendAsync(req);
                return b.IsSuccessStatusCode;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Relies on the caller passing an empty builder. The first call sees length zero and
        /// writes the opening separator and the EXCEPTION line; recursive calls for inner
        /// exceptions see text already present and write INNER EXCEPTION lines. For one exception
        /// with one inner exception, the output is a separator, then the outer message, type and
        /// stack, then the inner message, type and stack, then the closing separator.
        /// </summary>
        private void WalkException(StringBuilder sb, System.Exception e)
        {
            if (e == null)
            {
                return;
            }

            var top = sb.Length == 0;
            if (top)
            {
                sb.AppendLine("---------------------------------------------------------");
                sb.AppendLine("EXCEPTION: " + e.Message);
            }
            else
            {
                sb.AppendLine("INNER EXCEPTION: " + e.Message);
            }

            sb.AppendLine("" + e.GetType());
            sb.AppendLine(e.StackTrace);

            if (e.InnerException != null)
            {
                this.WalkException(sb, e.InnerException);
            }

            if (top)
            {
                sb.AppendLine("---------------------------------------------------------");
            }
        }

        static object s = new object();
    }
}
