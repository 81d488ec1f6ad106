// Stands in for the Xamarin.Forms Android platform (Forms.Init, FormsAppCompatActivity.LoadApplication and the
// renderers' lifecycle): one main thread, Appearing/Disappearing of visible pages, dialogs answered from a queue.
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Xamarin.Forms.Internals;

[assembly: InternalsVisibleTo("Rg.Plugins.Popup")]
[assembly: InternalsVisibleTo("Acr.UserDialogs")]

namespace Xamarin.Forms.Headless
{
    public static class HeadlessPlatform
    {
        static readonly object Gate = new object();
        static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        static readonly List<string> Lines = new List<string>();
        static readonly ConditionalWeakTable<Page, object> Hooked = new ConditionalWeakTable<Page, object>();
        static Thread? _main;
        static List<Page> _visible = new List<Page>();

        public static ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();
        public static Func<Page?>? TopPopup { get; set; }

        internal static bool OnMain => Thread.CurrentThread == _main;

        public static void Init()
        {
            lock (Gate)
            {
                if (_main != null) return;
                _main = new Thread(Loop) { IsBackground = true, Name = "main" };
                _main.Start();
            }
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new HeadlessDeviceInfo();
            Device.PlatformServices = new HeadlessPlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(Gate, Page.AlertSignalName, (_, a) => a.SetResult(
                a.Accept == null ? Tell("alert", a.Title, a.Message, a.Cancel) : Confirm("alert", a.Title, a.Message, a.Accept, a.Cancel)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Gate, Page.ActionSheetSignalName, (_, a) => a.SetResult(
                Choose("actionsheet", a.Title, a.Buttons.Append(a.Destruction).Append(a.Cancel)) ?? a.Cancel));
            MessagingCenter.Subscribe<Page, PromptArguments>(Gate, Page.PromptSignalName, (_, a) =>
            {
                Show("prompt", Line(a.Title, a.Message, Buttons(a.Accept, a.Cancel)));
                a.SetResult(NextAnswer());
            });
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainContext());
            foreach (var action in Queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e)
                {
                    Show("crash", $"{e.GetType().Name}: {e.Message}");
                    Console.Error.WriteLine(e);
                }
            }
        }

        internal static void Post(Action action) => Queue.Add(action);

        public static void LoadApplication(Application app) => Run(() =>
        {
            Application.Current = app;
            app.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Application.MainPage)) RefreshVisible(); };
            app.ModalPushed += (_, __) => RefreshVisible();
            app.ModalPopped += (_, __) => RefreshVisible();
            app.SendStart();
            RefreshVisible();
        });

        public static T Run<T>(Func<T> func)
        {
            if (OnMain) return func();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            try { return done.Task.GetAwaiter().GetResult(); }
            catch (Exception e) { ExceptionDispatchInfo.Capture(e).Throw(); throw; }
        }

        public static void Run(Action action) => Run(() => { action(); return true; });

        public static Task RunAsync(Func<Task> func)
        {
            var started = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try { started.SetResult(func()); }
                catch (Exception e) { started.SetException(e); }
            });
            return started.Task.Unwrap();
        }

        public static bool WaitFor(Func<bool> condition, int timeoutMs = 15000)
        {
            if (OnMain) throw new InvalidOperationException("WaitFor blocks; call it from outside the main thread.");
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                if (Run(condition)) return true;
                if (DateTime.UtcNow > until) return false;
                Thread.Sleep(20);
            }
        }

        public static void Show(string kind, string text)
        {
            var line = $"[{kind}] {text?.Replace("\r", "").Replace('\n', ' ')}";
            lock (Lines)
            {
                Lines.Add(line);
                Console.WriteLine(line);
            }
        }

        public static IReadOnlyList<string> Shown { get { lock (Lines) return Lines.ToArray(); } }

        public static void ClearShown() { lock (Lines) Lines.Clear(); }

        public static string? NextAnswer() => Answers.TryDequeue(out var answer) ? answer : null;

        public static void OpenAppLink(Uri uri) => Run(() => Application.Current.SendOnAppLinkRequestReceived(uri));

        // The visible chain: the top modal page (else the main page), down through each container's current page.
        static List<Page> Chain()
        {
            var chain = new List<Page>();
            var app = Application.Current;
            var modals = app?.MainPage?.Navigation.ModalStack;
            var page = modals?.Count > 0 ? modals[modals.Count - 1] : app?.MainPage;
            for (; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
            {
                chain.Add(page);
                Hook(page);
            }
            return chain;
        }

        internal static Page? TopPage => Run(() => Chain().LastOrDefault());

        static void Hook(Page page)
        {
            if (Hooked.TryGetValue(page, out _)) return;
            Hooked.Add(page, Gate);
            if (page is NavigationPage nav)
            {
                nav.Pushed += (_, __) => RefreshVisible();
                nav.Popped += (_, __) => RefreshVisible();
                nav.PoppedToRoot += (_, __) => RefreshVisible();
            }
            else if (page is MultiPage<Page> tabs)
                tabs.CurrentPageChanged += (_, __) => RefreshVisible();
        }

        public static void RefreshVisible() => Run(() =>
        {
            var now = Chain();
            var popup = TopPopup?.Invoke();
            if (popup != null) now.Add(popup);
            var gone = _visible.Where(p => !now.Contains(p)).Reverse().ToList();
            var fresh = now.Where(p => !_visible.Contains(p)).ToList();
            _visible = now;
            foreach (var p in gone) ((IPageController)p).SendDisappearing();
            foreach (var p in fresh)
            {
                p.IsPlatformEnabled = true;
                Show(p == popup ? "popup" : "page", p.GetType().Name);
            }
            // Appearing may navigate again (and refresh again); a page no longer visible by then is skipped.
            foreach (var p in fresh)
                if (_visible.Contains(p)) ((IPageController)p).SendAppearing();
        });

        internal static string Line(params string?[] parts) => string.Join(" | ", parts.Select(p => p ?? ""));

        static string Buttons(params string?[] buttons) => string.Join(", ", buttons.Where(b => b != null));

        internal static bool Tell(string kind, string? title, string? message, string? ok)
        {
            Show(kind, Line(title, message, ok));
            return false;
        }

        internal static bool Confirm(string kind, string? title, string? message, string accept, string cancel)
        {
            Show(kind, Line(title, message, Buttons(accept, cancel)));
            var answer = NextAnswer();
            return answer != null && (string.Equals(answer, accept, StringComparison.OrdinalIgnoreCase)
                || string.Equals(answer, "accept", StringComparison.OrdinalIgnoreCase) || string.Equals(answer, "yes", StringComparison.OrdinalIgnoreCase));
        }

        internal static string? Choose(string kind, string? title, IEnumerable<string?> buttons)
        {
            Show(kind, Line(title, Buttons(buttons.ToArray())));
            return NextAnswer();
        }

        sealed class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object? state) => HeadlessPlatform.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object? state) => Run(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
