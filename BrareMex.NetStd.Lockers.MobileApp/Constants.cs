/*
 * Holds app-wide keys, defaults and server addresses, and builds the local image folder path,
 * creating that folder on demand so callers can write into it straight away.
 */
using System;
using System.IO;

namespace BrareMex.NetStd.Lockers.MobileApp
{
    public class Constants
    {
        public const string SecureStorageLoginKey = "LoginKey";
        public const string SecureStorageDomainViewedKey = "DomainViewed";
        public const string PushNotificationTokenKey = "PushNotificationToken";
        public const string DefaultLanguageSession = "fr";
        public const string SyncImageFolderName = "Images";
        public const string DefaultEmptyCharacters = "###";
        public const int MaxContactInShareList = 4;


        public const bool EnvironmentDevelopment = false;
        public const string ContactUsUrl = "https://api.locker-service.example/ContactUs/Index";
        public const string ApiUrl = "https://api.locker-service.example/Api/";
        public const string ApiUrlKey = "ApiUrlKey";

        /// <summary>
        /// Default hub address used by the AbstractClientWebSocket and MobileClient constructors
        /// when no url is passed.
        /// </summary>
        public const string DefaultWebSocketUrl = "https://api.locker-service.example/LockersHub";

        /// <summary>
        /// Joins the documents folder with SyncImageFolderName. Because a missing folder is created
        /// first, every call returns an existing directory, and repeated calls return the same
        /// path.
        /// </summary>
        public static String GetUploadImageFolder()
        {
            var imageDirectory = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), SyncImageFolderName);
            if (!System.IO.Directory.Exists(imageDirectory))
            {
                System.IO.Directory.CreateDirectory(imageDirectory);
            }
            return imageDirectory;
        }
    }
}
