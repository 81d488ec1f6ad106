/*
 * Shows a list of EmailAddress items fetched through SyncJob and lets the user add, delete, mail
 * and expand them. Model is the page's BindingContext, and LoadData is the one place that refills
 * Model.Domains and clears IsLoading. LoadData runs when the page appears, on pull-to-refresh and
 * whenever the add popup closes. Delete, send and expand act on the row whose control raised the
 * event, taken from that control's BindingContext.
 */
using Acr.UserDialogs;
using BrareMex.NetStd.Lockers.MobileApp.Extensions;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.DataModels;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DomainPage : ContentPage
    {
        /// <summary>
        /// Model is created once per page and bound in the constructor, so assigning a new Model
        /// later would not rebind the view.
        /// </summary>
        public DomainListViewModel Model { get; set; } = new DomainListViewModel();
        public DomainPage(bool addPopupOnAppearing = false)
        {
            InitializeComponent();
            
            NavigationPage.SetBackButtonTitle(this, TranslationFactory.Translate("back"));

            BindingContext = Model;

            // AddDomainPopup is async void, so the constructor starts the popup push without
            // waiting for it to finish.
            if (addPopupOnAppearing)
            {
                AddDomainPopup();
            }
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The viewed flag is stored before loading, so it is saved even if LoadData throws.
            await SecureStorageFactory.Set(Constants.SecureStorageDomainViewedKey, true);
            await LoadData();            
        }
        private async Task LoadData()
        {            
            // A new collection is built on every load, so local removals are replaced by the
            // fetched list. IsLoading is cleared only after the fetch returns; if the fetch
            // throws, IsLoading keeps its previous value.
            Model.Domains = new System.Collections.ObjectModel.ObservableCollection<EmailAddress>(await new SyncJob().Get<EmailAddress>("EmailAddress", "Find"));
            Model.IsLoading = false;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async void DeleteButton_Clicked(object sender, EventArgs e)
        {
            var frame = sender as Frame;
            // Only a Frame sender carries the row item; any other sender type ends the handler.
            if (frame == null)
            {
                return;
            }

            EmailAddress itemSelected = frame.BindingContext as EmailAddress;
            var confirm = await UserDialogs.Instance.ConfirmAsync(TranslationFactory.Translate("emailaddress_remove_content"), TranslationFactory.Translate("emailaddress_remove_title"), okText: TranslationFactory.Translate("yes"), cancelText: TranslationFactory.Translate("no"));

            if (confirm)
            {
                // The item is removed from the list only after the delete reports success; on
                // failure a toast is shown and the list is unchanged.
                var result = await new SyncJob().Delete<EmailAddress>("EmailAddress", "Remove", new[] { itemSelected.Id });

                if (!result)
                {
                    ToastFactory.ToastError(TranslationFactory.Translate("error_occurred"));
                    return;
                }

                Model.Domains.Remove(itemSelected);
            }
        }

        private async void RefreshView_Refreshing(object sender, EventArgs e)
        {
            await LoadData();
        }

        private void Selectdomain_Tapped(object sender, EventArgs e)
        {
        }

        private void AddDomain_Clicked(object sender, EventArgs e)
        {
            AddDomainPopup();
        }

        private async void AddDomainPopup()
        {
            var popupPage = new Popup.AddDomain();
            // The handler is attached before the push, so closing the popup always triggers a
            // reload that shows any added item.
            popupPage.Closed += async (s, e) =>
            {
                await LoadData();
            };
            await PopupNavigation.Instance.PushAsync(popupPage, true);
        }

        private async void SendEmail_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            if (button == null)
            {
                return;
            }

            EmailAddress itemSelected = button.BindingContext as EmailAddress;

            // The whole row item is posted, and the result chooses between the error and success
            // alerts.
            var sent = await new SyncJob().Post("EmailAddress", "SendMail", itemSelected);
            if (!sent)
            {
                await DisplayAlert(TranslationFactory.Translate("adddomain_error_title"), TranslationFactory.Translate("adddomain_error_message"), TranslationFactory.Translate("ok"));
                return;
            }

            await DisplayAlert(TranslationFactory.Translate("adddomain_success_title"), TranslationFactory.Translate("adddomain_success_message"), TranslationFactory.Translate("ok"));
        }

        private void SubContentButton_Clicked(object sender, EventArgs e)
        {
            var button = sender as View;
            if (button == null)
            {
                return;
            }

            var itemSelected = button.BindingContext as EmailAddress;
            // Toggling the flag changes the row's height, so the enclosing ViewCell found by
            // GetParent is asked to re-measure.
            itemSelected.SubContentVisible = !itemSelected.SubContentVisible;
            (button.GetParent(typeof(ViewCell)) as ViewCell).ForceUpdateSize();
        }
    }
}
