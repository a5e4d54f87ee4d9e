// Gateway stand-in: the press brake's gateway is a server that commands a machine and can't be
// had here. This plays its part for the app on 127.0.0.1: the REST API v1 that
// GatewayApiClientV1 calls, behind HTTP Basic authentication with the pairing key, and the TCP
// socket that SocketNotificationReceiver reads. Every change of the machine is queued for each
// polling client and pushed to each socket, one byte a notification.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Telnevel.Bending.Shared.DTOs;
using Telnevel.Bending.Shared.Notifications;

namespace Gateway
{
    public class GatewayOptions
    {
        public int WebPort { get; set; } = 5080;
        public int TcpPort { get; set; } = 5081;
        public string PairingKey { get; set; } = Guid.NewGuid().ToString();
        public bool UsePolling { get; set; }
        public int PollingIntervalMs { get; set; } = 500;
        /// <summary>
        /// The data's language when null.
        /// </summary>
        public string Language { get; set; }
        public string DataFile { get; set; } = Path.Combine(AppContext.BaseDirectory, "machine.json");
    }

    public class GatewayServer : IAsyncDisposable
    {
        const byte HandshakeConfirmation = 253;
        const byte HandshakeRefusal = 0;

        readonly GatewayOptions _options;
        readonly Dictionary<string, List<MessageTypes>> _queues = new Dictionary<string, List<MessageTypes>>();
        readonly List<TcpClient> _sockets = new List<TcpClient>();
        WebApplication _web;
        TcpListener _listener;
        volatile bool _revoked;

        public GatewayServer(GatewayOptions options)
        {
            _options = options;
            var data = System.Text.Json.JsonSerializer.Deserialize<MachineData>(File.ReadAllText(options.DataFile));
            data.Language = options.Language ?? data.Language;
            Machine = new Machine(data);
            Machine.Changed += Notify;
        }

        public Machine Machine { get; }
        public int WebPort { get; private set; }
        public int TcpPort { get; private set; }
        public string PairingCode => $"127.0.0.1|{WebPort}|{TcpPort}|{_options.PairingKey}";

        public async Task StartAsync()
        {
            _listener = new TcpListener(IPAddress.Loopback, _options.TcpPort);
            _listener.Start();
            TcpPort = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _ = AcceptSockets();

            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{_options.WebPort}");
            _web = builder.Build();
            _web.Use(Authenticate);
            MapApi(_web.MapGroup("/api/v1"));
            await _web.StartAsync();
            WebPort = new Uri(_web.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First()).Port;
        }

        /// <summary>
        /// Completes when the process is asked to end (Ctrl+C, SIGTERM).
        /// </summary>
        public Task WaitForShutdownAsync() => _web.WaitForShutdownAsync();

        /// <summary>
        /// From now on every call answers 401 and the socket refuses the handshake.
        /// </summary>
        public void Revoke()
        {
            _revoked = true;
            lock (_sockets)
            {
                _sockets.ForEach(x => x.Close());
                _sockets.Clear();
            }
        }

        public async ValueTask DisposeAsync()
        {
            Revoke();
            _listener?.Stop();
            if (_web != null)
            {
                await _web.StopAsync();
                await _web.DisposeAsync();
            }
        }

        void MapApi(RouteGroupBuilder api)
        {
            var machine = Machine;
            api.MapPost("MachineFeature/{feature}/{action}", (string feature, string action) =>
                (action == "turnOn" || action == "turnOff") && machine.SwitchFeature(feature, action == "turnOn") ? Results.Ok() : Results.NotFound());
            api.MapGet("MachineState/FeatureStates", () => machine.FeatureStates());
            api.MapGet("MachineState/CurrentView", () => new MachineStateViewDto { Current = machine.View });
            api.MapPut("MachineState/CurrentView", (MachineStateViewDto dto) => machine.ChangeView(dto.Current));
            api.MapGet("MachineState/CurrentLanguage", () => new LanguageDto { Language = machine.Language });
            api.MapGet("BendPart/Current", () => (BendPartDto)machine.CurrentPart);
            api.MapPut("BendPart/Current", (BendPartActionDto dto) =>
                machine.LoadPart(dto.BendPartName, dto.SavePendingChanges) ? Results.Ok() : Results.NotFound());
            api.MapGet("BendPart/Available", (int page, int pageSize) => machine.AvailableParts(page, pageSize));
            api.MapPut("BendPart/Comment", (BendPartActionDto dto) => machine.SetComment(dto.BendPartComment));
            api.MapGet("BendPart/ModificationState", () => Results.Text(machine.HasPendingChanges ? "true" : "false"));
            api.MapGet("Production/CorrectionFavorites", () => machine.CurrentPart.CorrectionFavorites);
            api.MapGet("Production/CurrentProductionStep", () => machine.Step);
            api.MapPut("Production/CurrentProductionStep", (ProductionActionDto dto) =>
                machine.GotoStep(dto.StepId) ? Results.Ok() : Results.BadRequest());
            api.MapPost("Production/Correction", (CorrectionActionDto dto) =>
                machine.ApplyCorrection(dto.CorrectionType, dto.CorrectionValue) ? Results.Ok() : Results.BadRequest());
            api.MapGet("Notification/Mode", () => new NotificationModeDto { UsePolling = _options.UsePolling, PollingIntervalMs = _options.PollingIntervalMs });
            api.MapGet("Notification/PendingMessages", (HttpContext context) =>
            {
                lock (_queues)
                {
                    var queue = _queues[ClientId(context)];
                    var result = new NotificationsDto { Notifications = queue.ToList() };
                    queue.Clear();
                    return result;
                }
            });
        }

        /// <summary>
        /// HTTP Basic: the user is the app's client id, the password must be the pairing key.
        /// </summary>
        async Task Authenticate(HttpContext context, Func<Task> next)
        {
            var header = context.Request.Headers.Authorization.ToString();
            var credentials = header.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(':', 2) : new string[0];
            if (_revoked || credentials.Length != 2 || credentials[1] != _options.PairingKey)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }

            context.Items["client"] = credentials[0];
            lock (_queues)
            {
                _queues.TryAdd(credentials[0], new List<MessageTypes>());
            }
            await next();
        }

        static string ClientId(HttpContext context) => (string)context.Items["client"];

        void Notify(MessageTypes message)
        {
            lock (_queues)
            {
                foreach (var queue in _queues.Values)
                {
                    queue.Add(message);
                }
            }
            lock (_sockets)
            {
                foreach (var socket in _sockets.ToList())
                {
                    try
                    {
                        socket.GetStream().WriteByte((byte)message);
                    }
                    catch (Exception)
                    {
                        _sockets.Remove(socket);
                    }
                }
            }
        }

        async Task AcceptSockets()
        {
            try
            {
                while (true)
                {
                    var client = await _listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client));
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        /// <summary>
        /// Reads the pairing key's bytes and confirms them, then keeps the socket for notifications
        /// until the app sends Kill or closes it.
        /// </summary>
        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var key = Encoding.UTF8.GetBytes(_options.PairingKey);
                    var received = new byte[key.Length];
                    client.ReceiveTimeout = 5000;
                    stream.ReadExactly(received);
                    lock (_sockets)
                    {
                        if (_revoked || !received.SequenceEqual(key))
                        {
                            stream.WriteByte(HandshakeRefusal);
                            return;
                        }
                        stream.WriteByte(HandshakeConfirmation);
                        _sockets.Add(client);
                    }

                    client.ReceiveTimeout = 0;
                    int message;
                    while ((message = stream.ReadByte()) >= 0 && message != (int)MessageTypes.Kill)
                    {
                    }
                }
                catch (Exception)
                {
                    // The app went away or sent too little.
                }
                lock (_sockets)
                {
                    _sockets.Remove(client);
                }
            }
        }
    }
}
