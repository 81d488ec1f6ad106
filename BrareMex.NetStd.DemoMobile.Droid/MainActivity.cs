using BrareMex.NetStd.Lockers.MobileApp;
using BrareMex.NetStd.Lockers.MobileApp.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace BrareMex.NetStd.DemoMobile.Droid
{
    /// <summary>
    /// The head's start, as the Android activity does it: the platform is initialised, the API
    /// address is stored under ApiUrlKey as the app's own "change API URL" action does, then the
    /// app is loaded on the headless Forms host.
    /// </summary>
    public class MainActivity
    {
        public static App OnCreate(string apiUrl)
        {
            HeadlessPlatform.Init();
            DependencyService.Register<IDeviceService, DeviceService>();
            SecureStorage.SetAsync(Constants.ApiUrlKey, apiUrl).Wait();
            return HeadlessPlatform.Run(() =>
            {
                var app = new App();
                HeadlessPlatform.LoadApplication(app);
                return app;
            });
        }

        /// <summary>
        /// Usage: BrareMex.NetStd.DemoMobile.Droid [API address], else LOCKERS_API_URL. Each line
        /// read from the console is queued as the user's answer to the next dialog.
        /// </summary>
        public static void Main(string[] args)
        {
            var apiUrl = args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("LOCKERS_API_URL");
            if (string.IsNullOrEmpty(apiUrl))
            {
                Console.Error.WriteLine("Give the API address, e.g. http://127.0.0.1:5080/Api/");
                Environment.Exit(2);
            }
            OnCreate(apiUrl);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                HeadlessPlatform.Answers.Enqueue(line);
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// The device answers asked by the app; notifications are allowed unless set otherwise.
    /// </summary>
    public class DeviceService : IDeviceService
    {
        public static bool NotificationsAllowed { get; set; } = true;

        public bool GetApplicationNotificationSettings() => NotificationsAllowed;
    }
}
