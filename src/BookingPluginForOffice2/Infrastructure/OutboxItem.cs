/*
 * Holds one queued request: the delegate run on every send attempt with a cancellation token,
 * optional success and failure callbacks, and a label used in log lines.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BookingPluginAddIn.Core.WebApi;

namespace BookingPluginForOffice2.Infrastructure
{
    public sealed class OutboxItem
    {
        public Func<CancellationToken, Task<WebApiResponse>> SendAsync { get; }
        public Action<double> OnSuccess { get; }
        public Action<string> OnFailure { get; }
        public string Description { get; } 

        public OutboxItem(string description, Func<CancellationToken, Task<WebApiResponse>> sendFunc, Action<double> onSuccess, Action<string> onFailure)
        {
            // A null or whitespace description becomes "anonymous", so every log line has a label.
            Description = string.IsNullOrWhiteSpace(description) ? "anonymous" : description;
            // Only the send delegate is required. Either callback may be null, and the outbox
            // invokes them with ?.
            SendAsync = sendFunc ?? throw new ArgumentNullException(nameof(sendFunc));
            OnSuccess = onSuccess;
            OnFailure = onFailure;
        }
    }
}
