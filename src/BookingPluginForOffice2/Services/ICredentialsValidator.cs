/*
 * Declares asynchronous checks that return a bool: whether a login and password, or a Windows
 * user, are accepted at an API URL. Both take the same proxy, timeout and cancellation arguments.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BookingPluginForOffice2.Services
{
    public interface ICredentialsValidator
    {
        Task<bool> AreCredentialsValidAsync(string apiUrl, string login, string password, bool isProxyNeeded,
            bool isTimeoutEnabled, int timeoutValue, CancellationToken cancellationToken);

        Task<bool> IsUserHashValidAsync(string apiUrl, string windowsUser, bool isProxyNeeded,
            bool isTimeoutEnabled, int timeoutValue, CancellationToken cancellationToken);
    }
}
