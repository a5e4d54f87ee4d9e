// Test helpers: one app, started by the device host's stand-in platform as Android would start
// it, shared by the tests in turn; each test pairs it with its own gateway stand-in on
// 127.0.0.1 and leaves it on the Pairing screen.
using System;
using System.Linq;
using System.Threading;
using BrilaRo;
using BrilaRo.Models;
using BrilaRo.ViewModels;
using DeviceHost;
using Gateway;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace BrilaRo.Tests
{
    public class AppFixture
    {
        public AppFixture()
        {
            Host = HostPlatform.Start(() => new App());
            StartScreen = Host.Ui.Invoke(new Screen(Host).Show);
        }

        public HostPlatform Host { get; }

        /// <summary>
        /// The screen as the app opened it.
        /// </summary>
        public string StartScreen { get; }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    [Collection("App")]
    public abstract class AppTest : IDisposable
    {
        protected readonly HostPlatform Host;
        protected readonly AppFixture Fixture;
        protected GatewayServer Gateway;
        readonly Screen _screen;

        protected AppTest(AppFixture fixture)
        {
            Fixture = fixture;
            Host = fixture.Host;
            _screen = new Screen(Host);
        }

        protected void StartGateway(bool polling = false, string language = null)
        {
            Gateway = new GatewayServer(new GatewayOptions { WebPort = 0, TcpPort = 0, UsePolling = polling, PollingIntervalMs = 100, Language = language });
            Gateway.StartAsync().Wait();
        }

        /// <summary>
        /// Pairs by typing the gateway's code and waits for the Info screen with the current part.
        /// </summary>
        protected void Pair(bool polling = false, string language = null)
        {
            StartGateway(polling, language);
            Do("type", "PairingCode " + Gateway.PairingCode);
            Do("tap", "PairWithMachine");
            Until(() => Vm<MainPageViewModel>().Screen == AppState.Info && Vm<InfoPageViewModel>().CurrentBendPartName == "Bracket-A100");
        }

        /// <summary>
        /// Plays a command of the device host on the UI thread; it must succeed.
        /// </summary>
        protected void Do(string verb, string argument = "")
        {
            var error = Host.Ui.Invoke(() => _screen.Do(verb, argument));
            Assert.True(error == null, error + "\n" + Show());
        }

        protected BrilaRo.MachineProxy.MachineProxy Proxy => (BrilaRo.MachineProxy.MachineProxy)DependencyService.Get<BrilaRo.MachineProxy.IMachineProxy>();

        protected string Show() => Read(_screen.Show);

        protected T Read<T>(Func<T> read) => Host.Ui.Invoke(read);

        /// <summary>
        /// The view model of type T that the screens bind.
        /// </summary>
        protected T Vm<T>() => Read(() => Find<T>(Host.Navigation.RootPage));

        protected void Until(Func<bool> condition, int seconds = 10)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!Read(condition))
            {
                Assert.True(DateTime.Now < end, "The app did not get there in time");
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Waits for an alert with that message and answers it.
        /// </summary>
        protected void AnswerAlert(string message, int seconds = 10)
        {
            Until(() => Host.Dialogs.OfType<AlertArguments>().Any(x => x.Message == message), seconds);
            Do("answer", Host.Dialogs.OfType<AlertArguments>().First().Cancel);
        }

        static T Find<T>(Element element)
        {
            if (element.BindingContext is T found)
            {
                return found;
            }
            return ((IElementController)element).LogicalChildren.Select(Find<T>).FirstOrDefault(x => x != null);
        }

        public void Dispose()
        {
            foreach (var dialog in Host.Dialogs)
            {
                Host.Answer(dialog is AlertArguments alert ? alert.Cancel : ((ActionSheetArguments)dialog).Buttons.Last());
            }
            if (Read(() => Host.Navigation.Navigation.NavigationStack.Count) > 1)
            {
                Do("back");
            }
            if (Vm<MainPageViewModel>().Screen != AppState.Pairing)
            {
                Host.Ui.Invoke(() => Vm<TopToolBarViewModel>().Disconnect.Execute(null));
            }
            Until(() => Vm<MainPageViewModel>().Screen == AppState.Pairing && !Vm<MainPageViewModel>().IsWaiting);
            Gateway?.DisposeAsync().AsTask().Wait();
        }
    }
}
