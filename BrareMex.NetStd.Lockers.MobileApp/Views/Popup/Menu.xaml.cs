/*
 * Shows a popup menu that rebuilds its entries each time it appears and, when an entry is tapped,
 * closes itself and then runs that entry's command. Four entries push a page onto the navigation
 * passed in at construction, and the last one logs out instead. The constructor binds the popup to
 * its view model, whose item list the appearing handler fills.
 */
using System;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Menu : AbstractPopup
    {
        public MenuViewModel Model { get; set; } = new MenuViewModel();

        /// <summary>
        /// Kept so the item commands can push pages after the popup has closed.
        /// </summary>
        INavigation CurrentNav;
        public Menu(INavigation nav, ActivityPageViewModel activityPageViewModel)
        {
            InitializeComponent();
            CurrentNav = nav;
            Model.ActivityPageViewModel = activityPageViewModel;
            BindingContext = Model;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Clearing first stops entries from piling up when the popup appears more than once.
            Model.Items.Clear();
            Model.Items.Add(new MenuItemViewModel()
            {
                Name = TranslationFactory.Translate("menu_badges"),
                Command = new Command(async () => {
                    await CurrentNav.PushAsync(new BadgePage());
                })
            });
            // The chip shows while the stored flag is false; because of the await, the entries
            // after this one are added only once the read completes.
            Model.Items.Add(new MenuItemViewModel()
            {
                Name = TranslationFactory.Translate("menu_emailaddress"),
                IconChip = !await SecureStorageFactory.GetBool(Constants.SecureStorageDomainViewedKey),
                Command = new Command(async () => {
                    await CurrentNav.PushAsync(new DomainPage(false));
                })
            });
            Model.Items.Add(new MenuItemViewModel()
            {
                Name = TranslationFactory.Translate("menu_myaccount"),
                Command = new Command(async () => {
                    await CurrentNav.PushAsync(new AccountPage());
                })
            });
            Model.Items.Add(new MenuItemViewModel()
            {
                Name = TranslationFactory.Translate("menu_setting"),
                Command = new Command(async () => {
                    await CurrentNav.PushAsync(new SettingPage());
                })
            });
            // Marked as the last entry, drawn in the app's main colour, and runs logout instead of
            // navigating.
            Model.Items.Add(new MenuItemViewModel()
            {
                Name = TranslationFactory.Translate("menu_logout"),
                Command = new Command(async () => {
                    await new LoginJob().Logout();
                }),
                TextColor = (Color)Application.Current.Resources["MainColor"],
                IsLast = true
            });
        }

        private void MenuItem_Tapped(object sender, EventArgs e)
        {
            var view = sender as View;
            // The popup closes first, and the command is queued on the main thread, so it runs
            // after this handler returns.
            Close();
            Device.BeginInvokeOnMainThread(() =>
            {
                var menuItem = view.BindingContext as MenuItemViewModel;
                menuItem.Command.Execute(null);
            });
        }
    }
}
