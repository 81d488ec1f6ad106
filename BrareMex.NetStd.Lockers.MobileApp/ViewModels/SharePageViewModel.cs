/*
 * Holds the share page's navigation chips and the views of its carousel. Index i of SubPages is
 * the view for chip i of NavBar.
 */
using System.Collections.ObjectModel;
using BrareMex.NetStd.Lockers.MobileApp.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public partial class SharePageViewModel : AbstractViewModel
    {
        [ObservableProperty]
        ObservableCollection<NavBarItemViewModel> navBar = new ObservableCollection<NavBarItemViewModel>();

        /// <summary>
        /// The carousel's views, at the positions of their chips.
        /// </summary>
        [ObservableProperty]
        ObservableCollection<ContentView> subPages = new ObservableCollection<ContentView>();
    }
}
