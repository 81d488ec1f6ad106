// Stands in for Rg.Plugins.Popup's PopupPage and its scale animation settings, as the app's popups use them.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Pages")]
[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Animations")]

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { Center, Left, Top, Right, Bottom }
}

namespace Rg.Plugins.Popup.Animations
{
    using Rg.Plugins.Popup.Enums;

    public class ScaleAnimation
    {
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Center;
        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Center;
        public Easing EasingIn { get; set; } = Easing.SinOut;
        public Easing EasingOut { get; set; } = Easing.SinIn;
    }
}

namespace Rg.Plugins.Popup.Pages
{
    using Rg.Plugins.Popup.Animations;
    using Rg.Plugins.Popup.Services;

    public class PopupPage : ContentPage
    {
        public ScaleAnimation Animation { get; set; } = new ScaleAnimation();
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
        public bool BackgroundInputTransparent { get; set; }
        public bool HasSystemPadding { get; set; } = true;
        public bool SystemGesturesAreEnabled { get; set; } = true;

        // What a tap outside the popup does: the driver's way to tap the background.
        public void SendBackgroundClick()
        {
            // Unlike Rg.Plugins.Popup, this stub raises no BackgroundClicked event and calls no
            // overridable OnBackgroundClicked; only CloseWhenBackgroundIsClicked decides whether
            // the popup is removed.
            if (CloseWhenBackgroundIsClicked) PopupNavigation.Instance.Remove(this);
        }
    }
}
