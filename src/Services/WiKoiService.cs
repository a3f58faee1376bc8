/*
 * Posts an unmatched-code report as UTF-8 JSON and returns whether WiKoi answered with a success
 * status. Any exception along the way is logged and turned into false.
 */
using System.Text;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using RentaVik.Logs;
using RentaVik.Models;

namespace RentaVik.Services;

/// <summary>
/// Reports a scanned code that matched no brand to WiKoi, at the WiKoiURL of the settings'
/// environment section.
/// </summary>
public class WiKoiService
{
    public async Task<bool> PostToWiKoi(CustomCAFModel report)
    {
        try
        {
            var configuration = MauiProgram.Services.GetService<IConfiguration>();
            // With no WiKoiURL for the environment, the URL is empty, so PostAsync throws and the
            // catch returns false.
            var url = configuration![APIConnection.Environment + ":WiKoiURL"] ?? string.Empty;
            using var client = new HttpClient();
            var content = new StringContent(JsonConvert.SerializeObject(report), Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, content).ConfigureAwait(false);
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex)
        {
            await Logging.LogException(ex, "WiKoiService", "PostToWiKoi");
            return false;
        }
    }
}
