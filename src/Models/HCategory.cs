namespace RentaVik.Models;

/// <summary>
/// A category heading and its terms.
/// </summary>
public class HCategory
{
    public string Name { get; set; }
    public List<TCategory> Terms { get; set; } = new();
}

public class TCategory
{
    public string TermName { get; set; }
    public int TermID { get; set; }
}
