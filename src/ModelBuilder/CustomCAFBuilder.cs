using Microsoft.Maui.Graphics.Platform;
using RentaVik.Models;

namespace RentaVik.ModelBuilder;

public class CustomCAFBuilder
{
    /// <summary>
    /// The report of an unmatched scanned code; with no picture the report carries the code alone.
    /// </summary>
    public CustomCAFModel BuildCustomCAF(PlatformImage image, string upc)
    {
        return new CustomCAFModel { upc = upc, image = image?.Bytes };
    }
}
