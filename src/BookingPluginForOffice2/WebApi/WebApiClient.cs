/*
 * Sends JSON requests to the booking Web API and wraps each answer in a WebApiResponse. Each
 * instance holds an HttpClient that is either shared through HttpClientPool for one server,
 * credential and settings combination, or built over a caller-supplied handler and owned. Every
 * verb builds its path from WebApiControllerUrl and hands a send delegate to SendAndReadAsync,
 * which runs it under one process-wide Polly retry policy. A non-success final response becomes a
 * failure object carrying the status and body text, while a success body is deserialized as the
 * response envelope.
 */
using BookingPluginAddIn.Core.WebApi;
using Polly;
using Polly.Retry;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using static System.String;

namespace BookingPluginForOffice2.WebApi
{
    public class WebApiClient : IDisposable
    {
        /// <summary>
        /// Upper bound on a server-requested wait; for example, a Retry-After of 45 s is shortened
        /// to 30 s.
        /// </summary>
        private static readonly TimeSpan MaxRetryAfterDelay = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Counts retries after the first attempt, so a request is sent at most four times.
        /// </summary>
        private const int RetryCount = 3;

        private readonly HttpClient _httpClient;
        /// <summary>
        /// True only for the handler-based constructor; it decides whether Dispose releases
        /// _httpClient.
        /// </summary>
        private readonly bool _ownsClient;

        protected static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(WebApiClient));

        // Policies are stateless, so one shared instance serves every request of this process.
        private static readonly RetryPolicy<HttpResponseMessage> _retryPolicy = Policy
            .HandleResult<HttpResponseMessage>(IsTransient)
            .Or<HttpRequestException>()
            .Or<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
            .WaitAndRetryAsync(
                RetryCount,
                (attempt, outcome, context) => GetRetryDelay(attempt, outcome),
                (outcome, delay, attempt, context) => OnRetryAsync(outcome, delay, attempt));

        /// <summary>
        /// Prefix that BuildUrl puts before every relative URL; a null value counts as empty. It
        /// belongs to this instance even when the HttpClient is pooled.
        /// </summary>
        public string WebApiControllerUrl { get; set; }

        public WebApiClient(string webApiUri, string userName, string password,
            bool isProxyNeeded, bool isTimeoutEnabled, int timeoutValue)
        {
            // The pool Base64-encodes user:password into a Basic header. The client name "api" is
            // sent in the Client header and is part of the pool key, so these clients stay apart
            // from hash-based ones.
            _httpClient = HttpClientPool.GetOrCreate(webApiUri, "api",
                string.Format("{0}:{1}", userName, password),
                isProxyNeeded, isTimeoutEnabled, timeoutValue);
        }

        public WebApiClient(string webApiUri, string userHash,
            bool isProxyNeeded, bool isTimeoutEnabled, int timeoutValue)
        {
            // The hash alone is the Basic credential, and the Client header is "windows".
            _httpClient = HttpClientPool.GetOrCreate(webApiUri, "windows", userHash,
                isProxyNeeded, isTimeoutEnabled, timeoutValue);
        }

        // A client with its own handler, not taken from the pool.
        internal WebApiClient(string webApiUri, HttpMessageHandler messageHandler)
        {
            // No authorization, Accept or timeout settings are applied here, unlike pooled
            // clients; disposing this HttpClient also disposes the handler.
            _httpClient = new HttpClient(messageHandler) { BaseAddress = new Uri(webApiUri) };
            _ownsClient = true;
        }

        /// <remarks>
        /// Retries transient failures with exponential backoff; each attempt sends the request anew.
        /// </remarks>
        public Task<WebApiResponse> PostAsync(string url, object inputObject, CancellationToken cancellationToken)
        {
            string requestUrl = BuildUrl(url);

            return SendAndReadAsync(
                ct => _httpClient.PostAsJsonAsync(requestUrl, inputObject, ct),
                cancellationToken);
        }

        /// <summary>
        /// Follows the same path as the untyped overload, but a success body is read as a typed
        /// envelope.
        /// </summary>
        public Task<WebApiResponse<T>> PostAsync<T>(string url, object inputObject, CancellationToken cancellationToken)
        {
            string requestUrl = BuildUrl(url);

            return SendAndReadAsync<T>(
                ct => _httpClient.PostAsJsonAsync(requestUrl, inputObject, ct),
                cancellationToken);
        }

        /// <inheritdoc cref="PostAsync(string, object, CancellationToken)"/>
        public Task<WebApiResponse> PutAsync(string url, object inputObject, CancellationToken cancellationToken)
        {
            string requestUrl = BuildUrl(url);

            return SendAndReadAsync(
                ct => _httpClient.PutAsJsonAsync(requestUrl, inputObject, ct),
                cancellationToken);
        }

        /// <inheritdoc cref="PostAsync(string, object, CancellationToken)"/>
        public Task<WebApiResponse<T>> PutAsync<T>(string url, object inputObject, CancellationToken cancellationToken)
        {
            string requestUrl = BuildUrl(url);

            return SendAndReadAsync<T>(
                ct => _httpClient.PutAsJsonAsync(requestUrl, inputObject, ct),
                cancellationToken);
        }

        /// <summary>
        /// For example, WebApiControllerUrl "api/", url "rooms/{0}" and args [42] give
        /// "api/rooms/42"; with no args the path is used as is, so braces survive.
        /// </summary>
        public Task<WebApiResponse<T>> GetAsync<T>(string url, CancellationToken cancellationToken, params object[] args)
        {
            string requestUrl = BuildUrl(url, args);

            return SendAndReadAsync<T>(
                ct => _httpClient.GetAsync(requestUrl, ct),
                cancellationToken);
        }

        /// <inheritdoc cref="PostAsync(string, object, CancellationToken)"/>
        public Task<WebApiResponse> DeleteAsync(string url, CancellationToken cancellationToken,
            params object[] args)
        {
            string requestUrl = BuildUrl(url, args);

            return SendAndReadAsync(
                ct => _httpClient.DeleteAsync(requestUrl, ct),
                cancellationToken);
        }

        public void Dispose()
        {
            // Pooled clients live for the whole session.
            if (_ownsClient)
                _httpClient?.Dispose();
        }

        /// <summary>
        /// ExecuteAsync hands cancellationToken to the send delegate. If the last allowed attempt
        /// ends in a handled exception, that exception is rethrown, and unhandled ones escape at
        /// once. A transient status that outlasts the retries comes back as the final response and
        /// takes the failure branch; the using block disposes it.
        /// </summary>
        private async Task<WebApiResponse> SendAndReadAsync(
            Func<CancellationToken, Task<HttpResponseMessage>> send, CancellationToken cancellationToken)
        {
            using (HttpResponseMessage response =
                   await _retryPolicy.ExecuteAsync(send, cancellationToken).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var failure = new WebApiResponse(isSuccess: false, failureMessage: DescribeFailure(response));
                    await FillFailureAsync(failure, response).ConfigureAwait(false);
                    return failure;
                }

                // On HTTP success the body itself is the envelope, so its success flag and message
                // come from the server.
                return await response.Content.ReadAsAsync<WebApiResponse>(cancellationToken)
                    .ConfigureAwait(false);
            }
        }

        private async Task<WebApiResponse<T>> SendAndReadAsync<T>(
            Func<CancellationToken, Task<HttpResponseMessage>> send, CancellationToken cancellationToken)
        {
            using (HttpResponseMessage response =
                   await _retryPolicy.ExecuteAsync(send, cancellationToken).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var failure = new WebApiResponse<T>(isSuccess: false, failureMessage: DescribeFailure(response));
                    await FillFailureAsync(failure, response).ConfigureAwait(false);
                    return failure;
                }

                return await response.Content.ReadAsAsync<WebApiResponse<T>>(cancellationToken)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Copies the status, reason, transient flag and body text of a failure response.
        /// </summary>
        private static async Task FillFailureAsync<T>(WebApiResponse<T> failure, HttpResponseMessage response)
        {
            failure.StatusCode = response.StatusCode;
            failure.ReasonPhrase = response.ReasonPhrase;
            failure.IsTransient = IsTransient(response);
            // A null Content gives null body text; the body is read before the caller's using
            // block disposes the response.
            failure.Content = response.Content == null
                ? null
                : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        private string BuildUrl(string url, object[] args = null)
        {
            string path = WebApiControllerUrl + url;

            return args == null || args.Length == 0 ? path : Format(path, args);
        }

        // Deliberately vague: a response body may carry a token or a validation reason.
        private static string DescribeFailure(HttpResponseMessage response)
            => response.StatusCode == HttpStatusCode.Unauthorized ? "Unauthorized" : "Server error";

        /// <summary>
        /// A usable Retry-After wins; otherwise the wait is 2^attempt seconds, with attempt
        /// starting at 1, giving 2, 4 and 8 s. Exception outcomes have a null Result and always use
        /// the backoff.
        /// </summary>
        private static TimeSpan GetRetryDelay(int attempt, DelegateResult<HttpResponseMessage> outcome)
            => GetRetryAfterDelay(outcome.Result) ?? TimeSpan.FromSeconds(Math.Pow(2, attempt));

        /// <summary>
        /// Honours an explicit <c>Retry-After</c> header on retryable responses, otherwise null.
        /// Absent, past or unreadable values fall through to the exponential backoff above.
        /// </summary>
        private static TimeSpan? GetRetryAfterDelay(HttpResponseMessage response)
        {
            // Null-conditional because exception outcomes carry no response.
            RetryConditionHeaderValue retryAfter = response?.Headers.RetryAfter;

            if (retryAfter == null)
                return null;

            if (retryAfter.Delta.HasValue)
                return LimitRetryAfterDelay(retryAfter.Delta.Value);

            // An absolute date becomes a wait measured from now; a date already past gives a
            // negative span, which is rejected below.
            if (retryAfter.Date.HasValue)
                return LimitRetryAfterDelay(retryAfter.Date.Value - DateTimeOffset.UtcNow);

            return null;
        }

        private static TimeSpan? LimitRetryAfterDelay(TimeSpan delay)
        {
            // Zero or negative waits return null so the backoff applies instead; for example, a
            // Delta of 0 s gives a 2 s wait on the first retry.
            if (delay <= TimeSpan.Zero)
                return null;

            return delay > MaxRetryAfterDelay ? MaxRetryAfterDelay : delay;
        }

        private static Task OnRetryAsync(DelegateResult<HttpResponseMessage> outcome, TimeSpan delay, int attempt)
        {
            // Logs something like "Request failed (HTTP 503), retry 1 of 3 in 2.0s".
            Logger.Error(Format("Request failed ({0}), retry {1} of {2} in {3:N1}s",
                DescribeOutcome(outcome), attempt, RetryCount, delay.TotalSeconds));

            // Each attempt returns a fresh response: the earlier one must be released before the next try.
            outcome.Result?.Dispose();

            return Task.CompletedTask;
        }

        /// <summary>
        /// An exception message takes precedence; otherwise the numeric status code is shown.
        /// </summary>
        private static string DescribeOutcome(DelegateResult<HttpResponseMessage> outcome)
            => outcome.Exception != null ? outcome.Exception.Message : $"HTTP {(int)outcome.Result.StatusCode}";

        /// <summary>
        /// 500 is not retried. 429 and 599 have no member in the enum, so their names come from
        /// HttpRetryMessageHandler.
        /// </summary>
        private static bool IsTransient(HttpResponseMessage response)
            => response.StatusCode == HttpStatusCode.RequestTimeout ||
               response.StatusCode == HttpStatusCode.BadGateway ||
               response.StatusCode == HttpRetryMessageHandler.TooManyRequests ||
               response.StatusCode == HttpStatusCode.ServiceUnavailable ||
               response.StatusCode == HttpStatusCode.GatewayTimeout ||
               response.StatusCode == HttpRetryMessageHandler.NetworkConnectTimeout;
    }
}
