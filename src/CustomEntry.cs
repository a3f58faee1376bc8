namespace RentaVik;

/// <summary>
/// The scan page's UPC entry.
/// </summary>
public class CustomEntry : Entry
{
}
