using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using BookingPluginForOffice2.Infrastructure;
using Xunit;

namespace BookingPluginForOffice2.Tests
{
    public class TaskQueueTests
    {
        private readonly List<string> _outcomes = new List<string>();
        private readonly List<double> _seconds = new List<double>();

        private SendToApiTask Queued(TaskQueue queue, string name, Func<HttpResponseMessage> send)
        {
            // Queued two seconds before it is sent.
            var task = new SendToApiTask(new Task<HttpResponseMessage>(() => { lock (_outcomes) _outcomes.Add("started " + name); return send(); }),
                DateTime.Now.AddSeconds(-2));
            task.OnSuccess += (s, e) => { lock (_outcomes) { _outcomes.Add(name + " succeeded"); _seconds.Add(e.SendingTimeInSeconds); } };
            task.OnFailure += (s, e) => { lock (_outcomes) _outcomes.Add(name + " failed: " + e.ErrorMessage); };
            queue.AddTask(task);
            return task;
        }

        private static HttpResponseMessage GetUserInfo(string credentials)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes(credentials)));
                client.DefaultRequestHeaders.Add("Client", "api");
                return client.GetAsync(Service.Url + "api/users/GetUserInfo").Result;
            }
        }

        private List<string> Run(params Action<TaskQueue>[] add)
        {
            var queue = new TaskQueue();
            foreach (var a in add)
                a(queue);
            queue.RunTaskQueue();
            queue.FinishTaskQueue();
            Assert.True(Wait.Until(() => { lock (_outcomes) return _outcomes.Count == 2 * add.Length; }));
            return _outcomes;
        }

        [Fact]
        public void QueuedTasksAreStartedAndReportSuccessWithTheirSeconds()
        {
            List<string> outcomes = Run(
                q => Queued(q, "first", () => GetUserInfo("alice:secret")),
                q => Queued(q, "second", () => GetUserInfo("bob:pw")));

            // Started one after another, they run side by side on the thread pool.
            Assert.Contains("started first", outcomes);
            Assert.Contains("started second", outcomes);
            Assert.Contains("first succeeded", outcomes);
            Assert.Contains("second succeeded", outcomes);
            Assert.All(_seconds, seconds => Assert.InRange(seconds, 2, 10));
        }

        [Fact]
        public void UnsuccessfulOrFaultedTaskReportsItsMessage()
        {
            List<string> outcomes = Run(
                q => Queued(q, "refused", () => GetUserInfo("alice:wrong")),
                q => Queued(q, "faulted", () => throw new InvalidOperationException("no network")));

            Assert.Contains("refused failed: Unauthorized", outcomes);
            Assert.Contains("faulted failed: no network", outcomes);
        }
    }
}
