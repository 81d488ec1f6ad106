/*
 * A startup screen that, each time it appears, makes sure an API base URL is in secure storage and
 * then decides where the app goes next. It loads the current user and translations, then asks the
 * server for an important message, sending the installed app version. If translations are missing,
 * or a message locks the app, it makes a fresh LoadPage the navigation root after the alert, so
 * the whole sequence runs again. Otherwise it pushes the main tabbed page when the user has an id,
 * or the login page when not.
 */
using System.Threading.Tasks;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadPage
    {
        public LoadPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Any stored URL is kept; the default is written only when the stored value is null or
            // empty.
            if (string.IsNullOrEmpty(await SecureStorageFactory.Get(Constants.ApiUrlKey)))
            {
                await SecureStorageFactory.Set(Constants.ApiUrlKey, "https://api.lockers.example/Api/");
            }

            await Device.InvokeOnMainThreadAsync(GoToNextPage);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async void GoToNextPage()
        {
            var account = await UserFactory.GetCurrentUser(false);

            await TranslationFactory.LoadTranslations(true);
            if (!TranslationFactory.DatasExist)
            {
                await Task.Delay(1000);
                await DisplayAlert("Connexion impossible", "Nous sommes dans l'incapacité de créer une communication entre votre appareil et nos serveurs.", "Réessayez");
                Xamarin.Forms.Application.Current.MainPage = App.MainNavigation = new NavigationPage(new LoadPage());
                return;
            }

            var job = new SyncJob();
            // A null response or empty message skips the alert and goes straight to the user
            // check.
            var importantMessage = await job.Post<ImportantMessage>("ImportantMessage", "Get", datas: new { Version = $"{VersionTracking.CurrentVersion}" });
            if (!string.IsNullOrEmpty(importantMessage?.Message))
            {
                await DisplayAlert("Important", importantMessage.Message, importantMessage.ButtonText);
                if (importantMessage.LockApp)
                {
                    Xamarin.Forms.Application.Current.MainPage = App.MainNavigation = new NavigationPage(new LoadPage());
                    return;
                }
            }

            // A null account or an empty id both lead to the login page.
            if (!string.IsNullOrEmpty(account?.Id))
            {
                await Navigation.PushAsync(new MainTabbedPage(), false);
                return;
            }

            await Navigation.PushAsync(new LoginPage(), false);
        }
    }
}
