// Stand-in for Unity's web access (WWW, WWWForm, UnityWebRequest): HttpClient and file reads on a worker, finished on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>One transfer on a worker thread; its head, each chunk of body and its end reach the main thread in order.</summary>
    sealed class Transfer
    {
        static readonly HttpClient http = new HttpClient(new SocketsHttpHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        long length = -1, received;
        volatile bool done;

        internal float Progress => done ? 1f : Interlocked.Read(ref length) > 0 ? (float)Interlocked.Read(ref received) / Interlocked.Read(ref length) : 0f;
        internal void Abort() { if (!done) cancel.Cancel(); }

        internal Transfer(string url, string method, byte[] body, IEnumerable<KeyValuePair<string, string>> headers, int chunk,
            Action<long, Dictionary<string, string>> head, Action<byte[]> data, Action<string> end)
        {
            Task.Run(async () =>
            {
                string error = null;
                bool file = !url.Contains("://") || url.StartsWith("file://", StringComparison.OrdinalIgnoreCase);
                try
                {
                    if (file) await ReadFile(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url, head, data);
                    else error = await Fetch(url, method, body, headers, chunk, head, data);
                }
                catch (OperationCanceledException) when (cancel.IsCancellationRequested) { error = "Request aborted"; }
                catch (Exception e) { error = file ? "Couldn't open file " + url : e.Message; }
                EngineHost.Post(() => { done = true; end(error); });
            });
        }

        async Task ReadFile(string path, Action<long, Dictionary<string, string>> head, Action<byte[]> data)
        {
            var bytes = await File.ReadAllBytesAsync(path, cancel.Token);
            Interlocked.Exchange(ref length, bytes.Length);
            Interlocked.Exchange(ref received, bytes.Length);
            EngineHost.Post(() => { head(200, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)); data(bytes); });
        }

        async Task<string> Fetch(string url, string method, byte[] body, IEnumerable<KeyValuePair<string, string>> headers, int chunk,
            Action<long, Dictionary<string, string>> head, Action<byte[]> data)
        {
            using var req = new HttpRequestMessage(new HttpMethod(method), url);
            if (body != null) req.Content = new ByteArrayContent(body);
            foreach (var h in headers ?? Enumerable.Empty<KeyValuePair<string, string>>())
                if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                {
                    req.Content.Headers.Remove(h.Key);
                    req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            if (req.Content != null && req.Content.Headers.ContentType == null)
                req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            using var resp = await http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
            var hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var h in resp.Headers.Concat(resp.Content.Headers)) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
            long code = (long)resp.StatusCode;
            Interlocked.Exchange(ref length, resp.Content.Headers.ContentLength ?? -1);
            EngineHost.Post(() => head(code, hs));
            using var s = await resp.Content.ReadAsStreamAsync(cancel.Token);
            var buf = new byte[Math.Max(chunk, 1024)];
            int n;
            while ((n = await s.ReadAsync(buf, cancel.Token)) > 0)
            {
                var part = buf.AsSpan(0, n).ToArray();
                Interlocked.Add(ref received, n);
                EngineHost.Post(() => data(part));
            }
            return code >= 400 ? code + " " + resp.ReasonPhrase : null;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Transfer transfer;
        readonly MemoryStream body = new MemoryStream();
        Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        byte[] data;
        string err;
        bool done;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            transfer = new Transfer(url, postData == null ? "GET" : "POST", postData, headers, 65536,
                (code, hs) => this.headers = hs, d => body.Write(d, 0, d.Length),
                e => { err = e; data = body.ToArray(); done = true; });
        }

        public string url { get; }
        public override bool keepWaiting => !done;
        public bool isDone => done;
        public float progress => transfer.Progress;
        public string error => err;
        public byte[] bytes => data ?? new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        /// <summary>Header names in upper case, looked up in any case.</summary>
        public Dictionary<string, string> responseHeaders => headers;
        public Texture2D texture => Decode(false);
        public Texture2D textureNonReadable => Decode(true);
        Texture2D Decode(bool nonReadable)
        {
            var t = new Texture2D(2, 2);
            return t.LoadImage(bytes, nonReadable) ? t : new Texture2D(8, 8);
        }
        public void Dispose() => transfer.Abort();
    }

    public class WWWForm
    {
        readonly List<(string name, byte[] value, string file, string type)> parts = new List<(string, byte[], string, string)>();
        readonly string boundary = new string(Enumerable.Range(0, 40).Select(_ => "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz"[System.Random.Shared.Next(62)]).ToArray());
        bool multipart;

        public void AddField(string fieldName, string value) => parts.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            multipart = true;
            bool png = contents.Length >= 8 && contents[0] == 0x89 && contents[1] == 'P' && contents[2] == 'N' && contents[3] == 'G';
            parts.Add((fieldName, contents, fileName ?? fieldName + (png ? ".png" : ".dat"), mimeType ?? (png ? "image/png" : "application/octet-stream")));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                if (!multipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", parts.Select(p => Uri.EscapeDataString(p.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(p.value)))));
                var ms = new MemoryStream();
                void Put(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var p in parts)
                {
                    Put("--" + boundary + "\r\nContent-Type: " + (p.type ?? "text/plain; charset=\"utf-8\"") + "\r\nContent-disposition: form-data; name=\"" + p.name + "\"");
                    Put((p.file != null ? "; filename=\"" + p.file + "\"" : "") + "\r\n\r\n");
                    ms.Write(p.value, 0, p.value.Length);
                    Put("\r\n");
                }
                Put("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        Transfer transfer;
        UnityWebRequestAsyncOperation op;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone => op != null && op.isDone;
        public float downloadProgress => transfer?.Progress ?? 0f;

        public void SetRequestHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        public UnityWebRequestAsyncOperation Send() => SendWebRequest();
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (op != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            op = new UnityWebRequestAsyncOperation();
            var handler = downloadHandler;
            transfer = new Transfer(url, method, null, headers, (handler as DownloadHandlerScript)?.chunk ?? 65536,
                (code, hs) =>
                {
                    responseCode = code;
                    if (handler != null && hs.TryGetValue("CONTENT-LENGTH", out var len) && long.TryParse(len, out var n)) handler.Length(n);
                },
                d => { if (handler != null && !handler.Receive(d)) transfer.Abort(); },
                e => { error = e; op.done = true; handler?.Complete(); });
            return op;
        }

        public void Abort() => transfer?.Abort();
        public void Dispose()
        {
            Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    /// <summary>Receives a response body on the main thread, chunk by chunk.</summary>
    public abstract class DownloadHandler : IDisposable
    {
        public byte[] data => GetData();
        protected virtual byte[] GetData() => null;
        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;
        protected virtual void ReceiveContentLength(int contentLength) { }
        protected virtual void CompleteContent() { }
        public void Dispose() { }

        internal bool Receive(byte[] d) => ReceiveData(d, d.Length);
        internal void Length(long n) => ReceiveContentLength((int)Math.Min(n, int.MaxValue));
        internal void Complete() => CompleteContent();
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream body = new MemoryStream();
        protected override byte[] GetData() => body.ToArray();
        protected override bool ReceiveData(byte[] data, int dataLength) { body.Write(data, 0, dataLength); return true; }
    }

    public class DownloadHandlerScript : DownloadHandler
    {
        internal readonly int chunk = 65536;
        public DownloadHandlerScript() { }
        public DownloadHandlerScript(byte[] preallocatedBuffer) { chunk = preallocatedBuffer.Length; }
    }
}
