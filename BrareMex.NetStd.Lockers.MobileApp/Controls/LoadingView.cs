using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Controls;

/// <summary>
/// A running indicator shown while the page's model IsLoading.
/// </summary>
public class LoadingView : ContentView
{
    public LoadingView()
    {
        var indicator = new ActivityIndicator { Color = (Color)Application.Current.Resources["MainColor"] };
        indicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
        this.SetBinding(IsVisibleProperty, "IsLoading");
        Content = indicator;
    }
}
