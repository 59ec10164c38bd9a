/*
 * Runs one background task that drains a FIFO queue of pending web requests and retries each item
 * until it either succeeds or fails for a reason other than a transient one. Callers add items
 * with Enqueue. The drainer loop dequeues one item at a time and runs its send delegate under a
 * 30-second per-attempt limit. It then calls the item's success or failure callback, or puts the
 * item back in the queue after a pause. The loop runs from construction until Dispose cancels the
 * shared token. DrainAndStop only waits for the loop and does not cancel it.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using BookingPluginAddIn.Core.WebApi;
using BookingPluginAddIn.Core.Outbox;

namespace BookingPluginForOffice2.Infrastructure
{
    public sealed class Outbox : IDisposable
    {
        /// <summary>
        /// Shared between callers of Enqueue and the single drainer task. A re-enqueued item goes
        /// to the back, behind anything queued in the meantime.
        /// </summary>
        private readonly ConcurrentQueue<OutboxItem> queue = new ConcurrentQueue<OutboxItem>();
        /// <summary>
        /// Guards cts and workerTask, which StartDrainer, DrainAndStop and Dispose read or replace
        /// from different threads.
        /// </summary>
        private readonly object lockObj = new object();
        private CancellationTokenSource cts;
        private Task workerTask;
        /// <summary>
        /// The pause after a transient failure is awaited inside the loop itself, so every other
        /// queued item also waits for it.
        /// </summary>
        private readonly TimeSpan retryDelay = TimeSpan.FromSeconds(5);
        private readonly TimeSpan sendTimeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Holds 0 or 1 and is switched with Interlocked, so only the first Dispose call does the
        /// shutdown work.
        /// </summary>
        private long disposed = 0;

        /// <summary>
        /// Invoked from the drainer thread as well as from callers. A null value turns logging off,
        /// and the exception argument may be null.
        /// </summary>
        public Action<string, Exception> Logger { get; set; } 

        /// <summary>
        /// The drainer starts here, so an item enqueued right after construction is picked up
        /// without any separate start call.
        /// </summary>
        public Outbox()
        {
            StartDrainer();
        }

        /// <summary>
        /// OutboxItem throws for a null sendFunc, and it does so before anything is queued.
        /// </summary>
        public void Enqueue(Func<CancellationToken, Task<WebApiResponse>> sendFunc, Action<double> onSuccess, Action<string> onFailure, string description = null)
        {
            var item = new OutboxItem(description, sendFunc, onSuccess, onFailure);
            queue.Enqueue(item);
            Logger?.Invoke("Outbox: STRT Sending item queued: " + item.Description, null);
        }

        public void Enqueue(OutboxItem item)
        {
            queue.Enqueue(item);
            Logger?.Invoke("Outbox: Reenqueue item after transient failure: " + item.Description, null);
        }

        public int Count
        {
            // This is a snapshot of the queue. An item that is being sent has already been
            // dequeued and is not counted.
            get { return queue.Count; }
        }

        private void StartDrainer()
        {
            lock (lockObj)
            {
                // While a token source exists, a repeated call does nothing, which keeps the loop
                // to a single task.
                if (cts != null) return;

                cts = new CancellationTokenSource();
                workerTask = Task.Run(() => DrainerLoop(cts.Token));
            }
        }

        /// <summary>
        /// Each pass handles one item. On success it calls OnSuccess. A missing response makes it
        /// re-enqueue the item. Any other response is sorted by the translator into a retry or a
        /// final OnFailure.
        /// </summary>
        private async Task DrainerLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // An empty queue is polled every 200 ms. If the delay is cancelled it throws,
                    // and the filtered catch below ends the loop.
                    if (!queue.TryDequeue(out var item))
                    {
                        await Task.Delay(200, token).ConfigureAwait(false);
                        continue;
                    }

                    // try send with per-attempt timeout
                    WebApiResponse resp = null;
                    try
                    {
                        // The linked source cancels either when Dispose cancels the loop token or
                        // after 30 s, and it is disposed after each attempt.
                        using (var sendCts = CancellationTokenSource.CreateLinkedTokenSource(token))
                        {
                            sendCts.CancelAfter(sendTimeout);
                            resp = await item.SendAsync(sendCts.Token).ConfigureAwait(false);
                        }
                    }
                    catch (OperationCanceledException oce)
                    {
                        Logger?.Invoke($"Outbox: send timed out or cancelled for {item.Description}: {oce.Message}", oce);
                    }
                    catch (Exception ex)
                    {
                        Logger?.Invoke($"Outbox: send threw for {item.Description}: {ex.Message}", ex);
                    }

                    if (resp != null && resp.IsSuccess)
                    {
                        Logger?.Invoke($"Outbox: STRT item sent successfully: {item.Description}", null);
                        // On this path the success callback always receives 0.0, and it runs on
                        // the drainer thread.
                        item.OnSuccess?.Invoke(0.0);
                        continue;
                    }

                    if (resp == null)
                    {
                        // transient (no response) -> re-enqueue and wait
                        Logger?.Invoke($"Outbox: Transient failure (no response) for {item.Description}. Re-enqueueing after delay.", null);
                        Enqueue(item);
                        await Task.Delay(retryDelay, token).ConfigureAwait(false);
                        continue;
                    }

                    // The category is derived from the status code, the response's transient flag
                    // and its body together.
                    var category = WebApiResponseStatusTranslator.Translate(resp.StatusCode, resp.IsTransient, resp.Content);
                    Logger?.Invoke($"Outbox: item {item.Description} error {category}: {resp.ReasonPhrase}", null);

                    switch (category)
                    {
                        case WebApiResponseStatusTranslator.ErrorCategory.TransientFailure:
                            Enqueue(item);
                            Logger?.Invoke($"Outbox: Re-enqueueing transient failed item: {item.Description}", null);
                            await Task.Delay(retryDelay, token).ConfigureAwait(false);
                            break;
                        case WebApiResponseStatusTranslator.ErrorCategory.AccessDenied:
                            // The response body is appended after the reason. When ReasonPhrase is
                            // null, the fixed text takes its place.
                            item.OnFailure?.Invoke((resp.ReasonPhrase ?? "[Access Denied]") + ". The item was posted by " + resp.Content);
                            break;
                        // Every other category is final: the item is dropped after OnFailure gets
                        // the reason phrase, which may be null.
                        default:
                            item.OnFailure?.Invoke(resp.ReasonPhrase);
                            break;
                    }
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception ex)
                {
                    Logger?.Invoke($"Outbox: DrainerLoop exception: {ex.Message}", ex);
                    try
                    {
                        await Task.Delay(2000, token).ConfigureAwait(false);
                    }
                    catch
                    {
                        // ignore cancellation during wait
                    }
                }
            }
        }

        /// <summary>
        /// Waits up to the given timeout for the worker task but does not cancel it. Because the
        /// loop exits only on cancellation, the wait lasts the full timeout unless Dispose has
        /// already cancelled.
        /// </summary>
        public void DrainAndStop(TimeSpan timeout)
        {
            Task localWorker;
            lock (lockObj)
            {
                localWorker = workerTask;
            }

            try
            {
                if (localWorker == null)
                    return;

                // wait a bit for drainer to finish current item
                localWorker.Wait(timeout);
            }
            catch
            {
                // ignore exceptions during drain
            }
        }

        public void Dispose()
        {
            // Only the call that changes 0 to 1 continues, so a second Dispose returns at once.
            if (Interlocked.CompareExchange(ref disposed, 1, 0) != 0)
            {
                return;
            }

            CancellationTokenSource localCts;
            Task localWorker;
            // The values are copied under the lock, and the cancel and the 2 s wait happen outside
            // it, so the lock is not held while waiting.
            lock (lockObj)
            {
                localCts = cts;
                localWorker = workerTask;
            }
            try
            {
                localCts?.Cancel();
            }
            catch
            {
                // ignore cancellation exceptions during dispose
            }

            try
            {
                // The wait is capped at 2 s. Exceptions from the faulted or cancelled task are
                // swallowed by the catch.
                if (localWorker != null)
                    localWorker.Wait(TimeSpan.FromSeconds(2));
            }
            catch
            {
                // ignore exceptions during dispose
            }
            finally
            {
                localCts?.Dispose();
                lock (lockObj)
                {
                    // The fields are cleared only if they still hold the source that this call
                    // cancelled and disposed.
                    if (cts == localCts)
                    {
                        cts = null;
                        workerTask = null;
                    }
                }
            }
        }
    }
}
