/*
 * Lets the user edit their account. Each time the page appears, it copies the current user from
 * UserFactory into the bound EditAccountViewModel. The save button posts that model to
 * Account/Update through SyncJob. Tapping the profile icon lets the user pick or capture a photo,
 * which is resized to 280x280 in the cache directory and uploaded separately. Successful saves and
 * uploads reload the user with force set.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Adviser.NetStd.Library.Enum;
using Adviser.NetStd.Library.Utilities;
using BrareMex.NetStd.Lockers.MobileApp.Extensions;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels.Account;
using BrareMex.NetStd.Lockers.MobileApp.Views.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
    public partial class AccountPage : ContentPage
    {
        /// <summary>
        /// This is the binding context, and loads write into it in place, so assigning a new
        /// instance would not update the page's bindings unless BindingContext is reassigned too.
        /// </summary>
        public EditAccountViewModel Model { get; set; } = new();

        public AccountPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, TranslationFactory.Translate("back"));
            BindingContext = Model;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs without force on every appearance, overwriting any unsaved edits in the form.
            await LoadData();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        async Task SaveData()
        {
            var editAccountResponseViewModel = await new SyncJob().Post<EditAccountResponseViewModel>("Account", "Update", Model);
            if (editAccountResponseViewModel.SystemStatus != SystemStatus.OK)
            {
                await UserDialogs.Instance.AlertAsync(TranslationFactory.Translate("error_occurred"), TranslationFactory.Translate("save"), TranslationFactory.Translate("ok"));
                return;
            }

            // When the response carries a phone number, the popup is opened with it instead of
            // reloading the user and showing the success toast.
            if (!string.IsNullOrEmpty(editAccountResponseViewModel?.PhoneNumber))
            {
                await PopupNavigation.Instance.PushAsync(new UpdatePhoneNumberPopup(editAccountResponseViewModel.PhoneNumber), true);
                return;
            }

            await LoadData(true);
            ToastFactory.ToastSuccess(TranslationFactory.Translate("account_saved"));
        }

        async Task LoadData(bool force = false)
        {
            var user = await UserFactory.GetCurrentUser(force);
            // With no user, the form keeps whatever values it already shows.
            if (user == null)
                return;

            MapperUtility<Account, EditAccountViewModel>.Map(user, Model);
        }

        void ProfileIcon_Tapped(object sender, EventArgs e)
        {

            // Each option calls an async void method, so this handler returns before any photo
            // work finishes.
            UserDialogs.Instance.ActionSheet(new ActionSheetConfig()
            {
                Title = TranslationFactory.Translate("photo_take_place"),
                Options = new()
                {
                    new(TranslationFactory.Translate("photo_library"), FromLibrary),
                    new(TranslationFactory.Translate("photo_camera"), FromPicture)
                },
                Cancel = new ActionSheetOption(TranslationFactory.Translate("cancel"))
            });
        }

        async void FromPicture()
        {
            await TakePhotoFromCamera();
        }

        async void FromLibrary()
        {
            await GetPhotoFromLibrary();
        }

        protected async Task TakePhotoFromCamera()
        {
            var photo = await MediaPicker.CapturePhotoAsync();
            await LoadPhotoAsync(photo);
        }

        protected async Task GetPhotoFromLibrary()
        {
            var photo = await MediaPicker.PickPhotoAsync();
            await LoadPhotoAsync(photo);
        }

        async Task LoadPhotoAsync(FileResult photo)
        {
            // The picker yields null when cancelled, so nothing is resized or uploaded.
            if (photo == null)
                return;

            UserDialogs.Instance.ShowLoading(TranslationFactory.Translate("loading"));

            // The resized copy is named after the picked file, so two photos with the same file
            // name share one cache path.
            var newFile = Path.Combine(FileSystem.CacheDirectory, photo.FileName);
            var stream = await photo.OpenReadAsync();
            ImageExtension.ResizeAndSave(newFile, stream, 280, 280);

            // The local path is set before the upload, so the page shows the new image even if the
            // upload reports failure.
            Model.ProfileIcon = newFile;
            if (await new SyncJob().PostFile("Account", "UpdateProfileIcon", Model.ProfileIcon))
            {
                // The reloaded user is discarded; the call only refreshes what UserFactory holds.
                _ = await UserFactory.GetCurrentUser(true);
            }

            UserDialogs.Instance.HideLoading();
        }

        async void SaveButton_Clicked(object sender, EventArgs e)
        {
            await SaveData();
        }
    }
}
