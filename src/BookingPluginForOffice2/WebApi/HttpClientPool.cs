using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace BookingPluginForOffice2.WebApi
{
    /// <summary>
    /// Shares one <see cref="HttpClient"/> per server and setting combination, so the connections are not
    /// rebuilt with the add-in.
    /// </summary>
    internal static class HttpClientPool
    {
        // The add-in talks to a fixed number of servers, so the pool is small and doubles as a leak guard:
        // should the number of distinct settings ever exceed it, the whole pool is recycled.
        private const int Capacity = 8;
        /// <summary>
        /// The key parts are joined with a newline, so ("ab", "c") and ("a", "bc") give different
        /// keys as long as no part contains one.
        /// </summary>
        private const string KeySeparator = "\n";

        // Limits how long a connection is kept, so DNS changes do not have to wait for a restart.
        private static readonly TimeSpan ConnectionLeaseTimeout = TimeSpan.FromMinutes(5);

        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(HttpClientPool));

        private static readonly object Gate = new object();
        private static readonly Dictionary<string, HttpClient> Clients =
            new Dictionary<string, HttpClient>(StringComparer.Ordinal);

        private static IWebProxy _defaultProxy;

        static HttpClientPool()
        {
            // Enables TLS 1.2 and disables SSL 3.0.
            ServicePointManager.SecurityProtocol =
                (ServicePointManager.SecurityProtocol | SecurityProtocolType.Tls12) & ~SecurityProtocolType.Ssl3;
        }

        internal static HttpClient GetOrCreate(string webApiUri, string clientName, string auth,
            bool isProxyNeeded, bool isTimeoutEnabled, int timeoutValue)
        {
            // The encoded form is both the Basic header value and part of the pool key; for
            // example, "user:pw" becomes "dXNlcjpwdw==".
            string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth ?? string.Empty));
            // -1 marks "no timeout set". Create applies only positive values, so a disabled or
            // non-positive timeout keeps HttpClient's default.
            int timeoutSeconds = isTimeoutEnabled ? timeoutValue : -1;

            string key = string.Join(KeySeparator,
                webApiUri, clientName, credentials, isProxyNeeded.ToString(), timeoutSeconds.ToString());

            lock (Gate)
            {
                // The shared instance is handed out to many callers, so a caller must never
                // dispose it.
                if (Clients.TryGetValue(key, out HttpClient existing))
                    return existing;

                HttpClient client = Create(webApiUri, clientName, credentials, isProxyNeeded, timeoutSeconds);

                // For example, the ninth distinct key clears all eight entries and leaves only the
                // new client. Clear drops references without disposing, so clients already handed
                // out stay with their holders.
                if (Clients.Count >= Capacity)
                {
                    Logger.Warn("HTTP client pool exceeded its capacity and was reset");
                    Clients.Clear();
                }

                Clients[key] = client;
                return client;
            }
        }

        private static HttpClient Create(string webApiUri, string clientName, string credentials,
            bool isProxyNeeded, int timeoutSeconds)
        {
            var handler = new HttpClientHandler();

            if (isProxyNeeded)
            {
                // Create runs only inside the Gate lock, which makes the lazy proxy cache
                // single-threaded.
                handler.Proxy = GetDefaultProxy();   // IE's proxy plus the domain credentials
            }
            else
            {
                // Both settings are needed: a null Proxy alone does not stop the handler from
                // using the system proxy.
                handler.Proxy = null;
                handler.UseProxy = false;
            }

            var baseAddress = new Uri(webApiUri);

            var client = new HttpClient(handler, disposeHandler: true) { BaseAddress = baseAddress };

            if (timeoutSeconds > 0)
                client.Timeout = TimeSpan.FromSeconds(timeoutSeconds);

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The server tells the sign-in kind apart by this header: "api" for user name and
            // password, "windows" for a user hash.
            client.DefaultRequestHeaders.Add("Client", clientName);

            // The lease timeout is set on the service point for the scheme, host and port. It
            // therefore applies to every connection to that host in the process.
            HonourDnsChanges(baseAddress);

            return client;
        }

        private static IWebProxy GetDefaultProxy()
        {
            if (_defaultProxy != null)
                return _defaultProxy;

            IWebProxy proxy = WebRequest.DefaultWebProxy;

            // The proxy signs in as the current Windows user.
            if (proxy != null)
                proxy.Credentials = CredentialCache.DefaultCredentials;

            // A null proxy is not cached, so the lookup repeats on the next call.
            _defaultProxy = proxy;

            return _defaultProxy;
        }

        private static void HonourDnsChanges(Uri baseAddress)
        {
            try
            {
                // 5 minutes is 300000 ms.
                ServicePointManager.FindServicePoint(baseAddress).ConnectionLeaseTimeout =
                    (int)ConnectionLeaseTimeout.TotalMilliseconds;
            }
            catch (Exception ex)
            {
                // Only logged; the client is still returned and works without the lease limit.
                Logger.Warn("Setting the connection lease timeout failed", ex);
            }
        }
    }
}
