/*
 * Holds the registration entries and the flags that choose which form section is visible;
 * ObservableProperty generates a change-notifying public property for each field, such as
 * Firstname.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels.Register
{
    public partial class RegisterPageViewModel :AbstractViewModel
    {
        /// <summary>
        /// The five fields tagged FormPostHttpProperty carry the values the user types in.
        /// </summary>
        [ObservableProperty]
        [FormPostHttpProperty]
        private string firstname;

        [ObservableProperty]
        [FormPostHttpProperty]
        private string name;

        [ObservableProperty]
        [FormPostHttpProperty]
        private string email;

        [ObservableProperty]
        [FormPostHttpProperty]
        private string phoneNumber;

        [ObservableProperty]
        [FormPostHttpProperty]
        private string password;

        /// <summary>
        /// These visibility flags lack the form-post tag.
        /// </summary>
        [ObservableProperty]
        private bool registerFormVisible;

        [ObservableProperty]
        private bool phoneCodeFormVisible;

        [ObservableProperty]
        private bool emailFormVisible;

        [ObservableProperty]
        private bool isPassword = true;

        /// <summary>
        /// Resets through the generated setters so bound views are notified, and returns IsPassword
        /// to its initial true.
        /// </summary>
        public void ClearData()
        {
            this.Name = null;
            this.Firstname = null;
            this.Email = null;
            this.Password = null;
            this.IsPassword = true;
        }
    }
}
