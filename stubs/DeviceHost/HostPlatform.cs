// Device host stand-in: the phone (Android with the Xamarin.Forms renderers) can't be had here.
// This is a stand-in Xamarin.Forms platform: one UI thread with its SynchronizationContext, the
// timers, and the renderer's part in showing pages (IsPlatformEnabled, Appearing and
// Disappearing) and their alerts and action sheets. What the app never calls throws.
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DeviceHost
{
    /// <summary>
    /// The UI thread: runs posted work one item at a time, so awaits come back to it.
    /// </summary>
    public sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread _thread;

        public UiThread()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback callback, object state) => _queue.Add((callback, state));

        public override void Send(SendOrPostCallback callback, object state) => Invoke(() => callback(state));

        public T Invoke<T>(Func<T> work)
        {
            if (IsCurrent)
            {
                return work();
            }
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ =>
            {
                try
                {
                    result.SetResult(work());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            }, null);
            return result.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action work) => Invoke(() => { work(); return 0; });

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in _queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Unhandled on the UI thread: " + e);
                }
            }
        }
    }

    public class HostPlatform : IPlatformServices, ISystemResourcesProvider
    {
        readonly List<object> _dialogs = new List<object>();

        HostPlatform(UiThread ui)
        {
            Ui = ui;
        }

        public UiThread Ui { get; }

        public Application App { get; private set; }

        /// <summary>
        /// The open alerts (AlertArguments) and action sheets (ActionSheetArguments), oldest first.
        /// </summary>
        public List<object> Dialogs
        {
            get { lock (_dialogs) return _dialogs.ToList(); }
        }

        public NavigationPage Navigation => (NavigationPage)App.MainPage;

        /// <summary>
        /// Sets up the platform and starts the app on the UI thread, as Android would.
        /// </summary>
        public static HostPlatform Start(Func<Application> createApp)
        {
            var host = new HostPlatform(new UiThread());
            Device.PlatformServices = host;
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(host);
            MessagingCenter.Subscribe<Page, AlertArguments>(host, Page.AlertSignalName, (page, args) => host.Open(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(host, Page.ActionSheetSignalName, (page, args) => host.Open(args));
            host.Ui.Invoke(() =>
            {
                host.App = createApp();
                var navigation = host.Navigation;
                navigation.Pushed += (sender, args) => Show(args.Page);
                navigation.Popped += (sender, args) => args.Page.SendDisappearing();
                Show(navigation);
                Show(navigation.CurrentPage);
            });
            return host;
        }

        /// <summary>
        /// Answers the oldest open dialog with the text of one of its buttons.
        /// </summary>
        public bool Answer(string button)
        {
            var dialog = Dialogs.FirstOrDefault();
            if (dialog is AlertArguments alert && (button == alert.Accept || button == alert.Cancel))
            {
                alert.SetResult(button == alert.Accept);
            }
            else if (dialog is ActionSheetArguments sheet && sheet.Buttons.Concat(new[] { sheet.Cancel, sheet.Destruction }).Contains(button))
            {
                sheet.SetResult(button);
            }
            else
            {
                return false;
            }
            lock (_dialogs) _dialogs.Remove(dialog);
            return true;
        }

        void Open(object dialog)
        {
            lock (_dialogs) _dialogs.Add(dialog);
        }

        static void Show(Page page)
        {
            page.IsPlatformEnabled = true;
            page.SendAppearing();
        }

        public bool IsInvokeRequired => !Ui.IsCurrent;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Ui.Post(_ => action(), null);

        /// <summary>
        /// Calls back on the UI thread after each interval until the callback gives false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Ui.Post(__ =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }, null), null, interval, interval);
        }

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size == NamedSize.Large ? 22 : 14;

        public Color GetNamedColor(string name) => Color.Default;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        public Ticker CreateTicker() => throw new NotSupportedException();

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => throw new NotSupportedException();

        public void QuitApplication() => throw new NotSupportedException();
    }
}
