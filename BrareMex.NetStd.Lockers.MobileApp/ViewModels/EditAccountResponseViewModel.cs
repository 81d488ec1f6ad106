/*
 * Holds an account edit response's phone number and system status as bindable properties.
 */
using Adviser.NetStd.Library.Enum;
using BrareMex.NetStd.Lockers.MobileApp.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public partial class EditAccountResponseViewModel : AbstractViewModel
    {
        #region Properties
        /// <summary>
        /// The toolkit generates PhoneNumber from this field, with change notification.
        /// </summary>
        [ObservableProperty]
        string phoneNumber;

        [ObservableProperty]
        SystemStatus systemStatus;
        #endregion

    }
}
