using BookingPluginAddIn.Core.WebApi;
using log4net;
using Polly;
using Polly.Retry;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;
using System.Threading;

namespace BookingPluginForOffice2.WebApi
{
    /// <summary>
    /// Wraps one HttpClient configured for the booking service; every call resolves its path
    /// against WebApiControllerUrl and the client's base address.
    /// </summary>
    public class WebApiClient : IDisposable
    {
        private const HttpStatusCode TooManyRequests = (HttpStatusCode)429;
        private const HttpStatusCode NetworkConnectTimeout = (HttpStatusCode)599;

        protected static readonly ILog Logger = LogManager.GetLogger(typeof(WebApiClient));
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Up to 3 retries after the first try, waiting 2^attempt seconds: 2 s, 4 s, 8 s, about 14
        /// s in total. A cancellation whose token was actually signalled is not retried.
        /// </summary>
        private static readonly RetryPolicy<HttpResponseMessage> _asyncRetryPolicy = 
            Policy
                .HandleResult<HttpResponseMessage>(IsTransient)
                .Or<HttpRequestException>()
                .Or<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                .WaitAndRetryAsync(
                    retryCount: 3,
                    sleepDurationProvider: attempt => TimeSpan.FromSeconds(Math.Pow(2, attempt)),
                    onRetry: (exception, timeSpan, retryCount, context) =>
                    {
                        Logger.Error(string.Format(
                            "Async retry failed, retry number: {0}", retryCount));
                    });

        /// <summary>
        /// Same rules as the async policy but blocks the calling thread during each wait.
        /// </summary>
        private static readonly RetryPolicy<HttpResponseMessage> _retryPolicy = 
            Policy
                .HandleResult<HttpResponseMessage>(IsTransient)
                .Or<HttpRequestException>()
                .Or<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                .WaitAndRetry(
                    retryCount: 3,
                    sleepDurationProvider: attempt => TimeSpan.FromSeconds(Math.Pow(2, attempt)),
                    onRetry: (exception, timeSpan, retryCount, context) =>
                    {
                        Logger.Error(string.Format(
                            "Sync retry failed, retry number: {0}", retryCount));
                    });

        public WebApiClient(string webApiUri, string userName, string password, bool isProxyNeeded,
            bool isTimeoutEnabled, int timeoutValue)
        {
            // Joined as "user:password"; a colon inside the user name would shift the split on the
            // server side.
            var auth = string.Format("{0}:{1}", userName, password);
            _httpClient = CreateClient(webApiUri, "api", auth, isProxyNeeded, isTimeoutEnabled, timeoutValue);

        }

        public WebApiClient(string webApiUri, string userHash, bool isProxyNeeded, bool isTimeoutEnabled, int timeoutValue)
        {
            // The hash is sent as the whole Basic credential, with the "Client" header set to
            // "windows" instead of "api".
            _httpClient = CreateClient(webApiUri, "windows", userHash, isProxyNeeded, isTimeoutEnabled, timeoutValue);
        }

        public string WebApiControllerUrl { get; set; }

        private HttpClient CreateClient(string webApiUri, string clientName, string auth, bool isProxyNeeded,
            bool isTimeoutEnabled, int timeoutValue)
        {
            HttpClientHandler httpClientHandler = new HttpClientHandler();

            if (isProxyNeeded)
            {
                httpClientHandler.Proxy = WebRequest.DefaultWebProxy;
                // Credentials are assigned on the shared default proxy object, so they apply
                // beyond this client.
                httpClientHandler.Proxy.Credentials = CredentialCache.DefaultCredentials;
            }
            else
            {
                httpClientHandler.Proxy = null;
                httpClientHandler.UseProxy = false;
            }

            // Process-wide setting that replaces any other enabled protocols for every connection
            // in the add-in.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            HttpClient webApiClient = new HttpClient(httpClientHandler)
            {
                BaseAddress = new Uri(webApiUri),
            };

            if (isTimeoutEnabled)
            {
                // Applies to each single attempt; the retry policies can stretch a call well
                // beyond this value.
                webApiClient.Timeout = TimeSpan.FromSeconds(timeoutValue);
            }

            var basic = Encoding.UTF8.GetBytes(auth);
            var authParameter = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(basic));
            webApiClient.DefaultRequestHeaders.Authorization = authParameter;

            webApiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            webApiClient.DefaultRequestHeaders.Add("Client", clientName);

            return webApiClient;
        }

        public WebApiResponse Post(string url, object inputObject)
        {
            var cts = new CancellationTokenSource();
            // The same token serves all retries, so once 5 seconds have passed every later attempt
            // is cancelled at once and that cancellation is not retried.
            cts.CancelAfter(TimeSpan.FromSeconds(5));


            url = WebApiControllerUrl + url;

            // Blocking on .Result wraps failures in AggregateException, which the policy does not
            // handle, so exceptions may escape without retry; the final transient response is
            // returned when retries run out.
            HttpResponseMessage messageResponse =
                 _retryPolicy.Execute(() => _httpClient.PostAsJsonAsync(url, inputObject, cts.Token).Result);

            if (messageResponse.IsSuccessStatusCode)
            {
                WebApiResponse response = messageResponse.Content.ReadAsAsync<WebApiResponse>().Result;
                return response;
            }
            else if (messageResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                return new WebApiResponse(false, "Unauthorized");
            else return new WebApiResponse(false, "Server error");
        }

        public Task<HttpResponseMessage> PostAsync(string url, object inputObject)
        {
            url = WebApiControllerUrl + url;

            // No cancellation token is passed; only HttpClient.Timeout limits each attempt.
            return  _asyncRetryPolicy.ExecuteAsync(() => _httpClient.PostAsJsonAsync(url, inputObject)); 

        }

        public WebApiResponse<T> Post<T>(string url, object inputObject)
        {
            url = WebApiControllerUrl + url;

            HttpResponseMessage messageResponse =
                 _retryPolicy.Execute(() => _httpClient.PostAsJsonAsync(url, inputObject).Result);

            if (messageResponse.IsSuccessStatusCode)
            {
                WebApiResponse<T> response = messageResponse.Content.ReadAsAsync<WebApiResponse<T>>().Result;
                return response;
            }
            else return new WebApiResponse<T>(false, "Server error");
        }

        public WebApiResponse Put(string url, object inputObject)
        {
            url = WebApiControllerUrl + url;

            HttpResponseMessage messageResponse =
                 _retryPolicy.Execute(() => _httpClient.PutAsJsonAsync(url, inputObject).Result);

            if (messageResponse.IsSuccessStatusCode)
            {
                WebApiResponse response = messageResponse.Content.ReadAsAsync<WebApiResponse>().Result;
                return response;
            }
            else return new WebApiResponse(false, "Server error");
        }

        public WebApiResponse<T> Put<T>(string url, object inputObject)
        {
            url = WebApiControllerUrl + url;

            HttpResponseMessage messageResponse =
                 _retryPolicy.Execute(() => _httpClient.PutAsJsonAsync(url, inputObject).Result);

            if (messageResponse.IsSuccessStatusCode)
            {
                WebApiResponse<T> response = messageResponse.Content.ReadAsAsync<WebApiResponse<T>>().Result;
                return response;
            }
            else return new WebApiResponse<T>(false, "Server error");
        }

        public WebApiResponse<T> Get<T>(string url, params object[] args)
        {
            url = WebApiControllerUrl + url;

            // url serves as a format string, so literal braces in the path must be doubled.
            HttpResponseMessage messageResponse =
                 _retryPolicy.Execute(() => _httpClient.GetAsync(string.Format(url, args)).Result);

            if (messageResponse.IsSuccessStatusCode)
            {
                WebApiResponse<T> response = messageResponse.Content.ReadAsAsync<WebApiResponse<T>>().Result;
                return response;
            }
            else return new WebApiResponse<T>(false, "Server error");
        }

        public WebApiResponse Delete(string url, params object[] args)
        {
            url = WebApiControllerUrl + url;

            HttpResponseMessage messageResponse =
                 _retryPolicy.Execute(() => _httpClient.DeleteAsync(string.Format(url, args)).Result);

            if (messageResponse.IsSuccessStatusCode)
            {
                WebApiResponse response = messageResponse.Content.ReadAsAsync<WebApiResponse>().Result;
                return response;
            }
            else return new WebApiResponse(false, "Server error");
        }

        public Task<HttpResponseMessage> DeleteAsync(string url, params object[] args)
        {
            url = WebApiControllerUrl + url;

            return _asyncRetryPolicy.ExecuteAsync(() => _httpClient.DeleteAsync(string.Format(url, args)));
        }

        [Obsolete]
        private HttpClient CreateHttpClientStrategy(bool withRetry, HttpClientHandler httpClientHandler, string webApiUri) 
        {
            if (withRetry)
            {
                return new HttpClient(new HttpRetryMessageHandler(httpClientHandler))
                {
                    BaseAddress = new Uri(webApiUri)
                };
            }

            return new HttpClient(httpClientHandler)
            {
                BaseAddress = new Uri(webApiUri)
            };
        }

        /// <summary>
        /// Disposes this whole client after the task finishes; t.Result rethrows a fault as
        /// AggregateException after it has been logged.
        /// </summary>
        public Task<HttpResponseMessage> DisposeAfter(Task<HttpResponseMessage> task)
        {
            return task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    Logger.Error("Error occured: " + t.Exception?.Message);
                }
                Dispose();
                return t.Result;
            });
        }

        /// <summary>
        /// Must stay in step with HttpRetryMessageHandler.IsTransient so that both retry paths
        /// treat the same codes.
        /// </summary>
        private static bool IsTransient(HttpResponseMessage response) =>
                    response.StatusCode == HttpStatusCode.RequestTimeout
                    || response.StatusCode == HttpStatusCode.BadGateway
                    || response.StatusCode == TooManyRequests
                    || response.StatusCode == HttpStatusCode.ServiceUnavailable
                    || response.StatusCode == HttpStatusCode.GatewayTimeout
                    || response.StatusCode == NetworkConnectTimeout;

        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }
}
