/*
 * Popup bound to a locker ownership that, when a button is clicked, closes itself and opens the
 * share detail page for the clicked view's locker.
 */
using BrareMex.NetStd.Lockers.MobileApp.Extensions;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LockerShare : AbstractPopup
    {
        public LockerOwnership Model;

        public LockerShare(LockerOwnership locker)
        {
            InitializeComponent();

            Model = locker;

            // The XAML bindings resolve against the locker passed to the constructor.
            this.BindingContext = Model;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs each time the popup appears, not only the first time.
            Model.Shares.CollectionChange();
        }

        private async void NewShare_Clicked(object sender, System.EventArgs e)
        {
            // The locker comes from the clicked view's binding context rather than from Model.
            LockerOwnership locker = (sender as View).BindingContext as LockerOwnership;

            Close();
            
            await Navigation.PushAsync(new SharePages.ShareDetail(locker));
        }
    }
}
