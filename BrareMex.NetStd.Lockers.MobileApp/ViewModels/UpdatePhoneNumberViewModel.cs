/*
 * Holds phone code, number and verification content for a phone-number update as toolkit-generated
 * observable properties.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public partial class UpdatePhoneNumberViewModel : AbstractViewModel
    {
        /// <summary>
        /// The property: target puts the attribute on the generated PhoneCode property.
        /// </summary>
        [ObservableProperty]
        [property: FormPostHttpProperty]
        string phoneCode;

        [ObservableProperty]
        [property: FormPostHttpProperty]
        string phoneNumber;

        [ObservableProperty]
        string phoneVerificationContent;
    }
}
