namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class SettingPage : ContentPage
    {
	}
}
