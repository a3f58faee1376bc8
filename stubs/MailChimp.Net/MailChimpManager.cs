// Stand-in for the MailChimp.Net client (not served): just what the app calls, over HTTP to the
// Mailchimp API v3. Its address is the MAILCHIMP_API_URL environment variable, by default the
// stand-in server on this machine.
using System.Net.Http.Headers;
using System.Text;
using MailChimp.Net.Core;
using MailChimp.Net.Interfaces;
using MailChimp.Net.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MailChimp.Net
{
    public class MailChimpManager : IMailChimpManager
    {
        public MailChimpManager(string apiKey)
        {
            // The key is only sent as the Basic password. MailChimp.Net instead takes the data
            // centre from the key's suffix after the dash and calls that data centre's
            // api.mailchimp.com host, whereas this stub's address never depends on the key.
            var address = Environment.GetEnvironmentVariable("MAILCHIMP_API_URL") ?? "http://127.0.0.1:5080/3.0/";
            var client = new HttpClient { BaseAddress = new Uri(address.TrimEnd('/') + "/") };
            client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("anystring:" + apiKey)));
            var api = new MailChimpApi(client);
            Lists = new ListLogic(api);
            Members = new MemberLogic(api);
        }

        public IListLogic Lists { get; }
        public IMemberLogic Members { get; }
    }

    internal class MailChimpApi
    {
        private readonly HttpClient _client;

        public MailChimpApi(HttpClient client) => _client = client;

        /// <summary>
        /// Sends one request; an error answer throws MailChimpException with the API's detail.
        /// </summary>
        public async Task<JObject> SendAsync(HttpMethod method, string path, object body = null)
        {
            using var request = new HttpRequestMessage(method, path);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            using var response = await _client.SendAsync(request).ConfigureAwait(false);
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var json = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
            if (!response.IsSuccessStatusCode)
                throw new MailChimpException((string)json["title"] ?? response.ReasonPhrase, (string)json["detail"], (int)response.StatusCode);
            return json;
        }
    }

    internal class ListLogic : IListLogic
    {
        private readonly MailChimpApi _api;

        public ListLogic(MailChimpApi api) => _api = api;

        public async Task<IEnumerable<List>> GetAllAsync()
        {
            var json = await _api.SendAsync(HttpMethod.Get, "lists").ConfigureAwait(false);
            return json["lists"]?.ToObject<List<List>>() ?? new List<List>();
        }
    }

    internal class MemberLogic : IMemberLogic
    {
        private readonly MailChimpApi _api;

        public MemberLogic(MailChimpApi api) => _api = api;

        public async Task<IEnumerable<Member>> GetAllAsync(string listId)
        {
            var json = await _api.SendAsync(HttpMethod.Get, $"lists/{Uri.EscapeDataString(listId)}/members").ConfigureAwait(false);
            return json["members"]?.ToObject<List<Member>>() ?? new List<Member>();
        }

        /// <summary>
        /// Adds the member, or updates the one with the same address (Mailchimp knows a member by
        /// the MD5 of its lower-cased address).
        /// </summary>
        public async Task<Member> AddOrUpdateAsync(string listId, Member member)
        {
            var hash = Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(member.EmailAddress.ToLowerInvariant())));
            var json = await _api.SendAsync(HttpMethod.Put, $"lists/{Uri.EscapeDataString(listId)}/members/{hash}", member).ConfigureAwait(false);
            return json.ToObject<Member>();
        }
    }
}

namespace MailChimp.Net.Interfaces
{
    public interface IMailChimpManager
    {
        IListLogic Lists { get; }
        IMemberLogic Members { get; }
    }

    public interface IListLogic
    {
        Task<IEnumerable<List>> GetAllAsync();
    }

    public interface IMemberLogic
    {
        Task<IEnumerable<Member>> GetAllAsync(string listId);
        Task<Member> AddOrUpdateAsync(string listId, Member member);
    }
}

namespace MailChimp.Net.Core
{
    public class MailChimpException : Exception
    {
        public MailChimpException(string title, string detail, int status)
            : base($"{title}: {detail}")
        {
            Title = title;
            Detail = detail;
            Status = status;
        }

        public string Title { get; }
        public string Detail { get; }
        public int Status { get; }
    }
}

namespace MailChimp.Net.Models
{
    public class List
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter), typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public enum Status
    {
        Undefined,
        Subscribed,
        Unsubscribed,
        Cleaned,
        Pending,
        Transactional,
    }

    /// <summary>
    /// Carries six of a member's fields. The MailChimp.Net Member has many more, such as interests
    /// and stats, which this stub drops when it reads answers.
    /// </summary>
    public class Member
    {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)] public string Id { get; set; }
        [JsonProperty("email_address")] public string EmailAddress { get; set; }
        [JsonProperty("email_type", NullValueHandling = NullValueHandling.Ignore)] public string EmailType { get; set; }
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)] public Status? Status { get; set; }
        [JsonProperty("status_if_new", NullValueHandling = NullValueHandling.Ignore)] public Status? StatusIfNew { get; set; }
        [JsonProperty("merge_fields", NullValueHandling = NullValueHandling.Ignore)] public Dictionary<string, object> MergeFields { get; set; }
    }
}
