/*
 * Shows a popup that verifies a phone number by a code sent to it, submitting the code either from
 * a button or automatically from the entry. Both paths send the bound view model to RegisterJob
 * and close the popup only when the result reports an OK status.
 */
using System;
using System.Linq;
using Adviser.NetStd.Library.Enum;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Humanizer;
using Humanizer.Localisation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class UpdatePhoneNumberPopup : AbstractPopup
    {
        #region ctor

        public UpdatePhoneNumberViewModel Model = new UpdatePhoneNumberViewModel();

        public UpdatePhoneNumberPopup(string phoneNumber)
        {
            InitializeComponent();
            
            BindingContext = Model;
            Model.PhoneNumber = phoneNumber;
            // Needs PhoneNumber already set, since the number is formatted into the translated
            // text.
            Model.PhoneVerificationContent = string.Format(TranslationFactory.Translate("phoneverification_content"), Model.PhoneNumber);
        }
        #endregion

        #region Button

        private void PhoneCode_Clicked(object sender, EventArgs e)
        {
            PhoneCode_Verification();
        }

        private void PhoneCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Submits automatically once eight characters are typed, and again on each later
            // change while the length stays at eight or more.
            if (Model.PhoneCode.Length >= 8)
            {
                PhoneCode_Verification();
            }
        }

        private async void PhoneCode_Verification()
        {
            // A null result or any status other than OK falls through to the error toast.
            if ((await new RegisterJob().PhoneCode(Model)) is { SystemStatus: SystemStatus.OK })
            {
                Close();
                return;
            }
            ToastFactory.ToastError("Le code saisi n'est pas correct ou a expiré.");
        }

        #endregion

    }
}
