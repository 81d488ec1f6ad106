using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.Core
{
    /// <summary>
    /// Account Model Class
    /// </summary>
    public partial class Account : AbstractDataModel
    {
        #region -  Constructor

        /// <summary>Initializes a new instance of the <see cref="Account" /> class.</summary>
        public Account()
        {
        }

        #endregion

        #region -  Observable properties  -

        /// <summary>
        /// Name
        /// </summary>
        [ObservableProperty]
        private string name;

        /// <summary>
        /// Firstname
        /// </summary>
        [ObservableProperty]
        private string firstname;

        /// <summary>
        /// SectorId
        /// </summary>
        [ObservableProperty]
        private string sectorId;

        /// <summary>
        /// Email
        /// </summary>
        [ObservableProperty]
        private string email;

        /// <summary>
        /// PhoneNumber
        /// </summary>
        [ObservableProperty]
        private string phoneNumber;

        /// <summary>
        /// Password
        /// </summary>
        [ObservableProperty]
        private string password;

        /// <summary>
        /// ConfirmPassword
        /// </summary>
        [ObservableProperty]
        private string confirmPassword;

        /// <summary>
        /// ProfileIcon
        /// </summary>
        [ObservableProperty]
        private string profileIcon;

        /// <summary>
        /// LanguageId
        /// </summary>
        [ObservableProperty]
        private string languageId;

        /// <summary>
        /// IsAdmin
        /// </summary>
        [ObservableProperty]
        private bool isAdmin;

        /// <summary>
        /// LoginKey
        /// </summary>
        [ObservableProperty]
        private string loginKey;

        #endregion

    }

}
