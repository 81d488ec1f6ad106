/*
 * Picks a theme-aware background color for a contact row. It returns the selected color when the
 * bound value matches the first phone of the contact behind the Frame passed as the converter
 * parameter, and the default color otherwise.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Converters;

public class ContactBackgroundConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var theme = Application.Current.RequestedTheme;
        // Resource keys end with the current theme name, for example ContactBackgroundColorDark.
        // The default is looked up before any null check.
        var defaultValueAsColor = ((Color)Application.Current.Resources[$"ContactBackgroundColor{theme}"]);
        if (value == null || parameter == null) return defaultValueAsColor;
        var frame = parameter as Frame;
        if (frame?.BindingContext != null)
        {
            if (value.ToString() == (frame.BindingContext as Contact)?.Phones[0].ToString())
            {
                return (Color)Application.Current.Resources[$"SelectedContactBackgroundColor{theme}"];
            }
        }
        return defaultValueAsColor;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
