/*
 * Popup that offers to associate the user with an apiary received through an app link. The
 * constructor copies the link's apiary and domain-validity flag into a view model bound to the
 * view. Dismissing, by button or swipe, clears App.AppLink and closes. Associating runs an
 * "Apiary"/"Associate" sync with the apiary id behind a loading indicator, then clears the link,
 * calls App.AppLinkAssociatedInvoke and closes.
 */
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.Models.DataModels;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppLink : AbstractPopup
    {
        public AppLinkViewModel model = new AppLinkViewModel();

        public AppLink(ApiaryAppLink apiaryAppLink)
		{
            InitializeComponent();
            // The view model becomes the binding context before its apiary values are filled in.
            BindingContext = model;
            this.model.Apiary = apiaryAppLink.Apiary;
            this.model.IsDomainValid = apiaryAppLink.IsDomainValid;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void NotNow_Clicked(object sender, EventArgs e)
        {
            App.AppLink = null;
            Close();
        }

        /// <summary>
        /// Swiping the sheet down answers "not now".
        /// </summary>
        private void OnSwiped(object sender, SwipedEventArgs e) => NotNow_Clicked(sender, e);

        private async void Associate_Clicked(object sender, EventArgs e)
        {
            // With no apiary id nothing runs and the popup stays open.
            if (string.IsNullOrEmpty(this.model?.Apiary?.Id)) return;
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading(TranslationFactory.Translate("loading"));
            // Awaited, so the link is cleared and the popup closed only after the sync completes.
            await new SyncJob().Sync<Apiary>("Apiary", "Associate", new Dictionary<string, string>
            {
                ["apiaryId"] = this.model?.Apiary.Id
            });
            App.AppLink = null;
            App.AppLinkAssociatedInvoke();
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            Close();
        }
    }
}
