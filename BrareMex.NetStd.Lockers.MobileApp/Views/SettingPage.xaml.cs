/*
 * Settings screen where the user turns push notifications on or off per type, opens a contact page
 * and deletes the account. On each appearance it fetches the per-type toggles from the server and
 * reads the device's notification permission. That permission then enables or disables the
 * matching switch cells. Changing a per-type switch posts its new value to the server, while the
 * master switch registers or unregisters push notifications and updates the stored token.
 */
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.DataModels;
using BrareMex.NetStd.Lockers.MobileApp.Services;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels.Setting;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingPage : ContentPage
    {
        /// <summary>
        /// BindingContext is set to this instance only in the constructor, so assigning a new Model
        /// later would leave the bindings on the old object.
        /// </summary>
        public SettingViewModel Model { get; set; } = new();

        public SettingPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, TranslationFactory.Translate("back"));
            BindingContext = Model;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            var syncJob = new SyncJob();
            var accountNotificationLinks = await syncJob.Get<AccountNotificationLink>("Account", "GetPushNotification");
            Model.AccountNotificationLinks = new(accountNotificationLinks);
            Model.NotificationAutorization = DependencyService.Get<IDeviceService>().GetApplicationNotificationSettings();
            // The master switch starts out mirroring the device permission, so it shows off
            // whenever the device denies notifications.
            Model.NotificationEnabled = Model.NotificationAutorization;

            ManageSwitch(Model.NotificationAutorization);
        }

        /// <summary>
        /// Cells are looked up by the name "Switch_" plus the link's NotificationType, and links
        /// with no matching cell are skipped. A cell shows on only when isEnabled and the server's
        /// Toggle are both true, so passing false greys out and turns off every cell found.
        /// </summary>
        private void ManageSwitch(bool isEnabled = true)
        {
            foreach (var accountNotificationLink in Model.AccountNotificationLinks)
            {
                var switchCell = (SwitchCell)FindByName("Switch_" + accountNotificationLink.NotificationType);
                if (switchCell is not null)
                {
                    switchCell.IsEnabled = isEnabled;
                    switchCell.On = isEnabled && accountNotificationLink.Toggle;
                }
            }
        }

        private async void SwitchCell_OnChanged(object sender, ToggledEventArgs e)
        {
            // The switch's BindingContext text must match a NotificationTypes name, otherwise
            // Enum.Parse throws.
            var notificationType = Enum.Parse<Models.Enums.NotificationTypes>((sender as SwitchCell)!.BindingContext.ToString()!);
            var syncJob = new SyncJob();
            _ = await syncJob.Post("Account", "EditPushNotification", new
            {
                NotificationType = notificationType,
                Toggle = e.Value
            });
        }

        private async void ContactUs_Clicked(object sender, EventArgs e)
        {
            await Browser.OpenAsync(new Uri("https://api.lockers.example/ContactUs/Index"), BrowserLaunchMode.SystemPreferred);
        }

        private async void NotificationEnabled_OnChanged(object sender, ToggledEventArgs e)
        {
            _ = Plugin.PushNotification.CrossPushNotification.Current.GetUserNotificationCategories();
            var notificationJob = new NotificationJob();

            // This reads the bound property rather than e.Value.
            if (Model.NotificationEnabled)
            {
                Plugin.PushNotification.CrossPushNotification.Current.RegisterForPushNotifications();
                await notificationJob.UpdateToken();
                // The switches are restored from the device permission read at the last
                // OnAppearing. The disable branch leaves them unchanged.
                ManageSwitch(Model.NotificationAutorization);
            }
            else
            {
                Plugin.PushNotification.CrossPushNotification.Current.UnregisterForPushNotifications();
                await notificationJob.RemoveToken();
            }
        }

        private async void DeleteAccount_Clicked(object sender, EventArgs e)
        {
            var isOk = await DisplayAlert(TranslationFactory.Translate("deleteaccount_title"), TranslationFactory.Translate("deleteaccount_content"), TranslationFactory.Translate("deleteaccount_valid"), TranslationFactory.Translate("deleteaccount_cancel"));
            if (isOk)
            {
                var syncJob = new SyncJob();
                // isOk now holds the server's answer instead of the dialog result.
                isOk = await syncJob.Post("Account", "Remove");
            }
            else
                return;

            // Logout happens only after the user confirmed and the server accepted the removal;
            // the error alert only after the server refused it.
            if (isOk)
            {
                var loginJob = new LoginJob();
                await loginJob.Logout();
            }
            else
                await DisplayAlert(TranslationFactory.Translate("error"), TranslationFactory.Translate("error_occurred"), TranslationFactory.Translate("ok"));
        }
    }
}
