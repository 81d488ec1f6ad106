using BrareMex.NetStd.Lockers.MobileApp.Controls;
using BrareMex.NetStd.Lockers.MobileApp.Models;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Acr.UserDialogs;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApiaryDetail : ContentPage
    {
        public ApiaryDetail()
        {
            InitializeComponent();
        }

        #region Overrides

        /// <summary>
        /// When the page's binding context is an ApiaryViewModel, the list selector is shown only
        /// if that view model has at least one visible sensor. With any other context, or none, the
        /// selector's visibility is left as it is.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is ApiaryViewModel)
            {
                ApiaryViewModel viewModel = (ApiaryViewModel)BindingContext;

                LockerListSelect.IsVisible = viewModel.VisibleSensors.Count > 0;
            }
        }

        #endregion

        #region Templates

        /// <summary>
        /// Builds the card for one locker in code rather than XAML. The template's binding context
        /// is the locker item, so bindings marked with source: this read the page's view model
        /// through BindingContext. All other bindings read the locker itself.
        /// </summary>
        private View LoadLockerTemplate()
        {
            StackLayout container = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                IsClippedToBounds = true
            };
            // Expired lockers get a template instance but are hidden. The whole container is
            // collapsed when Expired is true.
            container.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expired", converter: (IValueConverter)GetResource("InvertBoolConverter")));

            // Normal and Selected set the same themed background. Selecting a row therefore does
            // not repaint it, and the card's own colour binding below stays in charge.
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
            // Swiping is turned off for admins, so the favourite and delete actions only work for
            // non-admin users.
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
            // Binding the frame's context to "." hands the locker item to the tap handler as the
            // sender's BindingContext.
            favouriteFrame.SetBinding(BindableObject.BindingContextProperty, ".");
            favouriteFrame.GestureRecognizers.Add(favouriteTap);
            favouriteFrame.Content = favouriteImage;
            SwipeItemView favouriteItem = new SwipeItemView { Content = favouriteFrame };
            // The same handler is wired to the tap and to Invoked. With Execute mode, a full swipe
            // runs the action without tapping, and a tap on the revealed item also runs it.
            favouriteItem.Invoked += AddFavouriteLocker_Clicked;
            SwipeItems leftItems = new SwipeItems { Mode = SwipeMode.Execute };
            leftItems.Add(favouriteItem);
            swipeView.LeftItems = leftItems;

            // Delete action
            TapGestureRecognizer deleteTap = new TapGestureRecognizer();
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
            // As with the favourite frame, the tap handler receives the locker item through the
            // frame's BindingContext.
            deleteFrame.SetBinding(BindableObject.BindingContextProperty, ".");
            deleteFrame.GestureRecognizers.Add(deleteTap);
            deleteFrame.Content = deleteImage;
            SwipeItemView deleteItem = new SwipeItemView { Content = deleteFrame };
            // Only the tap recognizer runs the delete handler, and the default Reveal mode
            // applies. A swipe just uncovers the button, so deleting always needs an explicit tap.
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
            // The background depends on the page's LockerSelected value. The converter also
            // receives this frame, so it can compare the selection with this card's own locker.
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
            // The star's tint follows the light or dark theme. The star shows only for favourites.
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
            // Non-admins see the opening text. Admins see the account's full name in the same
            // spot, because accountLabel uses the opposite condition.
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
            // The sensor row collapses when VisibleSensors is null or empty. This keeps an empty
            // row from taking up height.
            sensorsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("VisibleSensors", converter: (IValueConverter)GetResource("ListIsNotNullOrEmptyConverter")));
            sensorsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "VisibleSensors");
            // Each sensor is built by LoadSensorTemplate, and its binding context is one entry of
            // VisibleSensors.
            BindableLayout.SetItemTemplate(sensorsLayout, new DataTemplate(LoadSensorTemplate));
            infoLayout.Children.Add(sensorsLayout);

            headerLayout.Children.Add(infoLayout);

            StackLayout remainingLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            // Remaining time and remaining openings are hidden from the owner. They only appear
            // for users who were given access.
            remainingLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOwner", converter: (IValueConverter)GetResource("InvertBoolConverter")));

            Label remainingTimeLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = (Color)GetResource("ThirdColor")
            };
            // Each line shows only when its underlying value is non-null. A null RemainingTime or
            // RemainingOpening means there is nothing to show.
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
            // The share area is hidden from admins, like the swipe actions and the opening label.
            shareLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsAdmin", converter: (IValueConverter)GetResource("InvertBoolConverter"), source: this));

            RelativeLayout shareButtonLayout = new RelativeLayout();
            // The share icon's layout gets the locker as its context, so ShareButton_Clicked can
            // read it from the sender.
            shareButtonLayout.SetBinding(BindableObject.BindingContextProperty, ".");
            // The share button shows only when the locker has an Id. Without one, the plain
            // sharedImage below is shown instead, because its converter uses the inverse null
            // check.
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
            shareButtonLayout.Children.Add(shareImage);

            Frame sharesBadge = new Frame
            {
                IsClippedToBounds = true,
                BackgroundColor = (Color)GetResource("MainColor"),
                HasShadow = false,
                CornerRadius = 7,
                Padding = new Thickness(0)
            };
            AbsoluteLayout.SetLayoutBounds(sharesBadge, new Rectangle(0, 0, 1, 1));
            RelativeLayout.SetHeightConstraint(sharesBadge, Constraint.Constant(14));
            RelativeLayout.SetWidthConstraint(sharesBadge, Constraint.Constant(14));
            // The badge sits at a fixed point, 32 units from the left and 6 above the top. Its
            // 14-unit size makes it overlap the top-right corner of the 36-unit icon.
            RelativeLayout.SetXConstraint(sharesBadge, Constraint.RelativeToParent(parent => parent.Width * 0 + 32));
            RelativeLayout.SetYConstraint(sharesBadge, Constraint.Constant(-6));
            // The badge is shown or hidden from Shares.Count through NumberZeroVisibleConverter. A
            // null Shares makes the path fail to resolve, so the converter sees no count.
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
            shareButtonLayout.Children.Add(sharesBadge);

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
            // The info button gets the locker as its context, so InfoButton_Clicked can read it
            // from the sender.
            infoButton.SetBinding(BindableObject.BindingContextProperty, ".");
            infoButton.Clicked += InfoButton_Clicked;
            infoButton.BackgroundColor = Color.Transparent;
            actionsLayout.Children.Add(infoButton);

            contentLayout.Children.Add(actionsLayout);
            cardLayout.Children.Add(contentLayout);

            // Expiration line
            Grid expirationGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
            ColumnDefinition lineColumn = new ColumnDefinition();
            // The two column widths come from the locker and split the card's width. The red part
            // shows the time used before expiry. For example, widths of 3* and 1* give a line
            // across three quarters of the card.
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

            // This transparent box fills the second column, so the red line covers only the first
            // column's share.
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
        /// A key in the page's own resources wins over the same key in the app's resources. A key
        /// missing from both makes the application dictionary indexer throw.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;

            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds in code the binding that {AppThemeBinding Light=..., Dark=...} makes in XAML. The
        /// value is chosen by the current app theme and follows theme changes. Both keys are looked
        /// up once, when this method runs.
        /// </summary>
        private BindingBase GetAppThemeBinding(string lightKey, string darkKey)
        {
            AppThemeBindingExtension extension = new AppThemeBindingExtension
            {
                Light = GetResource(lightKey),
                Dark = GetResource(darkKey)
            };

            // ProvideValue is given no service provider. The values were set directly, so there is
            // nothing to resolve from XAML.
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
        }

        #endregion
    }
}
