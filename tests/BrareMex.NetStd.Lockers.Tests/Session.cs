/*
 * Puts the one shared app into a known session state by acting on its own pages. SignedOut closes
 * popups and logs out only when the login page is not already showing. SignedIn builds on
 * SignedOut: it reuses a live session for the same account, or else fills and submits the login
 * form, and then leaves the current tab at its root.
 */
using BrareMex.NetStd.Lockers.MobileApp.Controls;
using BrareMex.NetStd.Lockers.MobileApp.Factories;
using BrareMex.NetStd.Lockers.MobileApp.Views;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.Tests;

/// <summary>
/// Brings the one app of the run to a signed-in or signed-out state through its own pages.
/// </summary>
public static class Session
{
    public static LoginPage SignedOut()
    {
        if (Ui.Current() is not LoginPage)
        {
            Ui.Run(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync());
            // Logout runs only when there is a current user, so for an app that is already signed
            // out this method only waits.
            if (UserFactory.CurrentUser != null) Ui.Run(() => new MobileApp.Jobs.LoginJob().Logout());
        }
        return Ui.WaitForPage<LoginPage>(30000);
    }

    public static MainTabbedPage SignedIn(string login = "user@example.com", string password = "password")
    {
        if (UserFactory.CurrentUser?.Email == login && Ui.Current().Parent?.Parent is MainTabbedPage)
        {
            Ui.Run(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync());
        }
        else
        {
            var page = SignedOut();
            var entries = Ui.All<DefaultEntry>(page);
            Ui.Run(() => { entries[0].Text = login; entries[1].Text = password; });
            Ui.Click(Ui.All<Button>(page).First());
        }
        Ui.WaitFor(() => Ui.Current().Parent?.Parent is MainTabbedPage, 30000);
        var tabs = (MainTabbedPage)Ui.Current().Parent.Parent;
        Ui.Run(() => ((NavigationPage)tabs.CurrentPage).PopToRootAsync(false));
        return tabs;
    }
}
