/*
 * Shows toasts at the top of the screen through Acr.UserDialogs, one method per kind of message,
 * each coloring the toast from a named entry in the running application's resource dictionary.
 */
using Acr.UserDialogs;
using Xamarin.Forms;

namespace BrareMex.NetStd.Lockers.MobileApp.Factories;

public class ToastFactory
{
    public static void ToastError(string message)
    {
        ToastConfig toastConfig = new ToastConfig(message);
        toastConfig.Position = ToastPosition.Top;
        // The resource entry must resolve to a Color or the cast fails; error toasts keep the
        // default text color.
        toastConfig.BackgroundColor = (Color)Application.Current.Resources["MainColor"];
        UserDialogs.Instance.Toast(toastConfig);
    }

    public static async void ToastPushNotification(string message)
    {
        ToastConfig toastConfig = new ToastConfig(message);
        toastConfig.Position = ToastPosition.Top;
        toastConfig.BackgroundColor = (Color)Application.Current.Resources["NotificationColor"];
        // Text is fixed to white here, while ToastSuccess takes its text color from resources.
        toastConfig.MessageTextColor = Color.White;
        UserDialogs.Instance.Toast(toastConfig);
    }

    public static void ToastSuccess(string message)
    {
        ToastConfig toastConfig = new ToastConfig(message);
        toastConfig.Position = ToastPosition.Top;
        toastConfig.BackgroundColor = (Color)Application.Current.Resources["SuccessColor"];
        toastConfig.MessageTextColor = (Color)Application.Current.Resources["WhiteColor"];
        UserDialogs.Instance.Toast(toastConfig);
    }
}
