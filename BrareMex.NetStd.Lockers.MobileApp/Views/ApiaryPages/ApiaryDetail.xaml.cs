/*
 * Shows one apiary's lockers, opens a locker through the apiary's live connection, and keeps each
 * card's sensor values and expiry line current. Each time the page appears it makes a new
 * App.client, subscribes to its error, sensor and code-result events, and loads the list from the
 * server. On disappearing it unsubscribes and disconnects, so appear and disappear must stay
 * paired. A code request goes out through RequestLockerCode, and the answer comes back through
 * Client_CodeResultReceived, which opens the code popup for whatever locker is selected at that
 * moment. The card for each locker is built in code by LoadLockerTemplate, and its handlers are
 * this page's methods.
 */
using BrareMex.NetStd.Lockers.MobileApp.Extensions;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.Utilities;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using BrareMex.NetStd.Lockers.MobileApp.WebSocket;
using BrareMex.NetStd.Lockers.MobileApp.WebSocket.Models;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApiaryDetail : ContentPage
    {
        /// <summary>
        /// The view model that is also this page's BindingContext; the template bindings reach it
        /// through "BindingContext.X" paths with the page as source.
        /// </summary>
        public ApiaryDetailPageViewModel Model;

        public ICommand LongPressCommand { get; }

        /// <summary>
        /// Loads the XAML only, and sets no view model or binding context.
        /// </summary>
        public ApiaryDetail()
        {
            InitializeComponent();
        }

        /// <summary>
        /// IsAdmin is written onto the model before it becomes the binding context, so the first
        /// evaluation of the IsAdmin bindings already sees the right value.
        /// </summary>
        public ApiaryDetail(ApiaryDetailPageViewModel model, bool isAdmin = false)
        {
            InitializeComponent();

            Model = model;
            Model.IsAdmin    = isAdmin;
            this.BindingContext = Model;


            // Ticks every 100 ms for the life of the page; once the page is popped (no parent) the
            // timer stops, so a closed page is not kept alive and refreshed.
            Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
            {
                // Refresh timeline
                foreach (var locker in Model.Lockers)
                {
                    locker.RefreshLine();
                }

                return Parent != null;
            });
        }

        /// <summary>
        /// The whole body, including the base call, is queued to the main thread, so it runs after
        /// OnAppearing has returned.
        /// </summary>
        protected override void OnAppearing()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                base.OnAppearing();

                // Clears any earlier selection, so a code result arriving later can't open the
                // popup for a locker picked on a previous visit.
                Model.LockerSelected = null;

                // A new client replaces App.client on every appearance, built from the apiary id,
                // its connection URL and a label that joins the user's email and device name with
                // " - ".
                App.client = new MobileClient(Model.Apiary.Id, Model.Apiary.CanalUrlConnection,
                    UserFactory.CurrentUser.Email + " - " + DeviceInfo.Name);

                // These three subscriptions are removed again in OnDisappearing; adding one here
                // without removing it there would leave a disconnected client holding this page.
                App.client.ErrorReceived += Client_ErrorReceived;
                App.client.OnSensorResult += Client_OnSensorResult;
                App.client.CodeResultReceived += Client_CodeResultReceived;

                LoadData();
            });
        }

        /// <summary>
        /// Runs on the main thread and finds the first locker with a sensor whose Id equals
        /// model.SensorId. It copies the value and text onto that sensor, notifies that locker's
        /// sensor list, and stops searching. A sensor found with a null or empty Id is skipped, and
        /// the search goes on to the next locker.
        /// </summary>
        private void Client_OnSensorResult(SensorResultWebSocketModel model)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var locker in Model.Lockers)
                {
                    var sensor = locker.Sensors.FirstOrDefault(d => d.Id == model.SensorId);

                    if (!string.IsNullOrEmpty(sensor?.Id))
                    {
                        sensor.SensorValue     = model.SensorValue;
                        sensor.SensorValueText = model.SensorValueText;

                        locker.Sensors.CollectionChange();

                        break;
                    }
                }

                // Called whether or not a sensor matched, so the outer list is notified on every
                // sensor message.
                Model.Lockers.CollectionChange();
            });
        }

        /// <summary>
        /// Handlers are removed before awaiting Disconnect, so no event from this client reaches
        /// the page while it closes. App.client still points at the disconnected client afterwards,
        /// and RequestLockerCode's state check treats it as unavailable.
        /// </summary>
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            if (App.client != null)
            {
                App.client.ErrorReceived -= Client_ErrorReceived;
                App.client.OnSensorResult -= Client_OnSensorResult;
                App.client.CodeResultReceived -= Client_CodeResultReceived;

                await App.client.Disconnect();
            }
        }

        /// <summary>
        /// A new popup is made on each click, and its Closed event reloads the list so a newly
        /// added locker appears.
        /// </summary>
        private async void AddLocker_Clicked(object sender, EventArgs e)
        {
            var page = new Popup.AddLocker(Model.Apiary);

            page.Closed += AddLocker_Closed;

            await PopupNavigation.Instance.PushAsync(page);
        }

        private void AddLocker_Closed(object sender, EventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// Acts on the selected locker. When nothing is selected and the user is not admin,
        /// RequestLockerCode receives null and shows the error toast.
        /// </summary>
        private async void OpenLocker_Clicked(object sender, EventArgs e)
        {
            await RequestLockerCode(sender as View, Model.LockerSelected);
        }

        /// <summary>
        /// Reloads after the code popup closes, so the card picks up the state left by the opening.
        /// </summary>
        private void CodePage_Closed(object sender, EventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// Queued to the main thread, so it may run after its caller has returned. The add button
        /// is removed first, then the server list is fetched, and then the button is restored to
        /// match the new count. For apiary Id "42" and IsAdmin false, the path is
        /// "FindByApiary/42/False".
        /// </summary>
        private void LoadData()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Clear
                SetAddLockerButton(0);

                // Get
                var data = await new SyncJob().Get<LockerOwnership>("Locker", $"FindByApiary/{this.Model.Apiary.Id}/{this.Model.IsAdmin}");

                // Show
                Model.Lockers = new System.Collections.ObjectModel.ObservableCollection<LockerOwnership>(data ?? new List<LockerOwnership>());
                // A null response becomes an empty collection, so Model.Lockers is never null
                // after a load.
                Model.Lockers.CollectionChange();
                SetAddLockerButton(Model.Lockers.Count);

                // The new collection holds new objects, so the old selection would point at a
                // locker no longer in the list.
                Model.LockerSelected = null;
                Model.IsLoading      = false;
            });
        }

        /// <summary>
        /// The toolbar's add-locker button, for a list that holds lockers (the empty list shows its
        /// own button); 0 clears it.
        /// </summary>
        private void SetAddLockerButton(int lockerCount)
        {
            // Clearing first keeps repeated reloads from stacking buttons; a count of 3 leaves
            // exactly one add button.
            ToolbarItems.Clear();
            if (lockerCount == 0)
                return;

            var addLocker = new ToolbarItem { Text = TranslationFactory.Translate("locker_add") };
            addLocker.Clicked += AddLocker_Clicked;
            ToolbarItems.Add(addLocker);
        }

        /// <summary>
        /// On failure only the toast is shown. On success the popup is for Model.LockerSelected at
        /// the time the result arrives, which may differ from the locker the request was made for
        /// if the selection changed meanwhile.
        /// </summary>
        private async void Client_CodeResultReceived(bool success)
        {
            if (!success)
            {
                ShowConnectionError(TranslationFactory.Translate("apiary_unavailable"));

                return;
            }

            var page = new Popup.Code(Model.LockerSelected);

            page.Closed += CodePage_Closed;

            await PopupNavigation.Instance.PushAsync(page);
        }

        /// <summary>
        /// The enum member's name is what the user sees in the toast.
        /// </summary>
        private void Client_ErrorReceived(Models.Enums.WebSocketErrors error)
        {
            ShowConnectionError(error.ToString());
        }

        private void ShowConnectionError(string msg)
        {
            ToastFactory.ToastError(msg);
        }

        /// <summary>
        /// Toggles selection: tapping the selected card clears it and restores the apiary name as
        /// the title, and tapping another card selects it and shows its name.
        /// </summary>
        private void Locker_Tapped(object sender, EventArgs e)
        {
            var locker = (sender as View).BindingContext as LockerOwnership;

            if (Model.LockerSelected == locker)
            {
                Model.LockerSelected = null;
                Title = Model.Apiary.Name;
            }
            else
            {
                Model.LockerSelected = locker;
                Title = Model.LockerSelected.Name;
            }
        }

        /// <summary>
        /// Only the delete frame's tap gesture calls this, and that tap passes the Frame as sender.
        /// Any other sender is ignored. The locker is read from the frame's BindingContext, which
        /// the template binds to the item itself.
        /// </summary>
        private async void DeleteButton_Clicked(object sender, EventArgs e)
        {
            if (!(sender is Frame))
            {
                return;
            }

            var locker = (sender as View).BindingContext as LockerOwnership;
            var confirm = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(TranslationFactory.Translate("attribution_remove"),
                                                                                  TranslationFactory.Translate("removing"),
                                                                                  TranslationFactory.Translate("yes"),
                                                                                  TranslationFactory.Translate("no"));

            if (confirm)
            {
                // On failure the toast is shown and the list is left as it was; only a successful
                // delete reloads.
                var success = await new SyncJob().Delete<LockerOwnership>("Locker", "Impute", locker.Id);

                if (!success)
                {
                    ToastFactory.ToastError(TranslationFactory.Translate("error_occurred"));

                    return;
                }

                LoadData();
            }
        }

        private async void InfoButton_Clicked(object sender, EventArgs e)
        {
            // The ImageButton's BindingContext is bound to "." in the template, so this is the
            // card's LockerOwnership.
            var locker = (sender as View).BindingContext as LockerOwnership;

            await PopupNavigation.Instance.PushAsync(new Popup.LockerDetail(locker));
        }

        private async void ShareButton_Clicked(object sender, EventArgs e)
        {
            var locker = (sender as View).BindingContext as LockerOwnership;
            await PopupNavigation.Instance.PushAsync(new Popup.LockerShare(locker));
        }

        /// <summary>
        /// Wired to both the favourite frame's tap and the swipe item's Invoked. A sender whose
        /// BindingContext is not a LockerOwnership with an Id yields null here, and the method
        /// returns.
        /// </summary>
        private async void AddFavouriteLocker_Clicked(object sender, EventArgs e)
        {
            var locker = (sender as View).BindingContext as LockerOwnership;

            if (string.IsNullOrEmpty(locker?.Id))
            {
                return;
            }

            var model = new FavouriteLockerViewModel
            {
                Id = locker.Id
            };

            // The post's result is discarded, and the list is reloaded either way, so the star
            // shows what the server now reports.
            _ = await new SyncJob().Post("Locker", "Favourite", model);

            LoadData();
        }

        /// <summary>
        /// Pull-to-refresh reloads the same way as every other refresh on this page.
        /// </summary>
        private void RefreshView_Refreshing(object sender, EventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// Plays the tap effect first, so feedback is shown even when the request is refused below.
        /// A code is asked for only while the client is Connected and no earlier request is still
        /// running. The server's answer arrives later through CodeResultReceived.
        /// </summary>
        private async Task RequestLockerCode(View element, LockerOwnership locker) {
            await EffectUtility.LockerEffect(element);

            // The null-conditional chain counts a missing client or connection as not connected,
            // so all three cases show the same "apiary_unavailable" toast.
            if (App.client?.Connection?.State != Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connected) {
                ShowConnectionError(TranslationFactory.Translate("apiary_unavailable"));
                return;
            }

            // A tap made while a request is running is dropped without a message.
            if (!Model.CanClick) {
                return;
            }
            // Blocks repeat taps until the request finishes; the flag is reset in finally, so an
            // exception below does not leave taps blocked.
            Model.CanClick = false;

            try {
                if (Model.IsAdmin) {
                    // For admins, the card's Id is used to look up the ownership record, and the
                    // code request is then made for that ownership's Id.
                    var ownership = await new SyncJob().GetOne<LockerOwnership>("Locker", "GetOwnership", new string[] { locker.Id });
                    // This changes the list item itself, so the locker keeps the ownership Id, or
                    // null if none was found, until LoadData replaces the list.
                    locker.Id = ownership?.Id;
                }

                if (!string.IsNullOrEmpty(locker?.Id)) {
                    await App.client.CodeRequest(new CodeRequestWebSocketModel() {
                        LockerOwnershipId = locker.Id,
                        DestinationId = Model.Apiary.Id
                    });
                } else {
                    ToastFactory.ToastError(TranslationFactory.Translate("error_occurred"));
                }

                // Keeps CanClick false for another 500 ms after sending, which spaces repeat taps
                // at least that far apart.
                await Task.Delay(500);
            } finally {
                Model.CanClick = true;
            }
        }

        #region Templates

        /// <summary>
        /// Built on first use and reused, so every card on this page comes from one DataTemplate
        /// whose factory is LoadLockerTemplate.
        /// </summary>
        private DataTemplate lockerTemplate;
        /// <summary>
        /// The locker card, given to the lockers list by ApiaryLockerItemTemplateSelector.
        /// </summary>
        internal DataTemplate LockerTemplate => lockerTemplate ??= new DataTemplate(LoadLockerTemplate);

        /// <summary>
        /// Called once for each item the list displays. Bindings without a source read the item.
        /// Bindings with source: this read the page, through BindingContext, so they follow the
        /// view model's IsAdmin and LockerSelected.
        /// </summary>
        private View LoadLockerTemplate()
        {
            StackLayout container = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                IsClippedToBounds = true
            };
            // The whole card's visibility is bound to the item's Expired value through the
            // InvertBoolConverter resource.
            container.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expired", converter: (IValueConverter)GetResource("InvertBoolConverter")));

            // Normal and Selected set the same theme colour, so the list's own selection never
            // changes the background; the card colour comes from the LockerSelected binding on the
            // frame.
            VisualStateGroup commonStates = new VisualStateGroup { Name = "CommonStates" };
            VisualState normalState = new VisualState { Name = "Normal" };
            normalState.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = GetAppThemeBinding("BackgroundColorLight", "BackgroundColorDark")
            });
            commonStates.States.Add(normalState);
            VisualState selectedState = new VisualState { Name = "Selected" };
            selectedState.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = GetAppThemeBinding("BackgroundColorLight", "BackgroundColorDark")
            });
            commonStates.States.Add(selectedState);
            VisualStateManager.GetVisualStateGroups(container).Add(commonStates);

            SwipeView swipeView = new SwipeView();
            // Swiping is enabled through InvertBoolConverter on the page's IsAdmin, so the
            // favourite and delete actions follow the admin mode.
            swipeView.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.IsAdmin", converter: (IValueConverter)GetResource("InvertBoolConverter"), source: this));

            // Favourite action
            TapGestureRecognizer favouriteTap = new TapGestureRecognizer();
            favouriteTap.Tapped += AddFavouriteLocker_Clicked;
            Image favouriteImage = new Image
            {
                Source = "star",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            IconTintColorEffect.SetTintColor(favouriteImage, Color.White);
            Frame favouriteFrame = new Frame
            {
                CornerRadius = 15,
                Margin = new Thickness(0, 0, 10, 0),
                Padding = new Thickness(40, 0),
                HasShadow = false,
                IsClippedToBounds = true,
                BackgroundColor = (Color)GetResource("FavouriteColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Binding the frame's context to "." gives the tap handler the item through the
            // frame's BindingContext.
            favouriteFrame.SetBinding(BindableObject.BindingContextProperty, ".");
            favouriteFrame.GestureRecognizers.Add(favouriteTap);
            favouriteFrame.Content = favouriteImage;
            SwipeItemView favouriteItem = new SwipeItemView { Content = favouriteFrame };
            favouriteItem.Invoked += AddFavouriteLocker_Clicked;
            // Execute mode makes a completed left swipe invoke the favourite item without a
            // further tap.
            SwipeItems leftItems = new SwipeItems { Mode = SwipeMode.Execute };
            leftItems.Add(favouriteItem);
            swipeView.LeftItems = leftItems;

            // Delete action
            TapGestureRecognizer deleteTap = new TapGestureRecognizer();
            // The delete item has no Invoked handler, so deletion only happens through this tap on
            // the frame.
            deleteTap.Tapped += DeleteButton_Clicked;
            Image deleteImage = new Image
            {
                Source = "bin",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            IconTintColorEffect.SetTintColor(deleteImage, Color.White);
            Frame deleteFrame = new Frame
            {
                CornerRadius = 15,
                Margin = new Thickness(10, 0, 0, 0),
                Padding = new Thickness(40, 0),
                HasShadow = false,
                IsClippedToBounds = true,
                BackgroundColor = (Color)GetResource("MainColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            deleteFrame.SetBinding(BindableObject.BindingContextProperty, ".");
            deleteFrame.GestureRecognizers.Add(deleteTap);
            deleteFrame.Content = deleteImage;
            SwipeItemView deleteItem = new SwipeItemView { Content = deleteFrame };
            // Right items keep the default mode, so the delete frame stays open to be tapped.
            SwipeItems rightItems = new SwipeItems();
            rightItems.Add(deleteItem);
            swipeView.RightItems = rightItems;

            // Locker card
            Frame frame = new Frame
            {
                Margin = new Thickness(0, 5),
                Padding = new Thickness(0),
                HasShadow = false,
                CornerRadius = 15,
                IsClippedToBounds = true,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The converter receives the page's selected locker as the value and this frame as the
            // parameter. The binding is re-evaluated when the view model reports a LockerSelected
            // change, so every card can recolour on one tap.
            frame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BindingContext.LockerSelected", converter: (IValueConverter)GetResource("LockerBackgroundConverter"), converterParameter: frame, source: this));
            TapGestureRecognizer lockerTap = new TapGestureRecognizer();
            lockerTap.Tapped += Locker_Tapped;
            frame.GestureRecognizers.Add(lockerTap);

            StackLayout cardLayout = new StackLayout();

            StackLayout contentLayout = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsClippedToBounds = true,
                Padding = new Thickness(20, 15, 20, 5)
            };

            StackLayout headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            StackLayout infoLayout = new StackLayout
            {
                Spacing = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            StackLayout titleLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5
            };

            Image favouriteIcon = new Image
            {
                Source = "star",
                WidthRequest = 14,
                HeightRequest = 14,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            // The tint is set through a binding whose source is the theme colour resource chosen
            // when the card is built.
            favouriteIcon.SetBinding(IconTintColorEffect.TintColorProperty, GetAppThemeBinding("TextColorLight", "TextColorDark"));
            favouriteIcon.SetBinding(VisualElement.IsVisibleProperty, "IsFavourite");
            titleLayout.Children.Add(favouriteIcon);

            Label nameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            titleLayout.Children.Add(nameLabel);

            Label openingLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)GetResource("ThirdColor"),
                FontAttributes = FontAttributes.None,
                FontSize = 14
            };
            // openingLabel uses InvertBoolConverter on IsAdmin, while accountLabel below binds
            // IsAdmin directly, so the pair switches between opening text and account name with
            // the admin mode.
            openingLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsAdmin", converter: (IValueConverter)GetResource("InvertBoolConverter"), source: this));
            openingLabel.SetBinding(Label.TextProperty, "OpeningText");
            titleLayout.Children.Add(openingLabel);

            Label accountLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)GetResource("ThirdColor"),
                FontAttributes = FontAttributes.None,
                FontSize = 14
            };
            accountLabel.SetBinding(Label.TextProperty, "AccountFullname");
            accountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsAdmin", source: this));
            titleLayout.Children.Add(accountLabel);

            infoLayout.Children.Add(titleLayout);

            Label customNameLabel = new Label
            {
                TextColor = (Color)GetResource("ThirdColor"),
                FontAttributes = FontAttributes.None,
                FontSize = 16
            };
            customNameLabel.SetBinding(Label.TextProperty, "CustomName");
            infoLayout.Children.Add(customNameLabel);

            StackLayout sensorsLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            // The sensor row's visibility is bound to VisibleSensors through
            // ListIsNotNullOrEmptyConverter, and the same list feeds the bindable layout.
            sensorsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("VisibleSensors", converter: (IValueConverter)GetResource("ListIsNotNullOrEmptyConverter")));
            sensorsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "VisibleSensors");
            // Each sensor is built by CreateSensorValueTemplate, and its binding context is one entry
            // of VisibleSensors.
            BindableLayout.SetItemTemplate(sensorsLayout, CreateSensorValueTemplate());
            infoLayout.Children.Add(sensorsLayout);

            headerLayout.Children.Add(infoLayout);

            StackLayout remainingLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            // The remaining-time block's visibility uses InvertBoolConverter on IsOwner.
            remainingLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOwner", converter: (IValueConverter)GetResource("InvertBoolConverter")));

            Label remainingTimeLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = (Color)GetResource("ThirdColor")
            };
            // Each label's visibility is bound to the raw value through NotNullToBooleanConverter,
            // and its text to the matching preformatted string property.
            remainingTimeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("RemainingTime", converter: (IValueConverter)GetResource("NotNullToBooleanConverter")));
            remainingTimeLabel.SetBinding(Label.TextProperty, "RemainingTimeString");
            remainingLayout.Children.Add(remainingTimeLabel);

            Label remainingOpeningLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = (Color)GetResource("ThirdColor")
            };
            remainingOpeningLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("RemainingOpening", converter: (IValueConverter)GetResource("NotNullToBooleanConverter")));
            remainingOpeningLabel.SetBinding(Label.TextProperty, "RemainingOpeningString");
            remainingLayout.Children.Add(remainingOpeningLabel);

            headerLayout.Children.Add(remainingLayout);
            contentLayout.Children.Add(headerLayout);

            // Action bar
            StackLayout actionsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 5),
                Spacing = 60,
                HeightRequest = 40
            };

            Image closeImage = new Image();
            closeImage.SetBinding(Image.SourceProperty, "CloseIcon");
            closeImage.SetBinding(VisualElement.IsVisibleProperty, "HasCloseSensor");
            actionsLayout.Children.Add(closeImage);

            StackLayout shareLayout = new StackLayout();
            // The share area is bound through InvertBoolConverter on the page's IsAdmin, like the
            // swipe actions.
            shareLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsAdmin", converter: (IValueConverter)GetResource("InvertBoolConverter"), source: this));

            RelativeLayout shareButtonLayout = new RelativeLayout();
            shareButtonLayout.SetBinding(BindableObject.BindingContextProperty, ".");
            // The share button's visibility uses NotNullToBooleanConverter on Id, while
            // sharedImage below uses NullToBooleanConverter on the same Id.
            shareButtonLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Id", converter: (IValueConverter)GetResource("NotNullToBooleanConverter")));
            TapGestureRecognizer shareTap = new TapGestureRecognizer();
            shareTap.Tapped += ShareButton_Clicked;
            shareButtonLayout.GestureRecognizers.Add(shareTap);

            Image shareImage = new Image
            {
                Source = "users",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 36,
                WidthRequest = 36
            };
            ((ICollection<View>)shareButtonLayout.Children).Add(shareImage);

            Frame sharesBadge = new Frame
            {
                IsClippedToBounds = true,
                BackgroundColor = (Color)GetResource("MainColor"),
                HasShadow = false,
                CornerRadius = 7,
                Padding = new Thickness(0)
            };
            AbsoluteLayout.SetLayoutBounds(sharesBadge, new Rectangle(0, 0, 1, 1));
            // The badge is 14 by 14 at x 32 and y -6 over a 36-wide icon, so it sits across the
            // icon's top-right corner: it runs from 32 to 46 across and from -6 to 8 down.
            RelativeLayout.SetHeightConstraint(sharesBadge, Constraint.Constant(14));
            RelativeLayout.SetWidthConstraint(sharesBadge, Constraint.Constant(14));
            RelativeLayout.SetXConstraint(sharesBadge, Constraint.Constant(32));
            RelativeLayout.SetYConstraint(sharesBadge, Constraint.Constant(-6));
            // The badge's visibility and its label both come from Shares.Count; the visibility
            // uses NumberZeroVisibleConverter.
            sharesBadge.SetBinding(VisualElement.IsVisibleProperty, new Binding("Shares.Count", converter: (IValueConverter)GetResource("NumberZeroVisibleConverter")));

            StackLayout sharesCountLayout = new StackLayout();
            Label sharesCountLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 10
            };
            sharesCountLabel.SetBinding(Label.TextProperty, "Shares.Count");
            sharesCountLayout.Children.Add(sharesCountLabel);
            sharesBadge.Content = sharesCountLayout;
            ((ICollection<View>)shareButtonLayout.Children).Add(sharesBadge);

            shareLayout.Children.Add(shareButtonLayout);

            Image sharedImage = new Image
            {
                Source = "users",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            sharedImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Id", converter: (IValueConverter)GetResource("NullToBooleanConverter")));
            shareLayout.Children.Add(sharedImage);

            actionsLayout.Children.Add(shareLayout);

            ImageButton infoButton = new ImageButton { Source = "info" };
            // The button's context is bound to the item, which InfoButton_Clicked reads from the
            // sender.
            infoButton.SetBinding(BindableObject.BindingContextProperty, ".");
            infoButton.Clicked += InfoButton_Clicked;
            infoButton.BackgroundColor = Color.Transparent;
            actionsLayout.Children.Add(infoButton);

            contentLayout.Children.Add(actionsLayout);
            cardLayout.Children.Add(contentLayout);

            // Expiration line
            Grid expirationGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
            ColumnDefinition lineColumn = new ColumnDefinition();
            // The red bar fills column 0 and the transparent box fills column 1, so the bar's
            // length follows the split between LineSizeBeforeExpiration and
            // SpaceLineSizeBeforeExpiration.
            lineColumn.SetBinding(ColumnDefinition.WidthProperty, "LineSizeBeforeExpiration");
            expirationGrid.ColumnDefinitions.Add(lineColumn);
            ColumnDefinition spaceColumn = new ColumnDefinition();
            spaceColumn.SetBinding(ColumnDefinition.WidthProperty, "SpaceLineSizeBeforeExpiration");
            expirationGrid.ColumnDefinitions.Add(spaceColumn);

            BoxView expirationLine = new BoxView
            {
                CornerRadius = new CornerRadius(1),
                HeightRequest = 2,
                BackgroundColor = Color.FromRgb(196, 36, 28)
            };
            Grid.SetColumn(expirationLine, 0);
            expirationGrid.Children.Add(expirationLine);

            BoxView expirationSpace = new BoxView
            {
                HeightRequest = 2,
                BackgroundColor = Color.Transparent
            };
            Grid.SetColumn(expirationSpace, 1);
            expirationGrid.Children.Add(expirationSpace);

            cardLayout.Children.Add(expirationGrid);

            frame.Content = cardLayout;
            swipeView.Content = frame;
            container.Children.Add(swipeView);

            return container;
        }

        /// <summary>
        /// Looks in the page's resources first, then the application's. The application indexer
        /// throws when the key is absent there as well, so every key used in the template must
        /// exist in one of the two.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;

            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds in code the binding that {AppThemeBinding Light=..., Dark=...} makes in XAML, for
        /// the app theme of the moment (the extension itself needs the XAML loader's services). Both
        /// keys are looked up once, when this method runs.
        /// </summary>
        private BindingBase GetAppThemeBinding(string lightKey, string darkKey)
        {
            // The chosen resource becomes the binding's source with path ".", so the target gets
            // the resource value itself. An Unspecified UserAppTheme is not Dark, so the light key
            // is used even when the system is dark.
            return new Binding(".", source: GetResource(Application.Current.UserAppTheme == OSAppTheme.Dark ? darkKey : lightKey));
        }

        #endregion

        /// <summary>
        /// Each sensor becomes one label whose text is bound to SensorValueText, and its colour is
        /// looked up whenever a label is built.
        /// </summary>
        private DataTemplate CreateSensorValueTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    TextColor = FindColorResource("ThirdColor"),
                    FontAttributes = FontAttributes.None,
                    FontSize = 16
                };
                label.SetBinding(Label.TextProperty, "SensorValueText");
                return label;
            });
        }

        /// <summary>
        /// Checks the page's resources, then the application's, and accepts a value only if it is a
        /// Color. A missing key or a non-Color value returns default(Color) instead of throwing as
        /// GetResource does.
        /// </summary>
        private Color FindColorResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value) && value is Color pageColor)
            {
                return pageColor;
            }

            if (Application.Current?.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value)
                && value is Color appColor)
            {
                return appColor;
            }

            return default(Color);
        }
    }
}
