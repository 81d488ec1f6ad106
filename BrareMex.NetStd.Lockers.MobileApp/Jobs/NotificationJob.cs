/*
 * Keeps the server's record of this device's push-notification token in step with the signed-in
 * account. Each call reads the login key and token from secure storage and posts them through a
 * shared ApiJob. UpdateToken and RemoveToken do nothing unless both values are stored, while Reset
 * needs only the token. The ApiJob result is discarded, so server failures are not reported to
 * callers.
 */
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BrareMex.NetStd.Lockers.MobileApp.Jobs
{
    public class NotificationJob
    {
        private readonly ApiJob job;

        public NotificationJob()
        {
            job = new ApiJob();
        }


        public async Task UpdateToken()
        {
            string? loginKey = await SecureStorageFactory.Get(Constants.SecureStorageLoginKey);
            string? pushNotificationToken = await SecureStorageFactory.Get(Constants.PushNotificationTokenKey);

            if (string.IsNullOrEmpty(pushNotificationToken) || string.IsNullOrEmpty(loginKey))
            {
                return;
            }

            // Platform is the DeviceInfo platform name as text, for example Android or iOS; the
            // development-environment flag is sent as false.
            PushNotificationTokenViewModel model = new()
            {
                LoginKey = loginKey,
                Token = pushNotificationToken,
                Platform = DeviceInfo.Platform.ToString(),
                EnvironmentDevelopment = false
            };

            await job.PostAsync(job.GenerateUrl("PushNotificationToken/Update"), model.ToDictionary());
        }

        public async Task RemoveToken()
        {
            string? loginKey = await SecureStorageFactory.Get(Constants.SecureStorageLoginKey);
            string? pushNotificationToken = await SecureStorageFactory.Get(Constants.PushNotificationTokenKey);

            if (string.IsNullOrEmpty(pushNotificationToken) || string.IsNullOrEmpty(loginKey))
            {
                return;
            }

            // Removal posts only the login key; the token is checked for presence but not sent.
            PushNotificationTokenViewModel model = new()
            {
                LoginKey = loginKey
            };

            await job.PostAsync(job.GenerateUrl("PushNotificationToken/Remove"), model.ToDictionary());
        }

        /// <summary>
        /// The badge defaults to 0 and is posted along with the token.
        /// </summary>
        public async Task Reset(int badge = 0)
        {
            string? pushNotificationToken = await SecureStorageFactory.Get(Constants.PushNotificationTokenKey);

            if (string.IsNullOrEmpty(pushNotificationToken))
            {
                return;
            }

            PushNotificationTokenResetViewModel model = new()
            {
                Token = pushNotificationToken,
                Badge = badge
            };

            await job.PostAsync(job.GenerateUrl("PushNotificationToken/Reset"), model.ToDictionary());
        }
    }
}
