// Stands in for Acr.UserDialogs: loading, toast, alert, confirm and action sheet, each written as a line by the
// headless platform and answered from its answer queue.
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace Acr.UserDialogs
{
    public enum ToastPosition { Bottom, Top }

    public class ToastConfig
    {
        public ToastConfig(string message) => Message = message;
        public string Message { get; set; }
        public ToastPosition Position { get; set; }
        public Color? BackgroundColor { get; set; }
        public Color? MessageTextColor { get; set; }
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null) { Text = text; Action = action; }
        public string Text { get; set; }
        public Action Action { get; set; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public List<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();
        public ActionSheetOption Cancel { get; set; }
    }

    public sealed class UserDialogs
    {
        /// <summary>
        /// Disposing what Toast and Alert return does nothing here, while Acr.UserDialogs closes
        /// the toast or dialog.
        /// </summary>
        sealed class Nothing : IDisposable { public void Dispose() { } }

        public static UserDialogs Instance { get; } = new UserDialogs();

        public void ShowLoading(string title = null) => HeadlessPlatform.Show("loading", title ?? "");

        public void HideLoading() => HeadlessPlatform.Show("loading", "off");

        public IDisposable Toast(ToastConfig config)
        {
            HeadlessPlatform.Show("toast", config.Message);
            return new Nothing();
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            HeadlessPlatform.Tell("alert", title, message, okText ?? "OK");
            return new Nothing();
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            Alert(message, title, okText);
            // Completes at once, unlike Acr.UserDialogs, where the task completes only when the
            // alert is closed.
            return Task.CompletedTask;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null) =>
            Task.FromResult(HeadlessPlatform.Confirm("confirm", title, message, okText ?? "OK", cancelText ?? "Cancel"));

        // The chosen option's action runs afterwards on the main thread, as a tap on it would.
        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            var options = config.Options.Append(config.Cancel).Where(o => o != null).ToList();
            var answer = HeadlessPlatform.Choose("actionsheet", config.Title, options.Select(o => o.Text));
            var chosen = options.FirstOrDefault(o => o.Text == answer) ?? config.Cancel;
            if (chosen?.Action != null) Device.BeginInvokeOnMainThread(chosen.Action);
            return new Nothing();
        }
    }
}
