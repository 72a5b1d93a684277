// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient; results land at the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        internal readonly List<(string field, byte[] data, string fileName, string mime)> files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            files.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        internal HttpContent Content()
        {
            if (files.Count == 0)
            {
                return new FormUrlEncodedContent(fields);
            }
            MultipartFormDataContent multi = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> f in fields)
            {
                multi.Add(new StringContent(f.Value), f.Key);
            }
            foreach ((string field, byte[] data, string fileName, string mime) in files)
            {
                ByteArrayContent part = new ByteArrayContent(data);
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mime);
                multi.Add(part, field, fileName);
            }
            return multi;
        }
    }

    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly Task<(byte[] body, string error)> task;
        bool landed;
        byte[] body;
        string failure;
        Texture2D tex;

        public WWW(string url) : this(url, (WWWForm)null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Task.Run(() => Fetch(url, form));
            EngineLoop.requests.Add(this);
        }

        public string url { get; private set; }
        public bool isDone { get { return landed; } }
        public string error { get { return landed ? failure : null; } }
        public byte[] bytes { get { return landed && body != null ? body : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                if (tex is null)
                {
                    tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(url ?? "") };
                    tex.LoadImage(bytes);
                }
                return tex;
            }
        }

        static async Task<(byte[], string)> Fetch(string url, WWWForm form)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    return (File.ReadAllBytes(new Uri(url).LocalPath), null);
                }
                using (HttpResponseMessage r = form is null ? await client.GetAsync(url) : await client.PostAsync(url, form.Content()))
                {
                    byte[] data = await r.Content.ReadAsByteArrayAsync();
                    return (data, r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                return (null, e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message);
            }
        }

        // Called by the frame loop: waits for the request, then exposes its result.
        internal void Land()
        {
            if (landed)
            {
                return;
            }
            if (!task.Wait(TimeSpan.FromSeconds(60)))
            {
                failure = "Request timeout";
            }
            else
            {
                (body, failure) = task.Result;
            }
            landed = true;
        }

        /// <summary>
        /// Does nothing in this stub, so the request keeps running and stays in
        /// EngineLoop.requests, unlike Unity, whose Dispose aborts the download.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
