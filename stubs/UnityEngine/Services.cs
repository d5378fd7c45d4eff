// Stand-in for Unity: Application, PlayerPrefs, WWW and Analytics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// The host program's version, as the player settings give it.
        /// </summary>
        public static string version
        {
            get { return Assembly.GetEntryAssembly().GetName().Version.ToString(); }
        }

        public static void OpenURL(string url)
        {
            // This only logs the URL; Unity hands it to the system to open.
            Debug.Log("[open url] " + url);
        }

        /// <summary>
        /// At the end of the frame every object not kept by DontDestroyOnLoad is destroyed and
        /// the host's scene is built again.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(int index)
        {
            AsyncOperation operation = new AsyncOperation();
            // The index is ignored: the scene built again is the one the host last gave LoadScene,
            // unlike Unity, which loads the scene with that build index.
            Engine.Load(operation);
            return operation;
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs.json in the working directory, written by Save.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static Dictionary<string, string> values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FileName)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        private static string Get(string key)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value = Get(key);
            return value == null ? defaultValue : int.Parse(value);
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            string value = Get(key);
            return value == null ? defaultValue : float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key) ?? defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
            File.WriteAllText(FileName, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>
    /// Makes a plain HTTP GET, done when the answer is in. The setting WWW_HOST (such as
    /// http://127.0.0.1:8765) takes the place of the URL's scheme and host.
    /// </summary>
    public class WWW : IDisposable
    {
        public bool isDone { get; private set; }
        public string text { get; private set; }

        public WWW(string url)
        {
            string host = Environment.GetEnvironmentVariable("WWW_HOST");
            if (!string.IsNullOrEmpty(host))
            {
                url = host.TrimEnd('/') + new Uri(url).PathAndQuery;
            }
            text = string.Empty;
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    // The request blocks until the answer arrives or the ten-second timeout
                    // passes, so isDone is already true on return; Unity's WWW returns at once and
                    // finishes in the background.
                    text = client.GetStringAsync(url).Result;
                }
            }
            catch (Exception e)
            {
                Debug.Log("[www] " + url + ": " + e.GetBaseException().Message);
            }
            isDone = true;
        }

        public void Dispose()
        {
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, object> pair in eventData)
            {
                pairs.Add(pair.Key + "=" + pair.Value);
            }
            Debug.Log("[analytics] " + customEventName + " " + string.Join(", ", pairs));
        }
    }
}
