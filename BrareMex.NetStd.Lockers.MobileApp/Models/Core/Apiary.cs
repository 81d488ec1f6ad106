/*
 * Holds one apiary's observable fields for binding and derives display text from them.
 * TextAlignment is computed from SwipeDirection, and changes to SwipeDirection or IsSwipeOpen
 * raise a change notification for it. LockerInfo fills a translated format string with the locker
 * and share counts.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using Xamarin.Forms;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Utilities;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.Core;

public partial class Apiary:AbstractDataModel
{
    [ObservableProperty]
    private string name;
    [ObservableProperty]
    private string customerName;
    [ObservableProperty]
    private string areaName;
    [ObservableProperty]
    private string sectorName;
    [ObservableProperty]
    private string domain;
    [ObservableProperty]
    private bool lockerPageEnabled;
    [ObservableProperty]
    private bool loanPageEnabled;
    [ObservableProperty]
    private bool freePageEnabled;
    [ObservableProperty]
    private int accountLockers;
    [ObservableProperty]
    private int accountShares;
    [ObservableProperty]
    private double latitude;
    [ObservableProperty]
    private double longitude;
    [ObservableProperty]
    private double distanceInMeters;
    [ObservableProperty]
    private string distanceInMetersText;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(TextAlignment))]
    public SwipeDirection swipeDirection = SwipeDirection.Right;
    [ObservableProperty]
    private bool isAdmin;
    [ObservableProperty]
    private string picture;
    [ObservableProperty]
    private string pictureUrl;
    [ObservableProperty]
    private string canalUrlConnection;
    [ObservableProperty,NotifyPropertyChangedFor(nameof(TextAlignment))]
    private bool isSwipeOpen;

    public TextAlignment TextAlignment
    {
        get
        {
            // Any direction other than the initial Right, for example Left, aligns the text to the
            // end.
            if(SwipeDirection != SwipeDirection.Right)
                return TextAlignment.End;

            return TextAlignment.Start;
        }
    }
    
    public string LockerInfo
    {
        // The format arguments are, in order, the locker count, its plural form, the share count
        // and its plural form, so the translated string must use placeholders 0 to 3 in that
        // order.
        get { return string.Format(TranslationFactory.Translate("apiary_lockers_count"), AccountLockers, StringUtility.Plural(AccountLockers), AccountShares, StringUtility.Plural(AccountShares)); }
    }
    
    /// <summary>
    /// Both names must be non-empty: "A" and "B" give "A - B". If either name is null or empty, the
    /// constant placeholder is shown instead.
    /// </summary>
    public string SubName => !string.IsNullOrEmpty(CustomerName) && !string.IsNullOrEmpty(AreaName) ? $"{CustomerName} - {AreaName}" : Constants.DefaultEmptyCharacters;
}
