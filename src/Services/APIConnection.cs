/*
 * Reads environment-specific service settings once from the app's configuration and uses them to
 * make authenticated HTTP GET requests that return the response body as text. A static constructor
 * picks the configuration section named by the Environment key and copies its URLs and credentials
 * into static fields. GetData then builds the request address from those fields and sends Basic
 * credentials with each call. Failures come back as an empty string rather than an exception.
 */
using System.Text;
using System.Net.Http.Headers;
using RentaVik.Logs;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace RentaVik.Services;

public class APIConnection
{
    #region variables
    private static string _environment;
    private static IConfiguration? _configuration;
    private static string _imageURL;
    private static string ConnectionURL;
    private static string FileURL;
    private static string UserName;
    private static string Password;
    #endregion variables

    #region constructor
    /// <summary>
    /// Runs once, before the first use of any static member, and needs IConfiguration to be
    /// registered in MauiProgram.Services by then. With Environment set to Dev, keys are read as
    /// Dev:ImageURL, Dev:ConnectionURL and so on; a missing key leaves its field empty.
    /// </summary>
    static APIConnection()
    {
        _environment = string.Empty;
        _imageURL = string.Empty;
        ConnectionURL = string.Empty;
        FileURL = string.Empty;
        UserName = string.Empty;
        Password = string.Empty;

        _configuration = MauiProgram.Services.GetService<IConfiguration>();
        _environment = _configuration!["Environment"] ?? string.Empty;  

        ImageURL = _configuration[_environment + ":ImageURL"] ?? string.Empty;
        ConnectionURL = _configuration[_environment + ":ConnectionURL"] ?? string.Empty;
        FileURL = _configuration[_environment + ":FileURL"] ?? string.Empty;
        UserName = _configuration[_environment + ":UserName"] ?? string.Empty;
        Password = _configuration[_environment + ":Password"] ?? string.Empty;
    }
    #endregion constructor

    #region properities
    public static string ImageURL { get { return _imageURL; } set { _imageURL = value; } }  
    /// <summary>
    /// Setting this later changes only the reported name; the URLs and credentials read in the
    /// static constructor are not reloaded.
    /// </summary>
    public static string Environment { get { return _environment; } set { _environment = value; } }
    #endregion properities


    #region public methods
    /// <summary>
    /// Returns an empty string when the connection check fails, when the status code is not a
    /// success, or when anything throws (the exception is logged), so callers cannot tell these
    /// cases from an empty body.
    /// </summary>
    public static async Task<string> GetData(string APIContract, bool isFile = false)
    {
        string responseText = string.Empty;

        try
        {
            //check for internet connection
            if (await CheckConnection().ConfigureAwait(false))
            {
                // A new client is created and disposed for each call, so the authorization header
                // set below applies only to this request.
                using (HttpClient client = new HttpClient())
                {
                    // The conditional takes the whole concatenation as its false branch: a file
                    // request uses FileURL alone and ignores APIContract, otherwise the contract
                    // is appended to ConnectionURL, e.g. the base URL followed by "brands".
                    var requestUri = isFile ? FileURL : ConnectionURL + APIContract;
                    //basic authentication based on username and password
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(Encoding.Default.GetBytes(UserName + ":" + Password)));
                    HttpResponseMessage response = await client.GetAsync(requestUri).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }
            }

            return responseText;
        }
        catch (Exception ex)
        {
            Logging.LogException(ex, "APIConnection", "GetData");
            return string.Empty;
        }
    }

    public static async Task<bool> CheckConnection()
    {
        return true;
    }

    #endregion public methods
}
