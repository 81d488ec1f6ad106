/*
 * A content view bound to itself, exposing three integers in Datas and toggling a tapped frame's
 * border.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages;

public partial class Free : ContentView
{
    public ObservableCollection<int> Datas { get; set; } = new() { 1, 2, 3 };
    public Free()
    {
        InitializeComponent();
        this.BindingContext = this;
    }

    /// <summary>
    /// A border that isn't light gray becomes light gray, and a light gray border becomes
    /// transparent.
    /// </summary>
    private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
    {
        (sender as Frame).BorderColor = (sender as Frame).BorderColor == Color.LightGray ? Color.Transparent : Color.LightGray;
    }
}
