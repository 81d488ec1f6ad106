using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Effects;

namespace BrareMex.NetStd.Lockers.MobileApp.Views;

/// <summary>
/// Page des ruchers
/// </summary>
public partial class ApiaryPage : AbstractContentPage
{
    /// <summary>
    /// Holds this page so the event handlers can pass it to the view model commands as an
    /// IContentPage; set at the start of InitializeComponent.
    /// </summary>
    private ApiaryPage Page;
    /// <summary>
    /// The outer stack that the refresh view wraps; it holds the admin switch, the empty state and
    /// both apiary lists.
    /// </summary>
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
        Page = this;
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
        apiariesList.GroupHeaderTemplate = new DataTemplate(LoadApiaryGroupHeaderTemplate);
        apiariesList.ItemTemplate = new DataTemplate(LoadApiaryTemplate);
        contentLayout.Children.Add(apiariesList);

        apiaryList.Children.Add(contentLayout);
        refreshView.Content = apiaryList;
        mainLayout.Children.Add(refreshView);

        Content = mainLayout;
    }

    #region Commands
    /// <summary>
    /// Add an apiary
    /// </summary>
    private void AddApiary_Tapped(object sender, EventArgs e) =>
        (BindingContext as ApiaryPageViewModel)?.AddApiaryCommand.Execute(Page as IContentPage);

    /// <summary>
    /// Refresh view event
    /// </summary>
    private void RefreshView_Refreshing(object sender, EventArgs e) =>
        (BindingContext as ApiaryPageViewModel)?.RefreshCommand.Execute(Page as IContentPage);

    /// <summary>
    /// 'Is admin checked' has changed
    /// </summary>
    private void IsAdmin_CheckedChanged(object sender, ToggledEventArgs e) =>
        (BindingContext as ApiaryPageViewModel)?.IsAdminToggledCommand.Execute(Page as IContentPage);

    /// <summary>
    /// PIN code cell tapped
    /// </summary>
    private void PinCodeCell_Tapped(object sender, ItemTappedEventArgs e) =>
        (BindingContext as ApiaryPageViewModel)?.PinCodeCellTappedCommand.Execute((e.Item as Apiary, Page as IContentPage));

    /// <summary>
    /// Remove PIN code
    /// </summary>
    private void RemovePinCode_Tapped(object sender, EventArgs e) =>
       (BindingContext as ApiaryPageViewModel)?.RemovePinCodeCommand.Execute((((sender as Grid)?.BindingContext as ApiaryList)?.Key, Page as IContentPage));

    /// <summary>
    /// Change PIN code
    /// </summary>
    private void ChangePinCode_Tapped(object sender, EventArgs e) =>
        (BindingContext as ApiaryPageViewModel)?.ChangePinCodeCommand.Execute((((sender as Grid)?.BindingContext as ApiaryList)?.Key, Page as IContentPage));

    /// <summary>
    /// Change rucher order
    /// </summary>
    private void MoveUp_Tapped(object sender, EventArgs e) =>
        (BindingContext as ApiaryPageViewModel)?.MoveUpApiaryCommand.Execute((((sender as Grid)?.BindingContext as ApiaryList)?.Key, Page as IContentPage));

    /// <summary>
    /// 'Add a domain' action
    /// </summary>
    private void AddDomain_Clicked(object sender, EventArgs e) =>
        (BindingContext as ApiaryPageViewModel)?.AddDomainCommand.Execute((sender as Button)?.BindingContext as ApiaryList);

    /// <summary>
    /// 'Change the API URL' action
    /// </summary>
    private void ChangeApiUrl_Tapped(object sender, EventArgs e) =>
        (BindingContext as ApiaryPageViewModel)?.ChangeApiUrlCommand.Execute(((sender as Label)?.BindingContext as ApiaryList));
    #endregion
}
