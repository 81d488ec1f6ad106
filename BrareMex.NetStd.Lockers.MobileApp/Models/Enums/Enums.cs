namespace BrareMex.NetStd.Lockers.MobileApp.Models.Enums;

public enum ActivityTypes
{
    JoinCustomer, JoinSector, JoinGroup, UnjoinGroup, ShareLocker, ShareLockerStop,
    SharedLockerOpen, OwnLockerOpen, LockerAttribution, LockerUnassign, LockerExpirationAlert
}

public enum BadgeTypes
{
    Card, Tag
}

public enum WebSocketErrors
{
    Unknown, CodeInvalid, Unauthorized
}

/// <summary>
/// The SettingPage switch of each type is named "Switch_" + the type's name.
/// </summary>
public enum NotificationTypes
{
    JoinCustomer, JoinSector, JoinGroup, UnjoinGroup, ShareLocker, ShareLockerStop,
    SharedLockerOpen, OwnLockerOpen, LockerAttribution, LockerUnassign, LockerExpirationAlert
}
