/*
 * Holds the menu's items and an ActivityPageViewModel, each exposed through a toolkit-generated
 * property.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public partial class MenuViewModel : AbstractViewModel
    {
        /// <summary>
        /// Starts as an empty collection rather than null. The collection reports adds and removes,
        /// and the property reports replacement.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<MenuItemViewModel> items = new ObservableCollection<MenuItemViewModel>();

        [ObservableProperty]
        private ActivityPageViewModel activityPageViewModel;

        public MenuViewModel()
        {
        }
    }
}
