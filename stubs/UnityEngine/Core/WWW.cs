// Stand-in for Unity's WWW (UnityEngine): a real HTTP GET, sent to this machine (JALMERIA_WWW_BASE, else a local port).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Starts a GET at once; a coroutine that yields it waits until it is done. The URL's scheme,
    /// host and port are replaced by the env var JALMERIA_WWW_BASE (e.g. http://127.0.0.1:5000),
    /// else by <see cref="LocalBase"/>: no request leaves this machine.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>Where a request goes when JALMERIA_WWW_BASE is not set: a port of this machine.</summary>
        private const string LocalBase = "http://127.0.0.1:8765";
        private static readonly HttpClient client = new HttpClient();
        private readonly Task<(byte[] bytes, string error)> request;

        public WWW(string url)
        {
            this.url = url;
            string local = Environment.GetEnvironmentVariable("JALMERIA_WWW_BASE");
            request = Get((string.IsNullOrEmpty(local) ? LocalBase : local).TrimEnd('/') + new Uri(url).PathAndQuery);
        }

        public string url { get; }

        public bool isDone => request.IsCompleted;

        public override bool keepWaiting => !isDone;

        /// <summary>The body (waits for the request when not done yet).</summary>
        public byte[] bytes => request.GetAwaiter().GetResult().bytes;

        public string text => System.Text.Encoding.UTF8.GetString(bytes);

        /// <summary>Null on success, else the failure ("404 Not Found", or the network error).</summary>
        public string error => request.GetAwaiter().GetResult().error;

        private static async Task<(byte[], string)> Get(string url)
        {
            try
            {
                using HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false);
                byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return (body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e)
            {
                return (new byte[0], e.Message);
            }
        }

        public void Dispose()
        {
        }
    }
}
