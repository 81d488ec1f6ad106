/*
 * Carries a push token and badge count, both marked FormPostHttpProperty, as plain
 * auto-properties.
 */
using BrareMex.NetStd.Lockers.MobileApp.Models;

namespace BrareMex.NetStd.Lockers.MobileApp.ViewModels
{
    public class PushNotificationTokenResetViewModel : AbstractViewModel
    {
        [FormPostHttpProperty]
        public string Token { get; set; }

        [FormPostHttpProperty]
        public int Badge { get; set; }
    }
}
