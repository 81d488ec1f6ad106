// Stands in for Rg.Plugins.Popup's PopupNavigation: a popup stack over the headless platform, the top popup
// being visible above the current page.
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace Rg.Plugins.Popup.Events
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page, bool isAnimated) { Page = page; IsAnimated = isAnimated; }
        public PopupPage Page { get; }
        public bool IsAnimated { get; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        readonly List<PopupPage> _stack = new List<PopupPage>();

        PopupNavigation() => HeadlessPlatform.TopPopup = () => _stack.LastOrDefault();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack => HeadlessPlatform.Run(() => _stack.ToArray());

        public event EventHandler<PopupNavigationEventArgs> Popped;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            HeadlessPlatform.Run(() =>
            {
                // A page that is already on the stack is silently skipped here, where
                // Rg.Plugins.Popup throws InvalidOperationException.
                if (_stack.Contains(page)) return;
                // Its Navigation and resources reach through the page it is shown over.
                page.Parent = (Element)HeadlessPlatform.TopPage ?? Application.Current;
                _stack.Add(page);
                HeadlessPlatform.RefreshVisible();
            });
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            // Popping an empty stack does nothing here, unlike Rg.Plugins.Popup, which throws.
            var top = PopupStack.LastOrDefault();
            if (top != null) Remove(top, animate);
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            Remove(PopupStack.Reverse().ToArray(), animate);
            return Task.CompletedTask;
        }

        internal void Remove(PopupPage page, bool animate = true) => Remove(new[] { page }, animate);

        void Remove(PopupPage[] pages, bool animate) => HeadlessPlatform.Run(() =>
        {
            var removed = pages.Where(_stack.Remove).ToList();
            HeadlessPlatform.RefreshVisible();
            foreach (var page in removed) Popped?.Invoke(this, new PopupNavigationEventArgs(page, animate));
        });
    }
}
