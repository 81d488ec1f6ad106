using System.Diagnostics.Tracing;
using BrareMex.NetStd.Lockers.MobileApp;
using BrareMex.NetStd.Lockers.MobileApp.Controls;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.Views;
using BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages;
using BrareMex.NetStd.Lockers.MobileApp.Views.Popup;
using BrareMex.NetStd.Lockers.MobileApp.Views.SharePages;
using Microsoft.AspNetCore.SignalR.Client;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using LockersView = BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages.Lockers;

namespace BrareMex.NetStd.Lockers.Tests;

/// <summary>
/// The apiary tab, the apiary detail with opening a locker, the admin's API address prompt, the
/// Free/Loan/Lockers views. Paul's apiaries and lockers, restored by each test.
/// </summary>
[Collection("App")]
public class ApiaryTests
{
    private readonly AppFixture app;

    public ApiaryTests(AppFixture app) => this.app = app;

    [Fact]
    public void ApiaryTab_GroupsBySubName_Dissociates_Associates_AndOpensAddDomain()
    {
        Geolocation.Current = new Location(50.6366, 3.0705);
        var page = ApiaryTab("paul@example.com", "paul");
        var model = page.Model;
        Ui.WaitFor(() => model.ApiaryLists.Count == 1 && model.AvailableApiaries.Count == 3);
        Assert.Equal("Université - Campus Cité", model.ApiaryLists[0].Header);
        // The admin switch and the API address label are for admin accounts only.
        Assert.False(HeadlessPlatform.Run(() => ((View)Ui.All<Switch>(page).Single().Parent).IsVisible));
        var lists = Ui.All<ListView>(page);

        // Dissociate: cancelled sends nothing; accepted empties the list and shows the available ones.
        Shows("[confirm] Quitter le site", () => Served(() => Ui.Tap(Item(Swipe(Cells(lists[1])[0]).RightItems)), "Apiary/Dissociate", expected: false));
        Ui.Answer("OK");
        Served(() => Ui.Tap(Item(Swipe(Cells(lists[1])[0]).RightItems)), "Apiary/Dissociate");
        Ui.WaitFor(() => model.ApiaryLists.Count == 0 && model.AvailableApiaries.Count == 4 && model.AvailableApiariesVisible);

        // Associate from the available list's swipe.
        var bib = Cells(lists[0]).Single(c => ((Apiary)c.BindingContext).Id == "api-bib");
        Served(() => Ui.Tap(Item(Swipe(bib).LeftItems)), "Apiary/Associate");
        Ui.WaitFor(() => model.ApiaryLists.Count == 1 && model.AvailableApiaries.Count == 3);

        // AddApiary: nearest first, a second tap unselects, Add associates and the list reloads.
        Ui.Tap(Ui.All<Image>(page).First(i => i.GestureRecognizers.Any()));
        var popup = Ui.WaitForPage<AddApiary>();
        Ui.WaitFor(() => popup.Model.Apiaries.Count == 4);
        Assert.Equal(new[] { "api-gare", "api-pisc" }, popup.Model.Apiaries.Take(2).Select(a => a.Id));
        Assert.Equal("0 m", popup.Model.Apiaries[0].DistanceInMetersText);
        var pisc = Ui.All<Frame>(popup).First(f => f.GestureRecognizers.Any() && ((Apiary)f.BindingContext).Id == "api-pisc");
        Ui.Tap(pisc);
        Ui.Tap(pisc);
        Assert.Null(popup.Model.SelectedApiary);
        Ui.Tap(pisc);
        Ui.Click(Ui.All<Button>(popup).Single());
        Ui.WaitFor(() => model.ApiaryLists.Count == 2 && Ui.Current() is ApiaryPage);
        Assert.Equal(new[] { "Métropole - Sud", "Université - Campus Cité" }, model.ApiaryLists.Select(g => g.Header));
        Assert.Contains(app.Get("Apiary/FindByAccount/0/0", "paul@example.com", "paul"), a => (string)a["Id"] == "api-pisc");
        Ui.Answer("OK");
        Ui.Tap(Item(Swipe(Cells(lists[1]).Single(c => ((Apiary)c.BindingContext).Id == "api-pisc")).RightItems));
        Ui.WaitFor(() => model.ApiaryLists.Count == 1);

        // The add-domain button opens DomainPage with its popup.
        Ui.Click(Ui.All<Button>(page).Single());
        Ui.WaitForPage<AddDomain>();
        Ui.Run(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync());
        Assert.IsType<DomainPage>(Ui.Current());
        Geolocation.Current = null;
    }

    [Fact]
    public void ApiaryDetail_OpensALocker_WithItsCodeTypedDigitByDigit()
    {
        var detail = Detail("paul@example.com", "paul", "api-bib");
        Ui.WaitFor(() => detail.Model.Lockers.Count == 2);
        var before = Openings("paul@example.com", "paul", "B01");
        // The expiry line is drawn by the page's timer.
        var a01 = detail.Model.Lockers.Single(l => l.Name == "A01");
        Ui.WaitFor(() => a01.LineSizeBeforeExpiration.Value is > 0.1 and < 9.9);
        // A device clock behind the locker's creation time: the line is full, the space empty.
        var crash = HeadlessPlatform.Shown.Count(l => l.StartsWith("[crash]"));
        Ui.Run(() => a01.TimeCreated = DateTime.Now + (a01.Expiration - DateTime.Now) / 2);
        Ui.WaitFor(() => a01.LineSizeBeforeExpiration.Value == 10 && a01.SpaceLineSizeBeforeExpiration.Value == 0);
        Assert.Equal(crash, HeadlessPlatform.Shown.Count(l => l.StartsWith("[crash]")));

        // Select, unselect: the title follows and Open shows only with a selection.
        Ui.Tap(Swipe(Card(detail, "A01")).Content);
        Ui.Tap(Swipe(Card(detail, "A01")).Content);
        Assert.Equal("Bibliothèque centrale", detail.Title);
        Assert.False(HeadlessPlatform.Run(() => Open(detail).IsVisible));

        var code = OpenCode(detail, "B01");
        var entries = Ui.All<DefaultEntry>(code);
        Type(entries[0], "x");
        Assert.Equal("", HeadlessPlatform.Run(() => entries[0].Text ?? ""));
        Type(entries[0], "3");
        Type(entries[1], "4");
        Ui.Run(() => entries[2].OnBackspacePressed());
        Assert.Equal("", HeadlessPlatform.Run(() => entries[1].Text ?? ""));
        Shows("[toast] Code incorrect", () => { foreach (var (entry, digit) in entries.Skip(1).Zip(new[] { "4", "5", "7" })) Type(entry, digit); });
        Assert.Same(code, Ui.Current());

        Ui.WaitFor(() => HeadlessPlatform.Run(() => string.IsNullOrEmpty(entries[3].Text)));
        foreach (var (entry, digit) in entries.Zip(new[] { "3", "4", "5", "6" })) Type(entry, digit);
        Ui.WaitFor(() => Ui.Current() is ApiaryDetail);
        Assert.Equal(before + 1, Openings("paul@example.com", "paul", "B01"));

        // The board reports the door open, then closed again: the card's lock icon follows the hub.
        Ui.WaitFor(() => LockIcon(detail, "B01") == "lockclose");
        Ui.WaitFor(() => LockIcon(detail, "B01") == "lockopen", 15000);

        // Once the page is closed its timer stops drawing the expiry lines.
        a01 = detail.Model.Lockers.Single(l => l.Name == "A01");
        Ui.Run(() => detail.Navigation.PopAsync());
        Ui.WaitForPage<ApiaryPage>();
        Thread.Sleep(200);
        var redrawn = 0;
        a01.PropertyChanged += (s, e) => redrawn++;
        Thread.Sleep(500);
        Assert.Equal(0, redrawn);
    }

    [Fact]
    public void ApiaryDetail_AsAdmin_AsksForTheOwnership_AndFailuresOnlyToast()
    {
        var page = ApiaryTab("admin@example.com", "admin");
        Ui.WaitFor(() => page.Model.AvailableApiaries.Count == 1);
        // The admin's own apiaries show in admin mode only.
        Assert.Empty(page.Model.ApiaryLists);
        Ui.Run(() => Ui.All<Switch>(page).Single().IsToggled = true);
        Ui.WaitFor(() => page.Model.ApiaryLists.Count == 2);
        Ui.Tap(Swipe(Cells(Ui.All<ListView>(page)[1]).First(c => ((Apiary)c.BindingContext).Id == "api-bib")).Content);
        var detail = Ui.WaitForPage<ApiaryDetail>();
        Ui.WaitFor(() => detail.Model.Lockers.Count == 5 && App.client?.Connection.State == HubConnectionState.Connected);

        // A locker nobody holds has no ownership: an error toast and no popup.
        Shows("[toast] Une erreur est survenue", () => Served(() => OpenButton(detail, "A03"), "Locker/GetOwnership/lck-a03"));
        Ui.WaitFor(() => detail.Model.CanClick);
        Assert.IsType<ApiaryDetail>(Ui.Current());

        var before = Openings("paul@example.com", "paul", "B01");
        var code = OpenCode(detail, "B01");
        foreach (var (entry, digit) in Ui.All<DefaultEntry>(code).Zip(new[] { "3", "4", "5", "6" })) Type(entry, digit);
        Ui.WaitFor(() => Ui.Current() is ApiaryDetail);
        Assert.Equal(before + 1, Openings("paul@example.com", "paul", "B01"));

        // Renaming a locker that is not the admin's fails with a toast.
        Ui.WaitFor(() => detail.Model.Lockers.Count == 5 && detail.Model.CanClick);
        Click(Ui.All<ImageButton>(detail).First(b => ((LockerOwnership)b.BindingContext).Name == "A03"));
        var info = Ui.WaitForPage<LockerDetail>();
        Ui.Run(() => info.Model.CustomName = "Réserve");
        Shows("[toast] Une erreur est survenue", () => Ui.Click(Ui.All<Button>(info).Single()));
        Assert.Same(info, Ui.Current());

        // The hub connection lost: Open toasts that the apiary is unavailable.
        Ui.Run(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync());
        App.client.Disconnect().Wait();
        Shows("[toast] Site indisponible", () => OpenButton(detail, "B01"));

        // A board hub that can't be reached: the client retries while the page keeps answering.
        Served(() => Ui.Run(() => detail.Navigation.PopAsync()), "Apiary/FindAvailable");
        Ui.WaitFor(() => !page.Model.IsLoading);
        var bib = (Apiary)Cells(Ui.All<ListView>(page)[1]).First(c => ((Apiary)c.BindingContext).Id == "api-bib").BindingContext;
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        Ui.Run(() => bib.CanalUrlConnection = $"http://127.0.0.1:{((System.Net.IPEndPoint)listener.LocalEndpoint).Port}/LockersHub");
        listener.Stop();
        var previous = App.client;
        Ui.Tap(Swipe(Cells(Ui.All<ListView>(page)[1]).First(c => c.BindingContext == bib)).Content);
        detail = Ui.WaitForPage<ApiaryDetail>();
        Ui.WaitFor(() => App.client != previous && detail.Model.Lockers.Count == 5);
        var unreachable = App.client;
        try
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 2000)
            {
                var answer = System.Diagnostics.Stopwatch.StartNew();
                Ui.Run(() => { });
                Assert.True(answer.ElapsedMilliseconds < 1000, "the main thread was blocked");
                Thread.Sleep(50);
            }
            Shows("[toast] Site indisponible", () => OpenButton(detail, "B01"));
        }
        finally { unreachable.reconnect = false; }
    }

    [Fact]
    public void ApiaryDetail_LockerActions_Demand_Favourite_Rename_Share_Remove()
    {
        var detail = Detail("paul@example.com", "paul", "api-bib");
        Ui.WaitFor(() => detail.Model.Lockers.Count == 2);

        // AddLocker: the first group's free lockers, then the demand, and the list reloads on close.
        Ui.Run(() => ((IMenuItemController)detail.ToolbarItems.Single()).Activate());
        var add = Ui.WaitForPage<AddLocker>();
        Ui.WaitFor(() => add.model.Lockers.Count == 2);
        Assert.Equal("grp-etu", add.model.GroupSelected.Id);
        Ui.Tap(Ui.All<Frame>(add).First(f => f.GestureRecognizers.Any() && ((LockerOwnership)f.BindingContext).Name == "A03"));
        Served(() => Ui.Click(Ui.All<Button>(add).Single()), "Locker/Demand");
        Ui.WaitFor(() => detail.Model.Lockers.Count == 3 && Ui.Current() is ApiaryDetail);
        LockerOwnership A03() => HeadlessPlatform.Run(() => detail.Model.Lockers.Single(l => l.Name == "A03"));

        // Favourite from the swipe, then rename through the info popup.
        Served(() => Ui.Tap(Item(Swipe(Card(detail, "A03")).LeftItems)), "Locker/Favourite");
        Ui.WaitFor(() => A03().IsFavourite);
        Click(Ui.All<ImageButton>(detail).First(b => b.BindingContext == A03()));
        var info = Ui.WaitForPage<LockerDetail>();
        Ui.Run(() => info.Model.CustomName = "Mes livres");
        Served(() => Ui.Click(Ui.All<Button>(info).Single()), "Locker/CustomName");
        Ui.WaitFor(() => Ui.Current() is ApiaryDetail);
        Assert.Contains(app.Get("Locker/Find", "paul@example.com", "paul"), l => (string)l["Name"] == "A03" && (string)l["CustomName"] == "Mes livres");

        // Share: the popup lists the shares, a new share opens ShareDetail.
        Ui.Tap(Ui.All<RelativeLayout>(detail).First(r => r.GestureRecognizers.Any() && r.BindingContext == A03()));
        var share = Ui.WaitForPage<LockerShare>();
        Ui.Click(Ui.All<Button>(share).Single());
        var shareDetail = Ui.WaitForPage<ShareDetail>();
        Assert.Same(A03(), shareDetail.Model.LockerSelected);
        Assert.Equal(1, HeadlessPlatform.Run(() => Ui.Find<CarouselView>(shareDetail, "Carousel").Position));
        Ui.Run(() => detail.Navigation.PopAsync());
        Ui.WaitFor(() => Ui.Current() is ApiaryDetail && detail.Model.Lockers.Count == 3);

        // Remove after confirmation gives the locker back.
        Ui.Answer("Oui");
        Served(() => Ui.Tap(Item(Swipe(Card(detail, "A03")).RightItems)), "Locker/Impute");
        Ui.WaitFor(() => detail.Model.Lockers.Count == 2);
    }

    [Fact]
    public void AdminLabel_StoresTheTypedApiAddress_OrTheDefaultWhenEmpty()
    {
        using var requests = new Requests();
        var page = ApiaryTab("admin@example.com", "admin");
        var label = Ui.All<Label>(page).Single(l => l.Text == "Mode administrateur");
        Assert.True(HeadlessPlatform.Run(() => ((View)label.Parent).IsVisible));
        var stored = SecureStorage.GetAsync(Constants.ApiUrlKey).Result;
        try
        {
            Ui.Answer("");
            Shows("[toast] URL Api : https://", () => Ui.Tap(label));
            Assert.True(Ui.Shown("[toast] URL Api : " + SecureStorage.GetAsync(Constants.ApiUrlKey).Result));
        }
        finally
        {
            Ui.Answer(stored);
            Shows("[toast] URL Api : " + stored, () => Ui.Tap(label));
        }
        Assert.Equal(stored, SecureStorage.GetAsync(Constants.ApiUrlKey).Result);
        lock (requests.Hosts) Assert.All(requests.Hosts, h => Assert.Equal("127.0.0.1", h));
        Assert.NotEmpty(requests.Hosts);
    }

    [Fact]
    public void FreeLoanAndLockersViews_OpenWithTheirResources_AndTheirTapsAct()
    {
        var detail = Detail("paul@example.com", "paul", "api-bib");
        Ui.WaitFor(() => detail.Model.Lockers.Count == 2);
        // Nothing in the app shows them: the test shows them as the platform would.
        var (free, loan, lockers) = HeadlessPlatform.Run(() => (new Free(), new Loan(), new LockersView(detail.Model)));
        var shown = HeadlessPlatform.Run(() => new ContentPage { Content = new StackLayout { Children = { free, loan, lockers } } });
        Ui.Run(() => detail.Navigation.PushAsync(shown));
        Ui.WaitFor(() => Ui.Current() == shown);

        foreach (var view in new View[] { free, loan })
        {
            var frames = Ui.All<Frame>(view).Where(f => f.GestureRecognizers.Any()).ToList();
            Assert.Equal(3, frames.Count);
            Ui.Tap(frames[1]);
            Assert.Equal(Color.LightGray, frames[1].BorderColor);
            Ui.Tap(frames[1]);
            Assert.Equal(Color.Transparent, frames[1].BorderColor);
        }

        var cards = Ui.All<Frame>(lockers).Where(f => f.BindingContext is LockerOwnership && f.GestureRecognizers.Any()).ToList();
        Assert.Equal(2, cards.Count);
        Ui.Tap(cards[0]);
        Assert.Same(cards[0].BindingContext, detail.Model.LockerSelected);
        Ui.Tap(cards[0]);
        Assert.Null(detail.Model.LockerSelected);
        Ui.Tap(cards[1]);
        Ui.Tap(lockers);
        Assert.Null(detail.Model.LockerSelected);
        Ui.Run(() => detail.Navigation.PopAsync());
    }

    // Signs in, shows the Apiary tab afresh (its appearing loads it) and returns its page.
    private static ApiaryPage ApiaryTab(string login, string password)
    {
        var tabs = Session.SignedIn(login, password);
        Ui.Run(() => tabs.CurrentPage = tabs.Children[0]);
        Ui.Run(() => tabs.CurrentPage = tabs.Children[1]);
        return Ui.WaitForPage<ApiaryPage>();
    }

    // The apiary's card tapped on the Apiary tab: its detail page, connected to the hub.
    private static ApiaryDetail Detail(string login, string password, string apiaryId)
    {
        var page = ApiaryTab(login, password);
        Ui.WaitFor(() => page.Model.ApiaryLists.SelectMany(g => g).Any(a => a.Id == apiaryId));
        Ui.Tap(Swipe(Cells(Ui.All<ListView>(page)[1]).First(c => ((Apiary)c.BindingContext).Id == apiaryId)).Content);
        var detail = Ui.WaitForPage<ApiaryDetail>();
        Ui.WaitFor(() => App.client?.Connection.State == HubConnectionState.Connected);
        return detail;
    }

    // Selects the locker's card and clicks Open.
    private static void OpenButton(ApiaryDetail detail, string name)
    {
        Ui.Tap(Swipe(Card(detail, name)).Content);
        Assert.Equal(name, detail.Title);
        Ui.Click(Open(detail));
    }

    private static Button Open(ApiaryDetail detail) => Ui.All<Button>(detail).Single(b => b.Text == TranslationFactory.Translate("locker_open"));

    private static Code OpenCode(ApiaryDetail detail, string name)
    {
        OpenButton(detail, name);
        return Ui.WaitForPage<Code>();
    }

    private static void Click(ImageButton button) => Ui.Run(() => ((IButtonController)button).SendClicked());

    // Runs the action and waits for the app to show a line holding text.
    private static void Shows(string text, Action action)
    {
        var from = HeadlessPlatform.Shown.Count;
        action();
        Ui.WaitFor(() => HeadlessPlatform.Shown.Skip(from).Any(l => l.Contains(text)));
    }

    private static void Type(Entry entry, string text) => Ui.Run(() => entry.Text = text);

    private int Openings(string login, string password, string name) =>
        (int)app.Get("Locker/Find", login, password).Single(l => (string)l["Name"] == name)["NumberAttempt"];

    private static string LockIcon(ApiaryDetail detail, string name) => HeadlessPlatform.Run(() =>
        Ui.All<Image>(Card(detail, name)).Select(i => (i.Source as FileImageSource)?.File).FirstOrDefault(f => f?.StartsWith("lock") == true));

    // The locker's card: the container the template builds for it.
    private static View Card(ApiaryDetail detail, string name) =>
        Ui.All<StackLayout>(detail).First(s => s.Children.FirstOrDefault() is SwipeView && ((LockerOwnership)s.BindingContext).Name == name);

    private static View Item(SwipeItems items) => ((SwipeItemView)items.Single()).Content;

    private static SwipeView Swipe(View cell) => HeadlessPlatform.Run(() => (SwipeView)((Layout<View>)cell).Children[0]);

    // The views of the cells the ListView builds for its items (of every group when grouped).
    private static List<View> Cells(ListView list) => HeadlessPlatform.Run(() =>
    {
        var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
        var cells = list.IsGroupingEnabled ? Enumerable.Range(0, items.Count).SelectMany(i => items.GetGroup(i)) : items;
        return cells.Cast<ViewCell>().Select(c => c.View).ToList();
    });

    // Runs the action and waits for the server to get (or, when not expected, not to get) the request.
    private void Served(Action action, string route, bool expected = true)
    {
        int count() { lock (app.ServerOutput) return app.ServerOutput.Count(l => l.Contains("/Api/" + route)); }
        var before = count();
        action();
        if (expected) Ui.WaitFor(() => count() > before);
        else { Thread.Sleep(300); Assert.Equal(before, count()); }
    }

    /// <summary>
    /// The hosts of the HTTP requests this process starts while it lives.
    /// </summary>
    private sealed class Requests : EventListener
    {
        public readonly List<string> Hosts = new();

        protected override void OnEventSourceCreated(EventSource source)
        {
            if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
        }

        protected override void OnEventWritten(EventWrittenEventArgs e)
        {
            if (e.EventName == "RequestStart") lock (Hosts) Hosts.Add((string)e.Payload![1]!);
        }
    }
}
