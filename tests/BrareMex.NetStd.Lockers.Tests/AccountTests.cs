/*
 * Drives the signed-in Lockers app through its activity tab, menu pages, app links and push
 * notifications on the headless Forms platform, checking each step both on screen and against the
 * test server held by AppFixture. The tests share one fixture through the "App" collection, so
 * xUnit runs them one after another against the same server state, and some restore what they
 * change (favourites, apiary links, switch states). Server requests are checked through the
 * recorded ServerOutput lines: a test clears them before an action and counts exact lines
 * afterwards with Sent. Navigation starts from the activity tab's header menu through OpenMenu and
 * FromMenu, and Back pops to ActivityPage so the next step starts from a known page. Tests that
 * change or delete an account register their own one first and leave the default account intact.
 */
using System.Net.Http.Headers;
using BrareMex.NetStd.DemoMobile.Droid;
using BrareMex.NetStd.Lockers.MobileApp;
using BrareMex.NetStd.Lockers.MobileApp.Controls;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;
using BrareMex.NetStd.Lockers.MobileApp.Models.DataModels;
using BrareMex.NetStd.Lockers.MobileApp.Views;
using BrareMex.NetStd.Lockers.MobileApp.Views.Popup;
using Newtonsoft.Json.Linq;
using Plugin.PushNotification;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Menu = BrareMex.NetStd.Lockers.MobileApp.Views.Popup.Menu;
using static BrareMex.NetStd.Lockers.MobileApp.Factories.TranslationFactory;

namespace BrareMex.NetStd.Lockers.Tests;

/// <summary>
/// Activity tab, menu, badges, e-mail addresses, my account, settings,
/// app links, push notifications.
/// </summary>
[Collection("App")]
public class AccountTests
{
    /// <summary>
    /// The default account; Get signs in with it unless a test passes the credentials of an account
    /// it registered itself.
    /// </summary>
    private const string U = "user@example.com", P = "password";
    /// <summary>
    /// Its ServerOutput list is locked on every read and clear in these helpers.
    /// </summary>
    private readonly AppFixture app;

    public AccountTests(AppFixture app) => this.app = app;

    /// <summary>True once the app shows one more line starting with text than it had at this call.</summary>
    private static Func<bool> Next(string text)
    {
        int Count() => HeadlessPlatform.Shown.Count(l => l.StartsWith(text));
        // The baseline is taken at call time, so Next must be called before the action whose line
        // is awaited. For example, with 3 matching lines already shown, the returned check stays
        // false until a 4th one appears.
        var before = Count();
        return () => Count() > before;
    }

    /// <summary>
    /// After this, Sent counts only the requests made from this point on.
    /// </summary>
    private void Clear() { lock (app.ServerOutput) app.ServerOutput.Clear(); }

    /// <summary>
    /// Counts exact matches, so a request made twice gives 2 and the "== 1" checks also catch
    /// repeated calls.
    /// </summary>
    private int Sent(string line) { lock (app.ServerOutput) return app.ServerOutput.Count(l => l == line); }

    private JToken Get(string path, string login = U, string password = P) => app.Get(path, login, password);

    /// <summary>
    /// Single throws when the list has none or several entries of that NotificationType.
    /// </summary>
    private static bool Toggle(JToken links, int type) => (bool)links.Single(t => (int)t["NotificationType"] == type)["Toggle"];

    /// <summary>Pulls the list down, as the user does, and waits for the reload to end.</summary>
    private void Pull(ListView list, string request)
    {
        Clear();
        // Sets IsRefreshing and raises the refresh event as the pull gesture does, both on the UI
        // thread.
        Ui.Run(() => { list.IsRefreshing = true; ((IListViewController)list).SendRefreshing(); });
        // Exactly one request, with IsRefreshing back to false, shows that the reload ran once and
        // ended.
        Ui.WaitFor(() => Sent(request) == 1 && !list.IsRefreshing);
    }

    /// <summary>
    /// Index i is the position in the list's source; a cell built from a template that is not a
    /// ViewCell makes the cast throw.
    /// </summary>
    private static ViewCell Cell(ListView list, int i) => HeadlessPlatform.Run(() => (ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[i]);

    /// <summary>
    /// Flattens the sections of the page's only TableView in order, so First and Last are the
    /// table's first and last cells.
    /// </summary>
    private static List<T> Cells<T>(Page page) where T : Cell => HeadlessPlatform.Run(() => Ui.All<TableView>(page).Single().Root.SelectMany(s => s).OfType<T>().ToList());

    /// <summary>The code the server texted to phone.</summary>
    private string Sms(string phone) { lock (app.ServerOutput) return app.ServerOutput.LastOrDefault(l => l.StartsWith($"SMS to {phone}: code "))?.Split("code ")[1]; }

    /// <summary>
    /// Single throws unless the list header holds exactly one button.
    /// </summary>
    private static Button Header(ListView list) => Ui.All<Button>((Element)((IListViewController)list).HeaderElement).Single();

    /// <summary>
    /// Sent without credentials; the fixed Firstname is what the account page test later expects to
    /// read back.
    /// </summary>
    private void Register(string email, string password) =>
        app.Post("Register/Index", null, null, new() { ["Email"] = email, ["Password"] = password, ["Name"] = "Test", ["Firstname"] = "Compte" });

    private static ActivityPage ActivityTab(MainTabbedPage tabs)
    {
        // Children[0] is the activity tab; selecting it again also makes it reload.
        Ui.Run(() => tabs.CurrentPage = tabs.Children[0]);
        return Ui.WaitForPage<ActivityPage>();
    }

    /// <summary>Opens the activity header's menu.</summary>
    private static Menu OpenMenu(MainTabbedPage tabs)
    {
        var activity = ActivityTab(tabs);
        // The menu trigger is the first tappable StackLayout whose first child is a
        // RelativeLayout.
        Ui.Tap(Ui.All<StackLayout>(activity).First(s => s.GestureRecognizers.Any() && s.Children.FirstOrDefault() is RelativeLayout));
        var menu = Ui.WaitForPage<Menu>();
        // The menu is used only once all five items are loaded, because FromMenu counts tappable
        // rows by position: 0 badges, 1 addresses, 2 account, 3 settings.
        Ui.WaitFor(() => menu.Model.Items.Count == 5);
        return menu;
    }

    private static T FromMenu<T>(MainTabbedPage tabs, int index) where T : Page
    {
        var menu = OpenMenu(tabs);
        // ElementAt throws when the menu has fewer tappable rows than index + 1.
        Ui.Tap(Ui.All<StackLayout>(menu).Where(s => s.GestureRecognizers.Any()).ElementAt(index));
        return Ui.WaitForPage<T>();
    }

    private static void Back(Page page)
    {
        Ui.Run(() => page.Navigation.PopAsync());
        // Waiting here lets the next OpenMenu find the activity header already in place.
        Ui.WaitFor(() => Ui.Current() is ActivityPage);
    }

    [Fact]
    public void Activity_ShowsPostsActivitiesAndFavourites_MarksAnActivityViewed_OpensThePostLinkAndTheCodePopup()
    {
        // Posts the favourite only when it is missing, so repeated runs against the shared server
        // do not add it twice.
        if (!Get("Locker/FindFavourite").Any(l => (string)l["Id"] == "own-user-a01")) app.Post("Locker/Favourite", U, P, new() { ["Id"] = "own-user-a01" });
        var tabs = Session.SignedIn();
        Ui.Run(() => tabs.CurrentPage = tabs.Children[2]); // the activity tab reloads when it comes back
        var activity = ActivityTab(tabs);
        var model = activity.Model;
        // Compared with SequenceEqual below, so the app must keep the server's order and not just
        // the same activities.
        var ids = Get("Activity/Find").Select(a => (string)a["Id"]).ToList();
        Ui.WaitFor(() => model.Posts.Count == 2 && model.FavouriteLockers.Any(l => l.Id == "own-user-a01") && model.Activities.Select(a => a.Id).SequenceEqual(ids));
        var old = model.Activities.Single(a => a.Id == "act-3");
        // Two days ago: a relative text, neither the absolute date of older ones nor the "just now" of the last minute.
        Assert.Contains(Ui.All<Label>(activity), l => l.Text == old.DateHourText && !l.Text.StartsWith(old.DateHour.ToShortDateString()) && l.Text != Translate("nowago"));

        var position = model.PostPosition;
        // The post carousel must advance on its own within the longer limit.
        Ui.WaitFor(() => model.PostPosition != position, 8000);

        // Picks an unviewed row so the tap has a state to change on the server.
        var row = Ui.All<StackLayout>(activity).First(s => s.GestureRecognizers.Any() && s.BindingContext is Activity { Viewed: false });
        var id = ((Activity)row.BindingContext).Id;
        Ui.Tap(row);
        Ui.WaitFor(() => (bool)Get("Activity/Find").Single(a => (string)a["Id"] == id)["Viewed"]);

        var opened = Browser.Opened.Count;
        // Every post frame is tapped, yet exactly one URI, that of post-2, must be opened across
        // all the taps.
        foreach (var post in Ui.All<Frame>(activity).Where(f => f.BindingContext is Post)) Ui.Tap(post);
        Ui.WaitFor(() => Browser.Opened.Count > opened);
        Assert.Equal(new Uri(app.ServerUrl + "/Post/post-2"), Assert.Single(Browser.Opened.Skip(opened)));

        Ui.Tap(Ui.All<Frame>(activity).First(f => f.BindingContext is LockerOwnership { Id: "own-user-a01" }));
        // Tapping the favourite locker opens its code popup, given a longer limit to load.
        var code = Ui.WaitForPage<Code>(20000);
        Assert.Equal("own-user-a01", ((MobileApp.ViewModels.CodeViewModel)code.BindingContext).Locker.Id);
        // Closes the popup as a tap outside it would, which returns to the activity page.
        Ui.Run(code.SendBackgroundClick);
        Ui.WaitForPage<ActivityPage>();
    }

    [Fact]
    public void Menu_OpensItsPages_AndShowsTheDotUntilTheAddressesAreSeen()
    {
        // Resets the flag so the addresses item starts with its dot, whatever earlier tests
        // stored.
        SecureStorage.SetAsync("DomainViewed", "False").Wait();
        var tabs = Session.SignedIn();
        var menu = OpenMenu(tabs);
        Assert.Equal(new[] { "menu_badges", "menu_emailaddress", "menu_myaccount", "menu_setting", "menu_logout" }.Select(Translate), menu.Model.Items.Select(i => i.Name));
        Assert.Equal(new[] { false, true, false, false, false }, menu.Model.Items.Select(i => i.IconChip));
        Ui.Run(menu.SendBackgroundClick);

        // Visiting the address page stores DomainViewed as True, which should clear the dot on
        // both the activity header and the menu.
        Back(FromMenu<BadgePage>(tabs, 0));
        Back(FromMenu<DomainPage>(tabs, 1));
        Back(FromMenu<AccountPage>(tabs, 2));
        Back(FromMenu<SettingPage>(tabs, 3));
        var activity = (ActivityPage)Ui.Current();
        Ui.WaitFor(() => !activity.Model.ProfileIconChip);
        menu = OpenMenu(tabs);
        Assert.False(menu.Model.Items[1].IconChip);
        Ui.Run(menu.SendBackgroundClick);
    }

    [Fact]
    public void Badges_ListTheAccountsBadges_AndRefreshWhenPulled()
    {
        var page = FromMenu<BadgePage>(Session.SignedIn(), 0);
        Ui.WaitFor(() => page.Model.Badges.Count == 2);
        var list = Ui.All<ListView>(page).Single();
        var names = Enumerable.Range(0, 2).SelectMany(i => Ui.All<Label>(Cell(list, i).View)).Select(l => l.Text).ToList();
        Assert.Contains("Carte étudiant", names);
        Assert.Contains("Badge parking", names);
        // Exactly one badge reload is expected per pull.
        Pull(list, "GET /Api/Badge/Find");
        Back(page);
    }

    [Fact]
    public void EmailAddresses_ListAddSendMailExpandAndRemove()
    {
        var page = FromMenu<DomainPage>(Session.SignedIn(), 1);
        Ui.WaitFor(() => page.Model.Domains.Count > 0);
        // Opening this page is what stores "True" and so clears the menu dot.
        Assert.Equal("True", SecureStorage.GetAsync("DomainViewed").Result);
        Assert.Equal(Get("EmailAddress/Find").Select(e => (string)e["Email"]), page.Model.Domains.Select(d => d.Email));
        var list = Ui.All<RefreshListView>(page).Single();

        Ui.Click(Header(list));
        var add = Ui.WaitForPage<AddDomain>();
        Ui.Run(() => add.model.Email = "jean@perso.example");
        // Next is taken before the click so that only an alert raised by this save counts.
        var added = Next("[alert] " + Translate("adddomain_success_title"));
        Ui.Click(Ui.All<Button>(add).Single());
        Ui.WaitFor(() => Ui.Current() is DomainPage && page.Model.Domains.Any(d => d.Email == "jean@perso.example"));
        Assert.True(added());
        Assert.Contains(Get("EmailAddress/Find"), e => (string)e["Email"] == "jean@perso.example");

        var item = page.Model.Domains.Single(d => d.Email == "jean@perso.example");
        var cell = Cell(list, page.Model.Domains.IndexOf(item));
        // Any crash line shown from here until the end fails the test at its last check.
        var crash = Next("[crash]");
        var arrow = Ui.All<Image>(cell.View).First(i => i.GestureRecognizers.Any());
        Ui.Tap(arrow);
        // The arrow tap must expand the item at once: content visible and arrow turned 90 degrees.
        Assert.True(item.SubContentVisible && arrow.Rotation == 90);
        Clear();
        Ui.Click(Ui.All<Button>(cell.View).Single());
        Ui.WaitFor(() => Sent("POST /Api/EmailAddress/SendMail") == 1);
        Ui.WaitFor(() => app.ServerOutput.Contains("Mail to jean@perso.example: address confirmation"));

        // The bin is the content of the swipe view's first right item, read on the main thread.
        var bin = HeadlessPlatform.Run(() => (Frame)((SwipeItemView)Ui.All<SwipeView>(cell.View).Single().RightItems[0]).Content);
        // The reply is queued before the tap because the tap raises the confirmation prompt that
        // consumes it.
        Ui.Answer(Translate("yes"));
        Ui.Tap(bin);
        Ui.WaitFor(() => !page.Model.Domains.Contains(item));
        Assert.DoesNotContain(Get("EmailAddress/Find"), e => (string)e["Email"] == "jean@perso.example");

        // The reload after the removal must still show no crash line.
        Pull(list, "GET /Api/EmailAddress/Find");
        Assert.False(crash());
        Back(page);
    }

    [Fact]
    public void MyAccount_SavesTheForm_ConfirmsTheNewPhoneNumber_AndUploadsTheResizedPhoto()
    {
        // A fresh account keeps these edits off the shared default account.
        Register("camille@example.com", "camille");
        var page = FromMenu<AccountPage>(Session.SignedIn("camille@example.com", "camille"), 2);
        Ui.WaitFor(() => page.Model.Email == "camille@example.com");
        Assert.Equal("Compte", page.Model.Firstname);

        Ui.Run(() => page.Model.Name = "Leroy");
        var saved = Next("[toast] " + Translate("account_saved"));
        Ui.Click(Ui.All<Button>(page).Single());
        Ui.WaitFor(saved);
        Assert.Equal("Leroy", (string)Get("Login/GetCurrent/", "camille@example.com", "camille")["Name"]);

        Clear();
        // A changed phone number makes the save open a code popup, and the server texts a code to
        // that number.
        Ui.Run(() => page.Model.PhoneNumber = "+33611111111");
        Ui.Click(Ui.All<Button>(page).Single());
        var popup = Ui.WaitForPage<UpdatePhoneNumberPopup>();
        // The popup can appear before the server has sent the code, so this waits for the text
        // message line.
        Ui.WaitFor(() => Sms("+33611111111") != null);
        Ui.Run(() => Ui.All<Entry>(popup).Single().Text = Sms("+33611111111"));
        Ui.WaitForPage<AccountPage>();
        Assert.Equal("+33611111111", (string)Get("Login/GetCurrent/", "camille@example.com", "camille")["PhoneNumber"]);

        var photo = Path.Combine(Path.GetTempPath(), "camille.png");
        // The source is 600 by 400, while the check below expects the uploaded icon to be 280 by
        // 280.
        using (var image = new SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgba32>(600, 400)) SixLabors.ImageSharp.ImageExtensions.SaveAsPng(image, photo);
        MediaPicker.PhotoPath = photo;
        // Answers the photo source prompt with the library, and MediaPicker hands back the file
        // set just above.
        Ui.Answer(Translate("photo_library"));
        Ui.Tap(Ui.All<Frame>(page).First(f => f.GestureRecognizers.Any()));
        // The stored icon name ends in an underscore followed by the picked file's name.
        Ui.WaitFor(() => UserFactory.CurrentUser.ProfileIcon?.EndsWith("_camille.png") == true);
        var icon = (string)Get("Login/GetCurrent/", "camille@example.com", "camille")["ProfileIcon"];
        Assert.Equal(UserFactory.CurrentUser.ProfileIcon, icon);
        using (var client = new HttpClient())
        using (var uploaded = SixLabors.ImageSharp.Image.Load(client.GetByteArrayAsync(icon).Result))
            Assert.Equal((280, 280), (uploaded.Width, uploaded.Height));
        Back(page);
    }

    [Fact]
    public void Settings_SwitchesFollowTheServerAndThePermission_AndTheMasterSwitchRegistersPush()
    {
        // A stored token gives the master switch a value to send to the server.
        SecureStorage.SetAsync(Constants.PushNotificationTokenKey, "token-settings").Wait();
        var tabs = Session.SignedIn();
        // Each type that is on at the server posts its value back when its switch is set, so at
        // least this many edits are expected.
        var on = Get("Account/GetPushNotification").Count(t => (bool)t["Toggle"]);
        Clear();
        var page = FromMenu<SettingPage>(tabs, 3);
        var share = Ui.Find<SwitchCell>(page, "Switch_ShareLocker");
        // Setting each switch as it appears raises its change: the types post their value back, the master switch the token.
        Ui.WaitFor(() => share.On && Sent("POST /Api/Account/EditPushNotification") >= on && Sent("POST /Api/PushNotificationToken/Update") >= 1);
        Ui.Run(() => share.On = false);
        // The test takes NotificationType 4 as the share switch's setting.
        Ui.WaitFor(() => !Toggle(Get("Account/GetPushNotification"), 4));
        Back(page);

        Clear();
        page = FromMenu<SettingPage>(tabs, 3);
        // On the second visit this waits for loading to end before reading the share switch, which
        // must still be off as saved.
        Ui.WaitFor(() => Ui.Find<SwitchCell>(page, "Switch_JoinGroup").On && Sent("POST /Api/PushNotificationToken/Update") >= 1);
        share = Ui.Find<SwitchCell>(page, "Switch_ShareLocker");
        Assert.False(share.On);
        Ui.Run(() => share.On = true);
        Ui.WaitFor(() => Toggle(Get("Account/GetPushNotification"), 4));

        // The master switch is the table's first SwitchCell.
        var master = Cells<SwitchCell>(page).First();
        Clear();
        Ui.Run(() => master.On = false);
        // Turning it off removes the token once and unregisters; turning it on again registers and
        // sends one token update.
        Ui.WaitFor(() => Sent("POST /Api/PushNotificationToken/Remove") == 1);
        Assert.False(CrossPushNotification.Current.IsRegistered);
        Ui.Run(() => master.On = true);
        Ui.WaitFor(() => Sent("POST /Api/PushNotificationToken/Update") == 1);
        Assert.True(CrossPushNotification.Current.IsRegistered);
        Back(page);

        // Simulates refused notifications; the finally block restores them even when a check
        // fails, so later tests are not affected.
        DeviceService.NotificationsAllowed = false;
        try
        {
            page = FromMenu<SettingPage>(tabs, 3);
            // Once all 11 links are loaded, every switch must be off and the join-group switch
            // disabled.
            Ui.WaitFor(() => page.Model.AccountNotificationLinks.Count == 11);
            Assert.All(Cells<SwitchCell>(page), s => Assert.False(s.On));
            Assert.False(Ui.Find<SwitchCell>(page, "Switch_JoinGroup").IsEnabled);
        }
        finally { DeviceService.NotificationsAllowed = true; }
        Back(page);
    }

    [Fact]
    public void DeleteAccount_CancelledShowsNothing_RefusedShowsTheErrorAlert_ConfirmedRemovesItAndSignsOut()
    {
        // A fresh account, since this test deletes it.
        Register("zoe@example.com", "zoe");
        var page = FromMenu<SettingPage>(Session.SignedIn("zoe@example.com", "zoe"), 3);
        // The delete button is the view of the table's last ViewCell.
        var delete = (Button)Cells<ViewCell>(page).Last().View;
        var refused = Next("[alert] " + Translate("error") + " | " + Translate("error_occurred"));
        Clear();
        Ui.Click(delete);
        // No answer is queued, so the confirmation is cancelled; the empty UI run comes before the
        // checks that neither an alert nor a removal request followed.
        Ui.Run(() => { });
        Assert.False(refused());
        Assert.Equal(0, Sent("POST /Api/Account/Remove"));

        // The server no longer knows the app's session: the removal is refused.
        app.Post("Login/Logout", null, null, new() { ["LoginKey"] = SecureStorage.GetAsync("LoginKey").Result });
        // Confirmed this time, but the server no longer knows the session, so the error alert
        // shows and the account stays.
        Ui.Answer(Translate("deleteaccount_valid"));
        Ui.Click(delete);
        Ui.WaitFor(refused);
        Assert.Equal("zoe@example.com", (string)Get("Login/GetCurrent/", "zoe@example.com", "zoe")["Email"]);

        // Signing out and in again gives the app a session that the server accepts.
        Session.SignedOut();
        page = FromMenu<SettingPage>(Session.SignedIn("zoe@example.com", "zoe"), 3);
        delete = (Button)Cells<ViewCell>(page).Last().View;
        Ui.Answer(Translate("deleteaccount_valid"));
        Ui.Click(delete);
        // A confirmed removal signs out to the login page, given a long limit.
        Ui.WaitForPage<LoginPage>(30000);
        Assert.Null(UserFactory.CurrentUser);
        Assert.Equal("", app.Post("Login/Index", null, null, new() { ["Login"] = "zoe@example.com", ["Password"] = "zoe" })); // refused: no key
    }

    [Fact]
    public void AppLink_ShowsTheApiary_AssociatesAndReloadsTheList_OrIsDroppedWhenNotNow()
    {
        var tabs = Session.SignedIn();
        // Children[1] is the apiary tab, whose list must be reloaded after an association.
        Ui.Run(() => tabs.CurrentPage = tabs.Children[1]);
        var apiaries = Ui.WaitForPage<ApiaryPage>();
        // However many pages the app has built (three tabs at least), one link opens one popup.
        AppLink Opened(string identifiant, string name, bool domainValid)
        {
            Clear();
            HeadlessPlatform.OpenAppLink(new Uri(app.ServerUrl + "/" + identifiant));
            // One server lookup and exactly one AppLink popup are expected, however many pages are
            // open.
            Ui.WaitFor(() => Sent("GET /Api/Apiary/GetByIdentifiant/" + identifiant + "/") == 1 && PopupNavigation.Instance.PopupStack.Count(p => p is AppLink) == 1, 30000);
            var popup = (AppLink)Ui.Current();
            var labels = Ui.All<Label>(popup);
            Assert.Contains(labels, l => l.Text == string.Format(Translate("applink_content"), name) && l.IsVisible);
            // The domain line shows only when the user has no enabled address of the apiary's domain.
            Assert.Contains(labels, l => l.Text == popup.model.ContentSubText && l.IsVisible != domainValid);
            return popup;
        }

        // "No" drops the link: nothing is stored in App.AppLink and no association is posted.
        Ui.Click(Ui.All<Button>(Opened("LABO05", "Laboratoire privé", false)).Single(b => b.Text == Translate("no")));
        Ui.WaitForPage<ApiaryPage>();
        Assert.Null(App.AppLink);
        Assert.Equal(0, Sent("POST /Api/Apiary/Associate"));

        // "Yes" associates the apiary, and the list must then show it.
        Ui.Click(Ui.All<Button>(Opened("PISC03", "Piscine municipale", true)).Single(b => b.Text == Translate("yes")));
        Ui.WaitFor(() => Ui.Current() is ApiaryPage && apiaries.Model.Apiaries?.Any(a => a.Id == "api-pisc") == true, 30000);
        Assert.Contains(Get("Apiary/FindByAccount/0/0"), a => (string)a["Id"] == "api-pisc");
        Assert.Null(App.AppLink);
        // Dissociates so the shared default account is back as it was for later runs.
        app.Post("Apiary/Dissociate", U, P, new() { ["apiaryId"] = "api-pisc" });
    }

    [Fact]
    public void PushNotifications_TokenSentOnce_ReceivedVibratesAndToasts_OpenedResets_DeniedToasts()
    {
        // Stored before sign-in, so a sign-in that posts a login may also send this token.
        SecureStorage.SetAsync(Constants.PushNotificationTokenKey, "token-before").Wait();
        Clear();
        Session.SignedIn();
        // Waits for the sign-in's own token update, so that it is not counted after the next
        // Clear.
        if (Sent("POST /Api/Login/Index") > 0) Ui.WaitFor(() => Sent("POST /Api/PushNotificationToken/Update") == 1); // the sign-in's own
        Clear();
        // A new token is stored and sent once; raising the same token again must not send it
        // again, as the count of 1 after the reset shows.
        CrossPushNotification.Current.RaiseTokenRefresh("token-push-test");
        Ui.WaitFor(() => Sent("POST /Api/PushNotificationToken/Update") == 1);
        Assert.Equal("token-push-test", SecureStorage.GetAsync(Constants.PushNotificationTokenKey).Result);
        CrossPushNotification.Current.RaiseTokenRefresh("token-push-test");
        // Opening a notification makes the app post a token reset.
        CrossPushNotification.Current.RaiseOpened(new Dictionary<string, object> { ["body"] = "ouvert" });
        Ui.WaitFor(() => Sent("POST /Api/PushNotificationToken/Reset") == 1);
        Assert.Equal(1, Sent("POST /Api/PushNotificationToken/Update"));

        var vibrations = Vibration.Vibrations.Count;
        var denied = Next("[toast] " + Translate("notification_erroraccessdenied"));
        // When both keys are present, the toast uses aps.alert.body and not body; each received
        // notification vibrates once.
        CrossPushNotification.Current.RaiseReceived(new Dictionary<string, object> { ["aps.alert.body"] = "Casier partagé", ["body"] = "autre texte" });
        CrossPushNotification.Current.RaiseReceived(new Dictionary<string, object> { ["body"] = "Casier ouvert" });
        Assert.Equal(vibrations + 2, Vibration.Vibrations.Count);
        Assert.True(Ui.Shown("[toast] Casier partagé") && Ui.Shown("[toast] Casier ouvert"));
        Assert.False(Ui.Shown("[toast] autre texte"));

        CrossPushNotification.Current.RaiseError(PushNotificationErrorType.PermissionDenied, "denied");
        Assert.True(denied());
    }

    [Fact]
    public void AccountPages_RefusedSave_WrongPhoneCode_CancelledPhoto_RefusedAddress_SilentNotification()
    {
        Register("lou@example.com", "lou");
        var tabs = Session.SignedIn("lou@example.com", "lou");
        var page = FromMenu<AccountPage>(tabs, 2);
        Ui.WaitFor(() => page.Model.Email == "lou@example.com");
        Clear();
        var refused = Next("[alert] " + Translate("save") + " | " + Translate("error_occurred"));
        // Passwords that do not match make the save fail with an error alert and leave the
        // password unchanged.
        Ui.Run(() => { page.Model.Password = "un"; page.Model.ConfirmPassword = "deux"; });
        Ui.Click(Ui.All<Button>(page).Single());
        Ui.WaitFor(refused);
        Assert.Equal("lou@example.com", (string)Get("Login/GetCurrent/", "lou@example.com", "lou")["Email"]); // the password still signs in

        Ui.Run(() => { page.Model.Password = page.Model.ConfirmPassword = null; page.Model.PhoneNumber = "+33622222222"; });
        Ui.Click(Ui.All<Button>(page).Single());
        var popup = Ui.WaitForPage<UpdatePhoneNumberPopup>();
        Ui.WaitFor(() => Sms("+33622222222") != null);
        // Picks a code that differs from the one sent: if 00000000 was texted, 11111111 is
        // entered.
        var wrong = Sms("+33622222222") == "00000000" ? "11111111" : "00000000";
        var wrongToast = Next("[toast] Le code saisi n'est pas correct");
        Ui.Run(() => Ui.All<Entry>(popup).Single().Text = wrong);
        Ui.WaitFor(wrongToast);
        Assert.Same(popup, Ui.Current());
        // The new account had no number, and a wrong code must keep it so.
        Assert.Null((string)Get("Login/GetCurrent/", "lou@example.com", "lou")["PhoneNumber"]);
        Ui.Run(popup.SendBackgroundClick);

        // A null path stands for a cancelled capture: no upload request and no loading indicator
        // must follow.
        MediaPicker.PhotoPath = null;
        var loading = Next("[loading]");
        Ui.Answer(Translate("photo_camera"));
        Ui.Tap(Ui.All<Frame>(page).First(f => f.GestureRecognizers.Any()));
        Ui.Run(() => { });
        Assert.Equal(0, Sent("POST /Api/Account/UpdateProfileIcon"));
        Assert.False(loading());
        Back(page);

        var domains = FromMenu<DomainPage>(tabs, 1);
        Ui.WaitFor(() => !domains.Model.IsLoading);
        Ui.Click(Header(Ui.All<RefreshListView>(domains).Single()));
        var add = Ui.WaitForPage<AddDomain>();
        Ui.Run(() => add.model.Email = "jean.dupont@univ.example");
        // The server refuses this address: an error alert is shown and the add popup stays open.
        var refusedAddress = Next("[alert] " + Translate("adddomain_error_title") + " | " + Translate("adddomain_error_message"));
        Ui.Click(Ui.All<Button>(add).Single());
        Ui.WaitFor(refusedAddress);
        Assert.Same(add, Ui.Current());
        Ui.Run(add.SendBackgroundClick);
        Back(domains);

        var vibrations = Vibration.Vibrations.Count;
        var toasts = HeadlessPlatform.Shown.Count(l => l.StartsWith("[toast]"));
        // A notification with neither body key still vibrates but shows no toast.
        CrossPushNotification.Current.RaiseReceived(new Dictionary<string, object> { ["title"] = "sans texte" });
        Assert.Equal(vibrations + 1, Vibration.Vibrations.Count);
        Assert.Equal(toasts, HeadlessPlatform.Shown.Count(l => l.StartsWith("[toast]")));
    }
}
