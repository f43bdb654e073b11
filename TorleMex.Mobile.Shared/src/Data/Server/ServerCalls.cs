/*
 * Wraps an IHttpClient to talk to the web service at a base address taken from the environment or
 * a default. Most requests go through the virtual SendAsync. It adds an RTCaller header, an
 * optional RTHash header and, unless disabled, a bearer token read from the credential store under
 * the current BSSID. Transport and setup failures are rethrown as RTServerException. Login posts
 * the form after a best-effort log off, then calls the authorize endpoint and cuts the access
 * token out of the redirect fragment. Typed helpers on top deserialize the body, fill a storage
 * item, read a string or decode base64 bytes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TorleMex.Mobile.Shared.Data.Repository;
using TorleMex.Mobile.Shared.Data.Storage.Items;
using TorleMex.Mobile.Shared.Utilities;
using System.Net.Http.Headers;
using System.Linq;

namespace TorleMex.Mobile.Shared.Data.Server
{
    public class ServerCalls : IServerCalls, IDisposable
    {
        private IHttpClient _client;
        private readonly ICredentialStore _credentialStore;
        /// <summary>
        /// The service's base address, ending in '/': the LOGBOOK_BASE_URI setting, or the logbook
        /// service itself.
        /// </summary>
        private readonly string _baseUri = Environment.GetEnvironmentVariable("LOGBOOK_BASE_URI") ?? "https://logbook.example/";
        /// <summary>
        /// Supplies the platform name sent at login and the form conversion used by PostObject.
        /// </summary>
        private readonly IPlatformUtilities _utilities;

        public ServerCalls(IHttpClient client, ICredentialStore credentialStore, IPlatformUtilities utils)
        {
            _client = client;
            _credentialStore = credentialStore;
            _utilities = utils;
        }

        /// <summary>
        /// The null check makes a second Dispose do nothing. Requests after disposal fail inside
        /// the send catch blocks and surface as RTServerException.
        /// </summary>
        public void Dispose()
        {
            if (_client != null)
            {
                _client.Dispose();
                _client = null;
            }
        }

        /// <summary>
        /// Runs two requests in order: Authenticate posts the credentials, then Account/Authorize
        /// is sent without a token. A 302 counts as success for both.
        /// </summary>
        public async Task<string> GetTokenAsync(string username, string password, DateTime acceptedUTC)
        {
            using (var response = await Authenticate(username, password, acceptedUTC))
            {
                // if bad authentication the return from ajax call is different then a redirect
                // a redirect is a good thing
                if (!response.IsSuccessStatusCode && (int)response.StatusCode != 302)
                {
                    throw new RTServerException("Failed to authenticate.");
                }

                using (var authorizeResponse = await SendAsync(BuildUri("Account/Authorize?client_id=web&response_type=token&state="), HttpMethod.Get, null, false, null))
                {
                    // A success or 302 status is not enough; without a Location header there is no
                    // token to read.
                    if ((!authorizeResponse.IsSuccessStatusCode && (int)authorizeResponse.StatusCode != 302) || authorizeResponse.Headers.Location == null)
                    {
                        throw new RTServerException("Failed to authenticate.");
                    }

                    // The fragment starts with '#', and "access_token=_" has the same 14
                    // characters as "#access_token=", so skipping it leaves the value. The value
                    // runs up to the first '&'. For example, '#access_token=abc&token_type=bearer'
                    // gives 'abc'. A fragment shorter than 14 characters makes Substring throw.
                    var token = authorizeResponse.Headers.Location.Fragment.Substring("access_token=_".Length).Split('&')[0];

                    return token;
                }
            }
        }


        /// <summary>
        /// Sends the log-off request and swallows any failure, then posts the login form without a
        /// token. It returns the raw response so GetTokenAsync can judge the status, and the caller
        /// disposes it.
        /// </summary>
        public async Task<HttpResponseMessage> Authenticate(string username, string password, DateTime acceptedUTC)
        {
            // build unused call to log off Identity Authentication
            // just incase the app was uninstalled and reinstalled
            // this addresses unable to get a new token after a uninstall and delete data

            try
            {
                await SendAsync(BuildUri("Account/LogOff"), HttpMethod.Post, new List<KeyValuePair<string, string>>(), false, null);
            }
            catch
            {
                // DO NOTHING HERE
            }

            // function call start here - DO NOT REMOVE
            var postValues = new List<KeyValuePair<string, string>>();
            postValues.Add(new KeyValuePair<string, string>("Email", username));
            postValues.Add(new KeyValuePair<string, string>("Password", password));
            postValues.Add(new KeyValuePair<string, string>("RememberMe", "false"));
            // The "G" format follows the current culture, so the text sent for the acceptance time
            // depends on the device locale.
            postValues.Add(new KeyValuePair<string, string>("Accepted", acceptedUTC.ToString("G")));
            // The enum name, so "iOS" or "Android".
            postValues.Add(new KeyValuePair<string, string>("Platform", _utilities.PlatformType.ToString()));

            return await SendAsync(BuildUri("Account/Login"), HttpMethod.Post, postValues, false, null);
        }

        /// <summary>
        /// The body must be the text true or false in any letter case; Boolean.Parse throws on
        /// anything else.
        /// </summary>
        public async Task<Boolean> ForgotPassword(String emailaddress)
        {
            // function call start here - DO NOT REMOVE
            var postValues = new List<KeyValuePair<string, string>>();
            postValues.Add(new KeyValuePair<string, string>("emailaddress", emailaddress));

            var response = await SendAsync(BuildUri("Account/ForgotPassword"), HttpMethod.Post, postValues, false, null);

            // if bad authentication the return from ajax call is different then a redirect
            // a redirect is a good thing
            if (!response.IsSuccessStatusCode && (int)response.StatusCode != 302)
            {
                throw new RTServerException("Failed to authenticate.");
            }

            var returnVal = await response.Content.ReadAsStringAsync();

            return Boolean.Parse(returnVal);
        }

        #region Public Methods

        /// <summary>
        /// obj is turned into form pairs by the platform utilities. The reply is read as TRet, with
        /// the bearer token attached.
        /// </summary>
        public async Task<TRet> PostObject<T, TRet>(string uriPath, T obj)
        {
            var postValues = _utilities.ObjectToValuePairs(obj);

            return await SendAsync<TRet>(BuildUri(uriPath), HttpMethod.Post, postValues);
        }

        /// <summary>
        /// Plain string concatenation. With a base ending in '/', a path such as "Account/Login"
        /// must not start with '/', or the result has a doubled slash.
        /// </summary>
        public Uri BuildUri(string path)
        {
            return new Uri(_baseUri + path);
        }

        /// <summary>
        /// templateUri must be absolute, because new Uri throws on a relative string. Each "key/"
        /// in the path becomes "value/", or is removed when the value is blank. The scheme, host,
        /// port and query are kept. For example, path /facility/id/docs/ with id=42 gives
        /// /facility/42/docs/, and with an empty id gives /facility/docs/.
        /// </summary>
        public Uri BuildGetUri(string templateUri, List<KeyValuePair<string, string>> values)
        {
            var template = new Uri(templateUri);
            var newPath = template.LocalPath;

            if (values != null)
            {
                foreach (var val in values)
                {
                    if (string.IsNullOrWhiteSpace(val.Value))
                    {
                        newPath = newPath.Replace(val.Key + "/", "");
                    }
                    else
                    {
                        newPath = newPath.Replace(val.Key + "/", val.Value + "/");
                    }
                }
            }

            return new UriBuilder(template.Scheme, template.Host, template.Port, newPath, template.Query).Uri;
        }

        // updates template parameters with values
        public Uri BuildGetQueryUri(string templateUri, List<KeyValuePair<string, string>> values)
        {

            // values must not be null. Every "=key" becomes "=value", so "Facility/Get?id=id" with
            // (id, "42") gives "Facility/Get?id=42", which is then appended to the base address.
            foreach (var val in values)
            {
                templateUri = templateUri.Replace("=" + val.Key, "=" + val.Value);
            }

            var template = new Uri(_baseUri + templateUri);

            return template;
        }

        /// <summary>
        /// Returns null for a non-success status instead of throwing; transport failures still
        /// throw from SendAsync.
        /// </summary>
        public async Task<string> GetStringAsync(Uri uri, HttpMethod method, List<KeyValuePair<string, string>> values)
        {
            HttpResponseMessage response = await SendAsync(uri, method, values, true, null);

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }

            return null;
        }

        /// <summary>
        /// Throws RTServerException carrying the status name for any non-success reply, so callers
        /// see no partial result.
        /// </summary>
        public async Task<T> SendAsync<T>(Uri uri, HttpMethod method, List<KeyValuePair<string, string>> postValues, bool includeToken = true)
        {
            HttpResponseMessage response = await SendAsync(uri, method, postValues, includeToken, null);

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<T>();
            }
            else
            {
                throw new RTServerException("Server call failed", response.StatusCode.ToString());
            }
        }

        /// <summary>
        /// A 304 is accepted alongside success. Created is set to now and Data to the whole body in
        /// both cases, and the RTHash header, when present, replaces item.Hash.
        /// </summary>
        public async Task<T> SendItemAsync<T>(T item, Uri uri, HttpMethod method, List<KeyValuePair<string, string>> postValues, string currentHash) where T : DbStorageBase, new()
        {
            HttpResponseMessage response = await SendAsync(uri, method, postValues, true, currentHash);

            if (response.IsSuccessStatusCode || (int)response.StatusCode == 304)
            {
                IEnumerable<string> values;
                // TryGetValues leaves values null when the header is absent, hence the null check.
                response.Headers.TryGetValues("RTHash", out values);

                if (values != null)
                {
                    var hash = values.FirstOrDefault();
                    if (hash != null)
                    {
                        item.Hash = hash;
                    }
                }

                item.Created = DateTime.UtcNow;
                item.Data = await response.Content.ReadAsStringAsync();

                return item;
            }
            else
            {
                throw new RTServerException("Server call failed", response.StatusCode.ToString());
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Builds and sends one request. A GET with a body is refused first. The request message is
        /// disposed after sending, and the response is returned undisposed to the caller.
        /// </summary>
        public virtual async Task<HttpResponseMessage> SendAsync(Uri uri, HttpMethod method, List<KeyValuePair<string, string>> postValues, bool includeToken, string hash)
        {
            // Only a null list means no body; an empty list, as the log-off call uses, still
            // builds empty form content.
            if (method == HttpMethod.Get && postValues != null)
            {
                throw new RTServerException("HTTP Get cannot contain a body");
            }

            HttpResponseMessage response = null;

            try
            {
                using (var authRequest = new HttpRequestMessage()
                {
                    Method = method,
                    RequestUri = uri,
                    Content = postValues == null ? null : new FormUrlEncodedContent(postValues)
                })
                {
                    authRequest.Headers.Add("RTCaller", "mobile");

                    if (hash != null)
                    {
                        authRequest.Headers.Add("RTHash", hash);
                    }

                    if (includeToken)
                    {
                        // The token is looked up as the password stored for the current BSSID.
                        // Because this throw is inside the try, the general catch below rewraps it
                        // as "Call to … failed." with this exception as the inner one.
                        var token = _credentialStore.GetPassword(_credentialStore.BSSID);
                        if (token == null)
                        {
                            throw new RTServerException("Not authenticated.", HttpStatusCode.Unauthorized.ToString());
                        }

                        authRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    }

                    response = await _client.SendAsync(authRequest);
                }
            }
            catch (TaskCanceledException tce)
            {
                // HttpClient reports timeouts as TaskCanceledException, hence the separate timeout
                // message.
                throw new RTServerException("Call to " + uri.ToString() + " likely timed out.", null, tce);
            }
            catch (Exception ex)
            {
                throw new RTServerException("Call to " + uri.ToString() + " failed.", null, ex);
            }

            return response;
        }


        /// <summary>
        /// Posts val as JSON to a path under the base address with a bearer token. It returns only
        /// whether the status was a success and sends no RTCaller header.
        /// </summary>
        public async Task<bool> PostAsync<TO>(string uri, TO val)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage();
                request.Method = HttpMethod.Post;
                request.RequestUri = BuildUri(uri);
                request.Content = new StringContent(JsonConvert.SerializeObject(val), Encoding.UTF8, "application/json");

                using (var authRequest = request)
                {
                    var x = authRequest.Content;

                    var token = _credentialStore.GetPassword(_credentialStore.BSSID);
                    if (token == null)
                    {
                        throw new RTServerException("Not authenticated.");
                    }
                    authRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

                    var response = await _client.SendAsync(authRequest);

                    return response.IsSuccessStatusCode;
                }
            }
            catch (TaskCanceledException tce)
            {
                throw new RTServerException("Call to " + uri.ToString() + " likely timed out.", null, tce);
            }
            catch (Exception ex)
            {
                throw new RTServerException("Call to " + uri.ToString() + " failed.", null, ex);
            }
        }


        /// <summary>
        /// Reads the body as text, strips every double quote and base64-decodes the rest, whatever
        /// the status. For example, "\"AQID\"" gives bytes 1, 2, 3. A body that is not base64
        /// throws FormatException, which the catch below rewraps.
        /// </summary>
        public virtual async Task<byte[]> GetDataAsync(Uri uri)
        {
            byte[] result = null;

            try
            {
                using (var authRequest = new HttpRequestMessage()
                {
                    Method = HttpMethod.Get,
                    RequestUri = uri
                })
                {
                    var token = _credentialStore.GetPassword(_credentialStore.BSSID);
                    if (token == null)
                    {
                        throw new RTServerException("Not authenticated.");
                    }
                    authRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

                    var response = await _client.SendAsync(authRequest);
                    var base64String = await response.Content.ReadAsStringAsync();

                    result = Convert.FromBase64String(base64String.Replace("\"", ""));
                }
            }
            catch (TaskCanceledException tce)
            {
                throw new RTServerException("Call to " + uri.ToString() + " likely timed out.", null, tce);
            }
            catch (Exception ex)
            {
                throw new RTServerException("Call to " + uri.ToString() + " failed.", null, ex);
            }

            return result;
        }

        #endregion Private Methods
    }
}
