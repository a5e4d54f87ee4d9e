/*
 * Declares an internal HTTP abstraction. Post and Put report success as bool, and Get returns the
 * body as a string. Configure takes credentials and a revocation callback.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace BrilaRo.GatewayClient.HttpRequestExecutor
{
    interface IHttpRequestExecutor
    {
        bool Post(string url, HttpContent content);
        string Get(string url);
        Task<string> GetAsync(string url);
        bool Put(string url, StringContent content);
        void Configure(string username, string password, Action handlePairingKeyRevocation);
    }
}
