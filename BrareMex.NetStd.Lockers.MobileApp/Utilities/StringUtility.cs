/*
 * Returns the plural suffix "s" only for counts above one; 0, 1 and negatives give an empty
 * string.
 */
namespace BrareMex.NetStd.Lockers.MobileApp.Utilities;

public static class StringUtility
{

    public static string Plural(int n)
    {
        return n > 1 ? "s" : string.Empty;
    }

    /// <summary>
    /// A null count compares as false, so it gives an empty string.
    /// </summary>
    public static string Plural(int? n)
    {
        return n > 1 ? "s" : string.Empty;
    }

    public static string Plural(double n)
    {
        return n > 1 ? "s" : string.Empty;
    }
}
