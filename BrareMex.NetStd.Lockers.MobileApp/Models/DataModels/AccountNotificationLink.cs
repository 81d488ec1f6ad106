using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.Models.Enums;
using CommunityToolkit.Mvvm.ComponentModel;

namespace BrareMex.NetStd.Lockers.MobileApp.Models.DataModels;

/// <summary>
/// Whether the account receives push notifications of one type.
/// </summary>
public partial class AccountNotificationLink : AbstractDataModel
{
    [ObservableProperty]
    private NotificationTypes notificationType;

    [ObservableProperty]
    private bool toggle;
}
