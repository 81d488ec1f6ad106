using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;
using BrareMex.NetStd.DemoMobile.Droid;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrareMex.NetStd.Lockers.Tests;

[CollectionDefinition("App")]
public class AppCollection : ICollectionFixture<AppFixture>
{
}

/// <summary>
/// One app for the whole run, started through the head's own start with its API address pointing
/// at a port where no server answers yet; the lockers server is started on that port once the
/// start has shown its connection alert.
/// </summary>
public sealed class AppFixture : IDisposable
{
    public string ServerUrl { get; }
    public IReadOnlyList<string> StartLines { get; }
    public List<string> ServerOutput { get; } = new();
    private readonly Process server;

    public AppFixture()
    {
        var home = Directory.CreateTempSubdirectory("lockers-tests").FullName;
        Environment.SetEnvironmentVariable("HOME", home);
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify));
        Environment.SetEnvironmentVariable("ESSENTIALS_DATA_DIR", Path.Combine(home, "essentials"));
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        ServerUrl = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();

        MainActivity.OnCreate(ServerUrl + "/Api/");
        Ui.WaitFor(() => HeadlessPlatform.Shown.Any(l => l.Contains("Connexion impossible")), 30000);
        StartLines = HeadlessPlatform.Shown;

        var serverDll = Path.Combine(AppContext.BaseDirectory.Replace("tests/BrareMex.NetStd.Lockers.Tests", "stubs/LockersServer"), "LockersServer.dll");
        server = Process.Start(new ProcessStartInfo("dotnet", $"\"{serverDll}\" --urls {ServerUrl}") { RedirectStandardOutput = true, UseShellExecute = false })!;
        server.OutputDataReceived += (s, e) => { lock (ServerOutput) if (e.Data != null) ServerOutput.Add(e.Data); };
        server.BeginOutputReadLine();
        Ui.WaitFor(() => Ui.Current() is MobileApp.Views.LoginPage, 60000);
    }

    /// <summary>
    /// A GET on the server as the given account, the way SyncJob sends it.
    /// </summary>
    public JToken Get(string path, string login, string password)
    {
        using var client = Client(login, password);
        return JToken.Parse(client.GetStringAsync(ServerUrl + "/Api/" + path).Result);
    }

    /// <summary>
    /// A form post on the server as the given account (none: anonymous), the way ApiJob sends it.
    /// </summary>
    public string Post(string path, string login, string password, Dictionary<string, string> form)
    {
        using var client = Client(login, password);
        return client.PostAsync(ServerUrl + "/Api/" + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    private HttpClient Client(string login, string password)
    {
        var client = new HttpClient();
        if (login != null) client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)JObject.Parse(Post("Login/Index", null, null, new() { ["Login"] = login, ["Password"] = password }))["LoginKey"]);
        return client;
    }

    public void Dispose()
    {
        File.WriteAllLines(Path.Combine(Path.GetTempPath(), "lockers-tests-shown.txt"), HeadlessPlatform.Shown);
        server.Kill(true);
    }
}

/// <summary>
/// Acts on the app as a user does, on its main thread.
/// </summary>
public static class Ui
{
    public static void WaitFor(Func<bool> condition, int timeoutMs = 15000)
    {
        Assert.True(HeadlessPlatform.WaitFor(condition, timeoutMs), "the app did not get there in time");
    }

    /// <summary>
    /// The page the user sees: the top popup, else the leaf of the main page.
    /// </summary>
    public static Page Current() => HeadlessPlatform.Run(() =>
    {
        var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
        if (popup != null) return popup;
        Page page = Application.Current?.MainPage;
        while (true)
        {
            if (page?.Navigation.ModalStack.LastOrDefault() is Page modal) page = modal;
            else if (page is NavigationPage navigation) page = navigation.CurrentPage;
            else if (page is TabbedPage tabs) page = tabs.CurrentPage;
            else return page;
        }
    });

    public static T WaitForPage<T>(int timeoutMs = 15000) where T : Page
    {
        WaitFor(() => Current() is T, timeoutMs);
        return (T)Current();
    }

    public static T Find<T>(Element root, string name) where T : Element => HeadlessPlatform.Run(() => root.FindByName<T>(name));

    /// <summary>
    /// Every element under root of type T, in the visual tree's order.
    /// </summary>
    public static List<T> All<T>(Element root) where T : Element => HeadlessPlatform.Run(() =>
        root.Descendants().OfType<T>().ToList());

    public static void Click(Button button) => HeadlessPlatform.Run(() => ((IButtonController)button).SendClicked());

    public static void Tap(View view) => HeadlessPlatform.Run(() => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view));

    public static void Run(Action action) => HeadlessPlatform.Run(action);

    public static bool Shown(string text) => HeadlessPlatform.Shown.Any(l => l.Contains(text));

    public static void Answer(params string[] answers)
    {
        foreach (var answer in answers) HeadlessPlatform.Answers.Enqueue(answer);
    }
}
