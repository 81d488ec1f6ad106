using System.Net.Http.Headers;
using System.Reflection;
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

namespace BrareMex.NetStd.Lockers.Tests;

/// <summary>
/// Jobs 8 to 13, 19 and 20: activity tab, menu, badges, e-mail addresses, my account, settings,
/// app links, push notifications.
/// </summary>
[Collection("App")]
public class AccountTests
{
    private const string U = "user@example.com", P = "password";
    private readonly AppFixture app;

    public AccountTests(AppFixture app) => this.app = app;

    /// <summary>
    /// True once the app shows a line starting with text more times than it had when this was called.
    /// </summary>
    private static Func<bool> Next(string text)
    {
        int Count() => HeadlessPlatform.Shown.Count(l => l.StartsWith(text));
        var before = Count();
        return () => Count() > before;
    }

    private void Clear() { lock (app.ServerOutput) app.ServerOutput.Clear(); }

    private int Sent(string line) { lock (app.ServerOutput) return app.ServerOutput.Count(l => l == line); }

    /// <summary>
    /// A form post on the server as the given account (none: anonymous), the way ApiJob sends it.
    /// </summary>
    private string Post(string path, string login, string password, Dictionary<string, string> form)
    {
        using var client = new HttpClient();
        if (login != null)
        {
            var key = (string)JObject.Parse(client.PostAsync(app.ServerUrl + "/Api/Login/Index", new FormUrlEncodedContent(new Dictionary<string, string> { ["Login"] = login, ["Password"] = password })).Result.Content.ReadAsStringAsync().Result)["LoginKey"];
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", key);
        }
        return client.PostAsync(app.ServerUrl + "/Api/" + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    private void Register(string email, string password) =>
        Post("Register/Index", null, null, new() { ["Email"] = email, ["Password"] = password, ["Name"] = "Test", ["Firstname"] = "Compte" });

    private static ActivityPage ActivityTab(MainTabbedPage tabs)
    {
        Ui.Run(() => tabs.CurrentPage = tabs.Children[0]);
        return Ui.WaitForPage<ActivityPage>();
    }

    /// <summary>
    /// Opens the activity header's menu and taps its item at index.
    /// </summary>
    private static Menu OpenMenu(MainTabbedPage tabs)
    {
        var activity = ActivityTab(tabs);
        Ui.Tap(Ui.All<StackLayout>(activity).First(s => s.GestureRecognizers.Any() && s.Children.FirstOrDefault() is RelativeLayout));
        var menu = Ui.WaitForPage<Menu>();
        Ui.WaitFor(() => menu.Model.Items.Count == 5);
        return menu;
    }

    private static T FromMenu<T>(MainTabbedPage tabs, int index) where T : Page
    {
        var menu = OpenMenu(tabs);
        Ui.Tap(Ui.All<StackLayout>(menu).Where(s => s.GestureRecognizers.Any()).ElementAt(index));
        return Ui.WaitForPage<T>();
    }

    private static void Back(Page page)
    {
        Ui.Run(() => page.Navigation.PopAsync());
        Ui.WaitFor(() => Ui.Current() is ActivityPage);
    }

    [Fact]
    public void Activity_ShowsPostsActivitiesAndFavourites_MarksAnActivityViewed_OpensThePostLinkAndTheCodePopup()
    {
        if (!app.Get("Locker/FindFavourite", U, P).Any(l => (string)l["Id"] == "own-user-a01")) Post("Locker/Favourite", U, P, new() { ["Id"] = "own-user-a01" });
        var activity = ActivityTab(Session.SignedIn());
        var model = activity.Model;
        Ui.WaitFor(() => !model.IsLoading && model.Posts.Count == 2 && model.FavouriteLockers.Any(l => l.Id == "own-user-a01"));
        Assert.Equal(app.Get("Activity/Find", U, P).Select(a => (string)a["Id"]), model.Activities.Select(a => a.Id));
        var old = model.Activities.Single(a => a.Id == "act-3");
        // Two days ago: a relative text, neither the absolute date of older ones nor the "just now" of the last minute.
        Assert.Contains(Ui.All<Label>(activity), l => l.Text == old.DateHourText && !l.Text.StartsWith(old.DateHour.ToShortDateString()) && l.Text != TranslationFactory.Translate("nowago"));

        var position = model.PostPosition;
        Ui.WaitFor(() => model.PostPosition != position, 8000);

        var row = Ui.All<StackLayout>(activity).First(s => s.GestureRecognizers.Any() && s.BindingContext is Activity { Viewed: false });
        var id = ((Activity)row.BindingContext).Id;
        Ui.Tap(row);
        Ui.WaitFor(() => (bool)app.Get("Activity/Find", U, P).Single(a => (string)a["Id"] == id)["Viewed"]);

        var opened = Browser.Opened.Count;
        foreach (var post in Ui.All<Frame>(activity).Where(f => f.BindingContext is Post)) Ui.Tap(post);
        Ui.WaitFor(() => Browser.Opened.Count > opened);
        Assert.Equal(new Uri(app.ServerUrl + "/Post/post-2"), Assert.Single(Browser.Opened.Skip(opened)));

        Ui.Tap(Ui.All<Frame>(activity).First(f => f.BindingContext is LockerOwnership { Id: "own-user-a01" }));
        var code = Ui.WaitForPage<Code>(20000);
        Assert.Equal("own-user-a01", ((MobileApp.ViewModels.CodeViewModel)code.BindingContext).Locker.Id);
        Ui.Run(code.SendBackgroundClick);
        Ui.WaitForPage<ActivityPage>();
    }

    [Fact]
    public void Menu_OpensItsPages_AndShowsTheDotUntilTheAddressesAreSeen()
    {
        SecureStorage.SetAsync("DomainViewed", "False").Wait();
        var tabs = Session.SignedIn();
        var menu = OpenMenu(tabs);
        Assert.Equal(new[] { "menu_badges", "menu_emailaddress", "menu_myaccount", "menu_setting", "menu_logout" }.Select(TranslationFactory.Translate), menu.Model.Items.Select(i => i.Name));
        Assert.Equal(new[] { false, true, false, false, false }, menu.Model.Items.Select(i => i.IconChip));
        Ui.Run(menu.SendBackgroundClick);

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
        var names = HeadlessPlatform.Run(() => page.Model.Badges.Select((_, i) => (ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[i]).SelectMany(c => c.View.Descendants().OfType<Label>()).Select(l => l.Text).ToList());
        Assert.Contains("Carte étudiant", names);
        Assert.Contains("Badge parking", names);

        Clear();
        Ui.Run(() => { list.IsRefreshing = true; ((IListViewController)list).SendRefreshing(); });
        Ui.WaitFor(() => Sent("GET /Api/Badge/Find") == 1 && !list.IsRefreshing);
        Back(page);
    }

    [Fact]
    public void EmailAddresses_ListAddSendMailExpandAndRemove()
    {
        var page = FromMenu<DomainPage>(Session.SignedIn(), 1);
        Ui.WaitFor(() => page.Model.Domains.Count > 0);
        Assert.Equal("True", SecureStorage.GetAsync("DomainViewed").Result);
        Assert.Equal(app.Get("EmailAddress/Find", U, P).Select(e => (string)e["Email"]), page.Model.Domains.Select(d => d.Email));
        var list = Ui.All<RefreshListView>(page).Single();

        Ui.Click(Ui.All<Button>((Element)((IListViewController)list).HeaderElement).Single());
        var add = Ui.WaitForPage<AddDomain>();
        Ui.Run(() => add.model.Email = "jean@perso.example");
        var added = Next("[alert] " + TranslationFactory.Translate("adddomain_success_title"));
        Ui.Click(Ui.All<Button>(add).Single());
        Ui.WaitFor(() => Ui.Current() is DomainPage && page.Model.Domains.Any(d => d.Email == "jean@perso.example"));
        Assert.True(added());
        Assert.Contains(app.Get("EmailAddress/Find", U, P), e => (string)e["Email"] == "jean@perso.example");

        var item = page.Model.Domains.Single(d => d.Email == "jean@perso.example");
        var cell = HeadlessPlatform.Run(() => (ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[page.Model.Domains.IndexOf(item)]);
        Ui.Tap(Ui.All<Image>(cell.View).First(i => i.GestureRecognizers.Any()));
        Assert.True(item.SubContentVisible);
        Clear();
        Ui.Click(Ui.All<Button>(cell.View).Single());
        Ui.WaitFor(() => Sent("POST /Api/EmailAddress/SendMail") == 1);
        Ui.WaitFor(() => app.ServerOutput.Contains("Mail to jean@perso.example: address confirmation"));

        var bin = HeadlessPlatform.Run(() => (Frame)((SwipeItemView)Ui.All<SwipeView>(cell.View).Single().RightItems[0]).Content);
        Ui.Answer(TranslationFactory.Translate("yes"));
        Ui.Tap(bin);
        Ui.WaitFor(() => !page.Model.Domains.Contains(item));
        Assert.DoesNotContain(app.Get("EmailAddress/Find", U, P), e => (string)e["Email"] == "jean@perso.example");

        Clear();
        Ui.Run(() => { list.IsRefreshing = true; ((IListViewController)list).SendRefreshing(); });
        Ui.WaitFor(() => Sent("GET /Api/EmailAddress/Find") == 1 && !list.IsRefreshing);
        Back(page);
    }

    [Fact]
    public void MyAccount_SavesTheForm_ConfirmsTheNewPhoneNumber_AndUploadsTheResizedPhoto()
    {
        Register("camille@example.com", "camille");
        var page = FromMenu<AccountPage>(Session.SignedIn("camille@example.com", "camille"), 2);
        Ui.WaitFor(() => page.Model.Email == "camille@example.com");
        Assert.Equal("Compte", page.Model.Firstname);

        Ui.Run(() => page.Model.Name = "Leroy");
        var saved = Next("[toast] " + TranslationFactory.Translate("account_saved"));
        Ui.Click(Ui.All<Button>(page).Single());
        Ui.WaitFor(saved);
        Assert.Equal("Leroy", (string)app.Get("Login/GetCurrent/", "camille@example.com", "camille")["Name"]);

        Clear();
        Ui.Run(() => page.Model.PhoneNumber = "+33611111111");
        Ui.Click(Ui.All<Button>(page).Single());
        var popup = Ui.WaitForPage<UpdatePhoneNumberPopup>();
        Ui.WaitFor(() => app.ServerOutput.Any(l => l.StartsWith("SMS to +33611111111: code ")));
        var code = app.ServerOutput.First(l => l.StartsWith("SMS to")).Split("code ")[1];
        Ui.Run(() => Ui.All<Entry>(popup).Single().Text = code);
        Ui.WaitForPage<AccountPage>();
        Assert.Equal("+33611111111", (string)app.Get("Login/GetCurrent/", "camille@example.com", "camille")["PhoneNumber"]);

        var photo = Path.Combine(Path.GetTempPath(), "camille.png");
        using (var image = new SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgba32>(600, 400)) SixLabors.ImageSharp.ImageExtensions.SaveAsPng(image, photo);
        MediaPicker.PhotoPath = photo;
        Ui.Answer(TranslationFactory.Translate("photo_library"));
        Ui.Tap(Ui.All<Frame>(page).First(f => f.GestureRecognizers.Any()));
        Ui.WaitFor(() => UserFactory.CurrentUser.ProfileIcon?.EndsWith("_camille.png") == true);
        var icon = (string)app.Get("Login/GetCurrent/", "camille@example.com", "camille")["ProfileIcon"];
        Assert.Equal(UserFactory.CurrentUser.ProfileIcon, icon);
        using (var client = new HttpClient())
        using (var uploaded = SixLabors.ImageSharp.Image.Load(client.GetByteArrayAsync(icon).Result))
            Assert.Equal((280, 280), (uploaded.Width, uploaded.Height));
        Back(page);
    }

    [Fact]
    public void Settings_SwitchesFollowTheServerAndThePermission_AndTheMasterSwitchRegistersPush()
    {
        Clear();
        var tabs = Session.SignedIn();
        var on = app.Get("Account/GetPushNotification", U, P).Count(t => (bool)t["Toggle"]);
        var page = FromMenu<SettingPage>(tabs, 3);
        var share = Ui.Find<SwitchCell>(page, "Switch_ShareLocker");
        // Setting each switch from the server raises its change, which posts the same value back.
        Ui.WaitFor(() => share.On && Sent("POST /Api/Account/EditPushNotification") >= on);
        Ui.Run(() => share.On = false);
        Ui.WaitFor(() => !(bool)app.Get("Account/GetPushNotification", U, P).Single(t => (int)t["NotificationType"] == 4)["Toggle"]);
        Back(page);

        page = FromMenu<SettingPage>(tabs, 3);
        Ui.WaitFor(() => page.Model.AccountNotificationLinks.Count == 11 && Ui.Find<SwitchCell>(page, "Switch_JoinGroup").On);
        share = Ui.Find<SwitchCell>(page, "Switch_ShareLocker");
        Assert.False(share.On);
        Ui.Run(() => share.On = true);
        Ui.WaitFor(() => (bool)app.Get("Account/GetPushNotification", U, P).Single(t => (int)t["NotificationType"] == 4)["Toggle"]);

        var master = HeadlessPlatform.Run(() => Ui.All<TableView>(page).Single().Root.SelectMany(s => s).OfType<SwitchCell>().First());
        SecureStorage.SetAsync(Constants.PushNotificationTokenKey, "token-settings").Wait();
        Clear();
        Ui.Run(() => master.On = false);
        Ui.WaitFor(() => Sent("POST /Api/PushNotificationToken/Remove") == 1);
        Assert.False(CrossPushNotification.Current.IsRegistered);
        Ui.Run(() => master.On = true);
        Ui.WaitFor(() => Sent("POST /Api/PushNotificationToken/Update") == 1);
        Assert.True(CrossPushNotification.Current.IsRegistered);
        Back(page);

        DeviceService.NotificationsAllowed = false;
        try
        {
            page = FromMenu<SettingPage>(tabs, 3);
            Ui.WaitFor(() => page.Model.AccountNotificationLinks.Count == 11);
            Assert.All(HeadlessPlatform.Run(() => Ui.All<TableView>(page).Single().Root.SelectMany(s => s).OfType<SwitchCell>().ToList()), s => Assert.False(s.On));
            Assert.False(Ui.Find<SwitchCell>(page, "Switch_JoinGroup").IsEnabled);
        }
        finally { DeviceService.NotificationsAllowed = true; }
        Back(page);
    }

    [Fact]
    public void DeleteAccount_RefusedShowsTheErrorAlert_ConfirmedRemovesItAndSignsOut()
    {
        Register("zoe@example.com", "zoe");
        var page = FromMenu<SettingPage>(Session.SignedIn("zoe@example.com", "zoe"), 3);
        var delete = HeadlessPlatform.Run(() => Ui.All<TableView>(page).Single().Root.SelectMany(s => s).OfType<ViewCell>().Select(c => c.View).OfType<Button>().Last());
        var refused = Next("[alert] " + TranslationFactory.Translate("error") + " | " + TranslationFactory.Translate("error_occurred"));
        Ui.Click(delete);
        Ui.WaitFor(refused);
        Assert.Equal("zoe@example.com", (string)app.Get("Login/GetCurrent/", "zoe@example.com", "zoe")["Email"]);

        Ui.Answer(TranslationFactory.Translate("deleteaccount_valid"));
        Ui.Click(delete);
        Ui.WaitForPage<LoginPage>(30000);
        Assert.Null(UserFactory.CurrentUser);
        using var client = new HttpClient();
        Assert.Equal(System.Net.HttpStatusCode.Unauthorized, client.PostAsync(app.ServerUrl + "/Api/Login/Index", new FormUrlEncodedContent(new Dictionary<string, string> { ["Login"] = "zoe@example.com", ["Password"] = "zoe" })).Result.StatusCode);
    }

    [Fact]
    public void AppLink_ShowsTheApiary_AssociatesAndReloadsTheList_OrIsDroppedWhenNotNow()
    {
        var tabs = Session.SignedIn();
        Ui.Run(() => tabs.CurrentPage = tabs.Children[1]);
        var apiaries = Ui.WaitForPage<ApiaryPage>();
        // Every live page of the app subscribes to AppLinkDetected, so each one fetches and pushes its own popup.
        var pages = ((Delegate)typeof(App).GetField("AppLinkDetected", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).GetInvocationList().Length;
        AppLink Opened(string identifiant)
        {
            Clear();
            HeadlessPlatform.OpenAppLink(new Uri(app.ServerUrl + "/" + identifiant));
            Ui.WaitFor(() => Sent("GET /Api/Apiary/GetByIdentifiant/" + identifiant + "/") == pages && PopupNavigation.Instance.PopupStack.Count(p => p is AppLink) == pages, 30000);
            var popup = (AppLink)Ui.Current();
            Assert.Equal(string.Format(TranslationFactory.Translate("applink_content"), "Piscine municipale"), popup.model.ContentText);
            return popup;
        }

        Ui.Click(Ui.All<Button>(Opened("PISC03")).Single(b => b.Text == TranslationFactory.Translate("no")));
        Ui.WaitForPage<ApiaryPage>();
        Assert.Null(App.AppLink);
        Assert.Equal(0, Sent("POST /Api/Apiary/Associate"));

        Ui.Click(Ui.All<Button>(Opened("PISC03")).Single(b => b.Text == TranslationFactory.Translate("yes")));
        Ui.WaitFor(() => Ui.Current() is ApiaryPage && apiaries.Model.Apiaries?.Any(a => a.Id == "api-pisc") == true, 30000);
        Assert.Contains(app.Get("Apiary/FindByAccount/0/0", U, P), a => (string)a["Id"] == "api-pisc");
        Assert.Null(App.AppLink);
        Post("Apiary/Dissociate", U, P, new() { ["apiaryId"] = "api-pisc" });
    }

    [Fact]
    public void PushNotifications_TokenSentOnce_ReceivedVibratesAndToasts_OpenedResets_DeniedToasts()
    {
        Session.SignedIn();
        Clear();
        CrossPushNotification.Current.RaiseTokenRefresh("token-push-test");
        Ui.WaitFor(() => Sent("POST /Api/PushNotificationToken/Update") == 1);
        Assert.Equal("token-push-test", SecureStorage.GetAsync(Constants.PushNotificationTokenKey).Result);
        CrossPushNotification.Current.RaiseTokenRefresh("token-push-test");
        CrossPushNotification.Current.RaiseOpened(new Dictionary<string, object> { ["body"] = "ouvert" });
        Ui.WaitFor(() => Sent("POST /Api/PushNotificationToken/Reset") == 1);
        Assert.Equal(1, Sent("POST /Api/PushNotificationToken/Update"));

        var vibrations = Vibration.Vibrations.Count;
        var denied = Next("[toast] " + TranslationFactory.Translate("notification_erroraccessdenied"));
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
        var refused = Next("[alert] " + TranslationFactory.Translate("save") + " | " + TranslationFactory.Translate("error_occurred"));
        Ui.Run(() => { page.Model.Password = "un"; page.Model.ConfirmPassword = "deux"; });
        Ui.Click(Ui.All<Button>(page).Single());
        Ui.WaitFor(refused);
        Assert.Equal("lou@example.com", (string)app.Get("Login/GetCurrent/", "lou@example.com", "lou")["Email"]); // the password still signs in

        Ui.Run(() => { page.Model.Password = page.Model.ConfirmPassword = null; page.Model.PhoneNumber = "+33622222222"; });
        Ui.Click(Ui.All<Button>(page).Single());
        var popup = Ui.WaitForPage<UpdatePhoneNumberPopup>();
        Ui.WaitFor(() => app.ServerOutput.Any(l => l.StartsWith("SMS to +33622222222")));
        var wrong = app.ServerOutput.First(l => l.StartsWith("SMS to")).EndsWith("00000000") ? "11111111" : "00000000";
        var wrongToast = Next("[toast] Le code saisi n'est pas correct");
        Ui.Run(() => Ui.All<Entry>(popup).Single().Text = wrong);
        Ui.WaitFor(wrongToast);
        Assert.Same(popup, Ui.Current());
        Assert.Null((string)app.Get("Login/GetCurrent/", "lou@example.com", "lou")["PhoneNumber"]);
        Ui.Run(popup.SendBackgroundClick);

        MediaPicker.PhotoPath = null;
        var loading = Next("[loading]");
        Ui.Answer(TranslationFactory.Translate("photo_camera"));
        Ui.Tap(Ui.All<Frame>(page).First(f => f.GestureRecognizers.Any()));
        Ui.Run(() => { });
        Assert.Equal(0, Sent("POST /Api/Account/UpdateProfileIcon"));
        Assert.False(loading());
        Back(page);

        var domains = FromMenu<DomainPage>(tabs, 1);
        Ui.WaitFor(() => !domains.Model.IsLoading);
        Ui.Click(Ui.All<Button>((Element)((IListViewController)Ui.All<RefreshListView>(domains).Single()).HeaderElement).Single());
        var add = Ui.WaitForPage<AddDomain>();
        Ui.Run(() => add.model.Email = "jean.dupont@univ.example");
        var refusedAddress = Next("[alert] " + TranslationFactory.Translate("adddomain_error_title") + " | " + TranslationFactory.Translate("adddomain_error_message"));
        Ui.Click(Ui.All<Button>(add).Single());
        Ui.WaitFor(refusedAddress);
        Assert.Same(add, Ui.Current());
        Ui.Run(add.SendBackgroundClick);
        Back(domains);

        var vibrations = Vibration.Vibrations.Count;
        var toasts = HeadlessPlatform.Shown.Count(l => l.StartsWith("[toast]"));
        CrossPushNotification.Current.RaiseReceived(new Dictionary<string, object> { ["title"] = "sans texte" });
        Assert.Equal(vibrations + 1, Vibration.Vibrations.Count);
        Assert.Equal(toasts, HeadlessPlatform.Shown.Count(l => l.StartsWith("[toast]")));
    }
}
