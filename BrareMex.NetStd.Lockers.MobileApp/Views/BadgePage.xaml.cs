/*
 * Shows a list of badges fetched through a sync job, and reloads them each time the page appears
 * and on pull-to-refresh. The page binds to its own EditBadgeViewModel, and LoadData replaces that
 * model's badge collection.
 */
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
    public partial class BadgePage : ContentPage
    {
        /// <summary>
        /// The constructor sets this instance as BindingContext only once, so assigning a new Model
        /// later would not rebind the view.
        /// </summary>
        public EditBadgeViewModel Model { get; set; } = new EditBadgeViewModel(); 
        public BadgePage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, TranslationFactory.Translate("back"));
            BindingContext = Model;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Loading on every appearance refreshes the list when the user navigates back to the
            // page.
            await LoadData();
        }

        private async Task LoadData() 
        {
            var badges = await new SyncJob().Get<Badge>("Badge", "Find");
            // The whole collection is replaced, so badges from an earlier load are not kept.
            Model.Badges = new ObservableCollection<Badge>(badges);
            // Cleared only after the fetch returns, so a failed fetch skips this line.
            Model.IsLoading = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        void DeleteButton_Clicked(System.Object sender, System.EventArgs e)
        {
            
        }

        void SelectBadge_Tapped(System.Object sender, System.EventArgs e)
        {
        }

        async void RefreshView_Refreshing(System.Object sender, System.EventArgs e)
        {
            // Uses the same load path as OnAppearing.
            await LoadData();
        }
    }
}
