// Stand-in for the Unity engine's WWW: a real HTTP GET through HttpClient, begun at once.
// cdn.example and www.game.example resolve nowhere: the http_proxy setting points them at this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient Client = new HttpClient();
        readonly Task _request;

        public readonly string url;
        public ThreadPriority threadPriority;
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }
        public float progress { get; private set; }
        public bool isDone => _request.IsCompleted;
        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);

        public WWW(string url)
        {
            this.url = url;
            _request = Get();
        }

        async Task Get()
        {
            try
            {
                using var response = await Client.GetAsync(url);
                var status = (int)response.StatusCode + " " + response.ReasonPhrase;
                var headers = response.Headers.Concat(response.Content.Headers).ToDictionary(header => header.Key, header => string.Join(", ", header.Value));
                headers["STATUS"] = "HTTP/" + response.Version + " " + status;
                bytes = await response.Content.ReadAsByteArrayAsync();
                responseHeaders = headers;
                if (!response.IsSuccessStatusCode)
                    error = status;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            progress = 1;
        }

        public void LoadImageIntoTexture(Texture2D texture) => texture.image = bytes;

        public void Dispose()
        {
        }
    }
}
