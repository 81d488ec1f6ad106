/*
 * A view whose items come from a fixed collection of three numbers, and which toggles a frame's
 * border each time that frame is tapped.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Loan : ContentView
    {
        public ObservableCollection<int> Datas { get; set; } = new ObservableCollection<int>()
        {
            1,2,3
        };
        public Loan()
        {
            InitializeComponent();
            // Bindings in the markup resolve against this view's own properties, such as Datas.
            BindingContext = this;
        }

        /// <summary>
        /// Light gray becomes transparent, and any other border color becomes light gray.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            (sender as Frame).BorderColor = (sender as Frame).BorderColor == Color.LightGray? Color.Transparent:Color.LightGray;
        }
    }
}
