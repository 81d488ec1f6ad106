/*
 * Holds the bindable fields of the account editing form, each turned by the toolkit into a
 * notifying property such as Name or PhoneNumber.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels.Account;

public partial class EditAccountViewModel : AbstractViewModel
{
    /// <summary>
    /// None of these fields carries Reset or FormPostHttpProperty, so the base reflection passes
    /// skip them.
    /// </summary>
    [ObservableProperty] private string name;
    [ObservableProperty] private string firstname;
    [ObservableProperty] private string email;
    [ObservableProperty] private string phoneNumber;
    [ObservableProperty] private string password;
    [ObservableProperty] private string confirmPassword;
    [ObservableProperty] private string profileIcon;
    [ObservableProperty] private bool isAdmin;
    [ObservableProperty] private string hubUrl;
}
