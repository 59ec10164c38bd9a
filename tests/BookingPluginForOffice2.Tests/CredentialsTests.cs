using System.Threading;
using BookingPluginForOffice2.Services;
using Xunit;

namespace BookingPluginForOffice2.Tests
{
    public class CredentialsTests
    {
        private readonly CredentialsValidator _validator = new CredentialsValidator(null);

        private bool AreValid(string login, string password)
            => _validator.AreCredentialsValidAsync(Service.Url, login, password, false, true, 10, CancellationToken.None).Result;

        [Fact]
        public void OnlyCredentialsTheServiceAcceptsAreValid()
        {
            Assert.True(AreValid("alice", "secret"));
            Assert.False(AreValid("alice", "wrong"));
            Service.Server.AddAccount("jürgen", "grüße");
            Assert.True(AreValid("jürgen", "grüße"));
        }

        [Fact]
        public void UserHashSignsInAsAWindowsClient()
        {
            Service.Server.AddHashAccount("hash-of-carol");

            Assert.True(_validator.IsUserHashValidAsync(Service.Url, "hash-of-carol", false, true, 10, CancellationToken.None).Result);
            Assert.False(_validator.IsUserHashValidAsync(Service.Url, "unknown-hash", false, true, 10, CancellationToken.None).Result);
        }

        [Fact]
        public void BlankInputIsFalseWithoutARequest()
        {
            int requests = Service.Requests.Count;

            Assert.False(AreValid("alice", " "));
            Assert.False(_validator.IsUserHashValidAsync(Service.Url, "", false, true, 10, CancellationToken.None).Result);
            Assert.Equal(requests, Service.Requests.Count);
        }
    }
}
