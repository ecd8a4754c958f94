// Stand-in for Unity's WWW: a real HTTP request through HttpClient (file:// URLs read the file).
// The frame loop runs on simulated time, so isDone waits for the answer (10 s at most): a
// session then repeats the same way however fast the server answers. The setting "Hosts" maps a
// host name to another address.
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : System.IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = System.TimeSpan.FromSeconds(10) };
        readonly Task<byte[]> m_Task;
        string m_sError;

        public string url { get; private set; }

        public WWW(string url) : this(url, (HttpContent)null) { }
        public WWW(string url, WWWForm form) : this(url, form.Content()) { }
        public WWW(string url, byte[] postData) : this(url, new ByteArrayContent(postData)) { }

        WWW(string url, HttpContent content)
        {
            this.url = url;
            m_Task = Fetch(MapHost(url), content);
        }

        /// <summary> The setting "Hosts" (name=address;...) points a host that the code names at another address, as a hosts file does. </summary>
        static string MapHost(string address)
        {
            foreach (string entry in Engine.Setting("Hosts", "").Split(';'))
            {
                int eq = entry.IndexOf('=');
                if (eq <= 0) continue;
                string prefix = "http://" + entry.Substring(0, eq).Trim();
                if (address.StartsWith(prefix)) return entry.Substring(eq + 1).Trim().TrimEnd('/') + address.Substring(prefix.Length);
            }
            return address;
        }

        async Task<byte[]> Fetch(string address, HttpContent content)
        {
            try
            {
                if (address.StartsWith("file://")) return await System.IO.File.ReadAllBytesAsync(address.Substring(7));
                HttpResponseMessage r = content == null ? await s_Client.GetAsync(address) : await s_Client.PostAsync(address, content);
                byte[] body = await r.Content.ReadAsByteArrayAsync();
                if (!r.IsSuccessStatusCode) m_sError = (int)r.StatusCode + " " + r.ReasonPhrase;
                return body;
            }
            catch (System.Exception e)
            {
                m_sError = e is System.IO.IOException || e is HttpRequestException || e is TaskCanceledException || e is System.UriFormatException || e is System.InvalidOperationException ? e.Message : throw e;
                return new byte[0];
            }
        }

        public bool isDone { get { m_Task.Wait(System.TimeSpan.FromSeconds(10)); return m_Task.IsCompleted; } }
        public string error { get { return isDone ? m_sError : null; } }
        public byte[] bytes { get { return isDone ? m_Task.Result : new byte[0]; } }
        public int size { get { return bytes.Length; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public float progress { get { return isDone ? 1 : 0; } }
        public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public AudioClip GetAudioClip(bool threeD) { return new AudioClip { name = System.IO.Path.GetFileName(url) }; }
        public static string EscapeURL(string s) { return System.Uri.EscapeDataString(s); }
        public void Dispose() { }
    }
}
