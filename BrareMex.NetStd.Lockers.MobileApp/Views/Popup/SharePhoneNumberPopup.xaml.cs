/*
 * Lets the user pick a phone number from the device contacts, or use their own number. On
 * appearing, it loads contacts that have a display name and at least one phone into the shared
 * view model. The full sorted list and the displayed collection are kept separately, and each
 * search rebuilds the displayed collection from the full list. Tapping a contact clears the
 * selected account and stores that contact's first phone number as the user's choice.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using System.Threading.Tasks;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SharePhoneNumberPopup : AbstractPopup
    {
        public ShareDetailsViewModel Model;

        public SharePhoneNumberPopup(ShareDetailsViewModel model)
        {
            this.InitializeComponent();

            Model = model;
            BindingContext = Model;
        }

        protected override async void OnAppearing()
        {
            // Set before the await so the loading state shows until LoadContacts finishes.
            Model.IsLoading = true;
            await LoadContacts();
        }

        private async Task LoadContacts()
        {
            try
            {
                var contacts = await Contacts.GetAllAsync();
                if (contacts == null) return;

                // This filter lets the search and tap handlers assume a non-empty name and at
                // least one phone.
                Model.AllContacts = contacts.Where(d =>
                    !string.IsNullOrEmpty(d.DisplayName) &&
                    d.Phones != null &&
                    d.Phones.Count() > 0).OrderBy(d => d.DisplayName).ToList();

                Model.Contacts = new ObservableCollection<Contact>(Model.AllContacts);
            }
            catch (Exception)
            {
                // For example the contacts permission refused: the list stays empty.
                ToastFactory.ToastError(TranslationFactory.Translate("error_occurred"));
            }

            Model.IsLoading = false;
        }

        private void UserPhoneNumberButton_Clicked(object sender, EventArgs e)
        {
            Close();
            Model.UpdateCarouselPosition(2);
        }

        private void SearchContact_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Matching lowercases both sides, so it ignores case, and empty text matches every
            // contact.
            Model.Contacts = new ObservableCollection<Contact>(Model.AllContacts.Where(d =>
                d.DisplayName.ToLower().Contains(e.NewTextValue.ToLower())).OrderBy(d => d.DisplayName));
        }

        private void Contact_Tapped(object sender, EventArgs e)
        {
            Model.AccountSelected = null;
            // The tapped view's binding context is the contact shown in that row.
            Model.UserChoice = new UserChoiceViewModel { PhoneNumber = ((sender as View).BindingContext as Contact)?.Phones.FirstOrDefault().PhoneNumber };
        }

    }
}
