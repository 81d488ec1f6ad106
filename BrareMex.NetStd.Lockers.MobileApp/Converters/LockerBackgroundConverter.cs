/*
 * Picks a theme-aware locker background. It returns the selected color when the bound value is the
 * very object set as the BindingContext of the Frame passed as the parameter, and the default
 * color otherwise.
 */
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Converters;

public class LockerBackgroundConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var theme = Application.Current.RequestedTheme;
        var defaultValueAsColor = ((Color)Application.Current.Resources["LockerBackgroundColor" + theme]);
        if (value == null || parameter == null) return defaultValueAsColor;
        var frame = parameter as Frame;
        // == on object compares references, so an equal but distinct locker instance still gets
        // the default color.
        if (frame.BindingContext != null && value == frame.BindingContext)
        {
            return (Color)Application.Current.Resources["SelectedLockerBackgroundColor" + theme];
        }
        return defaultValueAsColor;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
