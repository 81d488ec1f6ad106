/*
 * Shows the account's locker shares through a ShareViewModel that serves as the binding context. A
 * load replaces the Shares list with the result of a sync job query and clears the loading flag;
 * it runs when a SharePage publishes "LoadData" or when the user pulls to refresh. A swipe delete
 * asks for confirmation and removes the share on the server, then removes it from the list. Other
 * handlers copy a share's link to the clipboard or open a ShareDetail page.
 */
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using BrareMex.NetStd.Lockers.MobileApp.Views.SharePages;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.ShareViews
{
    public partial class AccountShares : ContentView
    {
        public ShareViewModel Model;

        public AccountShares()
        {
            InitializeComponent();
            Model = new();
            BindingContext = Model;

            // The constructor does not load data itself, so the list stays empty until a SharePage
            // sends this message.
            MessagingCenter.Subscribe<SharePage>(this, "LoadData", (d) => { LoadData(); });
        }

        private async void LoadData()
        {
            var result = await new SyncJob().Get<LockerOwnership>("Share", "Find");
            // Replacing the whole collection keeps repeated refreshes from adding duplicate rows.
            Model.Shares = new(result);
            Model.IsLoading = false;
        }

        private async void DeleteButton_Clicked(object sender, System.EventArgs e)
        {
            if (sender is not SwipeItem senderButton)
                return;

            // The swipe item's binding context is the row's LockerOwnership.
            var share = senderButton.BindingContext as LockerOwnership;
            var selected = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(
                TranslationFactory.Translate("share_remove_content"),
                TranslationFactory.Translate("share_remove_title"),
                TranslationFactory.Translate("yes"),
                TranslationFactory.Translate("no")
            );

            if (selected)
            {
                var result = await new SyncJob().Delete<LockerOwnership>("Share", "Remove", new string[] { share.Id });
                if (!result)
                {
                    ToastFactory.ToastError(TranslationFactory.Translate("error_occurred"));
                    return;
                }

                // The share leaves the list only after the server reports success, so a failed
                // delete leaves it visible.
                Model.Shares.Remove(share);
            }
        }

        private void RefreshView_Refreshing(object sender, System.EventArgs e)
        {
            LoadData();
        }

        private async void Clipboard_Clicked(object sender, System.EventArgs e)
        {
            // A sender that is not a View and a missing or empty link both show the same error
            // toast.
            if (sender is not View senderLayout || string.IsNullOrEmpty((senderLayout.BindingContext as LockerOwnership)?.Link))
            {
                ToastFactory.ToastError(TranslationFactory.Translate("clipboard_error"));
                return;
            }

            await Clipboard.SetTextAsync((senderLayout.BindingContext as LockerOwnership)?.Link);
            ToastFactory.ToastSuccess(TranslationFactory.Translate("clipboard_success"));
        }

        private async void ShareButton_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new ShareDetail(null));
        }
    }
}
