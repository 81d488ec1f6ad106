/*
 * Runs tests of start-up, sign-in, registration, forgotten password, contact and API address, the
 * main tabs and log-out against the shared app and server of AppFixture. The first test reads
 * StartLines, which the fixture recorded while starting the app with the server down. The other
 * tests begin from Session.SignedOut or SignedIn, act through the Ui helpers, and check effects
 * through ServerOutput, app.Get or SecureStorage. Tests that change shared state, such as the
 * current version or the stored API address, restore it before they end so later tests in the
 * collection see the usual app.
 */
using BrareMex.NetStd.Lockers.MobileApp;
using BrareMex.NetStd.Lockers.MobileApp.Controls;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Views;
using BrareMex.NetStd.Lockers.MobileApp.Views.Popup;
using Plugin.PushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace BrareMex.NetStd.Lockers.Tests;

/// <summary>
/// Start, sign in, register, forgotten password, contact us, API address,
/// main tabs, log out.
/// </summary>
[Collection("App")]
public class StartAndSignInTests
{
    private readonly AppFixture app;

    public StartAndSignInTests(AppFixture app) => this.app = app;

    [Fact]
    public void Start_WithTheServerDown_ShowsTheAlert_ThenRetriesAndStoresTheTranslations()
    {
        var lines = app.StartLines.ToList();
        Assert.Contains("[page] LoadPage", lines);
        Assert.Contains(lines, l => l.StartsWith("[alert] Connexion impossible"));
        // The retry after the server came up loaded the store and went on to the sign-in page.
        Assert.True(File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Translation.json")).Length > 100);
        Assert.Equal("Se connecter", TranslationFactory.Translate("login_button"));
        // Leaves the app on the login page for the next test.
        Session.SignedOut();
    }

    [Fact]
    public void Start_WithALockingImportantMessage_StaysOnTheStartPage()
    {
        Session.SignedOut();
        // With version 0.9, the start keeps showing the Important alert and does not leave
        // LoadPage. Restoring 1.0 lets the next pass reach LoginPage.
        VersionTracking.CurrentVersion = "0.9";
        // Clearing the Shown lines means only alerts from this restart are counted.
        HeadlessPlatform.ClearShown();
        // Popping to the root goes back to LoadPage, which runs the start again.
        Ui.Run(() => App.MainNavigation.PopToRootAsync());
        Ui.WaitFor(() => HeadlessPlatform.Shown.Count(l => l.StartsWith("[alert] Important")) >= 2);
        Assert.IsType<LoadPage>(Ui.Current());
        VersionTracking.CurrentVersion = "1.0";
        Ui.WaitForPage<LoginPage>();
    }

    [Fact]
    public void SignIn_SendsNothingWhenEmpty_AlertsOnAWrongPassword_ThenOpensTheMainTabs()
    {
        var page = Session.SignedOut();
        var entries = Ui.All<DefaultEntry>(page);
        var button = Ui.All<Button>(page).First();
        // Clearing the log lets the test count the login posts that follow.
        lock (app.ServerOutput) app.ServerOutput.Clear();
        Ui.Run(() => { entries[0].Text = "user@example.com"; entries[1].Text = ""; });
        // The password is empty, so this click must not post.
        Ui.Click(button);
        Ui.Run(() => entries[1].Text = "wrong");
        // SendCompleted submits from the password field, as the Return key would.
        Ui.Run(() => ((IEntryController)entries[1]).SendCompleted());
        Ui.WaitFor(() => Ui.Shown("[alert] " + TranslationFactory.Translate("login_error_title")));
        Ui.WaitFor(() => app.ServerOutput.Contains("POST /Api/Login/Index"));
        // Exactly one post proves that the click with an empty password sent nothing.
        Assert.Single(app.ServerOutput, l => l == "POST /Api/Login/Index");

        Ui.Run(() => entries[1].Text = "password");
        Ui.Click(button);
        Ui.WaitFor(() => Ui.Current().Parent?.Parent is MainTabbedPage);
        Assert.Equal("user@example.com", UserFactory.CurrentUser.Email);
        // A successful sign-in leaves a login key in secure storage.
        Assert.False(string.IsNullOrEmpty(SecureStorage.GetAsync(Constants.SecureStorageLoginKey).Result));
    }

    [Fact]
    public void Register_ShowsTheEmailStep_ThenTheNewAccountSignsIn_AndARepeatAlerts()
    {
        var page = Session.SignedOut();
        // The registration link is the tappable two-span label whose second span holds the
        // translated registration text.
        Ui.Tap(Ui.All<Label>(page).First(l => l.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && l.FormattedText?.Spans.Count == 2 && l.FormattedText.Spans[1].Text == TranslationFactory.Translate("login_registration")));
        var register = Ui.WaitForPage<Register>();
        Ui.Run(() => { register.Model.Name = "Nouveau"; register.Model.Firstname = "Test"; register.Model.Email = "new@example.com"; register.Model.Password = "secret"; });
        var eye = Ui.All<Image>(register).First(i => i.GestureRecognizers.Any());
        // The eye image turns off password masking.
        Ui.Tap(eye);
        Assert.False(register.Model.IsPassword);
        var submit = Ui.All<Button>(register).First();
        Ui.Click(submit);
        // Success swaps the form for the email step, and the new account can already sign in on
        // the server.
        Ui.WaitFor(() => register.Model.EmailFormVisible);
        Assert.False(register.Model.RegisterFormVisible);
        Assert.Equal("new@example.com", (string)app.Get("Login/GetCurrent/", "new@example.com", "secret")["Email"]);

        // Showing the form again and sending the same email makes the server refuse it with the
        // register error alert.
        Ui.Run(() => { register.Model.RegisterFormVisible = true; register.Model.Email = "new@example.com"; register.Model.Password = "secret"; });
        Ui.Click(submit);
        Ui.WaitFor(() => Ui.Shown("[alert] " + TranslationFactory.Translate("register_error_title")));
        // The last button leads back to LoginPage.
        Ui.Click(Ui.All<Button>(register).Last());
        Ui.WaitForPage<LoginPage>();
    }

    [Fact]
    public void ForgottenPassword_AlertsAndCloses_OrAlertsAndStaysOpen()
    {
        var page = Session.SignedOut();
        Ui.Tap(Ui.All<Label>(page).First(l => l.Text == TranslationFactory.Translate("login_password_forgotten")));
        var popup = Ui.WaitForPage<ForgottenPassword>();
        Ui.Run(() => popup.Model.Email = "nobody@example.com");
        Ui.Click(Ui.All<Button>(popup).Single());
        // The "| " prefix matches the message part of a shown line. An unknown address gets the
        // error message and the popup stays open.
        Ui.WaitFor(() => Ui.Shown("| " + TranslationFactory.Translate("error_occurred")));
        Assert.IsType<ForgottenPassword>(Ui.Current());
        Ui.Run(() => popup.Model.Email = "user@example.com");
        Ui.Click(Ui.All<Button>(popup).Single());
        // A known address gets the email-sent message, and the popup closes.
        Ui.WaitFor(() => Ui.Shown("| " + TranslationFactory.Translate("passwordforgotten_emailsent")));
        Ui.WaitForPage<LoginPage>();
    }

    [Fact]
    public void ContactUs_And_FiveTapsOnTheLogo_OpenTheBrowser_AndStoreTheFixedAddress()
    {
        var page = Session.SignedOut();
        Ui.Tap(Ui.All<Label>(page).First(l => l.FormattedText?.Spans.Any(s => s.Text == TranslationFactory.Translate("login_contactus_button")) == true));
        // Browser.Opened keeps every URI the app asked the browser to open.
        Ui.WaitFor(() => Browser.Opened.Any(u => u.AbsolutePath == "/ContactUs/Index"));

        // The gesture asks for five taps; the platform counts them and raises Tapped once.
        var stored = SecureStorage.GetAsync(Constants.ApiUrlKey).Result;
        Ui.Tap(Ui.All<Image>(page).First(i => i.GestureRecognizers.Any()));
        // The stored API address changes and a toast asks for a restart. The old value is written
        // back so later tests still reach the server.
        Ui.WaitFor(() => SecureStorage.GetAsync(Constants.ApiUrlKey).Result != stored);
        Assert.True(Ui.Shown("[toast] Veuillez redémarrer"));
        SecureStorage.SetAsync(Constants.ApiUrlKey, stored).Wait();
    }

    [Fact]
    public void MainTabs_RegisterForPush_UpdateTheSession_AndShowActivityApiaryShare()
    {
        Session.SignedOut();
        // The token is stored before sign-in so that the session sends it.
        SecureStorage.SetAsync(Constants.PushNotificationTokenKey, "token-1").Wait();
        lock (app.ServerOutput) app.ServerOutput.Clear();
        var tabs = Session.SignedIn();
        Assert.True(CrossPushNotification.Current.IsRegistered);
        Ui.WaitFor(() => app.ServerOutput.Contains("POST /Api/PushNotificationToken/Update"));
        // The session update is posted before the push token update.
        Assert.True(app.ServerOutput.IndexOf("POST /Api/Login/Update") < app.ServerOutput.IndexOf("POST /Api/PushNotificationToken/Update"));
        // The root pages are read on the UI thread.
        var pages = HeadlessPlatform.Run(() => tabs.Children.Select(c => ((NavigationPage)c).RootPage).ToList());
        Assert.IsType<ActivityPage>(pages[0]);
        Assert.IsType<ApiaryPage>(pages[1]);
        Assert.IsType<SharePage>(pages[2]);
        Ui.Run(() => tabs.CurrentPage = tabs.Children[2]);
        Ui.WaitFor(() => Ui.Current() is SharePage);
        Ui.Run(() => tabs.CurrentPage = tabs.Children[0]);
    }

    [Fact]
    public void LogOut_FromTheMenu_RemovesTheKey_AndGoesBackToSignIn()
    {
        var tabs = Session.SignedIn();
        Ui.Run(() => tabs.CurrentPage = tabs.Children[0]);
        var activity = Ui.WaitForPage<ActivityPage>();
        // The tappable StackLayout whose first child is a RelativeLayout opens the menu popup.
        Ui.Tap(Ui.All<StackLayout>(activity).First(s => s.GestureRecognizers.Any() && s.Children.FirstOrDefault() is RelativeLayout));
        var menu = Ui.WaitForPage<MobileApp.Views.Popup.Menu>();
        Ui.WaitFor(() => menu.Model.Items.Count == 5);
        // The key is read before log-out so the server can be asked about it afterwards.
        var key = SecureStorage.GetAsync(Constants.SecureStorageLoginKey).Result;
        // Once the menu has its 5 items, the last tappable item logs out.
        Ui.Tap(Ui.All<StackLayout>(menu).Last(s => s.GestureRecognizers.Any()));
        Ui.WaitForPage<LoginPage>(30000);
        using var client = new HttpClient();
        client.DefaultRequestHeaders.Authorization = new("Bearer", key);
        // The server now rejects the old key, so the session ended on the server as well.
        Assert.Equal(System.Net.HttpStatusCode.Unauthorized, client.GetAsync(app.ServerUrl + "/Api/Login/GetCurrent/").Result.StatusCode);
        Assert.Null(SecureStorage.GetAsync(Constants.SecureStorageLoginKey).Result);
        Assert.Null(UserFactory.CurrentUser);
    }
}
