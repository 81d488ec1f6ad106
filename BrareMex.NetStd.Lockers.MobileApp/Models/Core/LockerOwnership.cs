using System;
using System.Collections.ObjectModel;
using System.Linq;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Utilities;
using CommunityToolkit.Mvvm.ComponentModel;
using Humanizer;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.Core;

/// <summary>
/// Casier
/// </summary>
public partial class LockerOwnership : AbstractDataModel
{
    /// <summary>
    /// Partages
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<LockerOwnership> shares = new();
    /// <summary>
    /// Sensors
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CloseIcon))]
    [NotifyPropertyChangedFor(nameof(HasCloseSensor))]
    [NotifyPropertyChangedFor(nameof(VisibleSensors))]
    private ObservableCollection<Sensor> sensors = new();
    /// <summary>
    /// Sensors visibles
    /// </summary>
    public ObservableCollection<Sensor> VisibleSensors
    {
        get
        {
            // Built anew on each read from the current Sensors, so the getter is re-read whenever
            // Sensors is replaced; changes inside the existing collection raise no notification
            // here.
            return new ObservableCollection<Sensor>(Sensors.Where(d => d.SensorType != BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums.CanFrameType.Close).ToList());
        }
    }
    /// <summary>
    /// Nom de l'icon close/lock
    /// </summary>
    public string CloseIcon
    {
        get
        {
            // All() is true on an empty set, so with no Close sensor the name is "lockopen"; it is
            // "lockclose" as soon as any Close sensor has a value other than 1.
            return "lock" + (Sensors.Where(d => d.SensorType == BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums.CanFrameType.Close).All(d => d.SensorValue == 1) ? "open" : "close");
        }
    }
    /// <summary>
    /// Has close sensor
    /// </summary>
    public bool HasCloseSensor
    {
        get
        {
            // Lets the view hide the lock icon, since CloseIcon reads as open when there is no
            // Close sensor.
            return Sensors.Any(d => d.SensorType == BrareMex.NetStd.Lockers.MobileApp.WebSocket.Enums.CanFrameType.Close);
        }
    }
    /// <summary>
    /// Is To Account Id
    /// </summary>
    [ObservableProperty]
    private string toAccountId;
    /// <summary>
    /// Is PhoneNumber
    /// </summary>
    [ObservableProperty]
    private string phoneNumber;
    /// <summary>
    /// Is NumberAttemptMax
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(OpeningText))]
    private int? numberAttemptMax;
    /// <summary>
    /// Is NumberAttempt
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(OpeningText))]
    private int numberAttempt;
    /// <summary>
    /// Expiration visible
    /// </summary>
    public bool ExpirationVisible => Expiration != DateTime.MinValue && Expiration.Date.Ticks < DateTime.MaxValue.Date.Ticks;
    /// <summary>
    /// Is Expiration
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ExpirationVisible))]
    private DateTime expiration;
    /// <summary>
    /// Is lockerId
    /// </summary>
    [ObservableProperty]
    private string lockerId;
    /// <summary>
    /// Fullname du detenteur
    /// </summary>
    public string AccountFullname => AccountFirstname + " " + AccountName;
    /// <summary>
    /// Is name
    /// </summary>
    [ObservableProperty]
    private string name;
    /// <summary>
    /// Is customName
    /// </summary>
    [ObservableProperty]
    private string customName;
    /// <summary>
    /// Is apiaryId
    /// </summary>
    [ObservableProperty]
    private string apiaryId;
    /// <summary>
    /// Is apiaryName
    /// </summary>
    [ObservableProperty]
    private string apiaryName;
    /// <summary>
    /// Is comment
    /// </summary>
    [ObservableProperty]
    private string comment;
    /// <summary>
    /// Is isFavourite
    /// </summary>
    [ObservableProperty]
    private bool isFavourite;
    /// <summary>
    /// Is isOwner
    /// </summary>
    [ObservableProperty]
    private bool isOwner;
    /// <summary>
    /// Is pmr
    /// </summary>
    [ObservableProperty]
    private bool pmr;
    /// <summary>
    /// Is accountName
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(AccountFullname))]
    private string accountName;
    /// <summary>
    /// Is accountFirstname
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(AccountFullname))]
    private string accountFirstname;
    /// <summary>
    /// Network
    /// </summary>
    [ObservableProperty]
    public bool network;
    /// <summary>
    /// Link
    /// </summary>
    [ObservableProperty]
    public string link;
    /// <summary>
    /// Loading process
    /// </summary>
    [ObservableProperty]
    private bool loading;
    /// <summary>
    /// Connection string signalR
    /// </summary>
    [ObservableProperty]
    private string canalUrlConnection;
    /// <summary>
    /// Largeur avant expiration
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Expired))]
    [NotifyPropertyChangedFor(nameof(SpaceLineSizeBeforeExpiration))]
    private GridLength lineSizeBeforeExpiration;
    /// <summary>
    /// Space fill line
    /// </summary>
    public GridLength SpaceLineSizeBeforeExpiration => new(10 - LineSizeBeforeExpiration.Value, GridUnitType.Star);
    /// <summary>
    /// Have Expired
    /// </summary>
    public bool Expired => ExpirationVisible && DateTime.Now >= Expiration;
    /// <summary>
    /// Texte des ouvertures
    /// </summary>
    public string OpeningText => (NumberAttemptMax == null || NumberAttemptMax <= 0 ? $"{TranslationFactory.Translate("opening_unlimited")} ({NumberAttempt})" : $"{NumberAttempt} / {NumberAttemptMax} {string.Format(TranslationFactory.Translate("opening"), StringUtility.Plural((int)NumberAttemptMax))}");
    /// <summary>
    /// Temps restant avant expiration (null sans expiration)
    /// </summary>
    public TimeSpan? RemainingTime => ExpirationVisible ? Expiration - DateTime.Now : null;
    public string RemainingTimeString => Expiration.Humanize(culture: new System.Globalization.CultureInfo("fr-FR", false));
    /// <summary>
    /// Ouvertures restantes (null sans limite)
    /// </summary>
    public int? RemainingOpening => NumberAttemptMax > 0 ? NumberAttemptMax - NumberAttempt : null;
    public string RemainingOpeningString => $"{RemainingOpening} {string.Format(TranslationFactory.Translate("opening"), StringUtility.Plural(RemainingOpening))}";
    /// <summary>
    /// Actualise line
    /// </summary>
    internal void RefreshLine()
    {
        // A MinValue expiration means none was set; a date on the last calendar day is treated the
        // same way, so both draw an empty bar.
        if (!ExpirationVisible)
        {
            // Zero width leaves the whole bar to SpaceLineSizeBeforeExpiration, which then takes
            // 10 stars.
            LineSizeBeforeExpiration = new GridLength(0, GridUnitType.Star);
            // Returning here also avoids dividing by a span that may be zero or negative.
            return;
        }
        //Temps qui s'écoule (nombre de seconds)
        double totalSeconds = (Expiration - TimeCreated).TotalSeconds;
        //Temps qui s'écoule en  pourcentage
        var pourcent = (Expiration - DateTime.Now).TotalSeconds * 10 / totalSeconds;
        // The scale runs from 0 to 10 stars to match the 10 used by SpaceLineSizeBeforeExpiration.
        // For example, with 100 s between TimeCreated and Expiration and 25 s left, this gives 2.5
        // stars filled and 7.5 empty. Past expiry the value is clamped to 0, and before TimeCreated
        // (a device clock behind the server's) to 10, so the space is never negative.
        LineSizeBeforeExpiration = new GridLength(Math.Min(pourcent >= 0 ? pourcent : 0, 10), GridUnitType.Star);
    }
}
