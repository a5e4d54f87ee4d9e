// Gateway stand-in: starts the gateway for the app on 127.0.0.1, prints the pairing code and
// writes the QR codes a real machine would show (pairing code and bend part names) as PGM files.
// A typed "revoke" revokes the pairing key.
using Gateway;

var options = new GatewayOptions();
var qrDirectory = "qr";
for (var i = 0; i + 1 < args.Length; i += 2)
{
    var value = args[i + 1];
    switch (args[i])
    {
        case "--web-port": options.WebPort = int.Parse(value); break;
        case "--tcp-port": options.TcpPort = int.Parse(value); break;
        case "--key": options.PairingKey = value; break;
        case "--mode": options.UsePolling = value == "polling"; break;
        case "--interval": options.PollingIntervalMs = int.Parse(value); break;
        case "--language": options.Language = value; break;
        case "--data": options.DataFile = value; break;
        case "--qr-dir": qrDirectory = value; break;
        default: throw new ArgumentException("Unknown setting " + args[i]);
    }
}

await using var server = new GatewayServer(options);
await server.StartAsync();
Directory.CreateDirectory(qrDirectory);
QrCode.WritePgm(Path.Combine(qrDirectory, "pairing.pgm"), server.PairingCode);
foreach (var part in server.Machine.AvailableParts(0, int.MaxValue))
{
    QrCode.WritePgm(Path.Combine(qrDirectory, part.Name + ".pgm"), part.Name);
}
Console.WriteLine($"Gateway stand-in ({(options.UsePolling ? "polling" : "socket")} mode), QR codes in {Path.GetFullPath(qrDirectory)}");
Console.WriteLine("Pairing code: " + server.PairingCode);

_ = Task.Run(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        if (line.Trim() == "revoke")
        {
            server.Revoke();
            Console.WriteLine("Pairing key revoked");
        }
    }
});
await server.WaitForShutdownAsync();
