/*
 * Shows the user's active locker shares and lets them add, delete or open one. The list fills only
 * when a SharePage sends "LoadData" or the user pulls to refresh. Each load replaces Model.Shares,
 * and a successful delete removes the row from it.
 */
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages;
using BrareMex.NetStd.Lockers.MobileApp.Views.SharePages;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.ShareViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LockerShared : ContentView
    {
        /// <summary>
        /// Set as the BindingContext, so the XAML binds to its Shares and IsLoading.
        /// </summary>
        public ShareViewModel Model;

        public LockerShared()
        {
            InitializeComponent();
            Model = new ShareViewModel();
            BindingContext = Model;
            
            // The constructor does not load data itself; this message, or a pull to refresh,
            // starts every load.
            MessagingCenter.Subscribe<SharePage>(this, "LoadData", (d) =>
            {
                LoadData();
            });
        }

        private async void AddShared_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ShareDetail(null));
        }

        private async void LoadData()
        {
            // Builds a new collection from the "Share"/"FindSharedActive" request. IsLoading is
            // cleared only after that request returns.
            Model.Shares = new ObservableCollection<LockerOwnership>(await new Jobs.SyncJob().Get<LockerOwnership>("Share", "FindSharedActive"));
            Model.IsLoading = false;
        }

        private async void DeleteButton_Clicked(object sender, EventArgs e)
        {
            // The delete comes from a swipe item whose BindingContext is the row's
            // LockerOwnership, so any other sender is ignored.
            var item = sender as SwipeItem;

            if (item == null)
                return;

            var share = item.BindingContext as LockerOwnership;
            
            var confirmation = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(TranslationFactory.Translate("share_remove_content"), TranslationFactory.Translate("share_remove_title"), TranslationFactory.Translate("yes"), TranslationFactory.Translate("no"));

            if(confirmation)
            {
                // Sends LockerId, then Id, to "Locker"/"Impute". A false result shows a toast and
                // returns before the row is removed, so the list stays as it was.
                var response = await new Jobs.SyncJob().Delete<LockerOwnership>("Locker", "Impute", new string[] { share.LockerId, share.Id });

                if (!response)
                {
                    ToastFactory.ToastError(TranslationFactory.Translate("error_occurred"));
                    return;
                }

                Model.Shares.Remove(share);
            }
        }

        private void RefreshView_Refreshing(object sender, EventArgs e)
        {
            LoadData();
        }

        private async void Locker_Tapped(object sender, EventArgs e)
        {
            var ownership = (sender as Xamarin.Forms.View).BindingContext as LockerOwnership;

            // The apiary is fetched by the ownership's ApiaryId before the page is built, so the
            // page opens only after that request returns.
            await Navigation.PushAsync(new ApiaryDetail(new ApiaryDetailPageViewModel()
            {
                Apiary = await new Jobs.SyncJob().GetOne<Apiary>("Apiary", $"Get/{ownership.ApiaryId}")
            }, false));
        }
    }
}
