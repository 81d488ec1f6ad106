using CommunityToolkit.Mvvm.ComponentModel;

using BrareMex.NetStd.Lockers.MobileApp.Models.Enums;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.Core
{
    /// <summary>
    /// Message important
    /// </summary>
    public partial class ImportantMessage : AbstractDataModel
    {
        #region Attributs

        /// <summary>
        /// Message
        /// </summary>
        [ObservableProperty]
        private string message;

        /// <summary>
        /// Verrouillage de l'application
        /// </summary>
        [ObservableProperty]
        private bool lockApp;

        /// <summary>
        /// Texte du bouton
        /// </summary>
        [ObservableProperty]
        private string buttonText;

        #endregion
    }
}
