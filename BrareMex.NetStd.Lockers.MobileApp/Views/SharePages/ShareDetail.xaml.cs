/*
 * A three-step sharing wizard page in which a carousel holds the locker, use and user choice
 * sub-pages, each mirrored by a nav bar item with the same position. The view model raises
 * UpdateCarousel to move the carousel, and the carousel's position change handler moves the nav
 * bar highlight. Tapping a nav bar item can only step backward. Accounts load asynchronously after
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrareMex.NetStd.Lockers.MobileApp.Extensions;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrareMex.NetStd.Lockers.MobileApp.Views.SharePages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShareDetail : ContentPage
    {
        public ShareDetailsViewModel Model = new ShareDetailsViewModel();
        public ShareDetail(LockerOwnership locker = null)
        {
            InitializeComponent();

            NavigationPage.SetIconColor(this, (Color)Application.Current.Resources["MainColor"]);

            BindingContext = Model;

            // The order of sub-pages must match the NavBar positions 0 to 2, because position
            // changes find nav items by Position.
            Model.SubPages.Add(new LockerChoice(Model));
            Model.SubPages.Add(new UseChoice(Model));
            Model.SubPages.Add(new UserChoice(Model));
            Model.NavBar.Add(new NavBarItemViewModel() { Position = 0, Title = TranslationFactory.Translate("share_menu_locker") });
            Model.NavBar.Add(new NavBarItemViewModel() { Position = 1, Title = TranslationFactory.Translate("share_menu_use") });
            Model.NavBar.Add(new NavBarItemViewModel() { Position = 2, Title = TranslationFactory.Translate("share_menu_user") });
            // This is subscribed before UpdateCarouselPosition(1) below, so a preselected locker
            // can move the carousel straight to the use step.
            Model.UpdateCarousel += Model_UpdateCarousel;

            Carousel.Position = 0;
            Model.NavBar.FirstOrDefault()?.Select();

            if (locker != null)
            {
                Model.LockerSelected = locker;
                Model.UpdateCarouselPosition(1);
            }

            LoadAccount();
        }

        private async void LoadAccount()
        {
            var accounts = await new SyncJob().Sync<AccountApiaryLink>("Account", "FindByAccount", new Dictionary<string, string>());
            // Accounts with the shortest names come first.
            Model.Accounts.Replace(accounts.OrderBy(d => d.AccountName.Length).ToList(), "Id");
        }

        private void Model_UpdateCarousel(object sender, int e)
        {
            Carousel.Position = e;
        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            var pos = ((sender as View).BindingContext as NavBarItemViewModel).Position;
            
            // Tapping the current or a later step does nothing.
            if (pos < Carousel.Position)
            {
                Carousel.Position = pos;
            }
        }

        void CarouselView_PositionChanged(System.Object sender, Xamarin.Forms.PositionChangedEventArgs e)
        {
            // This relies on every carousel position having a nav item with that Position.
            Model.NavBar.FirstOrDefault(d => d.Position == e.PreviousPosition).UnSelect();
            Model.NavBar.FirstOrDefault(d => d.Position == e.CurrentPosition).Select();
        }

        async void SelectShared_Tapped(System.Object sender, System.EventArgs e)
        {
            // This pushes a new wizard with no locker given, so it starts at position 0.
            await Navigation.PushAsync(new ShareDetail());
        }
    }
}
