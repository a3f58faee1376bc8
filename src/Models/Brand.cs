using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RentaVik.Models;

/// <summary>
/// A brand as the brand data API sends it (nid ... canadian_company); the img_ fields and
/// ItemBackground are set by the app.
/// </summary>
public class Brand : INotifyPropertyChanged
{
    private System.Drawing.Color _itemBackground = System.Drawing.Color.Transparent;

    public event PropertyChangedEventHandler PropertyChanged;

    public string nid { get; set; }
    public string title { get; set; }
    public string upc_prefix { get; set; }
    public string category_ids { get; set; }
    public string field_logo_user { get; set; }
    public string field_parent_company_certified { get; set; }
    public string canadian_company { get; set; }

    public string img_LB { get; set; }
    public string img_Parent_Company { get; set; }
    public string img_Canadian_Company { get; set; }

    public System.Drawing.Color ItemBackground
    {
        get => _itemBackground;
        set { _itemBackground = value; OnPropertyChanged(); }
    }

    public void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
