// Stands in for Xamarin.Essentials' device APIs (DeviceInfo, Vibration, Geolocation, Browser, Clipboard, Share,
// MediaPicker, Contacts). Whoever drives the app sets the device's answers and reads what the app asked for
// through the public static members; each action is written to the console.
namespace Xamarin.Essentials
{
    static class Recorder
    {
        internal static void Record<T>(List<T> list, T item, string line)
        {
            lock (list) list.Add(item);
            Console.WriteLine("[device] " + line);
        }
    }

    public static class DeviceInfo
    {
        public static string Model { get; set; } = "headless";
        public static string Name { get; set; } = Environment.MachineName;
        /// <summary>
        /// Settable strings here; in Xamarin.Essentials, Platform is a read-only DevicePlatform
        /// value and DeviceType is a read-only DeviceType enum.
        /// </summary>
        public static string Platform { get; set; } = "Android";
        public static string DeviceType { get; set; } = "Virtual";
        public static string VersionString { get; set; } = Environment.OSVersion.Version.ToString();
    }

    public static class Vibration
    {
        public static List<TimeSpan> Vibrations { get; } = new List<TimeSpan>();

        public static void Vibrate(double duration) => Recorder.Record(Vibrations, TimeSpan.FromMilliseconds(duration), $"vibrate {duration} ms");
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public enum GeolocationAccuracy { Best }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) { DesiredAccuracy = accuracy; Timeout = timeout; }
        public GeolocationAccuracy DesiredAccuracy { get; }
        public TimeSpan Timeout { get; }
    }

    public static class Geolocation
    {
        // The device's position; null when it has no fix.
        public static Location? Current { get; set; }

        /// <summary>
        /// The request's accuracy and timeout are ignored and no permission is asked, so this never
        /// throws. Xamarin.Essentials can throw PermissionException or FeatureNotEnabledException
        /// here.
        /// </summary>
        public static Task<Location?> GetLocationAsync(GeolocationRequest? request = null)
        {
            var at = Current;
            Console.WriteLine("[device] location " + (at == null ? "none" : $"{at.Latitude}, {at.Longitude}"));
            return Task.FromResult(at);
        }
    }

    public enum BrowserLaunchMode { SystemPreferred }

    public static class Browser
    {
        public static List<Uri> Opened { get; } = new List<Uri>();

        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            Recorder.Record(Opened, uri, "browser " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        public static string? Text { get; set; }

        public static Task SetTextAsync(string? text)
        {
            Text = text;
            Console.WriteLine("[device] clipboard " + text);
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string? Uri { get; set; }
        public string? Title { get; set; }
    }

    public static class Share
    {
        public static List<ShareTextRequest> Requests { get; } = new List<ShareTextRequest>();

        public static Task RequestAsync(ShareTextRequest request)
        {
            Recorder.Record(Requests, request, $"share \"{request.Title}\" {request.Uri}");
            return Task.CompletedTask;
        }
    }

    public class FileResult
    {
        public FileResult(string fullPath) => FullPath = fullPath;
        public string FullPath { get; }
        public string FileName => Path.GetFileName(FullPath);
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class MediaPicker
    {
        // The photo the user picks or takes next; null means the user cancels.
        public static string? PhotoPath { get; set; }

        public static Task<FileResult?> PickPhotoAsync() => Photo("picked");

        public static Task<FileResult?> CapturePhotoAsync() => Photo("taken");

        static Task<FileResult?> Photo(string how)
        {
            var path = PhotoPath;
            Console.WriteLine($"[device] photo {how}: " + (path ?? "cancelled"));
            return Task.FromResult(path == null ? null : new FileResult(path));
        }
    }

    public class ContactPhone
    {
        public ContactPhone(string phoneNumber) => PhoneNumber = phoneNumber;
        public string PhoneNumber { get; }
        public override string ToString() => PhoneNumber;
    }

    public class Contact
    {
        public Contact(string displayName, params string[] phones)
        {
            DisplayName = displayName;
            Phones = phones.Select(p => new ContactPhone(p)).ToList();
        }

        public string DisplayName { get; }
        public List<ContactPhone> Phones { get; }
    }

    public static class Contacts
    {
        // The phone book.
        public static List<Contact> All { get; set; } = new List<Contact>();

        public static Task<IEnumerable<Contact>> GetAllAsync()
        {
            Console.WriteLine($"[device] contacts read ({All.Count})");
            return Task.FromResult<IEnumerable<Contact>>(All.ToList());
        }
    }
}
