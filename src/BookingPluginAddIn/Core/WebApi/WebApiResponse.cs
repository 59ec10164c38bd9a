using System.Net;

namespace BookingPluginAddIn.Core.WebApi
{
    public class WebApiResponse<T>
    {
        public bool IsSuccess { get; set; }

        public string Message { get; set; }

        public T Result { get; set; }

        /// <summary>
        /// The HTTP status of a failure response.
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }

        public string ReasonPhrase { get; set; }

        /// <summary>
        /// True when the failure status is one that a retry may cure.
        /// </summary>
        public bool IsTransient { get; set; }

        /// <summary>
        /// The body of a failure response, as text.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Creates the success instance.
        /// </summary>
        public WebApiResponse()
        {
            // The parameterless constructor defaults to success, so a failure must be set
            // explicitly.
            IsSuccess = true;
        }

        /// <summary>
        /// Creates the success instance with the payload.
        /// </summary>
        /// <param name="result">The result.</param>
        public WebApiResponse(T result)
        {
            IsSuccess = true;
            Result = result;
        }

        /// <summary>
        /// Creates the instance with success/failure.
        /// </summary>
        /// <param name="isSuccess">if set to <c>true</c> [is success].</param>
        /// <param name="failureMessage">The failure message.</param>
        public WebApiResponse(bool isSuccess, string failureMessage)
        {
            IsSuccess = isSuccess;
            // The message is kept only on failure; a success always carries a null message, even
            // if one was passed.
            Message = !isSuccess ? failureMessage : null;
        }

        /// <summary>
        /// Creates the instance with success/failure, message and result.
        /// </summary>
        /// <param name="isSuccess">if set to <c>true</c> [is success].</param>
        /// <param name="failureMessage">The failure message.</param>
        /// <param name="result">The result.</param>
        public WebApiResponse(bool isSuccess, string failureMessage, T result)
            : this(isSuccess, failureMessage)
        {
            Result = result;
        }
    }

    /// <summary>
    /// Non-generic form for replies with no typed payload; Result stays object.
    /// </summary>
    public class WebApiResponse : WebApiResponse<object>
    {
        public WebApiResponse()
        {
        }

        /// <summary>
        /// Carries no message, so a failure built here has a null Message.
        /// </summary>
        public WebApiResponse(bool isSuccess)
            : base(isSuccess, null)
        {
        }

        public WebApiResponse(bool isSuccess, string failureMessage)
            : base(isSuccess, failureMessage)
        {
        }
    }
}
