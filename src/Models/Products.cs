namespace RentaVik.Models;

/// <summary>
/// A product type in a category group: its name and the term id its brands carry.
/// </summary>
public class Products
{
    public string ProductName { get; set; }
    public string TermId { get; set; }
}
