/*
 * Wraps an HTTP request task that has not yet been started and turns its outcome into events. A
 * continuation registered at construction raises OnSuccess with the elapsed seconds when the
 * status code is a success, or OnFailure with a message on a fault or an error status. Handlers
 * must be attached before the task starts, and they run on the continuation's thread-pool thread.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace BookingPluginForOffice2.Infrastructure
{
    public class FailureEventArgs : EventArgs
    {
        public string ErrorMessage { get; set; }
    }
    public class SuccessEventArgs : EventArgs
    {
        public double SendingTimeInSeconds { get; set; }
    }
    public class SendToApiTask
    {
        public event EventHandler<SuccessEventArgs> OnSuccess;
        public event EventHandler<FailureEventArgs> OnFailure;

        private DateTime StartTime { get; set; }
        private DateTime FinishTime { get; set; }

        public double SendingTime
        {
            get
            {
                // FinishTime is set only when a response arrives, so before that it is
                // DateTime.MinValue and this value is negative. For example, a start at 10:00:00
                // and a finish at 10:00:02.5 give 2.5.
                var diff = FinishTime - StartTime;
                return diff.TotalSeconds;

            }
        }

        protected virtual void Success(SuccessEventArgs e)
        {
            if (OnSuccess != null)
                OnSuccess(this, e);
        }

        protected virtual void Failure(FailureEventArgs e)
        {
            if (OnFailure != null)
                OnFailure(this, e);
        }

        public void FireFailureEvent(string errorMessage)
        {
            Failure(new FailureEventArgs()
            {
                ErrorMessage = errorMessage
            });
        }

        public Task<HttpResponseMessage> Task { get; private set; }

        public SendToApiTask(Task<HttpResponseMessage> task, DateTime startTime)
        {
            StartTime = startTime;
            Task = task;
            // Reports the outcome once the task that TaskQueue starts has finished.
            task.ContinueWith(t =>
            {
                // GetBaseException unwraps the AggregateException down to its innermost exception,
                // whose message is then reported.
                if (t.IsFaulted)
                    FireFailureEvent(t.Exception.GetBaseException().Message);
                else
                    PostAsyncResult(t.Result);
            });
        }

        private void PostAsyncResult(HttpResponseMessage response)
        {
            FinishTime = DateTime.Now;

            if (response.IsSuccessStatusCode)
            {
                Success(new SuccessEventArgs()
                {
                    SendingTimeInSeconds = SendingTime
                });

            }
            else
                Failure(new FailureEventArgs()
                {
                    ErrorMessage = response.ReasonPhrase
                });
        }
    }
}
