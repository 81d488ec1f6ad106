/*
 * Holds the login key and app version used when logging out, both marked FormPostHttpProperty.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using Xamarin.Essentials;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public partial class LogoutPageViewModel : AbstractViewModel
    {
        /// <summary>
        /// The property: target puts the attribute on the generated LoginKey property rather than
        /// on the field.
        /// </summary>
        [property: FormPostHttpProperty]
        [ObservableProperty]
        private string loginKey;

        [FormPostHttpProperty]
        public string Version => VersionTracking.CurrentVersion;

        public LogoutPageViewModel()
        {
        }
    }
}
