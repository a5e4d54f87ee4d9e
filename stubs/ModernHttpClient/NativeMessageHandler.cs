// Replacement of ModernHttpClient (not served by any registry here): on a phone it hands requests
// to the platform's HTTP stack; here the framework's handler does that work.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
