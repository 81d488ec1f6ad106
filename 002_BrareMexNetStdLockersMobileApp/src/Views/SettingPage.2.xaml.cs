using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingPage : ContentPage
    {
    }
}
