namespace RentaVik.Models;

/// <summary>
/// The report of a scanned code that matched no brand: the code and the camera's picture.
/// </summary>
public class CustomCAFModel
{
    public string upc { get; set; }
    public byte[] image { get; set; }
}
