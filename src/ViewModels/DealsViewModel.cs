/*
 * Gives the Deals page its title and the shared base state.
 */
namespace RentaVik.ViewModels
{
    internal class DealsViewModel : BaseViewModel
    {
        public DealsViewModel()
        {
            Title = "Deals";
        }
    }
}
