/*
 * A popup binds a fresh view model to its form and, when the button is clicked, posts that model
 * through a sync job as an "EmailAddress"/"Add" request, showing a translated alert for the
 * result.
 */
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.Popup
{
    public partial class AddDomain : AbstractPopup
    {
        public AddDomainViewModel model = new AddDomainViewModel(); 

        public AddDomain()
        {
            InitializeComponent();
            // The view model is also the instance that gets posted, so bound edits are what gets
            // sent.
            this.BindingContext = model;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        async void DomainButton_Clicked(System.Object sender, System.EventArgs e)
        {
            if (!await new SyncJob().Post("EmailAddress", "Add", model))
            {
                await DisplayAlert(TranslationFactory.Translate("adddomain_error_title"),
                    TranslationFactory.Translate("adddomain_error_message"),
                    TranslationFactory.Translate("ok"));

                // Returning here leaves the popup open so the user can retry.
                return;
            }

            await DisplayAlert(TranslationFactory.Translate("adddomain_success_title"),
                TranslationFactory.Translate("adddomain_success_message"),
                TranslationFactory.Translate("ok"));

            // The popup closes only after the success alert is dismissed.
            Close();
        }
    }
}
