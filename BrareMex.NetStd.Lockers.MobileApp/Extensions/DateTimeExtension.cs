namespace BrareMex.NetStd.Lockers.MobileApp.Extensions;

public static class DateTimeExtension
{
    /// <summary>
    /// Date and time as the app shows them, e.g. "25/12/2024 14:05".
    /// </summary>
    public static string ConvertToStringCustom(this DateTime date) => date.ToString("dd/MM/yyyy HH:mm");
}
