/*
 * Base page that closes any swipe views left open when the page disappears, and shows a popup for
 * app links. Derived pages report each swipe view's open or closed state through ManageSwipeView,
 * which maintains the SwipeViews list; OnDisappearing then closes each listed view. The static
 * subscription to App.AppLinkDetected runs ShowAppLink, which looks the link up through SyncJob
 * and pushes an AppLink popup only when the result names an apiary.
 */
using BrareMex.NetStd.Lockers.MobileApp.Extensions;
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.DataModels;
using BrareMex.NetStd.Lockers.MobileApp.Views.Popup;
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Views
{
    public class AbstractContentPage : ContentPage
    {
        /// <summary>
        /// Subscribed once for all pages, since ShowAppLink needs no page: one app link opens one
        /// popup, however many pages were created.
        /// </summary>
        static AbstractContentPage()
        {
            // AppLink
            App.AppLinkDetected += new EventHandler((s, e) => ShowAppLink());
        }
        public List<SwipeView> SwipeViews { get; set; } = new List<SwipeView>();

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            foreach (SwipeView swipeView in SwipeViews)
            {
                swipeView.Close(true);
            }
        }

        /// <summary>
        /// Adding on open and removing on close keeps only open views in the list. A view reported
        /// open twice is added twice, and each close removes one copy.
        /// </summary>
        protected void ManageSwipeView(SwipeView swipeView, bool isOpen)
        {
            if (isOpen)
            {
                SwipeViews.Add(swipeView);
            }
            else
            {
                SwipeViews.Remove(swipeView);
            }
        }

        private static async void ShowAppLink()
        {
            // Checke AppLink
            if (App.AppLink != null)
            {
                // The link's local path is appended to the GetByIdentifiant route. A null result,
                // a missing Apiary or an empty Id leaves no popup.
                ApiaryAppLink appLink = await new SyncJob().GetOne<ApiaryAppLink>("Apiary", $"GetByIdentifiant/{App.AppLink.GetLocalPath()}");
                if (!string.IsNullOrEmpty(appLink?.Apiary?.Id))
                {
                    await PopupNavigation.Instance.PushAsync(new AppLink(appLink));
                }
            }
        }
    }
}
