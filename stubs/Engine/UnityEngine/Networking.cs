// Stand-in for the engine's web requests (WWWForm, UnityWebRequest and its download handlers), sent with HttpClient.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        }

        // application/x-www-form-urlencoded body
        internal HttpContent content { get { return new FormUrlEncodedContent(fields); } }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        string url;
        HttpMethod method = HttpMethod.Get;
        HttpContent content;

        public DownloadHandler downloadHandler = new DownloadHandler();
        public bool isNetworkError;
        public bool isHttpError;
        public string error;

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest { url = uri };
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest { url = uri, method = HttpMethod.Post, content = formData.content };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation { task = Task.Run(Send) };
        }

        // The engine frees the request's native buffers here; the stand-in has only the body.
        public void Dispose() { content?.Dispose(); }

        async Task Send()
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(method, url) { Content = content })
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                    if ((int)response.StatusCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                // Any request that got no answer (bad or scheme-less URL, refused connection, timeout) is a network error.
                isNetworkError = true;
                error = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;

        public override bool isDone { get { return task.IsCompleted; } }
    }

    public class DownloadHandler
    {
        public byte[] data = new byte[0];

        public string text { get { return Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D decoded;

        // Decoded on first use, on the main thread; null when the download is not an image.
        public Texture2D texture
        {
            get
            {
                if (decoded == null && data.Length > 0)
                {
                    Texture2D loaded = new Texture2D(1, 1);
                    if (loaded.LoadImage(data))
                        decoded = loaded;
                }
                return decoded;
            }
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            UnityWebRequest request = UnityWebRequest.Get(uri);
            request.downloadHandler = new DownloadHandlerTexture();
            return request;
        }
    }
}
