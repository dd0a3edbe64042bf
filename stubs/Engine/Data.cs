// Stand-in for the Unity engine (UnityEngine, UnityEngine.Networking): JsonUtility over serialized
// fields, PlayerPrefs in a file in the persistent data folder, and web requests that really post.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// Public properties are written and private [SerializeField] fields are not, the reverse
        /// of Unity's JsonUtility.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) throw new ArgumentException("JSON parse error: The document is empty.");
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Reload() => values = null;
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        /// <summary>
        /// Each set writes the file at once, while Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    /// <summary>Game time waits for the answer: a coroutine that yields this resumes the next frame with it.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;
        /// <summary>
        /// Reading isDone blocks until the request has ended, unlike Unity, where it returns false
        /// at once while the request is still running.
        /// </summary>
        public override bool isDone { get { task.Wait(); return true; } }
    }

    /// <summary>A form POST sent for real with HttpClient; its answer or error is there by the next frame.</summary>
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Requests fail after 10 seconds, while Unity's default timeout of 0 waits with no limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        readonly string url;
        readonly WWWForm form;
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        UnityWebRequest(string url, WWWForm form) { this.url = url; this.form = form; }

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, formData);

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Send() };

        async Task Send()
        {
            try
            {
                using HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
                downloadHandler.text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (response.IsSuccessStatusCode) result = Result.Success;
                else { result = Result.ProtocolError; error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase; }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
        }

        public void Dispose() { }
    }
}
