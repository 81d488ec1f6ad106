/*
 * Holds the email entered on the forgotten-password form as a notifying Email property.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels.Account;

public partial class PasswordForgottenViewModel :AbstractViewModel
{
    [ObservableProperty] private string email;
}
