// Stand-in for Unity's WWW: file:// URLs (and plain paths) are read at once, http:// URLs are
// fetched on a background task.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly Task<(byte[], string)> request;

        public WWW(string url)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                request = Task.Run(() => Fetch(url));
            }
            else
            {
                request = Task.FromResult(Read(url));
            }
        }

        static (byte[], string) Read(string url)
        {
            string path = url;
            if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                path = "/" + path.Substring("file:".Length).TrimStart('/');
            }
            try
            {
                return (File.ReadAllBytes(path), null);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return (new byte[0], "Couldn't open file " + path);
            }
        }

        static async Task<(byte[], string)> Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    return response.IsSuccessStatusCode ? (body, null) : (body, (int)response.StatusCode + " " + response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                return (new byte[0], e.Message);
            }
        }

        public bool isDone => request.IsCompleted;

        public override bool keepWaiting => !isDone;

        /// <summary>
        /// Only 0 or 1 in this stub, while Unity's WWW reports fractions as a download proceeds.
        /// </summary>
        public float progress => isDone ? 1f : 0f;

        /// <summary>Null when the request succeeded (or has not ended).</summary>
        public string error => isDone ? request.Result.Item2 : null;

        public byte[] bytes => isDone ? request.Result.Item1 : new byte[0];

        public string text => Encoding.UTF8.GetString(bytes);

        public void Dispose()
        {
        }

        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
    }
}
