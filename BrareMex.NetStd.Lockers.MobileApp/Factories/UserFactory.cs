/*
 * Holds the signed-in account in a static property and loads it from the server on the first
 * request or when forced.
 */
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.MobileApp.Models.Core;

using Xamarin.Essentials;

namespace BrareMex.NetStd.Lockers.MobileApp.Factories;

public static class UserFactory
{
    public static Account CurrentUser
    {
        get; set;
    }

    public static string GetLanguageId()
    {
        return CurrentUser?.LanguageId ?? Constants.DefaultLanguageSession;
    }

    public static async Task<Account> GetCurrentUser(bool forceReload = false)
    {
        if (CurrentUser == null || forceReload)
        {
            var account = await new SyncJob().GetOne<Account>("Login", "GetCurrent");
            // Only an account with a non-empty Id replaces the cache and has its LoginKey written
            // to secure storage. Otherwise the previous value, possibly null, is returned.
            if (!string.IsNullOrEmpty(account?.Id))
            {
                CurrentUser = account;
                await SecureStorage.SetAsync(Constants.SecureStorageLoginKey, account.LoginKey);
            }
        }
        return CurrentUser;
    }

    public static void Reset()
    {
        CurrentUser = null;
    }
}
