/*
 * Holds, in one observable list, the locker ownerships that the share view lists.
 */
using System.Collections.ObjectModel;
using BrareMex.NetStd.Lockers.MobileApp.Models;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public partial class ShareViewModel : AbstractViewModel
    {
        [ObservableProperty]
        ObservableCollection<LockerOwnership> shares = new ObservableCollection<LockerOwnership>();
    }
}
