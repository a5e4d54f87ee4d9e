// One test for each job of shared/JOBS.md, played on the screen as an operator would.
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using BrilaRo.Models;
using BrilaRo.ViewModels;
using Gateway;
using Telnevel.Bending.Shared.DTOs;
using Xunit;
using ZXing.Net.Mobile.Forms;

namespace BrilaRo.Tests
{
    /// <summary>
    /// Each test derives from AppTest, so all of them drive the one shared app, and AppTest's
    /// Dispose takes it back to an idle Pairing screen and disposes the current gateway before the
    /// next test starts.
    /// </summary>
    public class JobTests : AppTest
    {
        public JobTests(AppFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void Job01_Start_OpensOnThePairingScreen()
        {
            var texts = new BrilaRo.Localization.Translator();

            // The fixture records the start screen once, when the app opens, so this check holds
            // whatever earlier tests did; with the code entry still empty, the pair button must be
            // disabled.
            Assert.Equal(new[] { "== MainPage ==", texts.WelcomeText, texts.PleaseScanQRText, "[entry PairingCode] host|webPort|tcpPort|key:",
                $"[button ScanQRCode] {texts.ScanQRButtonLabel}", $"[button PairWithMachine] {texts.PairButtonLabel} (disabled)" },
                Fixture.StartScreen.Split('\n').Select(x => x.Trim()));
        }

        [Fact]
        public void Job02_PairByCode_LandsOnTheMachinesViewAndFollowsItsSocket()
        {
            StartGateway();
            // A code with a fifth, extra field must leave the pairing command unable to run.
            Do("type", "PairingCode " + Gateway.PairingCode + "|5082");
            Assert.False(Read(() => Vm<PairingPageViewModel>().PairWithMachine.CanExecute(null)));
            // Split with a limit of 3 keeps everything after the second bar as one piece; with a
            // code of the form host|webPort|tcpPort|key, only the web port changes, to 70000,
            // which is above 65535, the largest TCP port.
            Do("type", "PairingCode 127.0.0.1|70000|" + Gateway.PairingCode.Split('|', 3)[2]);
            Do("tap", "PairWithMachine");
            AnswerAlert(Vm<PairingPageViewModel>().Translator.PairingFailed);

            // Pair starts a new gateway in socket mode (polling defaults to false) and replaces
            // Gateway, so the following lines use the new one.
            Pair();
            // SwitchFeature raises FeaturesChanged to the gateway's listeners, and the app must
            // take the new Laser state from that notification.
            Gateway.Machine.SwitchFeature("Laser", true);

            Until(() => Vm<InfoPageViewModel>().IsLaserOn);
        }

        [Fact]
        public void Job03_PairByQrCode_LeavingTheScannerDoesNothing()
        {
            // This test uses polling mode, so here it is the poll, every 100 ms as StartGateway
            // sets, that must bring the laser change to the app.
            StartGateway(polling: true);
            var qrCode = Path.GetTempFileName();
            // The pairing code is written as a binary PGM QR image, which the camera command then
            // feeds to the scanner page.
            QrCode.WritePgm(qrCode, Gateway.PairingCode);

            Do("tap", "ScanQRCode");
            Until(() => Host.Navigation.CurrentPage is ZXingScannerPage);
            Do("back");
            Until(() => !(Host.Navigation.CurrentPage is ZXingScannerPage));
            // Until returns as soon as the scanner page is gone, so the pause gives any late
            // reaction to leaving the scanner time to show before the asserts.
            Thread.Sleep(300);
            Assert.Equal(AppState.Pairing, Vm<MainPageViewModel>().Screen);
            Assert.False(Vm<MainPageViewModel>().IsWaiting);

            Do("tap", "ScanQRCode");
            Until(() => Host.Navigation.CurrentPage is ZXingScannerPage);
            // Decoding the pairing code from the frame must pair the app just as typing it does.
            Do("camera", qrCode);
            Until(() => Vm<InfoPageViewModel>().CurrentBendPartName == "Bracket-A100");
            Gateway.Machine.SwitchFeature("Laser", true);
            Until(() => Vm<InfoPageViewModel>().IsLaserOn);
        }

        [Fact]
        public void Job04_InfoScreen_SwitchesAskTheMachineAndTheCommentIsSent()
        {
            Pair();
            var info = Vm<InfoPageViewModel>();
            Assert.NotNull(info.Current2DImage);
            Assert.NotNull(info.ProducibilityImage);
            // Besides the images, the oil cooler must show as unavailable for this machine's data.
            Assert.False(info.IsOilCoolerAvailable);

            Do("switch", "BackLight on");
            // The test waits on both the gateway's state and the view model, so the switch must go
            // to the machine and its new state must come back to the screen.
            Until(() => Gateway.Machine.FeatureStates().BackLightState == true && info.IsBackLightOn);
            Do("type", "Comment Checked twice");
            // SetComment on the gateway stores the comment on the current part and marks changes
            // as pending.
            Until(() => Gateway.Machine.CurrentPart.Comment == "Checked twice" && info.Comment == "Checked twice");
        }

        [Fact]
        public void Job05_TopBar_ShowsTheMachineSwitchesClampsAndDisconnects()
        {
            Pair();
            var bar = Vm<TopToolBarViewModel>();
            // The top bar must show the machine's description.
            Assert.Equal("Press brake PB-1003 (stand-in)", bar.StateSummary);

            Do("switch", "UpperToolClamp off");
            // The app's UpperToolClamp switch maps to the gateway feature UpperToolClamping.
            Until(() => Gateway.Machine.FeatureStates().UpperToolClampingState == false && !bar.IsUpperToolClampOn);
            Until(() => Show().Contains("[switch LowerToolClamp] on"));
            // A change made on the machine's side, not by the app, must still reach the bar's
            // switch.
            Gateway.Machine.SwitchFeature("LowerToolClamping", false);
            Until(() => Show().Contains("[switch LowerToolClamp] off"));
            Do("tap", "Disconnect");
            Until(() => Vm<MainPageViewModel>().Screen == AppState.Pairing);
        }

        [Fact]
        public void Job06_BottomBar_SwitchesScreensAndAsksTheMachineForLoadAndProduction()
        {
            Pair();
            var bar = Vm<BottomToolBarViewModel>();
            // The app is already on the Info screen, so going to Info must be disabled.
            Assert.False(Read(() => bar.GotoInfo.CanExecute(null)));

            Do("tap", "GotoLoad");
            // The app has read the machine's new view, so it won't take it again after the next tap.
            Until(() => Vm<MainPageViewModel>().Screen == AppState.Load && Proxy.CurrentMachineState == MachineState.Load);
            Do("tap", "GotoTools");
            Until(() => Vm<MainPageViewModel>().Screen == AppState.Tools);
            // Only ChangeView and LoadPart set Machine.View, so the Tools screen must not ask the
            // machine for a new view.
            Assert.Equal(EMachineStateView.Load, Gateway.Machine.View);
            Do("tap", "GotoProduction");
            Until(() => Vm<MainPageViewModel>().Screen == AppState.Production && Proxy.CurrentMachineState == MachineState.Production);
            Do("tap", "GotoInfo");
            Until(() => Vm<MainPageViewModel>().Screen == AppState.Info);
        }

        [Fact]
        public void Job07_LoadScreen_TapSelectsThenLoadsAndAnUnknownNameFails()
        {
            Pair();
            Do("tap", "GotoLoad");
            var load = Vm<LoadPageViewModel>();
            // The load screen must list every part the gateway reports.
            Until(() => load.CachedBendParts.Count == 3);

            Do("select", "Cover-C300");
            Assert.NotNull(Read(() => load.BendPartPreview));
            // A first select only previews a part; selecting the same name again loads it on the
            // machine.
            Do("select", "Cover-C300");
            // LoadPart also sets the machine's view to Home, which is why the test must open Load
            // again before the next step.
            Until(() => Gateway.Machine.CurrentPart.Name == "Cover-C300" && Vm<InfoPageViewModel>().CurrentBendPartName == "Cover-C300");

            Do("tap", "GotoLoad");
            Until(() => Vm<MainPageViewModel>().Screen == AppState.Load);
            Do("type", "EnteredBendPartName NoSuchPart");
            Do("tap", "LoadBendPart");
            AnswerAlert(load.Translator.LoadingBendPartFailed);
            // LoadPart refuses an unknown name and returns before it touches the current part, so
            // Cover-C300 stays loaded.
            Assert.Equal("Cover-C300", Gateway.Machine.CurrentPart.Name);
        }

        [Fact]
        public void Job08_ToolsScreen_CountsTheSegmentsOfTheSelectedStations()
        {
            Pair();
            Do("tap", "GotoTools");
            var tools = Vm<ToolsPageViewModel>();
            Until(() => tools.Setups.Count == 2 && tools.Stations.Count == 3);

            Do("switch", "1 on");
            Do("switch", "2 on");

            // When a segment has no left horn, the interpolated height is empty, which gives the
            // trailing space in all but the last expected entry.
            var amounts = Read(() => tools.Tools.Select(x => $"{x.Amount} {x.Name} {x.Length} {x.LeftHorn?.Height}").ToList());
            Assert.Equal(new[] { "3 DV 12/88 100 ", "3 PU 26/88 100 ", "1 PU 26/88 50 ", "1 DV 12/88 50 ", "1 PU 26/88 50 20" }, amounts);
            Do("select", "2");
            // Setup 2 has one station and none switched on, so no tools are counted.
            Until(() => tools.Stations.Count == 1 && tools.Tools.Count == 0);
        }

        [Fact]
        public void Job09_SetupScreen_StepsThroughTheStations()
        {
            Pair();
            Do("tap", "GotoSetup");
            var setup = Vm<SetupPageViewModel>();
            Until(() => setup.CurrentStationLabel == setup.Translator.ToolStation + " 1/4");
            // At the first station there is nothing to step back to.
            Assert.False(Read(() => setup.StepBackward.CanExecute(null)));

            Do("tap", "StepForward");

            Assert.Equal(setup.Translator.ToolStation + " 2/4", setup.CurrentStationLabel);
            Assert.Equal(400, setup.UpperToolPosition.LeftOffset);
            Assert.Equal(150, setup.UpperToolPosition.TotalLength);
            Assert.Equal(150, setup.LowerToolPosition.TotalLength);
            Assert.NotNull(setup.OverallSetupImage);
            Assert.NotNull(setup.LowerToolImage);
            Do("tap", "StepBackward");
            // Stepping back must restore the first station's positions.
            Assert.Equal(0, setup.UpperToolPosition.LeftOffset);
        }

        [Fact]
        public void Job10_ProductionScreen_StepsAndAppliesACorrectionOfTheStep()
        {
            Pair();
            Do("tap", "GotoProduction");
            var production = Vm<ProductionPageViewModel>();
            // Step 1 of 4 must show exactly one correction favorite.
            Until(() => production.CurrentStepLabel == production.Translator.ProductionStep + " 1/4" && production.CorrectionFavorites.Count == 1);

            Do("tap", "GotoLast");
            Until(() => production.CurrentStepLabel.EndsWith(" 4/4"));
            Do("tap", "StepBackward");
            // The third step has no favorite of its own, so the list is empty there.
            Until(() => production.CurrentStepLabel.EndsWith(" 3/4") && production.CorrectionFavorites.Count == 0);
            Do("tap", "StepForward");
            Until(() => production.CurrentStepLabel.EndsWith(" 4/4"));
            // The second of two favorites, on the fourth step.
            var favorite = Assert.Single(production.CorrectionFavorites);

            Do("select", favorite.DisplayName);
            Do("tap", "+/-");
            Do("tap", production.Translator.Part);
            // A sign with no digits must be refused with an alert and not sent.
            AnswerAlert(production.Translator.InvalidCorrection);
            Do("tap", "Delete");
            foreach (var key in new[] { "1", ".", "5" })
            {
                Do("tap", key);
            }
            // At step 4 the machine's Step is 4, and ApplyCorrection puts first the favorite whose
            // BendProcessStep equals Step − 1 = 3, so favorite index 1 is the one that must get
            // 1.5.
            Do("tap", production.Translator.Process);
            Until(() => Gateway.Machine.CurrentPart.CorrectionFavorites[1].Value.Correction == 1.5 && production.CorrectionFavorites.Single().Value.Correction == 1.5);
            Do("tap", "GotoFirst");
            Until(() => production.CurrentStepLabel.EndsWith(" 1/4"));
        }

        [Fact]
        public async Task Job11_Language_TakesTheGatewaysLanguage()
        {
            Pair(language: "zh-TW");
            Until(() => Vm<BottomToolBarViewModel>().Translator.InfoButtonLabel == "資訊");
            Do("tap", "Disconnect");
            Until(() => Vm<MainPageViewModel>().Screen == AppState.Pairing);
            // Each Pair creates a new gateway and replaces Gateway, and Dispose only frees the
            // last one, so this gateway is disposed here after the app has disconnected.
            await Gateway.DisposeAsync();

            Pair(language: "de-DE");

            Until(() => Vm<BottomToolBarViewModel>().Translator.InfoButtonLabel == "Info");
            Do("tap", "Disconnect");
            Until(() => Vm<MainPageViewModel>().Screen == AppState.Pairing);
            await Gateway.DisposeAsync();

            // A name that is no culture keeps the language and the rest of the sync.
            Pair(language: "German (Germany)");
        }

        [Fact]
        public void Job12_PairingKeyRevoked_AlertsAndGoesBackToPairing()
        {
            Pair();

            // Revoking the key must make the app alert and go back to pairing on its own.
            Gateway.Revoke();

            AnswerAlert(Vm<PairingPageViewModel>().Translator.PairingKeyRevoked);
            Assert.Equal(AppState.Pairing, Vm<MainPageViewModel>().Screen);
        }

        [Fact]
        public void Job13_StateChangeNeverCompleted_ShowsStateChangeErrorAndInfo()
        {
            var unused = new TcpListener(IPAddress.Loopback, 0);
            unused.Start();
            var port = ((IPEndPoint)unused.LocalEndpoint).Port;
            // The OS gives a free loopback port, and the listener is closed again at once, so
            // nothing listens on the port the code names for both the web and the TCP connection.
            unused.Stop();

            Do("type", $"PairingCode 127.0.0.1|{port}|{port}|6f1c2a3e-1111-4222-8333-944455556666");
            Do("tap", "PairWithMachine");
            // The app must show it is waiting as soon as the pair command runs.
            Assert.True(Vm<MainPageViewModel>().IsWaiting);

            // The 25 s wait is longer than AnswerAlert's default of 10 s, so the app has time to
            // give up on the connection.
            AnswerAlert(Vm<MainPageViewModel>().Translator.StateChangeError, 25);
            // Even after the state change error, the app must end up on the Info screen.
            Assert.Equal(AppState.Info, Vm<MainPageViewModel>().Screen);
            Do("tap", "Disconnect");
            // Lets the connection attempts, which wait 5 s between tries, see the disconnect.
            Thread.Sleep(5500);
        }
    }
}
