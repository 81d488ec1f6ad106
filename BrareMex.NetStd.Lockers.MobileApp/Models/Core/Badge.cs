using System;

using CommunityToolkit.Mvvm.ComponentModel;

using BrareMex.NetStd.Lockers.MobileApp.Models.Enums;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.Core
{
    /// <summary>
    /// Badge d'un compte
    /// </summary>
    public partial class Badge : AbstractDataModel
    {
        #region Attributs

        /// <summary>
        /// Identifiant du badge
        /// </summary>
        [ObservableProperty]
        private string identifiant;

        /// <summary>
        /// Nom du badge
        /// </summary>
        [ObservableProperty]
        private string name;

        /// <summary>
        /// Identifiant du compte associe
        /// </summary>
        [ObservableProperty]
        private string accountId;

        /// <summary>
        /// Date d'expiration
        /// </summary>
        [ObservableProperty]
        private DateTime? expiration;

        /// <summary>
        /// Actif ou non
        /// </summary>
        [ObservableProperty]
        private bool enabled;

        /// <summary>
        /// Type de badge
        /// </summary>
        [ObservableProperty]
        BadgeTypes type;

        /// <summary>
        /// Alignement des textes dans la liste
        /// </summary>
        public Xamarin.Forms.TextAlignment TextAlignment => Xamarin.Forms.TextAlignment.Start;

        #endregion
    }
}
