// Stand-in for the phone platform (the Android/iOS head and its renderers): it gives Xamarin.Forms
// the services a platform gives, runs one main loop, and shows pages as text on the console.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LanveRen.Stubs
{
    /// <summary>
    /// Runs Xamarin.Forms on one background thread that drains a queue of actions, and prints pages
    /// as console text. The static constructor installs this class as Device.PlatformServices
    /// before any member is used. Start and Input post their work to that thread and block the
    /// caller until it has run. Input fills a page's entries in order, and after the last one it
    /// clicks the page's first button.
    /// </summary>
    public class ConsolePlatform : IPlatformServices
    {
        static readonly BlockingCollection<Action> mainLoop = new BlockingCollection<Action>();
        static readonly Thread mainThread = new Thread(() =>
        {
            SynchronizationContext.SetSynchronizationContext(new MainLoopContext());
            foreach (var action in mainLoop.GetConsumingEnumerable())
                action();
        }) { IsBackground = true };
        static readonly Queue<Entry> entries = new Queue<Entry>();
        static Page shown;

        static ConsolePlatform()
        {
            Device.PlatformServices = new ConsolePlatform();
            Device.Info = new ConsoleDeviceInfo();
            DependencyService.Register<ConsoleResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(mainLoop, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"{alert.Title}: {alert.Message}");
                // An alert is answered at once with false and its page is shown again, whereas a
                // phone waits for the user to tap.
                alert.SetResult(false);
                Post(() => Show(page));
            });
            mainThread.Start();
        }

        /// <summary>Creates the app on the main loop and shows its main page and each page it pushes modally.</summary>
        public static T Start<T>(Func<T> create) where T : Application => Invoke(() =>
        {
            T app = create();
            app.ModalPushed += (s, e) => Post(() => Show(e.Modal));
            Show(app.MainPage);
            return app;
        });

        /// <summary>A line typed by the user: it fills the next entry shown, and the last one taps the page's button.</summary>
        public static void Input(string line) => Invoke(() =>
        {
            if (entries.Count == 0)
                return;
            entries.Dequeue().Text = line;
            if (entries.Count == 0)
                Elements(shown).OfType<IButtonController>().FirstOrDefault()?.SendClicked();
            Prompt();
        });

        static void Show(Page page)
        {
            shown = page;
            page.IsPlatformEnabled = true;
            Console.WriteLine($"== {page.GetType().Name}");
            entries.Clear();
            foreach (var element in Elements(page))
            {
                if (element is Entry entry)
                    entries.Enqueue(entry);
                if (element is Label || element is ProgressBar)
                {
                    element.PropertyChanged -= Changed;
                    element.PropertyChanged += Changed;
                }
                if (element is Label label)
                    Console.WriteLine(label.Text);
            }
            page.SendAppearing();
            if (page is MasterDetailPage menu)
                menu.Detail.SendAppearing();
            Prompt();
        }

        static void Prompt()
        {
            if (entries.Count > 0)
                Console.WriteLine(entries.Peek().Placeholder + ":");
        }

        static IEnumerable<Element> Elements(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Elements));

        static void Changed(object sender, PropertyChangedEventArgs e)
        {
            if (sender is Label label && e.PropertyName == Label.TextProperty.PropertyName)
                Console.WriteLine(label.Text);
            if (sender is ProgressBar bar && e.PropertyName == ProgressBar.ProgressProperty.PropertyName)
                Console.WriteLine($"[{bar.Progress:0.##}]");
        }

        static void Post(Action action) => mainLoop.Add(action);

        static T Invoke<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>();
            Post(() => done.SetResult(func()));
            return done.Task.Result;
        }

        static void Invoke(Action action) => Invoke(() => { action(); return 0; });

        public bool IsInvokeRequired => Thread.CurrentThread != mainThread;
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
        public string RuntimePlatform => "Console";
        public void BeginInvokeOnMainThread(Action action) => Post(action);
        public Ticker CreateTicker() => new ConsoleTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public void StartTimer(TimeSpan interval, Func<bool> callback) =>
            Task.Delay(interval).ContinueWith(_ => Post(() => { if (callback()) StartTimer(interval, callback); }));
        /// <summary>
        /// These members throw NotSupportedException, where a real platform carries them out.
        /// </summary>
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();

        /// <summary>No frames to draw: each animation ends at once at its end value.</summary>
        class ConsoleTicker : Ticker
        {
            public override bool SystemEnabled => false;
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        /// <summary>Brings an await on the main loop back to it, as a phone's UI thread does.</summary>
        class MainLoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) => ConsolePlatform.Post(() => callback(state));
        }

        class ConsoleDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(80, 25);
            public override Size ScaledScreenSize => PixelScreenSize;
            public override double ScalingFactor => 1;
        }

        class ConsoleResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
