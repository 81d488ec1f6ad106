using BrareMex.NetStd.Lockers.MobileApp.Extensions;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using BrareMex.NetStd.Lockers.MobileApp.WebSocket;
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages
{
    [Xamarin.Forms.Xaml.XamlFilePath("Views/ApiaryPages/ApiaryDetail.xaml")]
    public partial class ApiaryDetail : ContentPage
    {
        public ApiaryDetailPageViewModel Model;

        public ICommand LongPressCommand { get; }

        public ApiaryDetail(ApiaryDetailPageViewModel model, bool isAdmin = false)
        {
            InitializeComponent();

            Model = model;
            Model.IsAdmin    = isAdmin;
            this.BindingContext = Model;


            // Ticks every 100 ms for the life of the page; returning true keeps the timer alive
            // even after the page disappears.
            Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
            {
                // Refresh timeline
                foreach (var locker in Model.Lockers)
                {
                    locker.RefreshLine();
                }

                return true;
            });
        }

        protected override void OnAppearing()
        {
            // The whole appearance sequence, including the base call, is queued on the main
            // thread, so it runs after OnAppearing has already returned.
            Device.BeginInvokeOnMainThread(() =>
            {
                base.OnAppearing();

                Model.LockerSelected = null;

                // A fresh client is built on every appearance and stored in the shared App.client,
                // so any other page holding that field now talks to this site's channel.
                App.client = new MobileClient(Model.Apiary.Id, Model.Apiary.CanalUrlConnection,
                    UserFactory.CurrentUser.Email + " - " + DeviceInfo.Name);

                App.client.ErrorReceived += Client_ErrorReceived;
                App.client.OnSensorResult += Client_OnSensorResult;
                App.client.CodeResultReceived += Client_CodeResultReceived;

                LoadData();
            });
        }

        private void Client_OnSensorResult(SensorResultWebSocketModel model)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var locker in Model.Lockers)
                {
                    // Sensor ids are matched across all lockers; the loop stops at the first
                    // locker owning the id, so a duplicate id in another locker is never updated.
                    var sensor = locker.Sensors.FirstOrDefault(d => d.Id == model.SensorId);

                    if (!string.IsNullOrEmpty(sensor?.Id))
                    {
                        sensor.SensorValue     = model.SensorValue;
                        sensor.SensorValueText = model.SensorValueText;

                        // Raised so bindings see the changed values, since the sensor objects
                        // themselves were mutated in place.
                        locker.Sensors.CollectionChange();

                        break;
                    }
                }

                // Raised even when no sensor matched, so every reading causes a list refresh.
                Model.Lockers.CollectionChange();
            });
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            App.client.ErrorReceived -= Client_ErrorReceived;
            App.client.OnSensorResult -= Client_OnSensorResult;

            if (App.client != null)
            {
                await App.client.Disconnect();
            }
        }

        private async void AddLocker_Clicked(object sender, EventArgs e)
        {
            var page = new Popup.AddLocker(Model.Apiary);

            page.Closed += AddLocker_Closed;

            await PopupNavigation.Instance.PushAsync(page);
        }

        private void AddLocker_Closed(object sender, EventArgs e)
        {
            LoadData();
        }

        private async void OpenLocker_Clicked(object sender, EventArgs e)
        {
            await OpenLocker(sender as View, Model.LockerSelected);
        }

        private void CodePage_Closed(object sender, EventArgs e)
        {
            LoadData();
        }

        private void LoadData()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Clear
                SetAddLockerButton(0);

                // Get
                var data = await new SyncJob().Get<LockerOwnership>("Locker", $"FindByApiary/{this.Model.Apiary.Id}/{this.Model.IsAdmin}");

                // Show
                Model.Lockers = new System.Collections.ObjectModel.ObservableCollection<LockerOwnership>(data ?? new List<LockerOwnership>());
                Model.Lockers.CollectionChange();

                // Cleared after every reload because the previous selection refers to an object no
                // longer in the new collection.
                Model.LockerSelected = null;
                Model.IsLoading      = false;
            });
        }

        private async void Client_CodeResultReceived(bool success)
        {
            if (!success)
            {
                ShowConnectionError(TranslationFactory.Translate("apiary_unavailable"));

                return;
            }

            // Uses whatever locker is selected when the server reply arrives, which may differ
            // from the one selected when the request was sent.
            var page = new Popup.Code(Model.LockerSelected, enableCode: false);

            page.Closed += CodePage_Closed;

            await PopupNavigation.Instance.PushAsync(page);
        }

        private void Client_ErrorReceived(Models.Enums.WebSocketErrors error)
        {
            ShowConnectionError(error.ToString());
        }

        private void ShowConnectionError(string msg)
        {
            ToastFactory.ToastError(msg);
        }

        private void Locker_Tapped(object sender, EventArgs e)
        {
            var layerBox = (sender as View).BindingContext as LockerOwnership;

            // Tapping the selected locker again deselects it and restores the site name as the
            // title.
            if (Model.LockerSelected == layerBox)
            {
                Model.LockerSelected = null;
                Title = Model.Apiary.Name;
            }
            else
            {
                Model.LockerSelected = layerBox;
                Title = Model.LockerSelected.Name;
            }
        }

        private async void DeleteButton_Clicked(object sender, EventArgs e)
        {
            // Only a Frame sender carries a locker binding here; other senders are ignored without
            // prompting.
            if (!(sender as View is Frame))
            {
                return;
            }

            var locker = (sender as View).BindingContext as LockerOwnership;
            var confirm = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(TranslationFactory.Translate("attribution_remove"),
                                                                                  TranslationFactory.Translate("removing"),
                                                                                  TranslationFactory.Translate("yes"),
                                                                                  TranslationFactory.Translate("no"));

            if (confirm)
            {
                // The list is reloaded only after the server confirms the delete; on failure the
                // old list stays as shown.
                var success = await new SyncJob().Delete<LockerOwnership>("Locker", "Impute", locker.Id);

                if (!success)
                {
                    ToastFactory.ToastError(TranslationFactory.Translate("error_occurred"));

                    return;
                }

                LoadData();
            }
        }

        private async void InfoButton_Clicked(object sender, EventArgs e)
        {
            var locker = (sender as View).BindingContext as LockerOwnership;

            await PopupNavigation.Instance.PushAsync(new Popup.LockerDetail(locker));
        }

        private async void ShareButton_Clicked(object sender, EventArgs e)
        {
            var locker = (sender as View).BindingContext as LockerOwnership;
            await PopupNavigation.Instance.PushAsync(new Popup.LockerShare(locker));
        }

        private async void AddFavouriteLocker_Clicked(object sender, EventArgs e)
        {
            var locker = (sender as View).BindingContext as LockerOwnership;

            // A locker without an id cannot be favourited, so the request and reload are skipped.
            if (string.IsNullOrEmpty(locker?.Id))
            {
                return;
            }

            var model = new FavouriteLockerViewModel
            {
                Id = locker.Id
            };

            // The result is discarded, so the list reloads whether or not the favourite was saved.
            _ = await new SyncJob().Post("Locker", "Favourite", model);

            LoadData();
        }

        private void RefreshView_Refreshing(object sender, EventArgs e)
        {
            LoadData();
        }
    }
}
