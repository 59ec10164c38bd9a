using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BookingPluginAddIn.Core.WebApi;
using BookingPluginForOffice2.Models;
using BookingPluginForOffice2.WebApi;
using Xunit;

namespace BookingPluginForOffice2.Tests
{
    public class WebApiTests
    {
        private static WebApiClient Client(string login, string password)
            => new WebApiClient(Service.Url, login, password, false, true, 10) { WebApiControllerUrl = "api/" };

        [Fact]
        public void FailureResponseCarriesStatusReasonTransientFlagAndBody()
        {
            string id = Guid.NewGuid().ToString();
            var booking = new PostModel { ExternalId = id, Date = DateTime.Now, HelperInformation = new HelperInfoModel[0] };
            Assert.True(Client("bob", "pw").PostAsync("helpers/", booking, CancellationToken.None).Result.IsSuccess);

            WebApiResponse forbidden = Client("alice", "secret").PostAsync("helpers/", booking, CancellationToken.None).Result;
            WebApiResponse<UserInfoModel> refused = Client("alice", "wrong").GetAsync<UserInfoModel>("users/GetUserInfo", CancellationToken.None).Result;

            Assert.False(forbidden.IsSuccess);
            Assert.Equal(HttpStatusCode.Forbidden, forbidden.StatusCode);
            Assert.Equal("Forbidden", forbidden.ReasonPhrase);
            Assert.False(forbidden.IsTransient);
            Assert.Equal("bob", forbidden.Content);
            Assert.Equal("Server error", forbidden.Message);
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            Assert.Equal("Unauthorized", refused.Message);
        }

        [Fact]
        public void TransientStatusIsRetriedAfterTheServersRetryAfter()
        {
            Service.Server.AnswerBusy(2, 1);
            var watch = Stopwatch.StartNew();

            WebApiResponse<UserInfoModel> response = Client("alice", "secret").GetAsync<UserInfoModel>("users/GetUserInfo", CancellationToken.None).Result;

            Assert.True(response.IsSuccess);
            Assert.Equal("alice", response.Result.FirstName);
            // Retry-After: 1 twice, not the 2 + 4 s back-off.
            Assert.InRange(watch.Elapsed.TotalSeconds, 1.9, 5);
        }

        /// <summary>
        /// Answers each request with the next of the given steps, counting them.
        /// </summary>
        private sealed class ScriptedHandler : HttpMessageHandler
        {
            private readonly Queue<Func<HttpResponseMessage>> _steps;

            public ScriptedHandler(params Func<HttpResponseMessage>[] steps)
            {
                _steps = new Queue<Func<HttpResponseMessage>>(steps);
            }

            public int Calls { get; private set; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Calls++;
                return Task.FromResult(_steps.Dequeue()());
            }
        }

        private static HttpResponseMessage Busy()
        {
            var response = new HttpResponseMessage(HttpStatusCode.ServiceUnavailable);
            response.Headers.Add("Retry-After", "1");
            return response;
        }

        private static HttpResponseMessage Send(HttpMessageHandler inner)
        {
            using (var invoker = new HttpMessageInvoker(new HttpRetryMessageHandler(inner)))
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
                return invoker.SendAsync(new HttpRequestMessage(HttpMethod.Get, Service.Url), timeout.Token).Result;
        }

        [Fact]
        public void RetryHandlerGivesUpOnTheThirdTransientAnswer()
        {
            var inner = new ScriptedHandler(Busy, Busy, Busy, Busy);

            HttpResponseMessage response = Send(inner);

            Assert.Equal(HttpStatusCode.ServiceUnavailable, response.StatusCode);
            Assert.Equal(3, inner.Calls);
        }

        [Fact]
        public void RetryHandlerResendsAfterATransportError()
        {
            var inner = new ScriptedHandler(() => throw new HttpRequestException("connection refused"),
                () => new HttpResponseMessage(HttpStatusCode.OK));

            Assert.Equal(HttpStatusCode.OK, Send(inner).StatusCode);
            Assert.Equal(2, inner.Calls);
        }
    }
}
