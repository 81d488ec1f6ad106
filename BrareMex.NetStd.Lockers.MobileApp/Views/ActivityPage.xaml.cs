/*
 * Shows a dashboard of rotating posts, activity notifications and favourite lockers, and requests
 * a locker code over a realtime client when a favourite is tapped. Each appearance starts the post
 * rotation timer, a once-a-second refresh loop and a popup-closed handler. The matching
 * disappearance stops the timer, cancels the loop and detaches the handler, so OnAppearing and
 * OnDisappearing must stay paired. LoadData fetches the three lists in turn through SyncJob and
 * replaces the view model collections. It runs on appearing and again whenever a popup closes.
 */
using BrareMex.NetStd.Lockers.MobileApp.Extensions;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.Models.Enums;
using BrareMex.NetStd.Lockers.MobileApp.Utilities;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using BrareMex.NetStd.Lockers.MobileApp.Views.Popup;
using BrareMex.NetStd.Lockers.MobileApp.WebSocket;
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityPage : AbstractContentPage
    {
        /// <summary>
        /// Binding context of the page; the same instance is handed to the Menu popup.
        /// </summary>
        public ActivityPageViewModel Model;

        /// <summary>
        /// Ends the refresh loop of the page's current appearance.
        /// </summary>
        private CancellationTokenSource refreshing;

        public ActivityPage()
        {
            InitializeComponent();

            Model = new ActivityPageViewModel();
            BindingContext = Model;

            // Wraps PostPosition around the posts: with 3 posts it goes 0, 1, 2, 0. With no posts,
            // Count - 1 is -1, so the position is reset to 0 on every tick.
            Model.PostTimer.Elapsed += (s, e) =>
            {
                if(Model.PostPosition >= Model.Posts.Count - 1)
                    Model.PostPosition = 0;
                else
                    Model.PostPosition++;
            };
        }

        /// <summary>
        /// Closing any popup over the shown page reloads posts, activities and favourites.
        /// </summary>
        private async void Popup_Popped(object sender, PopupNavigationEventArgs e) => await LoadData();

        /// <summary>
        /// Returning false leaves the platform's default back behaviour in place.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }

        private void Refreshing(object obj)
        {
            // The loop runs on the main thread until the page disappears (obj is the token of that
            // appearance). Task.Delay yields between passes, so the UI stays responsive while
            // Activities re-raises its change notification every second.
            var token = (CancellationToken)obj;
            Device.BeginInvokeOnMainThread(async () =>
            {
                while(!token.IsCancellationRequested)
                {
                    await Task.Delay(1000);

                    Model.Activities.CollectionChange();
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            PopupNavigation.Instance.Popped -= Popup_Popped;
            Model.PostTimer.Stop();
            // Ends this appearance's loop after its current one-second delay; the next OnAppearing
            // creates a fresh source.
            refreshing?.Cancel();
        }

        protected override async void OnAppearing()
        {
            PopupNavigation.Instance.Popped += Popup_Popped;
            Model.PostTimer.Start();

            refreshing = new CancellationTokenSource();
            // The thread only schedules the loop on the main thread and then ends; the loop itself
            // runs on the main thread.
            Thread refreshingThread = new(new ParameterizedThreadStart(Refreshing));
            refreshingThread.Start(refreshing.Token);

            // The chip is shown while the stored domain-viewed flag is not true.
            Model.ProfileIcon = (await UserFactory.GetCurrentUser(false))?.ProfileIcon;
            Model.ProfileIconChip = !await SecureStorageFactory.GetBool(Constants.SecureStorageDomainViewedKey);

            base.OnAppearing();

            // IsLoading is cleared only after the first full load has finished.
            await LoadData();

            Model.IsLoading = false;
        }

        private async Task LoadData()
        {
            // The three requests are awaited one after another. Each result replaces its
            // collection with a new instance, and change notifications are raised only after all
            // three have been assigned.
            List<Post> posts = await new SyncJob().Get<Post>("Post", "Find");
            Model.Posts = new ObservableCollection<Post>(posts);

            List<Activity> activities = await new SyncJob().Get<Activity>("Activity", "Find");
            Model.Activities = new ObservableCollection<Activity>(activities);

            List<LockerOwnership> favouriteLockers = await new SyncJob().Get<LockerOwnership>("Locker", "FindFavourite");
            Model.FavouriteLockers = new ObservableCollection<LockerOwnership>(favouriteLockers);

            Model.Posts.CollectionChange();
            Model.FavouriteLockers.CollectionChange();
            Model.Activities.CollectionChange();
        }

        private async void Menu_Tapped(object sender, EventArgs e) =>
            await PopupNavigation.Instance.PushAsync(new Popup.Menu(Navigation, Model));

        private async void Notification_Tapped(object sender, EventArgs e)
        {
            // Already viewed activities send nothing. Setting Viewed first updates the view at
            // once; the server's reply then overwrites it, so a false reply turns it back off.
            var activity = (sender as View).BindingContext as Activity;

            if(!activity.Viewed)
            {
                activity.Viewed = true;
                activity.Viewed = await new SyncJob().Post("Activity", "Viewed", activity);
            }
        }

        private async void Post_Tapped(object sender, EventArgs e)
        {
            var data = (sender as View).BindingContext as Post;

            string url = data.RedirectUrl;

            // Posts without a redirect URL do nothing when tapped.
            if (string.IsNullOrEmpty(url)) return;

            await Browser.OpenAsync(url);
        }

        private async void FavouriteLocker_Tapped(object sender, EventArgs e)
        {
            // The tap effect plays before the checks, so it also shows for a locker missing its Id
            // or ApiaryId.
            await EffectUtility.LockerEffect(sender as Frame);

            var locker = (sender as Frame).BindingContext as LockerOwnership;

            if(string.IsNullOrEmpty(locker?.Id)
                || string.IsNullOrEmpty(locker?.ApiaryId)) return;

            locker.Loading = true;

            // Replaces the shared App.client with a client for this locker's apiary; the last
            // argument combines the user's email and the device name.
            App.client = new MobileClient(locker.ApiaryId, locker.CanalUrlConnection, $"{UserFactory.CurrentUser.Email} - {DeviceInfo.Name}");

            // Waits up to about five seconds, checking every 100 ms, for the connection. The timer
            // turns itself off when it elapses, which ends the loop. The code request below is
            // sent after the wait whether or not the client connected.
            System.Timers.Timer stopTimer = new(new TimeSpan(0, 0, 5).TotalMilliseconds);
            stopTimer.Start();
            stopTimer.Elapsed += (s, a) => stopTimer.Enabled = false;

            while(App.client.Connection.State != Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connected && stopTimer.Enabled) 
                await Task.Delay(100);

            locker.Loading = false;

            // Each tap builds a new App.client, so these handlers belong to that client only. They
            // are attached before the request is sent, so the reply cannot come first.
            App.client.ErrorReceived += async (s) =>
            {
                ToastFactory.ToastError(TranslationFactory.Translate("apiary_unavailable"));
                await App.client.Disconnect();
            };

            App.client.CodeResultReceived += async (s) =>
            {
                // The Code popup is told to disconnect this client when it closes.
                await PopupNavigation.Instance.PushAsync(new Code(locker, disconnectClientOnClose: true));
            };

            await App.client.CodeRequest(new CodeRequestWebSocketModel
            {
                LockerOwnershipId = locker.Id,
                DestinationId = locker.ApiaryId
            });
        }

        private void Post_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
        }
    }
}
