namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
    using Rg.Plugins.Popup.Extensions;
    using System;
    using Xamarin.CommunityToolkit.Effects;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class ApiaryPage : AbstractContentPage
    {
        /// <summary>
        /// Builds one list cell for an apiary item: a tappable card inside a SwipeView whose
        /// right-hand swipe item deletes. Every binding path resolves against the item set as the
        /// cell's BindingContext.
        /// </summary>
        private ViewCell CreateApiaryCell()
        {
            var deleteImage = new Image
            {
                Source = "bin",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            // The bin icon is tinted white so it stands out against the MainColor frame behind it.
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
            // Binding the delete frame's context to the cell's item means the item travels with
            // the frame, so the tap handler can reach it through the sender.
            deleteFrame.SetBinding(BindableObject.BindingContextProperty, ".");
            var deleteTap = new TapGestureRecognizer();
            deleteTap.Tapped += DeleteButton_Clicked;
            deleteFrame.GestureRecognizers.Add(deleteTap);

            // Swiping reveals only this single item, a custom view rather than a SwipeItem, so the
            // rounded frame and its margin can be styled like the card.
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
            // The distance row appears only when DistanceInMetersText is not null. An item with no
            // distance then takes no vertical space in the text column.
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
            // SetOnAppTheme switches between the light and dark resources when the system theme
            // changes, without rebuilding the cell.
            apiaryFrame.SetOnAppTheme<object>(VisualElement.BackgroundColorProperty,
                FindResource("LockerBackgroundColorLight"),
                FindResource("LockerBackgroundColorDark"));
            // Tapping the card itself, but not the swipe area, opens the apiary.
            var selectTap = new TapGestureRecognizer();
            selectTap.Tapped += SelectApiary_Tapped;
            apiaryFrame.GestureRecognizers.Add(selectTap);

            var swipeView = new SwipeView
            {
                RightItems = swipeItems,
                Content = apiaryFrame
            };
            // The inverted binding disables the SwipeView when IsAdmin is true. Both swiping to
            // delete and tapping the card depend on it being enabled.
            swipeView.SetBinding(VisualElement.IsEnabledProperty, "IsAdmin",
                converter: (IValueConverter)FindResource("InvertBoolConverter"));

            var rootLayout = new StackLayout
            {
                Padding = new Thickness(0, 5),
                Children = { swipeView }
            };
            // The root layout takes the cell's item explicitly, and the nested views inherit it
            // from here.
            rootLayout.SetBinding(BindableObject.BindingContextProperty, ".");
            // The outer layout's colour matches the page background. The 5-unit vertical padding
            // then shows as a gap between cards rather than a band of another colour.
            rootLayout.SetOnAppTheme<object>(VisualElement.BackgroundColorProperty,
                FindResource("BackgroundColorLight"),
                FindResource("BackgroundColorDark"));

            return new ViewCell { View = rootLayout };
        }

        /// <summary>
        /// Looks in the page's own resources first, then falls back to the application's. The
        /// application indexer throws KeyNotFoundException when neither dictionary has the key, so
        /// every key used above must exist in one of them.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            return Application.Current.Resources[key];
        }
    }
}
