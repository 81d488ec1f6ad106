/*
 * Shows the user's apiaries grouped by sub-name, plus a separate list of apiaries that can still
 * be associated, with the whole layout built in code and bound to an ApiaryListPageViewModel. On
 * each appearance the page subscribes to App.AppLinkAssociated, clears App.client and runs
 * LoadData. LoadData updates the language, syncs the associated apiaries, then calls
 * OnPageAppearing, which reads the device location and fetches apiaries by account and position as
 * well as the available ones. ManageApiaryList then regroups the results into Model.ApiaryLists.
 * Associating, dissociating, pull-to-refresh and closing the add popup all end by calling LoadData
 * again, and swipe state is mirrored on each Apiary's IsSwipeOpen.
 */
using Acr.UserDialogs;
using BrareMex.NetStd.Lockers.MobileApp.Extensions;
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
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
    /// <summary>
    /// Page des ruchers
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApiaryPage : AbstractContentPage
    {
        /// <summary>
        /// Created in the constructor and set as BindingContext, so every binding path in
        /// InitializeComponent ("Id", "ApiaryLists", "AvailableApiaries", "IsLoading", "IsAdmin")
        /// is resolved against this instance.
        /// </summary>
        public ApiaryListPageViewModel Model;
        public ApiaryPage()
        {
            // This is the private builder below, not XAML loading; it runs before the model
            // exists, and its bindings pick the model up once BindingContext is assigned two lines
            // later.
            InitializeComponent();

            Model = new ApiaryListPageViewModel();
            BindingContext = Model;
        }

        /// <summary>
        /// Reloads the list when the app reports a link association while the page is shown; a
        /// hidden page reloads when it appears again.
        /// </summary>
        private async void App_AppLinkAssociated(object sender, EventArgs e)
        {
            await LoadData();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Undoes the subscription made in OnAppearing, so a hidden page does not reload on
            // link association and repeated appearances do not stack duplicate handlers.
            App.AppLinkAssociated -= App_AppLinkAssociated;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            App.AppLinkAssociated += App_AppLinkAssociated;
            App.client = null;
            await LoadData();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false lets the platform perform its default back handling instead of
            // consuming the press.
            return false;
        }

        /// <summary>
        /// Order matters: the language id is refreshed first, then the loading dialog is shown, the
        /// associated apiaries are synced and grouped, and finally OnPageAppearing fetches
        /// location-based and available apiaries. The inner try lets a failed sync show a toast and
        /// still continue to OnPageAppearing; the outer catch hides the loading dialog when
        /// anything else throws.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                await ManageLanguage();
                UserDialogs.Instance.ShowLoading(TranslationFactory.Translate("loading"));

                try
                {
                    // Stamped before the sync runs, so it records the time of the attempt even
                    // when the sync fails.
                    Model.LastUpdate = DateTime.Now.ConvertToStringCustom();
                    var apiaries = await new SyncJob().Sync<Apiary>("Apiary", "GetAllAssociated");
                    if (apiaries != null)
                    {
                        Model.Apiaries = apiaries;
                        // Regroups with the current Model.IsAdmin before that flag is recomputed
                        // on the next line.
                        ManageApiaryList();

                        // Finds the first group holding any admin apiary and checks that it has
                        // items. When no group matches, the ?. chain yields a null int?, and null
                        // > 0 evaluates to false, so IsAdmin becomes false.
                        Model.IsAdmin = Model.ApiaryLists?.FirstOrDefault(x => x.Any(x => x.IsAdmin))?.Count() > 0;
                    }
                }
                catch(Exception ex)
                {
                    ToastFactory.ToastError(TranslationFactory.Translate("error_unknown"));
                }

                // Location, the location-ordered apiaries and the available ones.
                await OnPageAppearing();

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                ToastFactory.ToastError(TranslationFactory.Translate("error_unknown"));
            }
        }

        /// <summary>
        /// Builds one group per distinct SubName, keeping only apiaries whose IsAdmin equals
        /// Model.IsAdmin, with groups ordered by each SubName's first appearance. Example: A(North,
        /// admin), B(North, not admin), C(South, not admin) with IsAdmin false gives North[B] and
        /// South[C]; with IsAdmin true it gives North[A] only, because South has no match and is
        /// dropped.
        /// </summary>
        private void ManageApiaryList()
        {
            List<ApiaryList> ApiaryLists = new List<ApiaryList>();
            foreach (Apiary apiary in Model.Apiaries)
            {
                // The header check makes only the first apiary of each SubName build its group, so
                // a repeated SubName never creates a second group.
                if (ApiaryLists.FirstOrDefault(x => x.Header == apiary.SubName) == null)
                {
                    List<Apiary> list = Model.Apiaries.Where(x => x.SubName == apiary.SubName && x.IsAdmin == Model.IsAdmin).ToList();
                    // Groups with no apiary in the current mode are skipped, so no empty header is
                    // shown.
                    if(list != null && list.Count > 0)
                        ApiaryLists.Add(new ApiaryList(list) { Header = apiary.SubName });
                }
            }

            // A new collection is assigned rather than editing the old one, so the ApiaryLists
            // bindings (list source, empty state, visibility) all re-evaluate.
            Model.ApiaryLists = new System.Collections.ObjectModel.ObservableCollection<ApiaryList>(ApiaryLists);
        }

        private async void SelectApiary_Tapped(object sender, EventArgs e)
        {
            // The tapped frame inherits its BindingContext from the row's root layout, which is
            // bound to ".", so it is the row's Apiary; the current admin mode is passed on to the
            // detail page.
            await Navigation.PushAsync(new ApiaryDetail(new ApiaryDetailPageViewModel() { Apiary = (sender as View).BindingContext as Apiary }, Model.IsAdmin));
        }

        private async void RefreshView_Refreshing(object sender, EventArgs e)
        {
            await LoadData();
        }

        private async void AddApiary_Tapped(object sender, EventArgs e)
        {
            var popup = new AddApiary();
            // Subscribed before the popup is pushed, so closing it in any way reloads the list and
            // shows a newly added apiary.
            popup.Closed += async (s, c) =>
            {
                await LoadData();
            };

            await PopupNavigation.Instance.PushAsync(popup, true);
        }

        private async void DeleteButton_Clicked(object sender, EventArgs e)
        {
            // The user must confirm first; cancelling leaves both the server and the list
            // untouched.
            bool res = await UserDialogs.Instance.ConfirmAsync(TranslationFactory.Translate("apiary_dissociate_content"), TranslationFactory.Translate("apiary_dissociate_title"));
            if (!res)
                return;

            // The delete frame binds its context to ".", so the sender carries the row's Apiary. A
            // missing Id returns before any loading dialog appears.
            Apiary apiary = (sender as View).BindingContext as Apiary;
            if (string.IsNullOrEmpty(apiary?.Id))
                return;

            UserDialogs.Instance.ShowLoading(TranslationFactory.Translate("loading"));
            // The Sync result is discarded; the list is rebuilt afterwards by LoadData.
            await new SyncJob().Sync<Apiary>("Apiary", "Dissociate", new Dictionary<string, string>() { { "apiaryId", apiary.Id } });
            UserDialogs.Instance.HideLoading();

            await LoadData();
        }

        private void IsAdmin_CheckedChanged(object sender, ToggledEventArgs e)
        {
            // The flag is set before regrouping so ManageApiaryList filters by the new mode.
            Model.IsAdmin = e.Value;
            ManageApiaryList();
        }

        private void AdminMode_Tapped(object sender, EventArgs e)
        {
            // Only flips the flag and, unlike IsAdmin_CheckedChanged, does not call
            // ManageApiaryList.
            Model.IsAdmin = !Model.IsAdmin;
        }

        private async void AddDomain_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new DomainPage(true));
        }

        /// <summary>
        /// Works on the main thread. The tapped card is the SwipeView's content, so its Parent is
        /// the SwipeView, whose Parent is the row layout bound to the Apiary. If the apiary is
        /// recorded as open, the swipe is closed with animation; otherwise it is reset without
        /// animation and opened with animation. The recorded state is then inverted and passed to
        /// ManageSwipeView.
        /// </summary>
        private void SelectApiaryButton_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SwipeView swipeView = ((sender as View).Parent) as SwipeView;
                swipeView.Open(OpenSwipeItem.TopItems, false);

                Apiary apiary = (swipeView.Parent as StackLayout).BindingContext as Apiary;
                if (apiary.IsSwipeOpen)
                {
                    swipeView.Close();
                }
                else
                {
                    swipeView.Close(false);

                    swipeView.Open(OpenSwipeItem.TopItems, true);
                }
                apiary.IsSwipeOpen = !apiary.IsSwipeOpen;
                ManageSwipeView(swipeView, apiary.IsSwipeOpen);
            });
        }

        private async void AssociateApiary_Tapped(object sender, EventArgs e)
        {
            // The add frame binds its context to ".", so the Apiary is the row's item; unlike
            // dissociation, no confirmation is asked.
            Apiary apiary = (sender as View).BindingContext as Apiary;
            if (string.IsNullOrEmpty(apiary?.Id))
                return;

            UserDialogs.Instance.ShowLoading(TranslationFactory.Translate("loading"));
            // Sends the "Associate" action with the apiary id; the list is then reloaded, so the
            // apiary moves out of the available list.
            await new SyncJob().Sync<Apiary>("Apiary", "Associate", new Dictionary<string, string>() { { "apiaryId", apiary.Id } });
            UserDialogs.Instance.HideLoading();

            await LoadData();
        }

        private void SwipeView_SwipeEnded(object sender, SwipeEndedEventArgs e)
        {
            // The sender's Parent is the row layout bound to the Apiary. Recording e.IsOpen keeps
            // IsSwipeOpen matching the real state after a manual swipe, so the next tap toggles
            // correctly.
            Apiary apiary = ((sender as SwipeView).Parent as StackLayout).BindingContext as Apiary;
            apiary.IsSwipeOpen = e.IsOpen;
            ManageSwipeView(sender as SwipeView, e.IsOpen);
        }

        private async void ChangeApiUrl_Tapped(object sender, EventArgs e)
        {
            // The prompt returns null on cancel and may return an empty string; both cases store
            // the default URL shown as the initial value.
            var value = await DisplayPromptAsync("API url", "Entrez l'url API souhaitée :", "Valider", "Annuler", "https://api.hive-service.example/Api/");
            if (string.IsNullOrEmpty(value))
            {
                await SecureStorageFactory.Set(Constants.ApiUrlKey, "https://api.hive-service.example/Api/");
            }
            else
            {
                await SecureStorageFactory.Set(Constants.ApiUrlKey, value);
            }

            // The value is read back from storage so the toast shows what was actually saved.
            var storageValue = await SecureStorageFactory.Get(Constants.ApiUrlKey);

            ToastFactory.ToastSuccess($"URL Api : {storageValue}");
        }

        /// <summary>
        /// Follows the user's language: a change raises Id's change, so every text translated
        /// through TranslationConverter is read again.
        /// </summary>
        private async Task ManageLanguage()
        {
            // The current user is fetched before the language id is read.
            await UserFactory.GetCurrentUser();
            Model.LanguageId = UserFactory.GetLanguageId();
        }

        private StackLayout ApiaryList;

        /// <summary>
        /// Page has navigation bar property
        /// </summary>
        /// <returns></returns>
        public new bool HasNavigationBar() => false;

        /// <summary>
        /// Builds the page layout
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            SetBinding(TitleProperty, new Binding("Id", converter: (IValueConverter)Application.Current.Resources["TranslationConverter"], converterParameter: "back"));

            var mainLayout = new StackLayout { Margin = new Thickness(0, 20, 0, 0) };

            // Header
            var headerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(20, 0)
            };

            var titleLayout = new StackLayout { Spacing = 0 };

            var titleLabel = new Label();
            titleLabel.SetBinding(Label.TextProperty, new Binding("Id", converter: (IValueConverter)Application.Current.Resources["TranslationConverter"], converterParameter: "apiary_title"));
            titleLabel.FontSize = 26;
            titleLayout.Children.Add(titleLabel);

            var subtitleLabel = new Label { FontSize = 26, FontAttributes = FontAttributes.Bold };
            var subtitleText = new FormattedString();
            var subtitleFirstSpan = new Span();
            subtitleFirstSpan.SetBinding(Span.TextProperty, new Binding("Id", converter: (IValueConverter)Application.Current.Resources["TranslationConverter"], converterParameter: "apiary_subtitle_first"));
            subtitleText.Spans.Add(subtitleFirstSpan);
            var subtitleSecondSpan = new Span();
            subtitleSecondSpan.SetBinding(Span.TextProperty, new Binding("Id", converter: (IValueConverter)Application.Current.Resources["TranslationConverter"], converterParameter: "apiary_subtitle_second"));
            subtitleSecondSpan.TextColor = (Color)Application.Current.Resources["MainColor"];
            subtitleText.Spans.Add(subtitleSecondSpan);
            subtitleLabel.FormattedText = subtitleText;
            titleLayout.Children.Add(subtitleLabel);

            headerLayout.Children.Add(titleLayout);

            var addApiaryLayout = new RelativeLayout();
            addApiaryLayout.SetBinding(IsVisibleProperty, new Binding("AvailableApiaries", converter: (IValueConverter)Application.Current.Resources["EmptyCollectionToBooleanConverter"]));
            addApiaryLayout.VerticalOptions = LayoutOptions.Center;
            addApiaryLayout.HorizontalOptions = LayoutOptions.EndAndExpand;
            addApiaryLayout.HeightRequest = 60;
            addApiaryLayout.WidthRequest = 44;

            var addApiaryImage = new Image
            {
                HeightRequest = 40,
                WidthRequest = 40,
                Source = "Plus"
            };
            var addApiaryTap = new TapGestureRecognizer();
            addApiaryTap.Tapped += AddApiary_Tapped;
            addApiaryImage.GestureRecognizers.Add(addApiaryTap);
            addApiaryLayout.Children.Add(addApiaryImage, Constraint.Constant(4), Constraint.Constant(10));

            var countFrame = new Frame
            {
                HasShadow = false,
                BackgroundColor = Color.Red,
                CornerRadius = 10,
                WidthRequest = 16,
                HeightRequest = 16,
                Padding = new Thickness(2),
                Margin = new Thickness(0)
            };
            var countLabel = new Label { TextColor = Color.White };
            countLabel.SetBinding(Label.TextProperty, new Binding("AvailableApiaries.Count"));
            countLabel.FontSize = 12;
            countLabel.HorizontalTextAlignment = TextAlignment.Center;
            countLabel.VerticalTextAlignment = TextAlignment.Center;
            countFrame.Content = countLabel;
            addApiaryLayout.Children.Add(countFrame, Constraint.Constant(28), Constraint.Constant(8));

            headerLayout.Children.Add(addApiaryLayout);
            mainLayout.Children.Add(headerLayout);

            // Content
            var refreshView = new RefreshView { Padding = new Thickness(20, 0) };
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsLoading"));
            refreshView.Refreshing += RefreshView_Refreshing;
            refreshView.HorizontalOptions = LayoutOptions.FillAndExpand;
            refreshView.VerticalOptions = LayoutOptions.FillAndExpand;

            var apiaryList = new StackLayout
            {
                StyleId = "ApiaryList",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            ApiaryList = apiaryList;

            var contentLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Admin mode
            var adminLayout = new StackLayout();
            adminLayout.SetBinding(IsVisibleProperty, new Binding("IsAccountAdmin"));
            adminLayout.Orientation = StackOrientation.Horizontal;
            adminLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            adminLayout.Margin = new Thickness(0, 0, 0, 20);

            var adminLabel = new Label
            {
                Text = "Mode administrateur",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 16
            };
            var changeApiUrlTap = new TapGestureRecognizer();
            changeApiUrlTap.Tapped += ChangeApiUrl_Tapped;
            adminLabel.GestureRecognizers.Add(changeApiUrlTap);
            adminLayout.Children.Add(adminLabel);

            var adminSwitch = new Switch();
            adminSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsAdmin"));
            IconTintColorEffect.SetTintColor(adminSwitch, (Color)Application.Current.Resources["MainColor"]);
            adminSwitch.VerticalOptions = LayoutOptions.Center;
            adminSwitch.HorizontalOptions = LayoutOptions.EndAndExpand;
            adminSwitch.Toggled += IsAdmin_CheckedChanged;
            adminLayout.Children.Add(adminSwitch);

            contentLayout.Children.Add(adminLayout);

            // Empty state
            var emptyLayout = new StackLayout();
            emptyLayout.SetBinding(IsVisibleProperty, new Binding("ApiaryLists", converter: (IValueConverter)Application.Current.Resources["ListIsNullOrEmptyConverter"]));
            emptyLayout.Padding = new Thickness(0);
            emptyLayout.Margin = new Thickness(0, 40, 0, 0);
            emptyLayout.Spacing = 0;
            emptyLayout.VerticalOptions = LayoutOptions.StartAndExpand;

            var emptyContentLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };

            var emptyImage = new Image();
            emptyImage.SetBinding(IsVisibleProperty, new Binding("AddDomainVisible"));
            emptyImage.Source = "apiaryEmptyState";
            emptyImage.WidthRequest = 160;
            emptyImage.HeightRequest = 160;
            emptyImage.HorizontalOptions = LayoutOptions.CenterAndExpand;
            emptyImage.Margin = new Thickness(0, 0, 0, 20);
            emptyContentLayout.Children.Add(emptyImage);

            var emptyTitleLabel = new Label();
            emptyTitleLabel.SetBinding(Label.TextProperty, new Binding("Id", converter: (IValueConverter)Application.Current.Resources["TranslationConverter"], converterParameter: "apiary_empty"));
            emptyTitleLabel.Style = (Style)Application.Current.Resources["NoDataTitle"];
            emptyTitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            emptyTitleLabel.IsVisible = false;
            emptyContentLayout.Children.Add(emptyTitleLabel);

            var emptyDetailLabel = new Label();
            emptyDetailLabel.SetBinding(Label.TextProperty, new Binding("Id", converter: (IValueConverter)Application.Current.Resources["TranslationConverter"], converterParameter: "apiary_empty_detail"));
            emptyDetailLabel.HorizontalTextAlignment = TextAlignment.Center;
            emptyDetailLabel.Margin = new Thickness(0, 20, 0, 0);
            emptyContentLayout.Children.Add(emptyDetailLabel);

            var eligibilityLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            var eligibilityText = new FormattedString();
            var eligibilityStartSpan = new Span();
            eligibilityStartSpan.SetBinding(Span.TextProperty, new Binding("Id", converter: (IValueConverter)Application.Current.Resources["TranslationConverter"], converterParameter: "apiary_empty_eligibility_start"));
            eligibilityText.Spans.Add(eligibilityStartSpan);
            var eligibilityCountSpan = new Span();
            eligibilityCountSpan.SetBinding(Span.TextProperty, new Binding("AvailableApiaries.Count"));
            eligibilityCountSpan.TextColor = (Color)Application.Current.Resources["MainColor"];
            eligibilityCountSpan.FontAttributes = FontAttributes.Bold;
            eligibilityText.Spans.Add(eligibilityCountSpan);
            var eligibilityEndSpan = new Span();
            eligibilityEndSpan.SetBinding(Span.TextProperty, new Binding("Id", converter: (IValueConverter)Application.Current.Resources["TranslationConverter"], converterParameter: "apiary_empty_eligibility_end"));
            eligibilityText.Spans.Add(eligibilityEndSpan);
            eligibilityLabel.FormattedText = eligibilityText;
            emptyContentLayout.Children.Add(eligibilityLabel);

            emptyLayout.Children.Add(emptyContentLayout);

            var addDomainLayout = new StackLayout();
            addDomainLayout.SetBinding(IsVisibleProperty, new Binding("AddDomainVisible"));
            addDomainLayout.Margin = new Thickness(0, 20);

            var addDomainButton = new Button
            {
                HeightRequest = 60,
                CornerRadius = 28,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 20, 0, 0)
            };
            addDomainButton.SetBinding(Button.TextProperty, new Binding("Id", converter: (IValueConverter)Application.Current.Resources["TranslationConverter"], converterParameter: "domain_add"));
            addDomainButton.Clicked += AddDomain_Clicked;
            addDomainButton.BackgroundColor = (Color)Application.Current.Resources["MainColor"];
            addDomainButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            addDomainLayout.Children.Add(addDomainButton);

            emptyLayout.Children.Add(addDomainLayout);
            contentLayout.Children.Add(emptyLayout);

            // Available apiaries
            var availableApiariesList = new ListView(ListViewCachingStrategy.RecycleElementAndDataTemplate);
            availableApiariesList.SetBinding(IsVisibleProperty, new Binding("AvailableApiariesVisible"));
            availableApiariesList.Refreshing += RefreshView_Refreshing;
            availableApiariesList.SetBinding(ListView.IsRefreshingProperty, new Binding("IsLoading"));
            availableApiariesList.IsPullToRefreshEnabled = true;
            availableApiariesList.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
            availableApiariesList.BackgroundColor = Color.Transparent;
            availableApiariesList.SetBinding(ListView.ItemsSourceProperty, new Binding("AvailableApiaries"));
            availableApiariesList.Margin = new Thickness(0, 20, 0, 0);
            availableApiariesList.SeparatorVisibility = SeparatorVisibility.None;
            availableApiariesList.HasUnevenRows = true;
            availableApiariesList.SelectionMode = ListViewSelectionMode.None;
            availableApiariesList.SeparatorColor = Color.Transparent;
            availableApiariesList.ItemTemplate = new DataTemplate(LoadAvailableApiaryTemplate);
            contentLayout.Children.Add(availableApiariesList);

            // Apiaries grouped by domain
            var apiariesList = new ListView(ListViewCachingStrategy.RecycleElementAndDataTemplate);
            apiariesList.SetBinding(IsVisibleProperty, new Binding("ApiaryLists", converter: (IValueConverter)Application.Current.Resources["EmptyCollectionToBooleanConverter"]));
            apiariesList.SetBinding(ListView.IsRefreshingProperty, new Binding("IsLoading"));
            apiariesList.IsPullToRefreshEnabled = true;
            apiariesList.Refreshing += RefreshView_Refreshing;
            apiariesList.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
            apiariesList.BackgroundColor = Color.Transparent;
            apiariesList.SetBinding(ListView.ItemsSourceProperty, new Binding("ApiaryLists"));
            apiariesList.Margin = new Thickness(0);
            apiariesList.IsGroupingEnabled = true;
            apiariesList.SeparatorVisibility = SeparatorVisibility.None;
            apiariesList.HasUnevenRows = true;
            apiariesList.SelectionMode = ListViewSelectionMode.None;
            apiariesList.SeparatorColor = Color.Transparent;
            apiariesList.GroupHeaderTemplate = CreateHeaderTemplate();
            apiariesList.ItemTemplate = new DataTemplate(LoadApiaryTemplate);
            contentLayout.Children.Add(apiariesList);

            apiaryList.Children.Add(contentLayout);
            refreshView.Content = apiaryList;
            mainLayout.Children.Add(refreshView);

            Content = mainLayout;
        }

        /// <summary>
        /// IsLoading drives the refresh indicator of the RefreshView and of both ListViews, so it
        /// is set here and cleared on both the success and the failure path.
        /// </summary>
        private async Task OnPageAppearing()
        {
            try
            {
                if (Model == null)
                {
                    return;
                }

                Model.IsLoading = true;

                try
                {
                    // Asks for the best accuracy with a three-second timeout. Any failure
                    // (permission, timeout, unavailable service) is swallowed, leaving
                    // Model.Location as it was, possibly null.
                    var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(3)));
                    Model.Location = location;
                }
                catch { }

                // Coordinates are formatted with the current culture, and any comma is replaced so
                // the URL segment uses a dot, e.g. 45,5 becomes "45.5". Without a location both
                // fall back to "0".
                var latitude = Model?.Location?.Latitude.ToString()?.Replace(",", ".") ?? "0";
                var longitude = Model?.Location?.Longitude.ToString()?.Replace(",", ".") ?? "0";

                // Overwrites the Apiaries set by the sync in LoadData; FindAvailable feeds the
                // badge count, the eligibility text and the available list.
                Model.Apiaries = await new SyncJob().Get<Apiary>(nameof(Apiary), $"FindByAccount/{latitude}/{longitude}");
                Model.AvailableApiaries = await new SyncJob().Get<Apiary>(nameof(Apiary), $"FindAvailable");

                // Regrouped again, because Apiaries was just replaced.
                ManageApiaryList();
                Model.IsLoading = false;
            }
            catch (Exception exception)
            {
                Model.IsLoading = false;
                ToastFactory.ToastError(TranslationFactory.Translate("error_unknown"));
            }
        }

        /// <summary>
        /// Builds one row per available apiary. Swiping reveals a plus frame that associates the
        /// apiary, and tapping the card toggles the swipe through SelectApiaryButton_Clicked.
        /// </summary>
        private ViewCell LoadAvailableApiaryTemplate()
        {
            var cell = new ViewCell();

            var cellLayout = new StackLayout
            {
                Padding = new Thickness(0, 5)
            };
            // Binding the context explicitly to "." lets the swipe handlers read the Apiary from
            // this layout through Parent lookups.
            cellLayout.SetBinding(BindableObject.BindingContextProperty, ".");
            cellLayout.SetAppThemeColor(VisualElement.BackgroundColorProperty, (Color)FindResource("BackgroundColorLight"), (Color)FindResource("BackgroundColorDark"));

            var swipeView = new SwipeView();
            swipeView.SwipeEnded += SwipeView_SwipeEnded;

            var addFrame = new Frame
            {
                CornerRadius = 15f,
                Margin = new Thickness(0, 0, 10, 0),
                Padding = new Thickness(40, 0),
                HasShadow = false,
                IsClippedToBounds = true,
                BackgroundColor = (Color)FindResource("SuccessColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The frame lives inside a SwipeItemView, so its context is bound explicitly to the
            // item, and AssociateApiary_Tapped can read the Apiary from the sender.
            addFrame.SetBinding(BindableObject.BindingContextProperty, ".");

            var addTap = new TapGestureRecognizer();
            addTap.Tapped += AssociateApiary_Tapped;
            addFrame.GestureRecognizers.Add(addTap);

            var plusImage = new Image
            {
                Source = "Plus",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            IconTintColorEffect.SetTintColor(plusImage, Color.White);
            addFrame.Content = plusImage;

            var addItemView = new SwipeItemView
            {
                Content = addFrame
            };
            swipeView.LeftItems = new SwipeItems { addItemView };

            var apiaryFrame = new Frame
            {
                HasShadow = false,
                CornerRadius = 15f,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            apiaryFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, (Color)FindResource("LockerBackgroundColorLight"), (Color)FindResource("LockerBackgroundColorDark"));

            var selectTap = new TapGestureRecognizer();
            selectTap.Tapped += SelectApiaryButton_Clicked;
            apiaryFrame.GestureRecognizers.Add(selectTap);

            var frameLayout = new StackLayout();

            var rowLayout = new StackLayout
            {
                Padding = new Thickness(15),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            // With caching disabled the picture is fetched each time; CacheValidity only applies
            // when caching is on.
            var pictureSource = new UriImageSource
            {
                CachingEnabled = false,
                CacheValidity = TimeSpan.FromDays(5)
            };
            pictureSource.SetBinding(UriImageSource.UriProperty, "PictureUrl");

            var pictureImage = new Image
            {
                HeightRequest = 60d,
                WidthRequest = 60d,
                IsEnabled = true,
                Source = pictureSource
            };
            rowLayout.Children.Add(pictureImage);

            var textLayout = new StackLayout
            {
                Spacing = 5d,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var nameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18d
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            textLayout.Children.Add(nameLabel);

            var locationLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var locationLabel = new Label
            {
                FontSize = 14d,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            var locationText = new FormattedString();

            var areaSpan = new Span();
            areaSpan.SetBinding(Span.TextProperty, "AreaName");
            locationText.Spans.Add(areaSpan);

            // Fixed separator between the area and sector names.
            locationText.Spans.Add(new Span { Text = ", " });

            var sectorSpan = new Span();
            sectorSpan.SetBinding(Span.TextProperty, "SectorName");
            locationText.Spans.Add(sectorSpan);

            locationLabel.FormattedText = locationText;
            locationLayout.Children.Add(locationLabel);
            textLayout.Children.Add(locationLayout);
            rowLayout.Children.Add(textLayout);
            frameLayout.Children.Add(rowLayout);
            apiaryFrame.Content = frameLayout;
            swipeView.Content = apiaryFrame;
            cellLayout.Children.Add(swipeView);
            cell.View = cellLayout;

            return cell;
        }

        /// <summary>
        /// Builds one row per associated apiary. Tapping the card opens the detail page, and
        /// swiping reveals a bin frame that dissociates the apiary after confirmation.
        /// </summary>
        private ViewCell LoadApiaryTemplate()
        {
            var deleteImage = new Image
            {
                Source = "bin",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            deleteImage.SetValue(IconTintColorEffect.TintColorProperty, Color.White);

            var deleteFrame = new Frame
            {
                CornerRadius = 15f,
                Margin = new Thickness(10, 0, 0, 0),
                Padding = new Thickness(40, 0),
                HasShadow = false,
                IsClippedToBounds = true,
                BackgroundColor = (Color)FindResource("MainColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = deleteImage
            };
            // Explicit binding so DeleteButton_Clicked gets the Apiary from its sender.
            deleteFrame.SetBinding(BindableObject.BindingContextProperty, ".");
            var deleteTap = new TapGestureRecognizer();
            deleteTap.Tapped += DeleteButton_Clicked;
            deleteFrame.GestureRecognizers.Add(deleteTap);

            var swipeItems = new SwipeItems
            {
                new SwipeItemView { Content = deleteFrame }
            };

            var pictureSource = new UriImageSource
            {
                CachingEnabled = false,
                CacheValidity = TimeSpan.FromDays(5)
            };
            pictureSource.SetBinding(UriImageSource.UriProperty, "PictureUrl");

            var picture = new Image
            {
                HeightRequest = 60,
                WidthRequest = 60,
                IsEnabled = true,
                Source = pictureSource
            };

            var nameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            // TextAlignment comes from each Apiary, so text alignment can differ per row; the info
            // and distance labels use the same binding.
            nameLabel.SetBinding(Label.HorizontalTextAlignmentProperty, "TextAlignment");

            var infoLabel = new Label
            {
                FontSize = 14
            };
            infoLabel.SetBinding(Label.TextProperty, "LockerInfo");
            infoLabel.SetBinding(Label.HorizontalTextAlignmentProperty, "TextAlignment");

            var distanceLabel = new Label
            {
                FontSize = 12,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center
            };
            distanceLabel.SetBinding(Label.TextProperty, "DistanceInMetersText");
            distanceLabel.SetBinding(Label.HorizontalTextAlignmentProperty, "TextAlignment");

            var distanceLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                Children = { distanceLabel }
            };
            // The distance row is bound to the same text through NotNullToBooleanConverter, so it
            // is shown only when a distance text exists.
            distanceLayout.SetBinding(VisualElement.IsVisibleProperty, "DistanceInMetersText",
                converter: (IValueConverter)FindResource("NotNullToBooleanConverter"));

            var textLayout = new StackLayout
            {
                Spacing = 5,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { nameLabel, infoLabel, distanceLayout }
            };

            var nextImage = new Image
            {
                HeightRequest = 24,
                WidthRequest = 24,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "next.png"
            };

            var nextLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { nextImage }
            };

            var contentLayout = new StackLayout
            {
                Margin = new Thickness(0),
                IsClippedToBounds = true,
                Padding = new Thickness(15),
                Spacing = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { picture, textLayout, nextLayout }
            };

            var apiaryFrame = new Frame
            {
                HasShadow = false,
                CornerRadius = 15f,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Content = contentLayout
            };
            apiaryFrame.SetOnAppTheme<object>(VisualElement.BackgroundColorProperty,
                FindResource("LockerBackgroundColorLight"),
                FindResource("LockerBackgroundColorDark"));
            var selectTap = new TapGestureRecognizer();
            selectTap.Tapped += SelectApiary_Tapped;
            apiaryFrame.GestureRecognizers.Add(selectTap);

            var swipeView = new SwipeView
            {
                RightItems = swipeItems,
                Content = apiaryFrame
            };
            // InvertBoolConverter disables the swipe, and with it the dissociate action, for
            // apiaries whose IsAdmin is true.
            swipeView.SetBinding(VisualElement.IsEnabledProperty, "IsAdmin",
                converter: (IValueConverter)FindResource("InvertBoolConverter"));

            var rootLayout = new StackLayout
            {
                Padding = new Thickness(0, 5),
                Children = { swipeView }
            };
            // Gives the row an explicit context of the item, which the nested frames inherit and
            // the tap handlers read.
            rootLayout.SetBinding(BindableObject.BindingContextProperty, ".");
            rootLayout.SetOnAppTheme<object>(VisualElement.BackgroundColorProperty,
                FindResource("BackgroundColorLight"),
                FindResource("BackgroundColorDark"));

            return new ViewCell { View = rootLayout };
        }

        /// <summary>
        /// Looks in the page's own resources first, then falls back to the application dictionary,
        /// whose indexer throws KeyNotFoundException if the key is in neither.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            return Application.Current.Resources[key];
        }
    }
}
