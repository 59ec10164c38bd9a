// Stand-in for the booking service, which is not on these machines. It signs requests in from the
// Basic credentials and the Client header, keeps the bookings and client statuses it receives in
// memory and answers in the {IsSuccess, Message, Result} shape that the library reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BookingApi
{
    /// <summary>
    /// A booking as the service keeps it: the posted body, filed under its ExternalId for its owner.
    /// </summary>
    public sealed class Booking
    {
        public string Owner { get; set; }
        public string ExternalId { get; set; }
        public DateTime Date { get; set; }
        public JObject Body { get; set; }
    }

    /// <summary>
    /// A client status as an account last reported it.
    /// </summary>
    public sealed class ClientStatus
    {
        public string Owner { get; set; }
        public string Client { get; set; }
        public bool IsActive { get; set; }
    }

    public sealed class BookingApiServer : IDisposable
    {
        private readonly object _gate = new object();
        private readonly Dictionary<string, string> _passwords = new Dictionary<string, string>();
        private readonly HashSet<string> _hashes = new HashSet<string>();
        private readonly List<Booking> _bookings = new List<Booking>();
        private readonly List<ClientStatus> _statuses = new List<ClientStatus>();
        private readonly Action<string> _log;
        private HttpListener _listener;
        private int _busyAnswers;
        private int _retryAfterSeconds;
        private string _note;

        public BookingApiServer(Action<string> log = null)
        {
            _log = log;
        }

        public void AddAccount(string login, string password)
        {
            lock (_gate) _passwords[login] = password;
        }

        /// <summary>
        /// An account that signs in with its Windows-user hash; the hash is also its name.
        /// </summary>
        public void AddHashAccount(string hash)
        {
            lock (_gate) _hashes.Add(hash);
        }

        /// <summary>
        /// Answers the next requests with 503 and a Retry-After, as an overloaded service does.
        /// </summary>
        public void AnswerBusy(int requests, int retryAfterSeconds)
        {
            lock (_gate)
            {
                _busyAnswers = requests;
                _retryAfterSeconds = retryAfterSeconds;
            }
        }

        public List<Booking> Bookings
        {
            get { lock (_gate) return _bookings.ToList(); }
        }

        public List<ClientStatus> Statuses
        {
            get { lock (_gate) return _statuses.ToList(); }
        }

        public void Start(string prefix)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "BookingApi" }.Start();
        }

        public void Dispose()
        {
            try
            {
                _listener?.Stop();
                _listener?.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    continue;
                }

                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    _log?.Invoke("error: " + ex.Message);
                    TryAnswer(context.Response, 500, "text/plain", ex.Message);
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            int status;
            string contentType = "application/json";
            string answer;

            lock (_gate)
            {
                _note = "";
                string account = SignIn(request);
                if (_busyAnswers > 0)
                {
                    _busyAnswers--;
                    context.Response.AddHeader("Retry-After", _retryAfterSeconds.ToString());
                    status = 503;
                    answer = Failure("Busy");
                }
                else if (account == null)
                {
                    status = 401;
                    answer = Failure("Unauthorized");
                }
                else
                {
                    status = Route(request.HttpMethod, path, request.QueryString["id"], body, account, out answer, ref contentType);
                }

                _log?.Invoke($"{request.HttpMethod} {request.Url.PathAndQuery} -> {status} {account ?? "(not signed in)"}{_note}");
            }

            TryAnswer(context.Response, status, contentType, answer);
        }

        private int Route(string method, string path, string id, string body, string account, out string answer,
            ref string contentType)
        {
            if (method == "GET" && path == "api/users/getuserinfo")
            {
                answer = Success(new { FirstName = account, LastName = "" });
                return 200;
            }

            if (method == "POST" && path == "api/helpers")
            {
                JObject posted = JObject.Parse(body);
                string externalId = (string)posted["ExternalId"];
                Booking existing = _bookings.FirstOrDefault(b => b.ExternalId == externalId);
                if (existing != null && existing.Owner != account)
                {
                    // The booking belongs to someone else: the body names the owner.
                    contentType = "text/plain";
                    answer = existing.Owner;
                    return 403;
                }

                _note = $": booking {externalId}, {posted["Amount"]} h on {posted["Date"]}";
                _bookings.Remove(existing);
                _bookings.Add(new Booking
                {
                    Owner = account,
                    ExternalId = externalId,
                    Date = (DateTime)posted["Date"],
                    Body = posted
                });
                answer = Success(null);
                return 200;
            }

            if (method == "DELETE" && path == "api/helpersbyexternalid")
            {
                int removed = _bookings.RemoveAll(b => b.Owner == account && b.ExternalId == id);
                answer = removed > 0 ? Success(null) : Failure("No booking " + id);
                return removed > 0 ? 200 : 404;
            }

            if (method == "POST" && path == "api/helperssync")
            {
                JObject sync = JObject.Parse(body);
                DateTime from = (DateTime)sync["DeleteFrom"];
                DateTime to = (DateTime)sync["DeleteTo"];
                var keep = new HashSet<string>(sync["IdsToKeep"]?.Values<string>() ?? Enumerable.Empty<string>());
                int removed = _bookings.RemoveAll(b => b.Owner == account && b.Date >= from && b.Date <= to &&
                                                       !keep.Contains(b.ExternalId));
                _note = $": {removed} removed";
                answer = Success(removed);
                return 200;
            }

            if (method == "POST" && path == "api/clientstatus")
            {
                JObject posted = JObject.Parse(body);
                _statuses.Add(new ClientStatus
                {
                    Owner = account,
                    Client = (string)posted["Client"],
                    IsActive = (bool)posted["IsActive"]
                });
                answer = Success(null);
                return 200;
            }

            answer = Failure("Not found");
            return 404;
        }

        /// <summary>
        /// The account the request signs in as, or null: Client "api" takes login:password, Client
        /// "windows" a known hash.
        /// </summary>
        private string SignIn(HttpListenerRequest request)
        {
            string authorization = request.Headers["Authorization"];
            if (authorization == null || !authorization.StartsWith("Basic "))
                return null;

            string credentials;
            try
            {
                credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }

            switch (request.Headers["Client"])
            {
                case "api":
                    int colon = credentials.IndexOf(':');
                    if (colon < 0)
                        return null;
                    string login = credentials.Substring(0, colon);
                    return _passwords.TryGetValue(login, out string password) && password == credentials.Substring(colon + 1)
                        ? login
                        : null;
                case "windows":
                    return _hashes.Contains(credentials) ? credentials : null;
                default:
                    return null;
            }
        }

        private static string Success(object result)
            => JsonConvert.SerializeObject(new { IsSuccess = true, Message = (string)null, Result = result });

        private static string Failure(string message)
            => JsonConvert.SerializeObject(new { IsSuccess = false, Message = message, Result = (object)null });

        private static void TryAnswer(HttpListenerResponse response, int status, string contentType, string answer)
        {
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
                response.StatusCode = status;
                response.ContentType = contentType;
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception)
            {
                // The client has gone; nothing to answer.
            }
        }
    }
}
