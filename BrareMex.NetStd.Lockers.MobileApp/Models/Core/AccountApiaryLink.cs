using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.Core
{
    /// <summary>
    /// AccountApiaryLink Model Class
    /// </summary>
    public partial class AccountApiaryLink : AbstractDataModel
    {
        #region -  Constructor

        /// <summary>Initializes a new instance of the <see cref="AccountApiaryLink" /> class.</summary>
        public AccountApiaryLink()
        {
        }

        #endregion

        #region -  Getters and setters  -  


        /// <summary>
        /// The full name of the account (first name and name).
        /// </summary>
        public string AccountFullname => AccountFirstname + " " + AccountName;

        #endregion

        #region -  Observable properties  -  

        /// <summary>
        /// AccountId
        /// </summary>
        [ObservableProperty]
        private string accountId;

        /// <summary>
        /// SectorId
        /// </summary>
        [ObservableProperty]
        private string sectorId;

        /// <summary>
        /// SectorName
        /// </summary>
        [ObservableProperty]
        private string sectorName;

        /// <summary>
        /// AccountName
        /// </summary>
        [ObservableProperty]
        private string accountName;

        /// <summary>
        /// AccountFirstname
        /// </summary>
        [ObservableProperty]
        private string accountFirstname;

        /// <summary>
        /// AccountProfileIcon
        /// </summary>
        [ObservableProperty]
        private string accountProfileIcon;

        #endregion

    }

}
