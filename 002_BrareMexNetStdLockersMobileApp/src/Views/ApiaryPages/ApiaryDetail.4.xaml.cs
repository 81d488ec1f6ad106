namespace BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages
{
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using Acr.UserDialogs;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using Rg.Plugins.Popup.Services;
    using Humanizer;

    using BrareMex.NetStd.Lockers.MobileApp.ViewModels;

    public partial class ApiaryDetail : ContentPage
    {
        private DataTemplate CreateSensorValueTemplate()
        {
            // The factory runs once per item, so each item gets its own label and its colour is
            // looked up when the item is created.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    TextColor = FindColorResource("ThirdColor"),
                    FontAttributes = FontAttributes.None,
                    FontSize = 16
                };
                label.SetBinding(Label.TextProperty, "SensorValueText");
                return label;
            });
        }

        private Color FindColorResource(string key)
        {
            // Page resources are checked before application resources, so a page-level entry with
            // the same key overrides the app-wide one. An entry whose value is not a Color is
            // passed over.
            if (Resources != null && Resources.TryGetValue(key, out var value) && value is Color pageColor)
            {
                return pageColor;
            }

            if (Application.Current?.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value)
                && value is Color appColor)
            {
                return appColor;
            }

            // A missing key returns default(Color) instead of throwing.
            return default(Color);
        }
    }
}
