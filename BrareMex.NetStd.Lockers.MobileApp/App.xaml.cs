/*
 * Sets up the Xamarin.Forms application: it forces French culture, follows the system theme, and
 * on start shows a loading page inside a navigation page that other code reaches through the
 * static MainNavigation. Incoming app links are stored in the static AppLink and announced through
 * AppLinkDetected, while AppLinkAssociated fires only when a caller invokes
 * AppLinkAssociatedInvoke. When the push notification plugin is available, OnStart clears
 * notifications, wires the plugin's events to the handlers here and resets the notification job.
 */
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.WebSocket;
using BrareMex.NetStd.Lockers.MobileApp.Views;
using Plugin.PushNotification;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp
{
    public partial class App: Application
    {
        public static MobileClient client = null;

        public static NavigationPage MainNavigation { get; set; }

        public static Uri AppLink { get; set; }

        public static event EventHandler AppLinkDetected;
        public static event EventHandler AppLinkAssociated;

        public App()
        {
            InitializeComponent();
            // Copies the device theme once at construction; the handler added in OnStart keeps it
            // in sync afterwards.
            Current.UserAppTheme = Current.RequestedTheme;
            // Both UI and formatting cultures are set to fr-FR on the current thread, so number,
            // date and resource lookups on it use French whatever the device locale.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("fr-FR");
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
        }

        public static void AppLinkAssociatedInvoke()
        {
            AppLinkAssociated?.Invoke(null, null);
        }

        protected override async void OnStart()
        {
            MainNavigation = new NavigationPage(new LoadPage());
            MainPage = MainNavigation;
            Application.Current.RequestedThemeChanged += (s, a) => { Current.UserAppTheme = a.RequestedTheme; };
            // On the very first launch, or the first launch of build 1.2.12, the domain-viewed
            // flag is stored as false.
            if (VersionTracking.IsFirstLaunchForBuild("1.2.12") || VersionTracking.IsFirstLaunchEver)
            {
                await SecureStorageFactory.Set(Constants.SecureStorageDomainViewedKey, false);
            }
            // Without a plugin instance the method ends here, so no notification handler is
            // subscribed and the job reset below does not run.
            if (CrossPushNotification.Current == null) return;
            CrossPushNotification.Current.ClearAllNotifications();
            CrossPushNotification.Current.OnTokenRefresh += Current_OnTokenRefresh;
            CrossPushNotification.Current.OnNotificationAction += Current_OnNotificationAction;
            CrossPushNotification.Current.OnNotificationOpened += Current_OnNotificationOpened;
            CrossPushNotification.Current.OnNotificationReceived += Current_OnNotificationReceived;
            CrossPushNotification.Current.OnNotificationError += Current_OnNotificationError;
            CrossPushNotification.Current.OnNotificationDeleted += Current_OnNotificationDeleted;
            // The same Reset(0) call runs again each time a notification is opened.
            await new NotificationJob().Reset(0);
        }

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            // The link is stored before the event is raised so that subscribers can read it from
            // AppLink.
            AppLink = uri;
            AppLinkDetected?.Invoke(this, null);
            base.OnAppLinkRequestReceived(uri);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }


        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Unlike the override above, this stores the link without raising AppLinkDetected.
        /// </summary>
        public void OnAppLinkReceived(Uri uri)
        {
            AppLink = uri;
            base.OnAppLinkRequestReceived(uri);
        }

        private void Current_OnNotificationDeleted(object source, PushNotificationDataEventArgs e)
        {
        }

        private void Current_OnNotificationError(object source, PushNotificationErrorEventArgs e)
        {
            // Only permission-denied errors produce a toast; other error types are ignored.
            if (e.Type == Plugin.PushNotification.PushNotificationErrorType.PermissionDenied)
            {
                ToastFactory.ToastPushNotification(TranslationFactory.Translate("notification_erroraccessdenied"));
            }
        }

        private void Current_OnNotificationReceived(object source, PushNotificationDataEventArgs e)
        {
            Vibration.Vibrate(100);
            // The body key used in iOS payloads is tried first, then a plain body key; if neither
            // exists no toast is shown, but the data is still printed.
            if (e.Data.ContainsKey("aps.alert.body"))
            {
                ToastFactory.ToastPushNotification(e.Data["aps.alert.body"].ToString());
            }
            else if (e.Data.ContainsKey("body"))
            {
                ToastFactory.ToastPushNotification(e.Data["body"].ToString());
            }
            PrintPushNotificationResponse(null, e.Data);
        }

        private async void Current_OnNotificationOpened(object source, PushNotificationResponseEventArgs e)
        {
            PrintPushNotificationResponse(e, e.Data);
            await new NotificationJob().Reset(0);
        }

        private async void Current_OnTokenRefresh(object source, PushNotificationTokenEventArgs e)
        {
            // The stored token is written and sent through UpdateToken only when it differs, so a
            // refresh that repeats the same token does nothing.
            if(await SecureStorageFactory.Get(Constants.PushNotificationTokenKey) != e.Token)
            {
                await SecureStorageFactory.Set(Constants.PushNotificationTokenKey, e.Token);
                await new NotificationJob().UpdateToken();
            }
        }

        private void Current_OnNotificationAction(object source, PushNotificationResponseEventArgs e)
        {
            PrintPushNotificationResponse(e, e.Data);
        }

        private void PrintPushNotificationResponse(PushNotificationResponseEventArgs e, IDictionary<string, object> datas)
        {
            // The received handler passes null here because it has no response details, so only
            // the key/value pairs are written then.
            if (e != null) Console.WriteLine(string.Format("{0} / {1} / {2}", e.Identifier, e.Result, e.Type));
            foreach (KeyValuePair<string, object> obj in datas)
            {
                Console.WriteLine(string.Format("{0} : {1}", obj.Key, obj.Value));
            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
