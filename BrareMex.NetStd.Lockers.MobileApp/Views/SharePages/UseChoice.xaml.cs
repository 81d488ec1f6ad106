/*
 * Xamarin.Forms view whose XAML binds to the given share-details model; clicking its share button
 * asks that model to move the carousel to position 2.
 */
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.SharePages {
    public partial class UseChoice : ContentView {
        
        public ShareDetailsViewModel Model;
        
        public UseChoice(ShareDetailsViewModel model) {
            this.InitializeComponent();
            this.Model = model;
            // The XAML bindings resolve against this model, which the view keeps in a public
            // field.
            this.BindingContext = Model;
        }
        
        private void ShareButton_Clicked(object sender, System.EventArgs e) {
            Model.UpdateCarouselPosition(2);
        }
    }
}
