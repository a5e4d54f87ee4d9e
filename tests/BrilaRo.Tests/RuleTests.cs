// Tests of the rules, branches and error paths that the jobs rest on.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using BrilaRo.GatewayClient;
using BrilaRo.GatewayClient.TcpClient;
using BrilaRo.Localization;
using BrilaRo.Models;
using BrilaRo.ViewModels;
using Gateway;
using Telnevel.Bending.Shared.Notifications;
using Xunit;

namespace BrilaRo.Tests
{
    /// <summary>
    /// Checks single rules of the app and its gateway client, each test on its own, using helpers
    /// inherited from AppTest: Vm fetches a view model, Do drives the app with commands such as
    /// tap, type, select, answer, back and camera, Until waits for a condition, Read evaluates a
    /// value, and Pair connects to the fixture's Gateway. Most tests drive the app against that
    /// gateway and then check both the view models and Gateway.Machine. The notification poller
    /// test instead runs against FakeGatewayClient, which answers only reachability and
    /// notification calls and throws for any other member.
    /// </summary>
    public class RuleTests : AppTest
    {
        public RuleTests(AppFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// The code is split on '|' into host, HTTP port, TCP port and key, as the gateway client
        /// test reads field 1 as the port and field 3 as the key. Three fields, a host with a
        /// space, a non-numeric port or a non-Guid key each disable pairing, while an unresolved
        /// name like gateway.local still passes.
        /// </summary>
        [Theory]
        [InlineData("127.0.0.1|5080|5081", false)]
        [InlineData("bad host|5080|5081|6f1c2a3e-1111-4222-8333-944455556666", false)]
        [InlineData("127.0.0.1|web|5081|6f1c2a3e-1111-4222-8333-944455556666", false)]
        [InlineData("127.0.0.1|5080|tcp|6f1c2a3e-1111-4222-8333-944455556666", false)]
        [InlineData("127.0.0.1|5080|5081|not-a-guid", false)]
        [InlineData("gateway.local|5080|5081|6f1c2a3e-1111-4222-8333-944455556666", true)]
        public void PairingCode_NeedsAHostTwoPortsAndAGuidKey(string code, bool valid)
        {
            var pairing = Vm<PairingPageViewModel>();

            // The code must be assigned before CanExecute is asked, because the command's state
            // follows the current PairingCode.
            Assert.Equal(valid, Read(() =>
            {
                pairing.PairingCode = code;
                return pairing.PairWithMachine.CanExecute(null);
            }));
        }

        [Fact]
        public void Translator_TakesTheTraditionalChineseTextsOnlyForZhTwAndNamesCorrectionTypes()
        {
            var translator = new Translator { Culture = new CultureInfo("zh-TW") };
            Assert.Equal("資訊", translator.InfoButtonLabel);
            Assert.Equal("壓力", translator.GetCorrectionDisplayName("PressForce"));

            translator.Culture = new CultureInfo("zh-CN");
            Assert.Equal("Info", translator.InfoButtonLabel);
            Assert.Equal("Press force", translator.GetCorrectionDisplayName("PressForce"));
            Assert.Equal("BackGaugeX", translator.GetCorrectionDisplayName("BackGaugeX"));
        }

        [Fact]
        public void GatewayClient_MapsThePartAndFallsBackWhenTheKeyIsRefused()
        {
            StartGateway();
            var code = Gateway.PairingCode.Split('|');
            var client = new GatewayApiClientV1();
            var revoked = false;
            // The third argument is called when the gateway refuses the key; the revoked flag
            // records that call.
            client.Configure(new Uri($"http://127.0.0.1:{code[1]}"), code[3], () => revoked = true);

            var part = client.GetCurrentBendPart();

            Assert.Equal("Bracket-A100", part.Id);
            // The part has two tool setups with 3 and 1 stations; [0][1] below is the second
            // station of the first setup.
            Assert.Equal(new[] { 3, 1 }, part.ToolSetups.Select(x => x.Count));
            var station = part.ToolSetups[0][1];
            Assert.Equal(20, station.UpperToolSetup.Segments[0].LeftHorn.Height);
            // A horn absent on the gateway stays null after mapping instead of becoming a default
            // object.
            Assert.Null(station.UpperToolSetup.Segments[0].RightHorn);
            Assert.Equal(400, station.LowerToolSetup.ToolPosition.LeftOffset);
            Assert.Equal(4, part.BendProcess.Count);
            Assert.Equal(new[] { 0, 3 }, client.GetCorrectionFavorites().Select(x => x.BendProcessStep));

            // A fresh random Guid is a key the gateway does not know, so each call below returns
            // its fallback (null part, step -1, false) and the refusal callback fires.
            client.Configure(new Uri($"http://127.0.0.1:{code[1]}"), Guid.NewGuid().ToString(), () => revoked = true);
            Assert.Null(client.GetCurrentBendPart());
            Assert.Equal(-1, client.GetCurrentProductionStep());
            Assert.False(client.LoadBendPart("Cover-C300", false));
            Assert.True(revoked);
        }

        [Fact]
        public async Task NotificationPoller_RaisesABatchInOrderUntilAnInvalidMessage()
        {
            // DispatchProxy.Create returns an object implementing the interface; casting it
            // through object reaches the proxy's Batches queue.
            var gateway = DispatchProxy.Create<IGatewayApiClient, FakeGatewayClient>();
            var fake = (FakeGatewayClient)(object)gateway;
            // Trace: NothingChanged raises nothing, FeaturesChanged and BendPartChanged raise
            // "features" and "part", and the undefined value 99 ends the batch, so the
            // MachineStateChanged after it never raises "view". The second batch gives "step",
            // then the revoked key raises "connected False" before "revoked".
            fake.Batches.Enqueue(new List<MessageTypes> { MessageTypes.NothingChanged, MessageTypes.FeaturesChanged, MessageTypes.BendPartChanged, (MessageTypes)99, MessageTypes.MachineStateChanged });
            fake.Batches.Enqueue(new List<MessageTypes> { MessageTypes.BendProcessChanged, MessageTypes.PairingKeyRevoked });
            var events = new ConcurrentQueue<string>();
            var poller = new NotificationPoller();
            // A 20 ms interval keeps the test short; once both batches are taken every later poll
            // gets an empty list.
            poller.Configure(gateway, TimeSpan.FromMilliseconds(20));
            poller.MachineConnectionChanged += (sender, connected) => events.Enqueue("connected " + connected);
            poller.FeatureStateChanged += (sender, args) => events.Enqueue("features");
            poller.BendPartChanged += (sender, args) => events.Enqueue("part");
            poller.MachineStateChanged += (sender, args) => events.Enqueue("view");
            poller.BendProcessChanged += (sender, args) => events.Enqueue("step");
            poller.PairingKeyRevoked += (sender, args) => events.Enqueue("revoked");

            poller.Start();
            Until(() => events.Count >= 6);
            // Stop is awaited so no poll reaches the proxy after the test ends; Take(6) below
            // ignores anything raised later.
            await poller.Stop();

            Assert.Equal(new[] { "connected True", "features", "part", "step", "connected False", "revoked" }, events.Take(6));
        }

        [Fact]
        public void SocketTcpClient_ReadTimesOutAndStaysUsableUntilTheEndOfTheStream()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint to
            // connect.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using var client = new SocketTcpClientFactory().CreateClient(TimeSpan.FromMilliseconds(200), TimeSpan.FromSeconds(1));
            client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            using var server = listener.AcceptTcpClient();

            // Nothing has been written yet, so the read must time out; the next read still gets
            // byte 253, showing the timeout does not close the connection.
            Assert.Throws<TimeoutException>(() => client.ReadByte());
            server.GetStream().WriteByte(253);
            Assert.Equal(253, client.ReadByte());
            server.Close();
            // After the server closes, ReadByte reports the end of the stream as -1 instead of
            // throwing.
            Assert.Equal(-1, client.ReadByte());
            listener.Stop();
        }

        [Fact]
        public void ProductionKeypad_EditsTheValueAndTakesTheLimitsWithADot()
        {
            Pair();
            Do("tap", "GotoProduction");
            var production = Vm<ProductionPageViewModel>();
            Do("tap", "GotoLast");
            // GotoLast moves to the final step, so the label ends in 4/4 and that step has one
            // favorite.
            Until(() => production.CorrectionFavorites?.Count == 1 && production.CurrentStepLabel.EndsWith(" 4/4"));
            Do("select", production.CorrectionFavorites[0].DisplayName);

            // Trace: 1, dot and 2 give "1.2", and +/- prefixes the sign to give "-1.2"; a second
            // dot is then refused.
            foreach (var key in new[] { "1", ".", "2", "+/-" })
            {
                Do("tap", key);
            }
            Assert.Equal("-1.2", production.CorrectionValue);
            Assert.False(Read(() => production.EnterDecimalDot.CanExecute(null)));
            // Delete drops the trailing 2, leaving "-1.", and +/- removes the sign, giving "1.".
            Do("tap", "Delete");
            Do("tap", "+/-");
            Assert.Equal("1.", production.CorrectionValue);
            Assert.Equal("1.5", Read(() =>
            {
                // Under de-DE, whose decimal separator is a comma, the maximum is still written as
                // "1.5"; the culture is reset before returning so later tests are unaffected.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                production.EnterMax.Execute(null);
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                return production.CorrectionValue;
            }));
            // Cancel goes back to the favorites list without writing, so the machine's favorite
            // keeps correction 0.
            Do("tap", production.Translator.Cancel);
            Assert.True(production.ShowCorrectionFavorites);
            Assert.Equal(0, Gateway.Machine.CurrentPart.CorrectionFavorites[1].Value.Correction);
        }

        [Fact]
        public void LoadWithPendingChanges_AsksToSaveOrDiscardThem()
        {
            Pair();
            // Typing a comment leaves the machine with pending changes, which is what makes the
            // load ask Save or Discard.
            Do("type", "Comment Saved comment");
            Until(() => Gateway.Machine.HasPendingChanges);
            LoadAndAnswer("Cover-C300", Vm<LoadPageViewModel>().Translator.Save);
            Gateway.Machine.LoadPart("Bracket-A100", false);
            Assert.Equal("Saved comment", Gateway.Machine.CurrentPart.Comment);

            // The info page must show Bracket-A100 again before typing, so the second comment goes
            // to that part.
            Until(() => Vm<InfoPageViewModel>().CurrentBendPartName == "Bracket-A100");
            Do("type", "Comment Discarded comment");
            Until(() => Gateway.Machine.HasPendingChanges);
            LoadAndAnswer("Cover-C300", Vm<LoadPageViewModel>().Translator.Discard);
            Gateway.Machine.LoadPart("Bracket-A100", false);
            // After Discard the part keeps the comment saved in the first round, not the discarded
            // one.
            Assert.Equal("Saved comment", Gateway.Machine.CurrentPart.Comment);
        }

        [Fact]
        public void LoadByScan_LoadsTheScannedPart()
        {
            Pair();
            var qrCode = Path.GetTempFileName();
            // The scan loads the part named in the QR image written to the temp file, which the
            // camera command feeds to the scanner.
            QrCode.WritePgm(qrCode, "Housing-B200");
            Do("tap", "GotoLoad");
            Until(() => Vm<MainPageViewModel>().Screen == AppState.Load);
            Do("tap", "ScanQRCode");
            Until(() => Host.Navigation.CurrentPage is ZXing.Net.Mobile.Forms.ZXingScannerPage);
            // Leaving the scanner with back must close it, so a second scan can open it again.
            Do("back");
            Until(() => !(Host.Navigation.CurrentPage is ZXing.Net.Mobile.Forms.ZXingScannerPage));

            Do("tap", "ScanQRCode");
            Until(() => Host.Navigation.CurrentPage is ZXing.Net.Mobile.Forms.ZXingScannerPage);
            Do("camera", qrCode);

            Until(() => Gateway.Machine.CurrentPart.Name == "Housing-B200" && Vm<InfoPageViewModel>().CurrentBendPartName == "Housing-B200");
        }

        [Fact]
        public void PairingKeyRevokedWhilePolling_TheGatewaysRefusalAlertsAndGoesBackToPairing()
        {
            Pair(polling: true);

            // Once the gateway refuses the key during polling, the app shows the revoked alert and
            // returns to pairing.
            Gateway.Revoke();

            AnswerAlert(Vm<PairingPageViewModel>().Translator.PairingKeyRevoked);
            Assert.Equal(AppState.Pairing, Vm<MainPageViewModel>().Screen);
        }

        /// <summary>
        /// The load asks a question only because changes are pending; it then waits until both the
        /// machine and the info page name the part.
        /// </summary>
        void LoadAndAnswer(string part, string answer)
        {
            Do("tap", "GotoLoad");
            Until(() => Vm<MainPageViewModel>().Screen == AppState.Load);
            Do("type", "EnteredBendPartName " + part);
            Do("tap", "LoadBendPart");
            Until(() => Host.Dialogs.Any());
            Do("answer", answer);
            Until(() => Gateway.Machine.CurrentPart.Name == part && Vm<InfoPageViewModel>().CurrentBendPartName == part);
        }

        /// <summary>
        /// Gives the poller its batches of notifications from a reachable gateway.
        /// </summary>
        public class FakeGatewayClient : DispatchProxy
        {
            /// <summary>
            /// Each GetNotifications call takes one batch in queue order.
            /// </summary>
            public ConcurrentQueue<List<MessageTypes>> Batches { get; } = new ConcurrentQueue<List<MessageTypes>>();

            /// <summary>
            /// IsGatewayReachable gets a completed true task, GetNotifications a list or an empty
            /// one, and any other member throws with its name, so an unexpected call fails the
            /// test.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
            {
                switch (method.Name)
                {
                    case nameof(IGatewayApiClient.IsGatewayReachable):
                        return Task.FromResult(true);
                    case nameof(IGatewayApiClient.GetNotifications):
                        return Batches.TryDequeue(out var batch) ? batch : new List<MessageTypes>();
                    default:
                        throw new NotSupportedException(method.Name);
                }
            }
        }
    }
}
