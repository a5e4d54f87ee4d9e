// Device host stand-in: starts the app as Android would and plays the phone for it on the
// console. Commands, one a line: tap X, type X TEXT, switch X on|off, select X, answer BUTTON,
// back, camera FILE (binary PGM), wait SECONDS, show, quit. The screen is printed after each.
using System.Globalization;
using DeviceHost;

var host = HostPlatform.Start(() => new BrilaRo.App());
var screen = new Screen(host);
Console.WriteLine(host.Ui.Invoke(screen.Show));

string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line.Length == 0 || line.StartsWith("#"))
    {
        continue;
    }
    Console.WriteLine("> " + line);
    var words = line.Split(' ', 2);
    var argument = words.Length > 1 ? words[1] : string.Empty;
    if (words[0] == "quit")
    {
        break;
    }
    if (words[0] == "wait")
    {
        Thread.Sleep(TimeSpan.FromSeconds(double.Parse(argument, CultureInfo.InvariantCulture)));
    }
    else if (words[0] != "show")
    {
        var error = host.Ui.Invoke(() => screen.Do(words[0], argument));
        if (error != null)
        {
            Console.WriteLine("! " + error);
        }
        // Gives the app and the machine a moment to answer.
        Thread.Sleep(500);
    }
    Console.WriteLine(host.Ui.Invoke(screen.Show));
}
