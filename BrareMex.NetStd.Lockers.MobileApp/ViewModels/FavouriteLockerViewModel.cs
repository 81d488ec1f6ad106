/*
 * A view model that adds no state or behaviour beyond AbstractViewModel.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public class FavouriteLockerViewModel : AbstractViewModel
    {
        public FavouriteLockerViewModel()
        {
        }
    }
}
