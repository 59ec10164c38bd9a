/*
 * Checks whether a login and password, or a Windows user hash, is accepted by the booking Web API
 * by requesting its user-info endpoint. Both public checks answer blank input with an
 * already-completed false result and send nothing. Otherwise they pass a client factory to one
 * shared routine, which creates the client, points it at the api/ controller, sends the GET and
 * returns the response's success flag.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BookingPluginForOffice2.Models;
using BookingPluginForOffice2.WebApi;

namespace BookingPluginForOffice2.Services
{
    public class CredentialsValidator : ICredentialsValidator
    {
        private const string UserInfoUrl = "users/GetUserInfo";
        private const string ControllerUrl = "api/";
        /// <summary>
        /// Optional sink for diagnostic text; when it is null, every message is dropped.
        /// </summary>
        private readonly Action<string> _logMessageAction;

        public CredentialsValidator(Action<string> logMessageAction)
        {
            _logMessageAction = logMessageAction;
        }

        public Task<bool> AreCredentialsValidAsync(string apiUrl, string login, string password, bool isProxyNeeded, bool isTimeoutEnabled, int timeoutValue,
            CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(apiUrl) || string.IsNullOrWhiteSpace(login) ||
                string.IsNullOrWhiteSpace(password))
            {
                TryAddLogMessage("AreCredentialsValid empty credentials, API: " + apiUrl);
                return Task.FromResult(false);
            }

            // The password is left out of the message, and the logged URL mirrors the path the
            // request is sent to.
            TryAddLogMessage("Checking credentials for: " + login + " api: " + apiUrl + ControllerUrl + UserInfoUrl);

            return IsUserInfoReachableAsync(
                () => new WebApiClient(apiUrl, login, password, isProxyNeeded, isTimeoutEnabled, timeoutValue),
                cancellationToken);
        }

        public Task<bool> IsUserHashValidAsync(string apiUrl, string windowsUser, bool isProxyNeeded, bool isTimeoutEnabled,
            int timeoutValue, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(apiUrl) || string.IsNullOrWhiteSpace(windowsUser))
            {
                TryAddLogMessage("IsUserHashValid empty hash, API: " + apiUrl);
                return Task.FromResult(false);
            }

            // The user hash is never logged
            TryAddLogMessage("Checking credentials for hash: X api: " + apiUrl + ControllerUrl + UserInfoUrl);

            return IsUserInfoReachableAsync(
                () => new WebApiClient(apiUrl, windowsUser, isProxyNeeded, isTimeoutEnabled, timeoutValue),
                cancellationToken);
        }

        /// <summary>
        /// The factory runs inside the using block, so the WebApiClient is disposed on every path.
        /// Exceptions from GetAsync, such as a cancellation or a network failure that outlasts the
        /// retries, are not caught here and reach the caller.
        /// </summary>
        private async Task<bool> IsUserInfoReachableAsync(Func<WebApiClient> createClient, CancellationToken cancellationToken)
        {
            using (var client = createClient())
            {
                client.WebApiControllerUrl = ControllerUrl;
                var result = await client.GetAsync<UserInfoModel>(UserInfoUrl, cancellationToken).ConfigureAwait(false);
                TryAddLogMessage($"Result: {result.IsSuccess} message: {result.Message}");
                return result.IsSuccess;
            }
        }

        private void TryAddLogMessage(string message)
        {
            if (_logMessageAction != null)
                _logMessageAction(message);
        }
    }
}
