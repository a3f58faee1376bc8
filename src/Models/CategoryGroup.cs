using System.Collections.ObjectModel;
using System.ComponentModel;

namespace RentaVik.Models;

/// <summary>
/// A vocabulary on the product types page: its products, its name and its open/closed icon.
/// </summary>
public class CategoryGroup : ObservableCollection<Products>
{
    private string _groupIcon;

    public CategoryGroup(string categoryName, List<Products> items, string groupIcon) : base(items)
    {
        CategoryName = categoryName;
        _groupIcon = groupIcon;
    }

    public string CategoryName { get; }

    public string GroupIcon
    {
        get => _groupIcon;
        set
        {
            _groupIcon = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(GroupIcon)));
        }
    }
}
