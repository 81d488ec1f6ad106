/*
 * Shows a password-reset popup bound to its own view model, posts the entered email when the
 * button is clicked, and alerts the user whether the request succeeded.
 */
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels.Account;
using System;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgottenPassword : AbstractPopup
    {
        public PasswordForgottenViewModel Model = new PasswordForgottenViewModel();
        public ForgottenPassword()
        {
            InitializeComponent();
            BindingContext = Model;
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Only the email is sent, wrapped in an anonymous object so the payload carries a
            // single Email property.
            var response = await new SyncJob().Post("Login", "ForgottenPassword", new { Model.Email });
            if (response)
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(TranslationFactory.Translate("passwordforgotten_emailsent"));
                // The sheet closes only on success; on failure it stays open so the user can
                // retry.
                await CloseSheet(bottomSheet);
            } else
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(TranslationFactory.Translate("error_occurred"));
            }
        }
    }
}
