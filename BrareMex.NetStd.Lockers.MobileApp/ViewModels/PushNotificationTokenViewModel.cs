/*
 * Carries the login key, push token, platform name and a development-environment flag. Each is a
 * FormPostHttpProperty-marked auto-property with no change notification.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public class PushNotificationTokenViewModel : AbstractViewModel
    {
        [FormPostHttpProperty]
        public string LoginKey { get; set; }

        [FormPostHttpProperty]
        public string Token { get; set; }

        [FormPostHttpProperty]
        public string Platform { get; set; }

        [FormPostHttpProperty]
        public bool EnvironmentDevelopment { get; set; }
    }
}
