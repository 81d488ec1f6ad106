/*
 * View model of the notification settings. It holds the account's notification links, the device's
 * permission and a general enabled flag, plus one read-only property per notification type. Those
 * properties only hand fixed NotificationTypes values to XAML, so that each switch can carry its
 * own type.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;
using BrareMex.NetStd.Lockers.MobileApp.Models.DataModels;
using BrareMex.NetStd.Lockers.MobileApp.Models.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels.Setting;

public partial class SettingViewModel : AbstractViewModel
{
    [ObservableProperty]
    private ObservableCollection<AccountNotificationLink> accountNotificationLinks = new();

    /// <summary>
    /// The device's permission for the app's notifications.
    /// </summary>
    [ObservableProperty]
    private bool notificationAutorization;

    [ObservableProperty]
    private bool notificationEnabled;

    /// <summary>
    /// Each type's switch has its type as binding context, which its change handler reads.
    /// </summary>
    public NotificationTypes Notification_JoinCustomer => NotificationTypes.JoinCustomer;
    /// <summary>
    /// Each of these properties returns a fixed enum value and never raises a change notification,
    /// which is enough for a value that does not change.
    /// </summary>
    public NotificationTypes Notification_JoinSector => NotificationTypes.JoinSector;
    public NotificationTypes Notification_JoinGroup => NotificationTypes.JoinGroup;
    public NotificationTypes Notification_UnjoinGroup => NotificationTypes.UnjoinGroup;
    public NotificationTypes Notification_ShareLocker => NotificationTypes.ShareLocker;
    public NotificationTypes Notification_ShareLockerStop => NotificationTypes.ShareLockerStop;
    public NotificationTypes Notification_SharedLockerOpen => NotificationTypes.SharedLockerOpen;
    public NotificationTypes Notification_OwnLockerOpen => NotificationTypes.OwnLockerOpen;
    public NotificationTypes Notification_LockerAttribution => NotificationTypes.LockerAttribution;
    public NotificationTypes Notification_LockerUnassign => NotificationTypes.LockerUnassign;
    /// <summary>
    /// The property name leaves out the word Alert that the enum member carries, so a binding must
    /// use Notification_LockerExpiration.
    /// </summary>
    public NotificationTypes Notification_LockerExpiration => NotificationTypes.LockerExpirationAlert;
}
