using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
  public partial class ApiaryPage : AbstractContentPage
  {
    #region Public Constructors

    public ApiaryPage(ITelemetryService telemetryService, IPopupService popupService)
       : base("ALL_Tags.ApiariesLabel", telemetryService, popupService)
    {
      InitializeComponent();
    }

    #endregion Public Constructors

    #region Private Methods

    private async void AssociateApiary_Tapped(object sender, EventArgs e)
    {
      IbaResetApiaryIdHandler ibaResetApiaryId = SimpleDependencyResolver.Current.ResolveService<IbaResetApiaryIdHandler>();
      IOperationResultHandler<Api.Contracts.Models.ApiaryResultDisplayModel> operationResultHandler = SimpleDependencyResolver.Current.ResolveService<IOperationResultHandler<Api.Contracts.Models.ApiaryResultDisplayModel>>();

      operationResultHandler.OperationResult = await ibaResetApiaryId.GetResultAsync();

      switch (operationResultHandler.OperationResult.Severity)
      {
        case TransportObjects.Enums.eSeverity.eOk:
          await FlipPage(nameof(AddApiaryPage));

          break;

        case TransportObjects.Enums.eSeverity.eInternalError:
          _ = await ShowErrorMessageBoxAsync(operationResultHandler.OperationResult.MessageList, AppResources.LBL_SystemErrorHeading, AppResources.MSG_SystemError);

          break;

        default:
          await base.OnOperationSeverityErrorAsync<ApiaryPage, ApiaryViewModel, IApiaryViewModel>();

          break;
      }
    }

    private ViewCell CreateApiaryCell()
    {
      var cell = new ViewCell();

      var cellLayout = new StackLayout
      {
        Padding = new Thickness(0, 5)
      };
      cellLayout.SetBinding(BindableObject.BindingContextProperty, ".");
      cellLayout.SetAppThemeColor(VisualElement.BackgroundColorProperty, (Color)GetStaticResource("BackgroundColorLight"), (Color)GetStaticResource("BackgroundColorDark"));

      var swipeView = new SwipeView();
      swipeView.SwipeEnded += SwipeView_SwipeEnded;

      var addFrame = new Frame
      {
        CornerRadius = 15f,
        Margin = new Thickness(0, 0, 10, 0),
        Padding = new Thickness(40, 0),
        HasShadow = false,
        IsClippedToBounds = true,
        BackgroundColor = (Color)GetStaticResource("SuccessColor"),
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand
      };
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
      apiaryFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, (Color)GetStaticResource("LockerBackgroundColorLight"), (Color)GetStaticResource("LockerBackgroundColorDark"));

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

    private object GetStaticResource(string key)
    {
      if (Resources != null && Resources.TryGetValue(key, out object value))
      {
        return value;
      }

      return Application.Current.Resources[key];
    }

    private async void SelectApiaryButton_Clicked(object sender, EventArgs e)
    {
      try
      {
        var selectedApiary = ((Frame)sender).BindingContext as Api.Contracts.Models.ApiaryResultDisplayModel;
        IOperationResultHandler<string> operationResultHandler = SimpleDependencyResolver.Current.ResolveService<IOperationResultHandler<string>>();

        IbaSelectSectorHandler ibaSelectSector = SimpleDependencyResolver.Current.ResolveService<IbaSelectSectorHandler>();

        if (ibaSelectSector is null)
        {
          LogService.LogError(nameof(ApiaryPage), nameof(SelectApiaryButton_Clicked), 0, $"No selecting sector service");

          return;
        }

        operationResultHandler.OperationResult = await ibaSelectSector.TestResultAsync(selectedApiary.AccessGuid.ToString()); // Set the sector of the apiary

        switch (operationResultHandler.OperationResult.Severity)
        {
          case TransportObjects.Enums.eSeverity.eOk:
            _ = Task.Run(() => FlipPage(nameof(ApiaryViewPage)));
            break;

          case TransportObjects.Enums.eSeverity.eInternalError:
            _ = await ShowErrorMessageBoxAsync(operationResultHandler.OperationResult.MessageList, AppResources.LBL_SystemErrorHeading, AppResources.MSG_SystemError);

            break;

          default:
            await base.OnOperationSeverityErrorAsync<ApiaryPage, ApiaryViewModel, IApiaryViewModel>();

            break;
        }
      }
      catch (Exception ex1)
      {
        base.LogService.LogError(nameof(ApiaryPage), nameof(SelectApiaryButton_Clicked), 0, $"{ex1.Message}");
#if DEBUG
        throw;
#endif
      }
    }

    private void SwipeView_SwipeEnded(object sender, SwipeEndedEventArgs e)
    {
      if (sender is not SwipeView swipeView)
      {
        return;
      }

      try
      {
        swipeView.Close();
      }
      catch (Exception ex)
      {
        base.LogService.LogError(nameof(ApiaryPage), nameof(SwipeView_SwipeEnded), 0, $"{ex.Message}");
#if DEBUG
        throw;
#endif
      }
    }

    #endregion Private Methods
  }
}
