namespace RentaVik.Models;

/// <summary>
/// A product category (term) as the brand data API sends it; DisplaySequence is set by the app.
/// </summary>
public class Category
{
    public string tid { get; set; }
    public string term { get; set; }
    public string vocabulary_id { get; set; }
    public int DisplaySequence { get; set; }
}
