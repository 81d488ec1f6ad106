/*
 * Lets the user choose whom to share a locker with and submits the share. Every handler reads and
 * writes the ShareDetailsViewModel passed to the constructor, which is also the binding context.
 * Tapping a row selects an account, the search bar filters the visible list, and the add button
 * opens a popup for a phone number. Both share buttons build a LockerOwnership from the model,
 * check it has a target, post it to Share/Add, and pop the page on success; the network variant
 * also opens the system share sheet with the returned link.
 */
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.Models.DataModels;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using BrareMex.NetStd.Lockers.MobileApp.Views.Popup;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.SharePages
{
    public partial class UserChoice : ContentView
    {
        public ShareDetailsViewModel Model;
        public UserChoice(ShareDetailsViewModel model)
        {
            InitializeComponent();
            Model = model;
            BindingContext = Model;
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The tapped view's BindingContext is the account row it was templated for; a sender
            // with any other context sets AccountSelected to null.
            Model.AccountSelected = (sender as View).BindingContext as AccountApiaryLink;
        }

        private async void AddAccount_Tapped(object sender, EventArgs e)
        {
            var popup = new SharePhoneNumberPopup(Model);
            await PopupNavigation.Instance.PushAsync(popup);
        }

        private void SearchBar_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            var result = new List<AccountApiaryLink>();

            // Empty text restores the full list; otherwise the match is a case-insensitive
            // substring test on the full name.
            if (string.IsNullOrEmpty(e?.NewTextValue) || e.NewTextValue.Count() == 0)
            {
                result = Model.Accounts.ToList();
            }
            else
            {

                result = Model.Accounts
                    .Where(d => d.AccountFullname.ToLower().Contains(e.NewTextValue.ToLower()))
                    .ToList();
            }

            // Either way only the first Constants.MaxContactInShareList entries are shown; with a
            // limit of 20 and 50 matches, 20 appear.
            Model.AccountsVisible = new ObservableCollection<AccountApiaryLink>(result.Take(Constants.MaxContactInShareList).ToList());
        }

        private void ShareButton_Clicked(object sender, EventArgs e)
        {
            ShareValidation();
        }

        private void ShareNetworkButton_Clicked(object sender, EventArgs e)
        {
            ShareValidation(true);
        }

        private async void ShareValidation(bool network = false)
        {
            // Without a max date the share is given DateTime.MaxValue as its expiration.
            var share = new LockerOwnership
            {
                ToAccountId = Model.AccountSelected?.AccountId,
                Id = Model.LockerSelected?.Id,
                PhoneNumber = Model.UserChoice?.PhoneNumber,
                Comment = Model.ShareUsage.Comment,
                Expiration = (Model.ShareUsage.HasMaxDate) ? Model.ShareUsage.MaxDate : DateTime.MaxValue,
                NumberAttemptMax = Model.ShareUsage.OpeningNumber,
                Network = network
            };

            // A direct share needs an account id or, failing that, a phone number; a network share
            // may have neither.
            if (string.IsNullOrEmpty(share?.ToAccountId))
            {
                if (string.IsNullOrEmpty(share?.PhoneNumber)
                    && !network)
                {
                    ToastFactory.ToastError(TranslationFactory.Translate("share_account_unselected"));
                    return;
                }
            }

            // Only direct shares ask for confirmation; declining leaves the page open.
            if (!network && !await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(Model.Sentence, TranslationFactory.Translate("share_title"), TranslationFactory.Translate("yes"), TranslationFactory.Translate("no")))
            {
                return;
            }

            ShareResult result = await new SyncJob().Post<ShareResult>("Share", "Add", share);

            // A missing result or Success of false stops here, so the page stays open.
            if (result == default || !result.Success)
            {
                ToastFactory.ToastError(TranslationFactory.Translate("error_occurred"));
                return;
            }

            if (network)
            {
                await Share.RequestAsync(new ShareTextRequest
                {
                    Uri = result.Link,
                    Title = "Partage de casier"
                });
            }

            await Navigation.PopAsync();
        }
    }
}
