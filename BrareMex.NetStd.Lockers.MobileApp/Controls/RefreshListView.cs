using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Controls;

/// <summary>
/// A list that refreshes when pulled down, in the colour given by RefreshColor.
/// </summary>
public class RefreshListView : ListView
{
    public static readonly BindableProperty RefreshSourceProperty = BindableProperty.Create(nameof(RefreshSource), typeof(ImageSource), typeof(RefreshListView));
    public static readonly BindableProperty RefreshColorProperty = BindableProperty.Create(nameof(RefreshColor), typeof(Color), typeof(RefreshListView), Color.Default,
        propertyChanged: (b, o, n) => ((RefreshListView)b).RefreshControlColor = (Color)n);

    public RefreshListView()
    {
        IsPullToRefreshEnabled = true;
    }

    /// <summary>
    /// The image drawn by the refresh indicator.
    /// </summary>
    public ImageSource RefreshSource
    {
        get => (ImageSource)GetValue(RefreshSourceProperty);
        set => SetValue(RefreshSourceProperty, value);
    }

    public Color RefreshColor
    {
        get => (Color)GetValue(RefreshColorProperty);
        set => SetValue(RefreshColorProperty, value);
    }
}
