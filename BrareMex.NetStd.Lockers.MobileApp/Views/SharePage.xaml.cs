/*
 * Sets up a two-tab share screen, where each nav bar item's Position is the carousel index of the
 * sub-page added at that index. Swiping the carousel moves the selection between nav items, and
 * tapping a nav item moves the carousel. Each appearance sends a "LoadData" message.
 */
namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
    using System.Linq;

    using BrareMex.NetStd.Lockers.MobileApp.Factories;
    using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
    using BrareMex.NetStd.Lockers.MobileApp.Views.SharePages;
    using BrareMex.NetStd.Lockers.MobileApp.Views.ShareViews;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class SharePage : AbstractContentPage
    {
        public SharePageViewModel Model;

        public SharePage()
        {
            this.InitializeComponent();

            this.Model = new SharePageViewModel();
            this.BindingContext = this.Model;

            // Add order fixes the carousel index, so LockerShared pairs with Position 0 and
            // AccountShares with Position 1.
            this.Model.SubPages.Add(new LockerShared());
            this.Model.SubPages.Add(new AccountShares());
            this.Model.NavBar.Add(new NavBarItemViewModel { Title = TranslationFactory.Translate("share_withme_title"), Position = 0 });
            this.Model.NavBar.Add(new NavBarItemViewModel { Title = TranslationFactory.Translate("share_byme_title"), Position = 1 });
            // Marks the first tab selected at start; the null-conditional skips it if the nav bar
            // is empty.
            this.Model.NavBar.FirstOrDefault()?.Select();
        }

        /// <summary>
        /// Returning false leaves back handling to the default behaviour.
        /// </summary>
        protected override bool OnBackButtonPressed() { return false; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Send(this, "LoadData");
        }

        private async void AddShared_Tapped(object sender, System.EventArgs e)
        {
            await this.Navigation.PushAsync(new ShareDetail(null));
        }

        /// <summary>
        /// Needs a nav item for both the previous and the current position, otherwise
        /// FirstOrDefault returns null.
        /// </summary>
        private void CarouselView_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            // UnSelect previous
            this.Model.NavBar.FirstOrDefault(d => d.Position == e.PreviousPosition).UnSelect();
            // Select Current
            this.Model.NavBar.FirstOrDefault(d => d.Position == e.CurrentPosition).Select();
        }

        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // The tapped view's BindingContext is its nav item, so tapping the "byme" item sets
            // position 1 and shows AccountShares.
            int position = ((sender as View).BindingContext as NavBarItemViewModel).Position;
            this.Carousel.Position = position;
        }
	}
}
