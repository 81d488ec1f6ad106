namespace BrareMex.NetStd.Lockers.MobileApp.Services;

/// <summary>
/// What the platform tells about the device; the head implements it.
/// </summary>
public interface IDeviceService
{
    bool GetApplicationNotificationSettings();
}
