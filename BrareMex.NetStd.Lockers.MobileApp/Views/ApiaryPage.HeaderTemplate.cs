/*
 * Builds the header cells of the apiary page's grouped list. Each header is a rounded, shadowless
 * frame around a label bound to the group's Header. The frame's background follows the light or
 * dark app theme, and both colours are looked up by FindHeaderResource, first in the page's
 * resources and then in the application's.
 */
namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

    public partial class ApiaryPage
    {
        private DataTemplate CreateHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 16
                };
                headerLabel.SetBinding(Label.TextProperty, "Header");

                var headerFrame = new Frame
                {
                    HasShadow = false,
                    Padding = new Thickness(15, 10),
                    CornerRadius = 15,
                    Margin = new Thickness(0),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Content = headerLabel
                };
                // A key missing from both dictionaries gives null as that theme's colour.
                headerFrame.SetOnAppTheme<object>(
                    Frame.BackgroundColorProperty,
                    FindHeaderResource("ListHeaderBackgroundColorLight"),
                    FindHeaderResource("ListHeaderBackgroundColorDark"));

                var cell = new ViewCell { View = headerFrame };
                // Makes the iOS cell background transparent, so the list shows through around the
                // frame's rounded corners.
                cell.On<iOS>().SetDefaultBackgroundColor(Color.Transparent);
                return cell;
            });
        }

        private object FindHeaderResource(string key)
        {
            // The page's own resources are checked first, so a key on the page overrides the same
            // key on the application.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            var application = Xamarin.Forms.Application.Current;
            if (application?.Resources != null && application.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
