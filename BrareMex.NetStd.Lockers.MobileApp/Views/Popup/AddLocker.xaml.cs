/*
 * A popup where the user picks a group of a given apiary, then a locker available to that group,
 * and sends a demand for it. When the popup appears, it loads the apiary's groups and preselects
 * the first one. Changing the picked group reloads the lockers available to it, and tapping a
 * locker toggles it as the selection. The request button sends the chosen locker and group ids,
 * then closes the popup. All state lives in the bound AddLockerViewModel, and each server call
 * goes through a new SyncJob.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Acr.UserDialogs;

using BrareMex.NetStd.Lockers.MobileApp.Extensions;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddLocker : AbstractPopup
    {
        public AddLockerViewModel model = new AddLockerViewModel();

        /// <summary>
        /// Every later server request takes its apiary Id from the apiary stored here.
        /// </summary>
        public AddLocker(Apiary apiary)
        {
            this.InitializeComponent();

            this.BottomSheetScrollDownSize = 300;

            this.BindingContext = this.model;

            this.model.Apiary = apiary;
        }

        protected override void OnAppearing()
        {
			base.OnAppearing();

			// Groups are reloaded each time the popup appears, not just once.
			this.LoadData();
		}

        private async void RequestLockerButton_Clicked(object sender, EventArgs e)
        {
            UserDialogs.Instance.ShowLoading(TranslationFactory.Translate("loading"));
            // Both a locker and a group must be selected, because their Ids are sent as the
            // lockerId and groupId parameters.
            await new SyncJob().Sync<Models.DataModels.LockerGroup>("Locker", "Demand", new Dictionary<string, string> { { "lockerId", this.model.SelectedLocker.Id }, { "groupId", this.model.GroupSelected.Id } });
            UserDialogs.Instance.HideLoading();
            this.Close();
        }

        public async void LoadData()
        {
            var groups = await new SyncJob().Sync<ApiaryGroup>("Group", "FindByApiary", new Dictionary<string, string> { { "apiaryId", this.model.Apiary.Id } });
            this.model.ApiaryGroups = new System.Collections.ObjectModel.ObservableCollection<ApiaryGroup>(groups);

            if(this.model.ApiaryGroups == null)
            {
                this.Close();
                return;
            }

            this.model.ApiaryGroups.CollectionChange();

            // If the apiary has no groups, FirstOrDefault leaves GroupSelected null.
            this.model.GroupSelected = this.model.ApiaryGroups.FirstOrDefault();
        }

        private async System.Threading.Tasks.Task LoadLockers()
        {
            List<LockerOwnership> lockers = await new SyncJob().Sync<LockerOwnership>("Locker", "FindAvailableByApiaryAndGroup", new Dictionary<string, string> { { "apiaryId", this.model.Apiary.Id }, { "groupId", this.model.GroupSelected.Id } });
            // The new list replaces the previous group's lockers rather than merging with them.
            this.model.Lockers = new System.Collections.ObjectModel.ObservableCollection<LockerOwnership>(lockers);
            this.model.Lockers.CollectionChange();
        }

        private void SelectLockerButton_Clicked(object sender, EventArgs e)
        {
            LockerOwnership newSelectedLocker = (sender as View).BindingContext as LockerOwnership;

            // Tapping toggles the selection: tap A selects A, tap A again clears it, and tap B
            // selects B.
            if (this.model.SelectedLocker == null || newSelectedLocker != this.model.SelectedLocker)
            {
                this.model.SelectedLocker = newSelectedLocker;
                return;
            }

            this.model.SelectedLocker = null;
        }

        private async void GroupSelected_Changed(object sender, EventArgs e)
        {
            (sender as Picker).Unfocus();
            // Reloads the available lockers for whichever group is now selected.
            await this.LoadLockers();
        }
    }
}
