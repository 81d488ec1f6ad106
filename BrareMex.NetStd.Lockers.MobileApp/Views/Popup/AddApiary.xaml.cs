/*
 * Lists apiaries near the device's location, lets the user pick one and links it through SyncJob.
 * On appearing, it reads the location, queries "Apiary" with the coordinates and loads the results
 * into the view model bound to the page. Tapping an apiary toggles the selection. The add button
 * sends the selected Id to "Associate" and then closes the popup.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using BrareMex.NetStd.Lockers.MobileApp.Extensions;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddApiary : AbstractPopup
    {
        public AddApiaryViewModel Model { get; set; } = new AddApiaryViewModel();

        public AddApiary()
        {
            this.InitializeComponent();
            this.BindingContext = this.Model;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // If location lookup throws, Location keeps its previous value, so the query below can
            // fall back to zero coordinates.
            try
            {
                var location = await Geolocation.GetLocationAsync();
                this.Model.Location = location;
            }
            catch
            {
                // ignored
            }
            // ToString follows the current culture, so a comma decimal (e.g. "19,43") becomes
            // "19.43" for the route; a null Location gives "0".
            var lat = this.Model?.Location?.Latitude.ToString()?.Replace(",", ".") ?? "0";
            var lng = this.Model?.Location?.Longitude.ToString()?.Replace(",", ".") ?? "0";

            var result = await new SyncJob().Get<Apiary>("Apiary", $"Find/{lat}/{lng}");
            this.Model.Apiaries.Replace(result, "Id");
        }

        private void SelectApiaryButton_Clicked(object sender, EventArgs e)
        {
            var item = (sender as View)!.BindingContext as Apiary;

            // Tapping the already selected apiary clears the selection.
            if (ReferenceEquals(item, this.Model.SelectedApiary))
            {
                this.Model.SelectedApiary = null;
            }
            else
            {
                this.Model.SelectedApiary = item;
            }
        }

        private async void AddApiaryButton_Clicked(object sender, EventArgs e)
        {
            // With no selection or an empty Id, the popup stays open and nothing is sent.
            if (string.IsNullOrEmpty(this.Model?.SelectedApiary?.Id))
            {
                return;
            }

            UserDialogs.Instance.ShowLoading(TranslationFactory.Translate("loading"));
            await new SyncJob().Sync<Apiary>("Apiary", "Associate",
                                             new Dictionary<string, string>
                                             {
                                                 { "apiaryId", this.Model.SelectedApiary.Id },
                                             });

            UserDialogs.Instance.HideLoading();

            this.Close();
        }
    }
}
