/*
 * Sends Basic-authenticated HTTP requests to the gateway and returns either a success flag or the
 * response body. Configure must run before any request, because it builds the credential and the
 * client. Every call that gets a 401 Unauthorized answer invokes the revocation callback.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrilaRo.GatewayClient.HttpRequestExecutor
{
	public class ModernHttpRequestExecutor : IHttpRequestExecutor
	{
		Action HandlePairingKeyRevocation { get; set; }
		string _basicAuthenticationString;
		HttpClient _client;

		public void Configure(string username, string password, Action handlePairingKeyRevocation)
		{
			// Credentials are joined as "username:password" and Base64-encoded for the Basic
			// scheme, so "a" and "b" become "YTpi".
			var authBytes = Encoding.UTF8.GetBytes(string.Format("{0}:{1}", username, password));
			_basicAuthenticationString = Convert.ToBase64String(authBytes);
			HandlePairingKeyRevocation = handlePairingKeyRevocation;

			// The header is fixed when the client is built, so a new client replaces the old one,
			// which is disposed.
			_client?.Dispose();
			_client = CreateHttpClient();
		}

		public bool Post(string url, HttpContent content)
		{
			// Blocks until the request completes and never reads the response body.
			var response = _client.PostAsync(url, content).Result;

			if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
			{
				HandlePairingKeyRevocation();
			}

			return response.IsSuccessStatusCode;
		}

		public string Get(string url)
		{
			var response = _client.GetAsync(url).Result;

			if (response.IsSuccessStatusCode)
			{
				return response.Content.ReadAsStringAsync().Result;
			}

			if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
			{
				HandlePairingKeyRevocation();
			}

			// Null is returned for every non-success status, including a 401 after the callback
			// has run.
			return null;
		}

		public async Task<string> GetAsync(string url)
		{
			var response = await _client.GetAsync(url).ConfigureAwait(false);

			if (response.IsSuccessStatusCode)
			{
				return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
			}

			if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
			{
				HandlePairingKeyRevocation();
			}

			return null;
		}

		public bool Put(string url, StringContent content)
		{
			var response = _client.PutAsync(url, content).Result;

			if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
			{
				HandlePairingKeyRevocation();
			}

			return response.IsSuccessStatusCode;
		}

		HttpClient CreateHttpClient()
		{
			return new HttpClient(new ModernHttpClient.NativeMessageHandler())
			{
				DefaultRequestHeaders =	{ Authorization = new AuthenticationHeaderValue("Basic", _basicAuthenticationString) }
			};
		}
	}
}
