/*
 * Holds the home screen state: the user's lockers, the current apiary, whether it is online, and a
 * status sentence derived from that flag.
 */
using System.Collections.ObjectModel;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.Models;

public partial class HomePageViewModel : AbstractViewModel
{
    [ObservableProperty] private ObservableCollection<LockerOwnership> lockers = new ObservableCollection<LockerOwnership>();
    [ObservableProperty] private Apiary apiary;
    /// <summary>
    /// NotifyPropertyChangedFor makes each ApiaryOnline change also notify ApiaryOnlineText, which
    /// has no backing field.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ApiaryOnlineText))]
    private bool apiaryOnline;

    public string ApiaryOnlineText
    {
        get => ApiaryOnline ? "Vous êtes actuellement connecté à " : "Vous n'êtes pas connecté à ";
    }
}
