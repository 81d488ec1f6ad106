/*
 * Backs a registration popup whose bound view model drives which form is shown. Submitting runs
 * RegisterJob; success swaps the registration form for the email form and clears the entries,
 * failure shows a translated alert.
 */
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels.Register;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.Popup;

public partial class Register : AbstractPopup
{
    public RegisterPageViewModel Model = new RegisterPageViewModel();

    public Register()
    {
        InitializeComponent();
        // The binding context is set before the form flag, so the flag change reaches the view.
        this.BindingContext = Model;
        this.Model.RegisterFormVisible = true;
    }

    private async void Register_Clicked(object sender, EventArgs e)
    {
        var result = await new RegisterJob().Register(Model);
        // A null result counts as failure and takes the alert branch.
        if (result?.SystemStatus == Adviser.NetStd.Library.Enum.SystemStatus.Successfull)
        {
            this.Model.RegisterFormVisible = false;
            this.Model.EmailFormVisible = true;     
            this.Model.ClearData();
        }
        else
        {
            await DisplayAlert(TranslationFactory.Translate("register_error_title"), TranslationFactory.Translate("register_error_message"), TranslationFactory.Translate("ok"));
        }
    }

    private async void Email_Clicked(object sender, EventArgs e)
    {
        // The email button only closes the sheet.
        await this.CloseSheet(bottomSheet);
    }

    private void IsPassword_Tapped(object sender, EventArgs e)
    {
        this.Model.IsPassword = !this.Model.IsPassword;
    }
}
