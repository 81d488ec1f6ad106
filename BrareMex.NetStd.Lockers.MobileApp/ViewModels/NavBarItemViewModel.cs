/*
 * A navigation-bar tab with a title, position and chip colour. Select and UnSelect switch the chip
 * between the main colour and the unselected colour.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public partial class NavBarItemViewModel : AbstractViewModel
    {
        /// <summary>
        /// Static colours are resolved once, when the type is first used, so the "ThirdColor"
        /// resource must already be loaded by then.
        /// </summary>
        private readonly static Color LightColor = (Color)Xamarin.Forms.Application.Current.Resources["ThirdColor"];
        private readonly static Color DarkColor = Color.FromHex("#545454");

        [ObservableProperty]
        private string title;

        [ObservableProperty]
        private int position;

        /// <summary>
        /// New items start with the light colour, whatever the theme, until UnSelect or Select
        /// runs.
        /// </summary>
        [ObservableProperty]
        private Color chipColor = LightColor;

        public void UnSelect()
        {
            ChipColor = GetColorForTheme(LightColor, DarkColor);
        }

        public void Select()
        {
            // Looked up from resources on every call.
            ChipColor = (Color)Xamarin.Forms.Application.Current.Resources["MainColor"];
        }
    }
}
