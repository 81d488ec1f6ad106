using BrareMex.NetStd.Lockers.MobileApp.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    /// <summary>
    /// The recipient taken from the phone book, when no account is chosen.
    /// </summary>
    public partial class UserChoiceViewModel : AbstractViewModel
    {
        [ObservableProperty]
        string phoneNumber;
    }
}
