// Stand-in for Unity's WWW (UnityEngine): a real HTTP GET; JALMERIA_WWW_BASE points it at a local address.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Starts a GET at once; a coroutine that yields it waits until it is done. When the env var
    /// JALMERIA_WWW_BASE is set (e.g. http://127.0.0.1:5000), it replaces the URL's scheme, host and port.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task<(byte[] bytes, string error)> request;

        public WWW(string url)
        {
            this.url = url;
            string local = Environment.GetEnvironmentVariable("JALMERIA_WWW_BASE");
            if (!string.IsNullOrEmpty(local))
            {
                url = local.TrimEnd('/') + new Uri(url).PathAndQuery;
            }
            request = Get(url);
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
