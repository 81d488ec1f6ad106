/*
 * Fetches the user's lockers through a sync job, groups them by apiary name into LockerList groups
 * and publishes them on the shared view model, then clears its loading flag. Tapping a locker
 * stores it as the selected locker and moves the carousel to position 1. Pull-to-refresh reruns
 * the same load.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.SharePages{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LockerChoice : ContentView{
        public ShareDetailsViewModel Model;
        public LockerChoice(ShareDetailsViewModel model){
            InitializeComponent();
            Model = model;
            BindingContext = Model;
            LoadData();
        }
        /// <summary>
        /// The constructor and the refresh handler do not wait for this method, so the lockers
        /// appear only once the request completes.
        /// </summary>
        async void LoadData(){
            List<LockerList> lockerLists = new List<LockerList>();
            List<LockerOwnership> lockers = await new SyncJob().Get<LockerOwnership>("Locker","Find");
            foreach (LockerOwnership locker in lockers){
                // A group is built only the first time an apiary name appears. For example,
                // lockers in apiaries A, B, A give two groups, and group A holds both of its
                // lockers.
                if (lockerLists.FirstOrDefault(d => d.Header == locker.ApiaryName) == null)
                    lockerLists.Add(new LockerList(lockers.Where(d => d.ApiaryName == locker.ApiaryName).ToList()){Header = locker.ApiaryName});
            }
            Model.Lockers = new ObservableCollection<LockerList>(lockerLists);
            Model.IsLoading = false;
        }
        void TapGestureRecognizer_Tapped(object sender, System.EventArgs e){
            // The tapped view's binding context is expected to be the locker item; any other
            // context leaves the selection null.
            Model.LockerSelected = (sender as View).BindingContext as LockerOwnership;
            Model.UpdateCarouselPosition(1);
        }
        void RefreshView_Refreshing(object sender, System.EventArgs e){
            LoadData();
        }
    }
}
