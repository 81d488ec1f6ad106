/*
 * One menu entry with a name, a command, chip and last-item flags, and a text colour taken from
 * the theme.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public partial class MenuItemViewModel : AbstractViewModel
    {
        /// <summary>
        /// The key depends on the user theme, for example "TextColorDark", "TextColorLight" or
        /// "TextColorUnspecified". It is read once, when the item is created.
        /// </summary>
        private Color _textColor = (Color)Xamarin.Forms.Application.Current.Resources[$"TextColor{Xamarin.Forms.Application.Current.UserAppTheme}"];

        [ObservableProperty]
        private string name;

        [ObservableProperty]
        private Command command;

        [ObservableProperty]
        private bool iconChip;

        [ObservableProperty]
        private bool isLast;

        /// <summary>
        /// The inverse of IsLast, offered for bindings.
        /// </summary>
        public bool IsNotLast => !IsLast;

        public Color TextColor
        {
            get => _textColor;
            set
            {
                _textColor = value;
            }
        }
    }
}
