/*
 * Builds the main tabbed screen: it registers for push notifications, starts a background login
 * refresh, then adds three tabs, each holding its page in its own navigation stack.
 */
namespace BrareMex.NetStd.Lockers.MobileApp.Views {
    using System;
    using BrareMex.NetStd.Lockers.MobileApp.Factories;
    using BrareMex.NetStd.Lockers.MobileApp.Jobs;
    using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class MainTabbedPage : TabbedPage {
        public MainTabbedPage() {
            this.InitializeComponent();
            Plugin.PushNotification.CrossPushNotification.Current.RegisterForPushNotifications();
            // Not awaited, so the tabs load while the stored session is still being refreshed.
            this.UpdateConnection();
            this.LoadTabs();
        }

        private async void UpdateConnection() {
            LoginJob job = new LoginJob();
            LogoutPageViewModel viewmodel = new LogoutPageViewModel();
            // The login key is read from secure storage and handed to the login job through a view
            // model.
            viewmodel.LoginKey = await SecureStorageFactory.Get(Constants.SecureStorageLoginKey);
            await job.Update(viewmodel);

            NotificationJob notificationJob = new NotificationJob();
            // Runs only after the login update finishes, because each step is awaited in turn.
            await notificationJob.UpdateToken();
        }

        private void LoadTabs() {
            this.LoadTab(new ActivityPage(), TranslationFactory.Translate("tabbedpage_activity"), "activity.png", "Activity");
            this.LoadTab(new ApiaryPage(), TranslationFactory.Translate("tabbedpage_apiary"), "hive.png", "Apiary");
            this.LoadTab(new SharePage(), TranslationFactory.Translate("tabbedpage_share"), "share.png", "Share");
        }

        private void LoadTab(Page page, string title, string iconImageSource, string route) {
            // Icons are taken from the BarIcons folder, so "hive.png" becomes "BarIcons/hive.png".
            var navigationPage = new NavigationPage(page) {
                Title = title,
                IconImageSource = "BarIcons/" + iconImageSource
            };

            Children.Add(navigationPage);
        }
    }
}
