/*
 * Runs end-to-end tests of the share tab against the server held by AppFixture. Shares are created
 * and checked directly with app.Post and app.Get, while the app is driven with the Ui helpers and
 * HeadlessPlatform. Every test starts from Session.SignedIn through OpenShareTab, because the
 * "App" collection shares one app between tests. NewShare and UserStep walk the ShareDetail
 * carousel from locker to use to recipient, and Remove drives a swipe item through a first prompt
 * and then an accepted one. Ui.Answer sets a reply before a confirm appears, and
 * HeadlessPlatform.Shown keeps alerts, confirms and toasts as text lines.
 */
using System.Net.Http.Headers;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.ViewModels;
using BrareMex.NetStd.Lockers.MobileApp.Views;
using BrareMex.NetStd.Lockers.MobileApp.Views.ApiaryPages;
using BrareMex.NetStd.Lockers.MobileApp.Views.Popup;
using BrareMex.NetStd.Lockers.MobileApp.Views.SharePages;
using BrareMex.NetStd.Lockers.MobileApp.Views.ShareViews;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace BrareMex.NetStd.Lockers.Tests;

/// <summary>
/// The share tab and a new share.
/// </summary>
[Collection("App")]
public class ShareTests
{
    private readonly AppFixture app;

    public ShareTests(AppFixture app) => this.app = app;

    [Fact]
    public void ShareTab_ListsBothWays_ChipsFollowTheCarousel_OpensTheApiary_CopiesTheLink_RemovesAfterConfirmation()
    {
        // withMe is made by the other account and sent to acc-user, and byMe is made by the
        // signed-in account. Each link is read from the server's response.
        var withMe = Link("Share/Add", "paul@example.com", "paul", new() { ["Id"] = "own-paul-b01", ["ToAccountId"] = "acc-user", ["Comment"] = "tab" });
        var byMe = Link("Share/Add", "user@example.com", "password", new() { ["Id"] = "own-user-c01", ["ToAccountId"] = "acc-paul", ["Comment"] = "tab" });
        var page = OpenShareTab();
        var shared = Ui.All<LockerShared>(page).Single();
        var mine = Ui.All<AccountShares>(page).Single();
        // Both lists load asynchronously, so the test waits until each one holds its server-made
        // share before it touches the chips.
        Ui.WaitFor(() => shared.Model.Shares.Any(s => s.Link == withMe) && mine.Model.Shares.Any(s => s.Link == byMe));

        // The nav bar chips are the StackLayouts bound to a NavBarItemViewModel, taken in carousel
        // order.
        var chips = Ui.All<StackLayout>(page).Where(s => s.BindingContext is NavBarItemViewModel).ToList();
        // ChipColor is read on the UI thread. The selected chip carries the app's MainColor
        // resource.
        Color Chip(int i) => HeadlessPlatform.Run(() => ((NavBarItemViewModel)chips[i].BindingContext).ChipColor);
        var main = (Color)Application.Current.Resources["MainColor"];
        Assert.Equal(new[] { "Partagés avec moi", "Mes partages" }, HeadlessPlatform.Run(() => chips.Select(c => ((NavBarItemViewModel)c.BindingContext).Title).ToArray()));
        // Tapping chip 1 moves the carousel to position 1. Setting the position back to 0 then
        // moves the highlight back, which shows the link works both ways.
        Ui.Tap(chips[1]);
        Assert.Equal(1, HeadlessPlatform.Run(() => Ui.Find<CarouselView>(page, "Carousel").Position));
        Assert.True(Chip(1) == main && Chip(0) != main);
        Ui.Run(() => Ui.Find<CarouselView>(page, "Carousel").Position = 0);
        Assert.True(Chip(0) == main && Chip(1) != main);

        // Shared by me: copy the link, then remove it (declined once, then confirmed).
        Ui.Click(Ui.All<Button>(mine).Single(b => (b.BindingContext as LockerOwnership)?.Link == byMe));
        // The button bound to the byMe share copies its link to the clipboard.
        Assert.Equal(byMe, Clipboard.Text);
        Remove(mine, byMe);
        // The removal is checked on the server too, not only in the app's list.
        Assert.DoesNotContain(app.Get("Share/Find", "user@example.com", "password"), s => (string)s["Link"] == byMe);

        // Shared with me: open its apiary, then remove it.
        Ui.Tap(Ui.All<StackLayout>(shared).First(s => (s.BindingContext as LockerOwnership)?.Link == withMe && s.GestureRecognizers.Any()));
        // Tapping the received share opens ApiaryDetail for apiary api-bib.
        Assert.Equal("api-bib", Ui.WaitForPage<ApiaryDetail>().Model.Apiary.Id);
        // Returning to the tab reloads the list and replaces the Shares collection. Waiting for
        // that new reference means Remove works on the fresh items.
        var before = shared.Model.Shares;
        Ui.Run(() => page.Navigation.PopAsync());
        Ui.WaitFor(() => shared.Model.Shares != before);
        Remove(shared, withMe);
        // FindSharedActive returns the shares that the signed-in account has received and that are
        // still active.
        Assert.DoesNotContain(app.Get("Share/FindSharedActive", "user@example.com", "password"), s => (string)s["Link"] == withMe);
    }

    [Fact]
    public void NewShare_ThroughLockerUseAndRecipient_IsListedForBoth_AndANetworkShareHandsOnItsLink()
    {
        var page = OpenShareTab();
        var detail = NewShare(page, "C01");
        // NewShare has already picked the locker, so the carousel stands on the second of these
        // three steps.
        Assert.Equal(new[] { "Casier", "Utilisation", "Destinataire" }, HeadlessPlatform.Run(() => detail.Model.NavBar.Select(n => n.Title).ToArray()));
        var use = Ui.All<UseChoice>(detail).Single();
        // Picker item 2 matches the two openings in the confirm text and NumberAttemptMax. The
        // comment is set so the new share can be found on the server later.
        Ui.Run(() => { Ui.All<Picker>(use)[0].SelectedItem = 2; Ui.All<CheckBox>(use)[0].IsChecked = true; Ui.All<DatePicker>(use)[0].Date = DateTime.Today.AddDays(1); Ui.All<Entry>(use)[0].Text = "new share"; });
        // The use step's only button moves the carousel on to the recipient step.
        Ui.Click(Ui.All<Button>(use).Single());
        var users = UserStep(detail);
        Ui.Run(() => Ui.All<SearchBar>(users)[0].Text = "paul");
        // Among the search results, only a tappable row bound to acc-user's counterpart account
        // acc-paul is chosen. The info label then names that account.
        Ui.Tap(Ui.All<StackLayout>(users).First(s => (s.BindingContext as AccountApiaryLink)?.AccountId == "acc-paul" && s.GestureRecognizers.Any()));
        Assert.Equal("Partager le casier C01 avec Paul Durand", Ui.All<Label>(users)[0].Text);
        // The reply is set before the press below, so the confirm that press raises is accepted.
        Ui.Answer("Oui");
        // Button 1 shares with the chosen recipient, while button 0 makes a network share.
        Ui.Click(Ui.All<Button>(users)[1]);
        Ui.WaitForPage<SharePage>();
        // The date is formatted on the UI thread, so it uses the same culture the app used to
        // build the prompt.
        Assert.True(Ui.Shown($"[confirm] Partage | Partager C01 avec Paul Durand pour 2 ouvertures jusqu'au {HeadlessPlatform.Run(() => DateTime.Today.AddDays(1).ToShortDateString())} ?"));
        var made = app.Get("Share/Find", "user@example.com", "password").Single(s => (string)s["Comment"] == "new share");
        Assert.Equal("acc-paul", (string)made["ToAccountId"]);
        Assert.Equal(2, (int)made["NumberAttemptMax"]);
        Assert.Equal(DateTime.Today.AddDays(1), (DateTime)made["Expiration"]);
        // The recipient sees the new share among its active received shares under the same Id.
        Assert.Contains(app.Get("Share/FindSharedActive", "paul@example.com", "paul"), s => (string)s["Id"] == (string)made["Id"]);
        var mine = Ui.All<AccountShares>(page).Single();
        Ui.WaitFor(() => mine.Model.Shares.Any(s => s.Id == (string)made["Id"]));

        // A network share needs no recipient and no confirmation: the share sheet gets its link.
        detail = NewShare(page, "C01");
        // This time the use step keeps its defaults.
        Ui.Click(Ui.All<Button>(Ui.All<UseChoice>(detail).Single()).Single());
        users = UserStep(detail);
        // Share.Requests keeps every share-sheet request. Counting them first isolates the single
        // request this press adds.
        var requests = Share.Requests.Count;
        Ui.Click(Ui.All<Button>(users)[0]);
        Ui.WaitForPage<SharePage>();
        var link = Share.Requests.Skip(requests).Single().Uri;
        // The link handed to the share sheet belongs to a server share flagged Network.
        Assert.True((bool)app.Get("Share/Find", "user@example.com", "password").Single(s => (string)s["Link"] == link)["Network"]);
    }

    [Fact]
    public void NewShare_WantsARecipient_ShowsAtMostFourAccounts_TakesAPhoneBookContact_AndToastsAFailure()
    {
        var names = new[] { "Roy", "Brun", "Lemaire", "Petitjean", "Fontaine-Leroy" };
        for (var i = 0; i < names.Length; i++)
        {
            // Five accounts with the same first name join apiary api-gare, so the search finds
            // more matches than it may show.
            app.Post("Register/Index", null, null, new() { ["Email"] = $"zelie{i}@example.com", ["Password"] = "zelie", ["Name"] = names[i], ["Firstname"] = "Zélie" });
            app.Post("Apiary/Associate", $"zelie{i}@example.com", "zelie", new() { ["apiaryId"] = "api-gare" });
        }
        var detail = NewShare(OpenShareTab(), "C01");
        Ui.Click(Ui.All<Button>(Ui.All<UseChoice>(detail).Single()).Single());
        var users = UserStep(detail);
        var info = Ui.All<Label>(users)[0];
        var buttons = Ui.All<Button>(users);
        // IsEnabled is read on the UI thread because the buttons belong to it.
        bool Enabled(int i) => HeadlessPlatform.Run(() => buttons[i].IsEnabled);

        // No recipient yet: only the network share can be pressed, and a press on Share sends nothing.
        Assert.Equal("Partager le casier C01...", info.Text);
        Assert.True(Enabled(0) && !Enabled(1));
        var shown = HeadlessPlatform.Shown.Count;
        // Emptying the server log here lets the Assert.Single below count only the Share/Add posts
        // made from this point on.
        lock (app.ServerOutput) app.ServerOutput.Clear();
        Ui.Click(buttons[1]);

        // The search lists at most four matches, the shortest names first.
        Ui.WaitFor(() => detail.Model.Accounts.Count(a => a.AccountFirstname == "Zélie") == 5);
        Ui.Run(() => Ui.All<SearchBar>(users)[0].Text = "zélie");
        // Name lengths are 3, 4, 7, 9 and 14, so the four shortest names are the first four in the
        // array, in order, and the 14-letter name is dropped.
        Assert.Equal(names.Take(4), HeadlessPlatform.Run(() => Ui.All<StackLayout>(users).Where(s => s.BindingContext is AccountApiaryLink && s.GestureRecognizers.Any()).Select(s => ((AccountApiaryLink)s.BindingContext).AccountName).ToList()));

        // A phone-book contact (those with a name and a phone, filtered by the search) becomes the recipient.
        Contacts.All = new() { new Contact("Jean Dupont", "+33600000001"), new Contact("Paul Durand", "+33600000003"), new Contact("Sans numéro"), new Contact("", "+33611111111") };
        // The add-contact label is the only one with two spans. Its second span holds the tap
        // gesture, which is sent directly because a Span is not a View.
        var add = Ui.All<Label>(users).Single(l => l.FormattedText?.Spans.Count == 2);
        Ui.Run(() => add.FormattedText.Spans[1].GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(add));
        var popup = Ui.WaitForPage<SharePhoneNumberPopup>();
        Ui.WaitFor(() => popup.Model.Contacts.Count == 2);
        Ui.Run(() => Ui.All<Entry>(popup)[0].Text = "JEAN");
        // After the search text is entered, exactly one tappable contact frame remains. It is
        // tapped to select it, and the first button confirms.
        Ui.Tap(Ui.All<Frame>(popup).Single(f => f.GestureRecognizers.Any()));
        Ui.Click(Ui.All<Button>(popup)[0]);
        Ui.WaitForPage<ShareDetail>();
        Assert.Equal("Partager le casier C01 avec +33600000001", info.Text);
        // With a phone number as recipient, the network share button turns off and the Share
        // button turns on.
        Assert.True(!Enabled(0) && Enabled(1));

        // Declined, nothing is sent; confirmed, the server refuses a share with oneself: a toast, and the page stays.
        Ui.Click(buttons[1]);
        Ui.Answer("Oui");
        Ui.Click(buttons[1]);
        Ui.WaitFor(() => HeadlessPlatform.Shown.Skip(shown).Contains("[toast] Une erreur est survenue"));
        // Both presses raised the same confirm, with the default of 1 opening, so it appears
        // exactly twice.
        Assert.Equal(2, HeadlessPlatform.Shown.Skip(shown).Count(l => l.StartsWith("[confirm] Partage | Partager C01 avec +33600000001 pour 1 ouverture ")));
        // Only the accepted press reached the server.
        Assert.Single(app.ServerOutput, l => l == "POST /Api/Share/Add");
        Assert.IsType<ShareDetail>(Ui.Current());
        // The detail page is popped so the next test starts back on the share tab.
        Ui.Run(() => detail.Navigation.PopAsync());
    }

    /// <summary>
    /// Opens ShareDetail from the first toolbar item and waits for its lockers. It finds the cell
    /// whose LockerOwnership is named locker across every group of the grouped ListView, taps that
    /// cell's frame, and expects the carousel at the use step.
    /// </summary>
    private ShareDetail NewShare(SharePage page, string locker)
    {
        Ui.Run(() => ((IMenuItemController)page.ToolbarItems[0]).Activate());
        var detail = Ui.WaitForPage<ShareDetail>();
        var list = Ui.All<ListView>(detail).Single();
        Ui.WaitFor(() => detail.Model.Lockers.Count > 0);
        var cell = HeadlessPlatform.Run(() =>
        {
            var groups = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            return Enumerable.Range(0, groups.Count).SelectMany(g => groups.GetGroup(g)).First(c => (c.BindingContext as LockerOwnership)?.Name == locker);
        });
        // A cell is not a View, so the tap goes to the first tappable Frame inside the cell's
        // View.
        Ui.Tap(Ui.All<Frame>(((ViewCell)cell).View).First(f => f.GestureRecognizers.Any()));
        Assert.Equal(1, HeadlessPlatform.Run(() => Ui.Find<CarouselView>(detail, "Carousel").Position));
        return detail;
    }

    private UserChoice UserStep(ShareDetail detail)
    {
        // The carousel must already stand on the recipient step, at position 2, before the
        // accounts are awaited.
        Assert.Equal(2, HeadlessPlatform.Run(() => Ui.Find<CarouselView>(detail, "Carousel").Position));
        Ui.WaitFor(() => detail.Model.Accounts.Count >= 2);
        return Ui.All<UserChoice>(detail).Single();
    }

    /// <summary>
    /// Removes the share with this link from a share list through its single right swipe item. The
    /// first invoke has no reply set, so the confirm appears and the share stays. After Oui is set,
    /// a second invoke removes it, and the method waits until it leaves the model.
    /// </summary>
    private void Remove(View list, string link)
    {
        var model = (ShareViewModel)list.BindingContext;
        var item = HeadlessPlatform.Run(() => Ui.All<SwipeView>(list).Single(s => (s.BindingContext as LockerOwnership)?.Link == link).RightItems.OfType<SwipeItem>().Single());
        var shown = HeadlessPlatform.Shown.Count;
        Ui.Run(item.OnInvoked);
        Assert.Contains("[confirm] Partage | Arrêter ce partage ? | Oui, Non", HeadlessPlatform.Shown.Skip(shown));
        // The first prompt must not have removed the share.
        Assert.Contains(HeadlessPlatform.Run(() => model.Shares.ToList()), s => s.Link == link);
        Ui.Answer("Oui");
        Ui.Run(item.OnInvoked);
        Ui.WaitFor(() => !model.Shares.Any(s => s.Link == link));
    }

    private static SharePage OpenShareTab()
    {
        var tabs = Session.SignedIn();
        // Tab 0 is selected first so that selecting tab 2 is always a change, even when tab 2 was
        // already current.
        Ui.Run(() => tabs.CurrentPage = tabs.Children[0]);
        Ui.Run(() => tabs.CurrentPage = tabs.Children[2]);
        return Ui.WaitForPage<SharePage>();
    }

    /// <summary>
    /// The link of a share added on the server as the given account.
    /// </summary>
    private string Link(string path, string login, string password, Dictionary<string, string> form) =>
        (string)JObject.Parse(app.Post(path, login, password, form))["Link"];
}
