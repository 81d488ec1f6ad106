/*
 * Holds the state of a locker-sharing screen: the chosen locker, a chosen account or a typed phone
 * number, and usage limits. From these it derives the summary text, the share sentence and whether
 * the share button shows. The CommunityToolkit generator turns each annotated field into a
 * property that notifies for itself and for the listed derived properties, so bound views re-read
 * them when an input is replaced. Carousel moves are pushed to subscribers through an event.
 */
using Acr.UserDialogs;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Models;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Humanizer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public partial class ShareDetailsViewModel : AbstractViewModel
    {
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(LockerSelectedInfo))]
        [NotifyPropertyChangedFor(nameof(Sentence))]
        LockerOwnership lockerSelected;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Sentence))]
        [NotifyPropertyChangedFor(nameof(ShareButtonVisible))]
        [NotifyPropertyChangedFor(nameof(LockerSelectedInfo))]
        AccountApiaryLink accountSelected;

        /// <summary>
        /// Only replacing the ShareUsage instance notifies Sentence; changing its inner values does
        /// not raise anything here.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Sentence))]
        ShareUsageViewModel shareUsage;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Sentence))]
        [NotifyPropertyChangedFor(nameof(ShareButtonVisible))]
        [NotifyPropertyChangedFor(nameof(LockerSelectedInfo))]
        UserChoiceViewModel userChoice;

        [ObservableProperty]
        ObservableCollection<ContentView> subPages = new ObservableCollection<ContentView>();

        [ObservableProperty]
        ObservableCollection<NavBarItemViewModel> navBar = new ObservableCollection<NavBarItemViewModel>();

        [ObservableProperty]
        ObservableCollection<LockerList> lockers = new ObservableCollection<LockerList>();

        [ObservableProperty]
        ObservableCollection<AccountApiaryLink> accounts = new ObservableCollection<AccountApiaryLink>();

        [ObservableProperty]
        ObservableCollection<AccountApiaryLink> accountsVisible = new ObservableCollection<AccountApiaryLink>();

        [ObservableProperty]
        List<Contact> allContacts = new List<Contact>();

        [ObservableProperty]
        ObservableCollection<Contact> contacts = new ObservableCollection<Contact>();


        public ShareDetailsViewModel() 
        {
            // Both are created up front because Sentence and the phone fallback read them without
            // null checks; LockerSelected still starts null, so Sentence needs a locker set first.
            ShareUsage = new ShareUsageViewModel();
            UserChoice = new UserChoiceViewModel();
        }

        public String LockerSelectedInfo
        {
            get
            {
                if(!String.IsNullOrEmpty(LockerSelected?.Id))
                {
                    if (!String.IsNullOrEmpty(AccountSelected?.Id) || ! String.IsNullOrEmpty(UserChoice?.PhoneNumber))
                    {
                        // The ?? falls back to the phone number only when AccountSelected is null,
                        // so an account object with an empty Id still supplies its full name.
                        return TranslationFactory.Translate("share_a_locker") + " " + LockerSelected.Name + " " + TranslationFactory.Translate("with") + " " + ( AccountSelected?.AccountFullname ?? UserChoice.PhoneNumber);
                    }
                }

                // Reached with a locker but no account Id and no phone number, giving the name
                // followed by "..."; with no locker the result is empty.
                if (!String.IsNullOrEmpty(LockerSelected?.Id))
                {
                    if (String.IsNullOrEmpty(AccountSelected?.Id))
                    {
                        return TranslationFactory.Translate("share_a_locker") + " " + LockerSelected.Name + "...";
                    }
                }

                return String.Empty;
            }
        }

        public Boolean ShareButtonVisible
        {

            get
            {
                // With no account Id, a non-empty phone number alone makes the button visible.
                if(String.IsNullOrEmpty(AccountSelected?.Id))
                {
                    return !String.IsNullOrEmpty(UserChoice?.PhoneNumber);
                }

                return true;
            }
        }

        public event EventHandler<int> UpdateCarousel;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        public void UpdateCarouselPosition(int position)
            => UpdateCarousel?.Invoke(this, position);

        public String Sentence
        {
            get
            {
                // The five format arguments are the locker name, the account name when AccountId
                // is set or else the phone number, the opening count, a plural "s" (3 gives "s", 1
                // gives none) and the short max date.
                return String.Format(TranslationFactory.Translate("share_sentence"), LockerSelected.Name, !String.IsNullOrEmpty(AccountSelected?.AccountId) ? AccountSelected.AccountFullname : UserChoice.PhoneNumber , ShareUsage.OpeningNumber, ShareUsage.OpeningNumber > 1 ? "s" : String.Empty, ShareUsage.MaxDate.ToShortDateString());
            }
        }
    }
}
