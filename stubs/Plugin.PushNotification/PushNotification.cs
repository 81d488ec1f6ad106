// Stands in for the Plugin.PushNotification package: registration state, the device token and the six
// notification events. Whoever drives the app plays the push service through the Raise… members.
namespace Plugin.PushNotification
{
    public enum PushNotificationErrorType { Unknown, PermissionDenied }

    public class PushNotificationTokenEventArgs : EventArgs
    {
        public PushNotificationTokenEventArgs(string token) => Token = token;
        public string Token { get; }
    }

    public class PushNotificationDataEventArgs : EventArgs
    {
        public PushNotificationDataEventArgs(IDictionary<string, object> data) => Data = data;
        public IDictionary<string, object> Data { get; }
    }

    public class PushNotificationResponseEventArgs : EventArgs
    {
        public PushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier, string? result, string type)
        {
            Data = data; Identifier = identifier; Result = result; Type = type;
        }
        public IDictionary<string, object> Data { get; }
        public string Identifier { get; }
        public string? Result { get; }
        public string Type { get; }
    }

    public class PushNotificationErrorEventArgs : EventArgs
    {
        public PushNotificationErrorEventArgs(PushNotificationErrorType type, string message) { Type = type; Message = message; }
        public PushNotificationErrorType Type { get; }
        public string Message { get; }
    }

    public static class CrossPushNotification
    {
        public static PushNotificationManager Current { get; set; } = new PushNotificationManager();
    }

    public class PushNotificationManager
    {
        public bool IsRegistered { get; private set; }
        public string? Token { get; private set; }

        public event EventHandler<PushNotificationTokenEventArgs>? OnTokenRefresh;
        public event EventHandler<PushNotificationDataEventArgs>? OnNotificationReceived;
        public event EventHandler<PushNotificationResponseEventArgs>? OnNotificationOpened;
        public event EventHandler<PushNotificationResponseEventArgs>? OnNotificationAction;
        public event EventHandler<PushNotificationDataEventArgs>? OnNotificationDeleted;
        public event EventHandler<PushNotificationErrorEventArgs>? OnNotificationError;

        /// <summary>
        /// Only sets the flag. The plugin asks the platform's push service for a device token, but
        /// no token arrives here until the driver calls RaiseTokenRefresh.
        /// </summary>
        public void RegisterForPushNotifications()
        {
            IsRegistered = true;
            Console.WriteLine("[device] push notifications registered");
        }

        // Unregistering drops the device token, as the push service does.
        public void UnregisterForPushNotifications()
        {
            IsRegistered = false;
            Token = null;
            Console.WriteLine("[device] push notifications unregistered");
        }

        /// <summary>
        /// Only writes a console line, while the plugin removes the app's delivered notifications
        /// from the device's notification tray.
        /// </summary>
        public void ClearAllNotifications() => Console.WriteLine("[device] notifications cleared");

        // No categories can be registered here, so none are returned.
        public string[] GetUserNotificationCategories() => Array.Empty<string>();

        // Driver side: the push service's answers, raised on the caller's thread.
        public void RaiseTokenRefresh(string token)
        {
            Token = token;
            OnTokenRefresh?.Invoke(this, new PushNotificationTokenEventArgs(token));
        }

        public void RaiseReceived(IDictionary<string, object> data) => OnNotificationReceived?.Invoke(this, new PushNotificationDataEventArgs(data));

        public void RaiseOpened(IDictionary<string, object> data, string identifier = "", string? result = null) =>
            OnNotificationOpened?.Invoke(this, new PushNotificationResponseEventArgs(data, identifier, result, "Default"));

        public void RaiseAction(IDictionary<string, object> data, string identifier, string? result = null) =>
            OnNotificationAction?.Invoke(this, new PushNotificationResponseEventArgs(data, identifier, result, "Custom"));

        public void RaiseDeleted(IDictionary<string, object> data) => OnNotificationDeleted?.Invoke(this, new PushNotificationDataEventArgs(data));

        public void RaiseError(PushNotificationErrorType type, string message) => OnNotificationError?.Invoke(this, new PushNotificationErrorEventArgs(type, message));
    }
}
