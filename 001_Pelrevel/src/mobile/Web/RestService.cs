using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Pelrevel;
using Pelrevel.Helpers;
using Pelrevel.Models;
using Pelrevel.WebServiceLayer;
using pelrevel.mobile.BusinessLayer;
using Xamarin.Forms;

namespace pelrevel.mobile.Web
{
    /// <summary>
    /// Synchronous JSON calls to the self-care server at CoreSettings.BaseServerUrl.
    /// </summary>
    public class RestService
    {
        public enum RestMethod
        {
            Get,
            Post,
            Put,
            Delete
        }

        /// <summary>
        /// The server's answer when this app version is no longer supported.
        /// </summary>
        private const int AppNoLongerSupportedStatus = 426;

        private static readonly Lazy<HttpClient> Client = new Lazy<HttpClient>(() =>
            DependencyService.Get<IHttpClientFactory>().CreateHttpClient(new TimeoutHandler { DefaultTimeout = TimeSpan.FromSeconds(Constants.DefaultApiRequestTimeout) }),
            LazyThreadSafetyMode.PublicationOnly);

        /// <summary>
        /// Sends body as JSON with "Authorization: Basic credentials" (credentials already Base64) and reads
        /// the answer as T; T = HttpResponseMessage gives the response itself. Bodies are logged only when
        /// the flags say so. A non-success answer, or no answer at all, throws ApiCallFailedException.
        /// </summary>
        public T RestCall<T>(string path, RestMethod method, string credentials, bool logRequestBody, object body, bool logResponseBody, bool extendedTimeout)
        {
            var url = CoreSettings.Current.BaseServerUrl.TrimEnd('/') + path;
            var request = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), url);
            request.SetTimeout(TimeSpan.FromSeconds(extendedTimeout ? Constants.ExtendedHostedPageApiRequestTimeout : Constants.DefaultApiRequestTimeout));
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            var json = body == null ? null : JsonConvert.SerializeObject(body);
            if (json != null)
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
            Helper.GenerateAPILog(method + " " + path, HttpType.Request, logRequestBody ? json : "[redacted]", url);

            HttpResponseMessage response;
            string text = null;
            try
            {
                // Run off the caller's context so a blocked UI thread cannot deadlock the handler.
                response = Task.Run(() => Client.Value.SendAsync(request)).GetAwaiter().GetResult();
                if (typeof(T) != typeof(HttpResponseMessage) || !response.IsSuccessStatusCode)
                {
                    text = response.Content == null ? null : Task.Run(() => response.Content.ReadAsStringAsync()).GetAwaiter().GetResult();
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TimeoutException || e is OperationCanceledException)
            {
                Helper.GenerateAPILog(method + " " + path, HttpType.Response, e.Message, url);
                throw new ApiCallFailedException("No answer from " + path, e);
            }
            Helper.GenerateAPILog(method + " " + path, HttpType.Response, (int)response.StatusCode + " " + (logResponseBody ? text : "[redacted]"), url);

            if ((int)response.StatusCode == AppNoLongerSupportedStatus)
            {
                Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(this, Constants.AppNoLongerSupported, path));
            }
            if (!response.IsSuccessStatusCode)
            {
                throw new ApiCallFailedException(method + " " + path + " failed with " + (int)response.StatusCode, response);
            }
            if (typeof(T) == typeof(HttpResponseMessage))
            {
                return (T)(object)response;
            }
            return JsonConvert.DeserializeObject<T>(text ?? "");
        }
    }
}
