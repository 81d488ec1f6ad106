/*
 * Writes an exception's message and inner exception to the console.
 */
namespace BrareMex.NetStd.Lockers.MobileApp.Controls;

public static class ExceptionExtension
{
    public static void Log(this Exception e)
    {
        Console.WriteLine($"{e.Message} - {e.InnerException}");
    }
}
