/*
 * Backs the sign-in page with its credentials, device details, app version and a theme-dependent
 * logo name. Every value meant for the request is marked FormPostHttpProperty.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public class LoginPageViewModel : AbstractViewModel
    {
        private string login;
        private string password;

        /// <summary>
        /// The sign-in form that LoginPage shows.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Recomputed on each read from the user-selected theme. Dark gives
        /// "braremex_bottom_dark.png". Light or Unspecified gives "braremex_bottom.png", even when
        /// the system itself is dark.
        /// </summary>
        public string LogoBottom => $"braremex_bottom{(Xamarin.Forms.Application.Current.UserAppTheme == OSAppTheme.Dark ? "_dark" : string.Empty)}.png";

        [FormPostHttpProperty]
        public string Login
        {
            get => login;

            set
            {
                login = value;
                // Raising the change here lets a two-way binding push code-side changes back to
                // the page.
                OnPropertyChanged(nameof(Login));
            }
        }


        [FormPostHttpProperty]
        public string Password
        {
            get => password;

            set
            {
                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// These read-only values are read from Xamarin.Essentials on every get, so they need no
        /// backing field or change notification.
        /// </summary>
        [FormPostHttpProperty]
        public string DeviceModel => DeviceInfo.Model;

        [FormPostHttpProperty]
        public string DeviceName => DeviceInfo.Name;

        [FormPostHttpProperty]
        public string DevicePlatform => DeviceInfo.Platform.ToString();

        [FormPostHttpProperty]
        public string DeviceType => DeviceInfo.DeviceType.ToString();

        [FormPostHttpProperty]
        public string OsVersion => DeviceInfo.VersionString;

        [FormPostHttpProperty]
        public string Version => VersionTracking.CurrentVersion;
    }
}
