using System.Net;

namespace BookingPluginAddIn.Core.Outbox
{
    /// <summary>
    /// Sorts an unsuccessful response into what the outbox does with it: send again, report the
    /// owner of the item, or give up.
    /// </summary>
    public static class WebApiResponseStatusTranslator
    {
        public enum ErrorCategory
        {
            TransientFailure,
            AccessDenied,
            FinalFailure
        }

        /// <summary>
        /// The transient flag wins; 403 means the item belongs to someone else; anything else is
        /// final.
        /// </summary>
        public static ErrorCategory Translate(HttpStatusCode statusCode, bool isTransient, string content)
        {
            if (isTransient)
                return ErrorCategory.TransientFailure;

            return statusCode == HttpStatusCode.Forbidden ? ErrorCategory.AccessDenied : ErrorCategory.FinalFailure;
        }
    }
}
