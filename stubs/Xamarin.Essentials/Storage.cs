// Stands in for Xamarin.Essentials' SecureStorage, VersionTracking and FileSystem: plain JSON files in the
// folder named by ESSENTIALS_DATA_DIR (default: a folder under the user's local app data).
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    static class DataFolder
    {
        internal static readonly object Gate = new object();

        internal static string Path
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("ESSENTIALS_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Xamarin.Essentials");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        internal static T Read<T>(string name) where T : new()
        {
            var file = System.IO.Path.Combine(Path, name);
            return File.Exists(file) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(file)) ?? new T() : new T();
        }

        internal static void Write(string name, object value) => File.WriteAllText(System.IO.Path.Combine(Path, name), JsonConvert.SerializeObject(value));
    }

    // Reads and writes finish before the returned task does, so .Result never waits on another thread.
    public static class SecureStorage
    {
        const string FileName = "securestorage.json";

        public static Task<string?> GetAsync(string key)
        {
            lock (DataFolder.Gate)
                return Task.FromResult(DataFolder.Read<Dictionary<string, string>>(FileName).TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            lock (DataFolder.Gate)
            {
                var values = DataFolder.Read<Dictionary<string, string>>(FileName);
                values[key] = value;
                DataFolder.Write(FileName, values);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (DataFolder.Gate)
            {
                var values = DataFolder.Read<Dictionary<string, string>>(FileName);
                if (!values.Remove(key)) return false;
                DataFolder.Write(FileName, values);
                return true;
            }
        }
    }

    // The launch is tracked on first use, once per folder and version; builds are versions here.
    public static class VersionTracking
    {
        const string FileName = "versions.json";
        static string? tracked;
        static bool firstEver, firstForVersion;

        /// <summary>
        /// Settable here; in Xamarin.Essentials it is read-only and comes from the installed app
        /// package.
        /// </summary>
        public static string CurrentVersion { get; set; } = "1.0";

        public static bool IsFirstLaunchEver { get { Track(); return firstEver; } }

        public static bool IsFirstLaunchForBuild(string build)
        {
            Track();
            return build == CurrentVersion && firstForVersion;
        }

        static void Track()
        {
            lock (DataFolder.Gate)
            {
                var key = DataFolder.Path + "|" + CurrentVersion;
                if (tracked == key) return;
                tracked = key;
                var seen = DataFolder.Read<List<string>>(FileName);
                firstEver = seen.Count == 0;
                firstForVersion = !seen.Contains(CurrentVersion);
                if (!firstForVersion) return;
                seen.Add(CurrentVersion);
                DataFolder.Write(FileName, seen);
            }
        }
    }

    public static class FileSystem
    {
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(DataFolder.Path, "cache")).FullName;
    }
}
