/*
 * Runs the login screen. Entry bindings fill a LoginPageViewModel. The login button sends that
 * model through LoginJob, and on success it reloads the current user and pushes the main tabbed
 * page. Tap handlers open the forgotten-password and register popups, or a contact page in the
 * browser, and another tap stores a fixed API address in secure storage. Focus handlers scroll the
 * page so a focused field rises into view, then scroll back to the top when it loses focus.
 */
using System;
using System.Collections.Generic;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using BrareMex.NetStd.Lockers.MobileApp.Views.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
    public partial class LoginPage : ContentPage
    {
        public LoginPageViewModel Model = new LoginPageViewModel();
        
        public LoginPage()
        {
            InitializeComponent();
            // Bindings write the entered values into Model, which Login_Clicked later reads.
            BindingContext = Model;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        
        private async void ForgottenPassword_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new Popup.ForgottenPassword());
        }
        private async void Register_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new Register());
        }
        private async void ContactUs_Tapped(object sender, EventArgs e)
        {
            await Browser.OpenAsync("https://api.lockers.example/ContactUs/Index");
        }
        private async void Login_Clicked(object sender, EventArgs e)
        {
            // An empty login or password ends the tap with no message and no request.
            if (string.IsNullOrEmpty(Model?.Login) || string.IsNullOrEmpty(Model?.Password))
                return;
            
            var loginJob = new LoginJob();
            var response = await loginJob.Login(Model!);

            // A null response, or one without a login key, counts as a failed login and shows the
            // alert.
            if (string.IsNullOrEmpty(response?.LoginKey))
            {
                await DisplayAlert(TranslationFactory.Translate("login_error_title"), TranslationFactory.Translate("login_error_message"),
                    TranslationFactory.Translate("ok"));
                return;
            }

            // The current user is fetched only after a successful login and before the main page
            // is pushed.
            await UserFactory.GetCurrentUser(true);
            await Navigation.PushAsync(new MainTabbedPage());
        }
        
        #region lifecycle
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        #endregion

        private async void RideUpLogo(object sender, FocusEventArgs e)
        {
            await MainView.ScrollToAsync(0, GetY(sender as View), true);
        }

        private async void RideDownLogo(object sender, FocusEventArgs e)
        {
            await MainView.ScrollToAsync(0, 0, true);
        }
        
        private double GetY(View view)
        {
            var elementList = new List<Type>
            {
                typeof(StackLayout), typeof(Entry), typeof(ScrollView), typeof(Controls.DefaultEntry)
            };
            
            double y = 0;
            var nextElement = view;

            // Sums Y offsets up the parent chain while each element's exact type is in the list;
            // subclasses do not match. For example, an Entry at Y 40 inside a StackLayout at Y 200
            // whose parent is this page gives 40 + 200 = 240, since reaching the page ends the
            // walk.
            while (nextElement != null && elementList.Contains(nextElement.GetType()))
            {
                y += nextElement.Y;
                nextElement = nextElement.Parent.GetType() == GetType() ?
                    null : nextElement.Parent as View ?? nextElement;
            }

            return y;
        }

        private async void ChangeApiUrl_Tapped(object sender, EventArgs e)
        {
            await SecureStorageFactory.Set(Constants.ApiUrlKey, "https://api.lockers.example/Api/");
            // The toast tells the user to restart the application.
            ToastFactory.ToastSuccess("Veuillez redémarrer votre application");
        }
    }
}
