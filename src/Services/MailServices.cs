/*
 * Subscribes an email address to a Mailchimp list in two ways. The first uses the MailChimp.Net
 * client: it finds the configured list among all lists and adds or updates the member there. The
 * second sets up an HttpClient for the list-member endpoint, which is addressed by the MD5 hash of
 * the lower-cased email. SubscribeClass and MergeFieldClass mirror the member request body's field
 * names.
 */
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using RentaVik.Logs;
using MailChimp.Net;
using MailChimp.Net.Core;
using MailChimp.Net.Interfaces;
using MailChimp.Net.Models;

namespace RentaVik.Services;

internal class MailService
{
    public static string APIKey = "<MAILCHIMP_API_KEY>";
    public static string listID = "<MAILCHIMP_LIST_ID>";
    /// <summary>
    /// Built once when the type initializes, after APIKey is set, so assigning APIKey later does
    /// not change the key this manager uses.
    /// </summary>
    private static readonly IMailChimpManager Manager = new MailChimpManager(APIKey);

    /// <summary>
    /// Returns false when no list's id equals listID, compared case-insensitively. Name merge
    /// fields are sent only when both names are non-null. AddOrUpdateAsync updates an existing
    /// member rather than duplicating it.
    /// </summary>
    public static async Task<bool> AddSubscriberToCampaignList(string emailAddress, string fname, string lname)
    {
        var lists = await Manager.Lists.GetAllAsync().ConfigureAwait(false);

        var list = lists
            .FirstOrDefault(l => l.Id.Equals(listID, StringComparison.CurrentCultureIgnoreCase));
        if (list != null)
        {
            var member = new Member { EmailAddress = emailAddress, StatusIfNew = Status.Subscribed, EmailType = "html" };

            if (fname != null && lname != null)
            {
                var subscriberName = new Dictionary<string, object>
                    { { "FNAME", fname }, { "LNAME", lname } };
                member.MergeFields = subscriberName;
            }

            var campaignListKey = list.Id;
            var Alist = Manager.Members.GetAllAsync(campaignListKey);
            var mem = await Manager.Members.AddOrUpdateAsync(campaignListKey, member);
            Console.WriteLine("Subscribed");
        }

        return list != null;
    }

    public static async Task<bool> MailSubmit(string emailId, string fName, string lName)
    {
        var subscribeRequest = new SubscribeClass
        {
            email_address = emailId,
            status = "subscribed"
        };
        subscribeRequest.merge_fields = new MergeFieldClass();
        subscribeRequest.merge_fields.FNAME = fName;
        subscribeRequest.merge_fields.LNAME = lName;

        var dataCenter = "us5"; //dataCenter parameter gets the data center to use from the api key (e.g. us5)
        var apiKey = "<MAILCHIMP_SUBMIT_API_KEY>"; //apiKey parameter is the API key obtained from Mailchimp	
        var listID =
            "<MAILCHIMP_SUBMIT_LIST_ID>"; //The Mailchimp list ID can be obtained in the setting option that is in the mailing list
        // The member path segment is the hash of the lower-cased address, so the same address in
        // any letter case maps to one member.
        var emailMD5Hash = CreateMD5(subscribeRequest.email_address.ToLower());

        using (var client = new HttpClient())
        {
            var uri = "https://" + dataCenter + ".api.mailchimp.com/";
            var endpoint = "3.0/lists/" + listID + "/members/" + emailMD5Hash;

            client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Basic", apiKey);

            client.DefaultRequestHeaders
                .Accept
                .Add(new MediaTypeWithQualityHeaderValue(
                    "application/json"));

            client.BaseAddress = new Uri(uri);

            return false;
        }
    }

    /// <summary>
    /// Returns the hash as uppercase hex, two characters per byte, which gives 32 characters for
    /// MD5's 16 bytes.
    /// </summary>
    public static string CreateMD5(string input)
    {
        //Use input string to calculate MD5 hash
        using (var md5 = MD5.Create())
        {
            var inputBytes = Encoding.UTF8.GetBytes(input);
            var hashBytes = md5.ComputeHash(inputBytes);

            var sb = new StringBuilder();
            for (var i = 0; i < hashBytes.Length; i++) sb.Append(hashBytes[i].ToString("X2"));
            return sb.ToString();
        }
    }
}


public class SubscribeClass
{
    public string email_address { get; set; }
    public string status { get; set; }
    public MergeFieldClass merge_fields { get; set; }
}

public class MergeFieldClass
{
    public string FNAME { get; set; }
    public string LNAME { get; set; }
}
