using Acr.UserDialogs;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages;
using BrareMex.NetStd.Lockers.MobileApp.Views.Popup;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApiaryPage : AbstractContentPage
    {
        public ApiaryListPageViewModel Model;
        public ApiaryPage()
        {
            InitializeComponent();

            Model = new ApiaryListPageViewModel();
            BindingContext = Model;

            // The handler is added once for each page instance and reloads the list when the app
            // reports a link association.
            App.AppLinkAssociated += async (s, e) =>
            {
                await LoadData();
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The shared client is reset before every reload, so LoadData works with a client
            // created afresh each time the page appears.
            App.client = null;
            await LoadData();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false does not handle the press, so the default back behaviour goes ahead.
            return false;
        }

        private async Task LoadData()
        {
            try
            {
                await ManageLanguage();
                UserDialogs.Instance.ShowLoading(TranslationFactory.Translate("loading").ToString());

                try
                {
                    // The timestamp is set before the sync runs, so it changes even when the
                    // request fails or returns null.
                    Model.LastUpdate = DateTime.Now.ConvertToStringCustom();
                    var resFonc = await new GetSyncJob().Sync<List<Apiary>>("Apiary", "GetAllAssociated");
                    // A null result leaves the previous Apiaries and groups on screen.
                    if (resFonc != null)
                    {
                        Model.Apiaries = resFonc;
                        ManageApiaryList();

                        // This runs after ManageApiaryList, so the groups were built with the
                        // previous IsAdmin value, and this line then sets it to true only when a
                        // shown group holds an admin apiary.
                        Model.IsAdmin = Model.ApiaryLists?.FirstOrDefault(x => x.Any(x => x.IsAdmin))?.Count() > 0;
                    }
                }
                catch(Exception ex)
                {

                }

                // The loading dialog is hidden on both the success and the failure paths, so it
                // never stays open after LoadData.
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                ToastFactory.ToastError(TranslationFactory.Translate("error_unknown").ToString());
            }
        }

        private void ManageApiaryList()
        {
            List<ApiaryList> ApiaryLists = new List<ApiaryList>();
            foreach (Apiary apiary in Model.Apiaries)
            {
                // One group per distinct SubName: the first apiary with a new SubName builds the
                // whole group, and later apiaries with the same SubName are skipped here.
                if (ApiaryLists.FirstOrDefault(x => x.Header == apiary.SubName) == null)
                {
                    // Only apiaries whose IsAdmin equals the current filter are kept, so a
                    // location appears only when it has at least one such apiary; the filter comes
                    // from Model.IsAdmin as it stands at this call.
                    List<Apiary> list = Model.Apiaries.Where(x => x.SubName == apiary.SubName && x.IsAdmin == Model.IsAdmin).ToList();
                    if(list != null && list.Count > 0)
                        ApiaryLists.Add(new ApiaryList(list) { Header = apiary.SubName });
                }
            }

            Model.ApiaryLists = new System.Collections.ObjectModel.ObservableCollection<ApiaryList>(ApiaryLists);
        }

        private async void SelectApiary_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ApiaryDetail(new ApiaryDetailPageViewModel() { Apiary = (sender as View).BindingContext as Apiary }, Model.IsAdmin));
        }

        private async void RefreshView_Refreshing(object sender, EventArgs e)
        {
            await LoadData();
        }

        private async void AddApiary_Tapped(object sender, EventArgs e)
        {
            var popup = new AddApiary();
            popup.Closed += async (s, c) =>
            {
                await LoadData();
            };

            await PopupNavigation.Instance.PushAsync(popup, true);
        }

        private async void DeleteButton_Clicked(object sender, EventArgs e)
        {
            bool res = await UserDialogs.Instance.ConfirmAsync(TranslationFactory.Translate("apiary_dissociate_content"), TranslationFactory.Translate("apiary_dissociate_title"));
            if (!res)
                return;

            Apiary apiary = (sender as View).BindingContext as Apiary;
            // An item without an Id cannot be dissociated, so nothing is sent.
            if (string.IsNullOrEmpty(apiary?.Id))
                return;

            UserDialogs.Instance.ShowLoading(TranslationFactory.Translate("loading"));
            await new SyncJob().Sync<Apiary>("Apiary", "Dissociate", new Dictionary<string, string>() { { "apiaryId", apiary.Id } });
            UserDialogs.Instance.HideLoading();

            await LoadData();
        }

        private void IsAdmin_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Grouping is rebuilt right away because ManageApiaryList filters on IsAdmin.
            Model.IsAdmin = e.Value;
            ManageApiaryList();
        }

        private void AdminMode_Tapped(object sender, EventArgs e)
        {
            // This only flips the flag; the list is regrouped through IsAdmin_CheckedChanged.
            Model.IsAdmin = !Model.IsAdmin;
        }

        private async void AddDomain_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new DomainPage(true));
        }

        private void SelectApiaryButton_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SwipeView swipeView = ((sender as View).Parent) as SwipeView;
                // The swipe view is opened without animation before the toggle, so it starts from
                // a known open state.
                swipeView.Open(OpenSwipeItem.TopItems, false);

                Apiary appState = (swipeView.Parent as StackLayout).BindingContext as Apiary;
                if (appState.IsSwipeOpen)
                {
                    swipeView.Close();
                }
                else
                {
                    // From the closed state it is reset without animation and then opened with
                    // animation, so the top items slide in.
                    swipeView.Close(false);

                    swipeView.Open(OpenSwipeItem.TopItems, true);
                }
                // The stored flag is flipped after the open or close so it matches what was just
                // done and stays in step with SwipeEnded.
                appState.IsSwipeOpen = !appState.IsSwipeOpen;
                ManageSwipeView(swipeView, appState.IsSwipeOpen);
            });
        }

        private async void AssociateApiary_Tapped(object sender, EventArgs e)
        {
            Apiary apiary = (sender as View).BindingContext as Apiary;
            if (string.IsNullOrEmpty(apiary?.Id))
                return;

            UserDialogs.Instance.ShowLoading(TranslationFactory.Translate("loading"));
            await new SyncJob().Sync<Apiary>("Apiary", "Associate", new Dictionary<string, string>() { { "apiaryId", apiary.Id } });
            UserDialogs.Instance.HideLoading();

            await LoadData();
        }

        private void SwipeView_SwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            Apiary apiary = ((sender as SwipeView).Parent as StackLayout).BindingContext as Apiary;
            // The flag follows the result of a gesture, so a later button tap toggles from the
            // real state.
            apiary.IsSwipeOpen = e.IsOpen;
            ManageSwipeView(sender as SwipeView, e.IsOpen);
        }

        private async void ChangeApiUrl_Tapped(object sender, EventArgs e)
        {
            var value = await DisplayPromptAsync("API url", "Entrez l'url API souhaitée :", "Valider", "Annuler", "https://api.hive-service.example/Api/");
            // An empty or cancelled prompt stores the default URL instead of leaving the old
            // value.
            if (string.IsNullOrEmpty(value))
            {
                await SecureStorageFactory.Set("ApiUrlKey", "https://api.hive-service.example/Api/");
            }
            else
            {
                await SecureStorageFactory.Set("ApiUrlKey", value);
            }

            // The value is read back so the toast shows what was actually stored.
            var storageValue = await SecureStorageFactory.Get("ApiUrlKey");

            ToastFactory.ToastSuccess($"URL Api : {storageValue}");
        }
    }
}
