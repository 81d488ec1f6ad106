/*
 * View model of the activity page. It holds observable lists of posts, activities and favourite
 * lockers, the profile icon with its unread chip, and the carousel position that PostTimer moves
 * on. It starts in the loading state.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public partial class ActivityPageViewModel : AbstractViewModel
    {
        [ObservableProperty]
        private ObservableCollection<Post> posts = new();

        [ObservableProperty]
        private int postPosition;

        [ObservableProperty]
        private ObservableCollection<Activity> activities = new();

        [ObservableProperty]
        private ObservableCollection<LockerOwnership> favouriteLockers = new();

        [ObservableProperty]
        private string profileIcon;

        /// <summary>
        /// The menu's red dot, shown until DomainViewed is stored.
        /// </summary>
        [ObservableProperty]
        private bool profileIconChip;

        /// <summary>
        /// Moves the post carousel on every five seconds.
        /// </summary>
        public System.Timers.Timer PostTimer { get; } = new(5000);

        /// <summary>
        /// Looks up the colour in the application resources each time it is read, and its cast
        /// needs a Color stored under the key ThirdColor.
        /// </summary>
        public Color ThirdColor => (Color)Application.Current.Resources["ThirdColor"];

        public ActivityPageViewModel()
        {
            IsLoading = true;
        }
    }
}
