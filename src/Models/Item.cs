namespace RentaVik.Models;

/// <summary>
/// One letter of the brand list's index.
/// </summary>
public class Item
{
    public string Text { get; set; }
    public Color TextColor { get; set; } = Colors.Black;
    public double TextSize { get; set; } = 14;
}
