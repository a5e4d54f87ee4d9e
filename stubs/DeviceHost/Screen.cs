// Device host stand-in: the phone's screen and touch. Shows the visible elements of the page on
// top of the navigation stack as text and plays the operator's taps, typing, switches, answers,
// the back key and the camera. Every call runs on the UI thread.
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

namespace DeviceHost
{
    public class Screen
    {
        readonly HostPlatform _host;

        public Screen(HostPlatform host)
        {
            _host = host;
        }

        Page Top => _host.Navigation.CurrentPage;

        /// <summary>
        /// The current screen as text: the top page, its visible elements in order (list items on
        /// one line each) and the open dialogs.
        /// </summary>
        public string Show()
        {
            var lines = new List<string> { $"== {Top.GetType().Name} ==" };
            foreach (var element in Visible(Top).Where(x => !InItem(x)))
            {
                var text = IsItem(element) ? "- " + string.Join(" ", Visible(element).Select(x => Value(x)).Where(x => x != null)) : Describe(element);
                if (text != null)
                {
                    lines.Add(text);
                }
            }
            foreach (var dialog in _host.Dialogs)
            {
                var (kind, text, buttons) = dialog is AlertArguments alert
                    ? ("alert", $"{alert.Title}: {alert.Message}", new[] { alert.Accept, alert.Cancel })
                    : ("action sheet", ((ActionSheetArguments)dialog).Title, ((ActionSheetArguments)dialog).Buttons);
                lines.Add($"[{kind}] {text} " + string.Join(" ", buttons.Where(x => x != null).Select(x => $"<{x}>")));
            }
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Plays one command; gives what went wrong, or null.
        /// </summary>
        public string Do(string verb, string argument)
        {
            switch (verb)
            {
                case "tap":
                case "select":
                    return Tap(argument);
                case "type":
                    var words = argument.Split(' ', 2);
                    var entry = Visible(Top).OfType<Entry>().FirstOrDefault(x => x.AutomationId == words[0] || x.Placeholder == words[0]);
                    if (entry == null)
                    {
                        return "No entry " + words[0];
                    }
                    entry.Text = words.Length > 1 ? words[1] : string.Empty;
                    // Sets the whole text at once and always raises Completed, as if return were
                    // pressed; on a phone, Completed comes only when the operator presses the
                    // return key.
                    entry.SendCompleted();
                    return null;
                case "switch":
                    var name = argument.Substring(0, Math.Max(argument.LastIndexOf(' '), 0));
                    var toggle = Visible(Top).OfType<Switch>().FirstOrDefault(x => x.AutomationId == name || (x.Parent as Layout<View>)?.Children.OfType<Label>().Any(l => l.Text == name) == true);
                    if (toggle == null || !toggle.IsEnabled)
                    {
                        return "No enabled switch " + name;
                    }
                    toggle.IsToggled = argument.EndsWith(" on");
                    return null;
                case "answer":
                    return _host.Answer(argument) ? null : "No dialog with " + argument;
                case "back":
                    // Pops straight away, so a page's OnBackButtonPressed override is never asked,
                    // unlike the Android back key, which goes through it first; with only the root
                    // page it does nothing.
                    if (_host.Navigation.Navigation.NavigationStack.Count > 1)
                    {
                        _host.Navigation.PopAsync();
                    }
                    return null;
                case "camera":
                    if (!(Top is ZXingScannerPage scanner))
                    {
                        return "No scanner open";
                    }
                    var frame = ReadPgm(argument, out var width, out var height);
                    scanner.ProcessFrame(frame, width, height);
                    return null;
                default:
                    return "Unknown command " + verb;
            }
        }

        /// <summary>
        /// Taps a button, or an element with a tap, named by its text or AutomationId.
        /// </summary>
        string Tap(string name)
        {
            var target = Visible(Top).OfType<View>().FirstOrDefault(x =>
                (x is Button || x.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) &&
                (x.AutomationId == name || (x as Button)?.Text == name || Visible(x).OfType<Label>().Any(l => l.Text == name)));
            if (target is Button button)
            {
                // A disabled button gives an error here; on a phone the touch would just be
                // ignored without notice.
                if (!button.IsEnabled)
                {
                    return name + " is disabled";
                }
                button.SendClicked();
                return null;
            }
            if (target == null)
            {
                return "Nothing to tap named " + name;
            }
            foreach (var recognizer in target.GestureRecognizers.OfType<TapGestureRecognizer>())
            {
                // Every tap recognizer fires, whatever its NumberOfTapsRequired, while a single
                // real touch fires only those needing one tap.
                recognizer.SendTapped(target);
            }
            return null;
        }

        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                foreach (var descendant in Visible(child))
                {
                    yield return descendant;
                }
            }
        }

        static bool IsItem(Element element) => element.Parent != null && BindableLayout.GetItemsSource(element.Parent) != null;

        static bool InItem(Element element)
        {
            for (var parent = element.Parent; parent != null; parent = parent.Parent)
            {
                if (IsItem(parent))
                {
                    return true;
                }
            }
            return false;
        }

        static string Value(Element element)
        {
            switch (element)
            {
                case Label label:
                    return string.IsNullOrEmpty(label.Text) ? null : label.Text;
                case Switch toggle:
                    return toggle.IsToggled ? "[on]" : "[off]";
                default:
                    return null;
            }
        }

        static string Describe(Element element)
        {
            var id = string.IsNullOrEmpty(element.AutomationId) ? "" : " " + element.AutomationId;
            var disabled = element is VisualElement visual && !visual.IsEnabled ? " (disabled)" : "";
            switch (element)
            {
                case Entry entry:
                    return $"[entry{id}] {entry.Placeholder}: {entry.Text}";
                case Button button:
                    return $"[button{id}] {button.Text}{disabled}";
                case Switch toggle:
                    return $"[switch{id}] {(toggle.IsToggled ? "on" : "off")}{disabled}";
                case Image image:
                    return $"[image{id}] {Bytes(image.Source)}";
                case ActivityIndicator busy:
                    return busy.IsRunning ? $"[busy{id}]" : null;
                default:
                    return Value(element);
            }
        }

        static string Bytes(ImageSource source)
        {
            if (!(source is StreamImageSource stream))
            {
                return "none";
            }
            using (var content = stream.Stream(CancellationToken.None).Result)
            {
                var buffer = new MemoryStream();
                content.CopyTo(buffer);
                return buffer.Length + " bytes";
            }
        }

        /// <summary>
        /// Reads a binary PGM (P5, 8-bit) camera frame.
        /// </summary>
        static byte[] ReadPgm(string path, out int width, out int height)
        {
            var data = File.ReadAllBytes(path);
            var position = 0;
            string Token()
            {
                while (char.IsWhiteSpace((char)data[position]) || data[position] == '#')
                {
                    if (data[position] == '#')
                    {
                        while (data[position] != '\n') position++;
                    }
                    position++;
                }
                var start = position;
                while (!char.IsWhiteSpace((char)data[position])) position++;
                return Encoding.ASCII.GetString(data, start, position - start);
            }
            if (Token() != "P5")
            {
                throw new InvalidDataException("Not a binary PGM: " + path);
            }
            width = int.Parse(Token());
            height = int.Parse(Token());
            Token();
            return data.Skip(position + 1).Take(width * height).ToArray();
        }
    }
}
