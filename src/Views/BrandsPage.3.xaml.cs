using System.Collections.ObjectModel;
using RentaVik.Models;
using RentaVik.Services;
using RentaVik.ViewModels;
using RentaVik.Logs;

namespace RentaVik.Views
{
    public partial class BrandsPage : ContentPage
    {
        /// <summary>
        /// It takes the text from the item and places it within the appropriate alphabetical category
        /// </summary>
        /// <param name="item">The brand that we need to place within the correct letter</param>
        private async Task PrcessAlphabetList (Brand item)
        {
            ObservableCollection<Item> items = new ObservableCollection<Item>(); 
            try
            {
                //Check if the item is within the AlpList array, and if not defaults it to the symbol array
                // Its defaults it to symbol if by chance the first letter of the text is just a alphabetic symbol ie: > . { etc..
                // otherwise it takes the first letter of the text and places it into the appropriate alphabet header
                string highlightAlpHeader = BrandsService.AlpList.Contains( item?.title[0].ToString().ToUpper()) ? item?.title[0].ToString().ToUpperInvariant() : "#";


                // The rebuild runs only when the highlighted letter differs from the last one, so
                // scrolling within one letter's brands leaves the index untouched.
                // PreviousHilightIndex is updated only after BuildAlphabetList returns, so a
                // failed build is retried on the next brand.
                if (PreviousHilightIndex != highlightAlpHeader)
                {
                    // The flag is set before the rebuild and reset here only in the catch path; a
                    // successful pass leaves it set.
                    isAlpListProcessing = true;
                    //Get the items and convert to list
                    var list = ((AlpListView.ItemsSource) as ObservableCollection<Item>).ToList();
                    //select the text ie: title of the brand
                    List<string> itemstrings = list.Select(x => x.Text).ToList();
                    // The index is rebuilt from the texts currently in the list, with the new
                    // letter highlighted.
                    BuildAlphabetList(highlightAlpHeader, itemstrings);
                    PreviousHilightIndex = highlightAlpHeader;
                    
                }

            }
            catch (Exception exp)
            {

                // A null item or empty title throws here and lands in this catch, where the flag
                // is cleared and the error logged.
                isAlpListProcessing = false;
                Logging.LogException(exp,"BrandsPage" , "PrcessAlphabetList");
            }
        }
        

    }
}
