/*
 * Lets the user pick one locker from a bound list and stores the choice on the apiary detail view
 * model passed in by the host. Tapping the selected locker again, or the background, clears the
 * choice, and the attribute button raises an event for the host to handle.
 */
using Acr.UserDialogs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Lockers : ContentView
    {
        public LockersPageViewModel Model { get; set; } = new LockersPageViewModel();

        public event EventHandler AttributeClicked;

        public Lockers(ApiaryDetailPageViewModel apiaryDetailModel)
        {
            InitializeComponent();
            this.BindingContext = Model;

            // The host keeps this same detail model, so selections made here are visible to the
            // host.
            this.Model.ApiaryDetailModel = apiaryDetailModel;
        }

        private void Locker_Tapped(object sender, EventArgs e)
        {
            var locker = (sender as Frame).BindingContext as LockerOwnership;

            // Tapping the locker that is already selected toggles it off rather than reselecting
            // it.
            if (this.Model.ApiaryDetailModel?.LockerSelected != null && this.Model.ApiaryDetailModel.LockerSelected == locker)
            {
                this.Model.ApiaryDetailModel.LockerSelected = null;
                return;
            }

            this.Model.ApiaryDetailModel.LockerSelected = locker;
        }

        private void LockerBackground_Tapped(object sender, EventArgs e)
        {
            this.Model.ApiaryDetailModel.LockerSelected = null;
        }

        private void InfoButton_Clicked(object sender, EventArgs e)
        {
            UserDialogs.Instance.Alert("toto");
        }

        private void AttributeButton_Clicked(object sender, EventArgs e)
        {
            // Subscribers receive this view as sender and empty event arguments.
            AttributeClicked?.Invoke(this, new EventArgs());
        }
    }
}
