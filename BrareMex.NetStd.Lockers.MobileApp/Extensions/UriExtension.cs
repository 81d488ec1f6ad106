/*
 * Returns the URI's local path with every slash removed, so /a/b becomes ab.
 */
namespace BrareMex.NetStd.Lockers.MobileApp.Extensions;

public static class UriExtension
{
    public static string GetLocalPath(this Uri uri)
    {
        return uri.LocalPath.Replace("/", string.Empty);
    }
}
