/*
 * Holds the add-domain form's state, a validation flag and an email, as change-notifying
 * properties that the toolkit generates from the fields.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using Humanizer;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public partial class AddDomainViewModel : AbstractViewModel
    {
        [ObservableProperty]
        private bool _formValidated;

        [ObservableProperty]
        private string _email;

        public AddDomainViewModel()
        {
        }
    }
}
