using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BookingPluginForOffice2.WebApi
{
    /// <summary>
    /// Delegating handler that resends a request on transient status codes or transport failures,
    /// giving up and returning or throwing on the third attempt.
    /// </summary>
    public sealed class HttpRetryMessageHandler : DelegatingHandler
    {
        internal const HttpStatusCode TooManyRequests = (HttpStatusCode)429;
        internal const HttpStatusCode NetworkConnectTimeout = (HttpStatusCode)599;

        public HttpRetryMessageHandler(HttpMessageHandler handler) : base(handler) { }

        private bool IsTransient(HttpStatusCode statusCode) =>
            statusCode == HttpStatusCode.RequestTimeout
            || statusCode == HttpStatusCode.BadGateway
            || statusCode == TooManyRequests
            || statusCode == HttpStatusCode.ServiceUnavailable
            || statusCode == HttpStatusCode.GatewayTimeout
            || statusCode == NetworkConnectTimeout;

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            var defaultDelay = 1000;

            // Attempt counter starts at 1; ShouldRethrowHttpException stops the loop on attempt 3,
            // so at most two delays are waited (1000 ms, then 2000 ms).
            for (var i = 1; ; i++)
            {
                TimeSpan? delayHint = null;
                HttpResponseMessage result = null;

                try
                {
                    result = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

                    if (IsTransient(result.StatusCode))
                    {
                        // The third transient answer ends the retries and goes to the caller.
                        if (ShouldRethrowHttpException(i))
                            return result;

                        if (result.Headers.RetryAfter != null)
                        {
                            // An absolute Retry-After date becomes a delay relative to now; a date
                            // already past gives a zero or negative hint, which falls back to the
                            // default delay.
                            if (result.Headers.RetryAfter.Date.HasValue)
                                delayHint = result.Headers.RetryAfter.Date.Value - DateTimeOffset.UtcNow;
                            else if (result.Headers.RetryAfter.Delta.HasValue)
                                delayHint = result.Headers.RetryAfter.Delta.Value;
                        }

                        // Transient responses are disposed before retrying so their connection and
                        // content are released.
                        result.Dispose();
                    }
                    else
                        return result;
                }
                catch (HttpRequestException)
                {
                    result?.Dispose();
                    if (ShouldRethrowHttpException(i)) throw;
                }
                catch (TaskCanceledException ex) when (ex.CancellationToken != cancellationToken)
                {
                    result?.Dispose();
                    if (ShouldRethrowHttpException(i)) throw;
                }

                // A positive server hint takes precedence over the doubling default delay.
                var delayToUse = delayHint != null && delayHint.Value > TimeSpan.Zero 
                    ? delayHint.Value 
                    : TimeSpan.FromMilliseconds(defaultDelay);

                // Passing the caller's token lets cancellation end the wait between attempts.
                await Task.Delay(delayToUse, cancellationToken).ConfigureAwait(false);

                defaultDelay *= 2;
            }
        }

        internal static bool ShouldRethrowHttpException(int retryCount) => retryCount >= 3;
    }
}
