// Stand-in for CloudOnce with its Google Play provider: signing in always succeeds, and the
// cloud is the file Cloud.json in the working directory, reached only while signed in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Trollpants.CloudOnce.Internal;
using Trollpants.CloudOnce.Internal.Providers;
using UnityEngine;

namespace Trollpants.CloudOnce
{
    public static class Cloud
    {
        public static GooglePlayGamesCloudProvider Provider
        {
            get { return GooglePlayGamesCloudProvider.Instance; }
        }
    }
}

namespace Trollpants.CloudOnce.Internal
{
    public class CloudStorage
    {
        private const string FileName = "Cloud.json";
        private static readonly Dictionary<string, KeyValuePair<Func<string>, Action<string>>> values = new Dictionary<string, KeyValuePair<Func<string>, Action<string>>>();
        internal static Dictionary<string, string> loaded = new Dictionary<string, string>();

        /// <summary>
        /// A cloud value made later under the same key takes the place of the earlier one; one
        /// made after a load starts with the loaded value.
        /// </summary>
        internal static void Register(string key, Func<string> get, Action<string> set)
        {
            values[key] = new KeyValuePair<Func<string>, Action<string>>(get, set);
            string loadedValue;
            if (loaded.TryGetValue(key, out loadedValue))
            {
                set(loadedValue);
            }
        }

        internal static Dictionary<string, string> Read()
        {
            return File.Exists(FileName)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName))
                : new Dictionary<string, string>();
        }

        internal static void Write(Dictionary<string, string> cloud)
        {
            File.WriteAllText(FileName, JsonSerializer.Serialize(cloud));
        }

        /// <summary>
        /// Reads every cloud value back; the result is raised on the next frame, as the real
        /// download is not instant.
        /// </summary>
        public void Load()
        {
            GooglePlayGamesCloudProvider provider = GooglePlayGamesCloudProvider.Instance;
            if (!provider.IsSignedIn)
            {
                Engine.Later(() => provider.LoadComplete(false, null));
                return;
            }
            List<string> changed = new List<string>();
            loaded = Read();
            foreach (KeyValuePair<string, string> pair in loaded)
            {
                KeyValuePair<Func<string>, Action<string>> value;
                if (values.TryGetValue(pair.Key, out value) && value.Key() != pair.Value)
                {
                    value.Value(pair.Value);
                    changed.Add(pair.Key);
                }
            }
            Debug.Log("[cloud] loading");
            Engine.Later(() => provider.LoadComplete(true, changed.ToArray()));
        }

        public void Save()
        {
            if (!GooglePlayGamesCloudProvider.Instance.IsSignedIn)
            {
                return;
            }
            Dictionary<string, string> cloud = Read();
            foreach (KeyValuePair<string, KeyValuePair<Func<string>, Action<string>>> value in values)
            {
                cloud[value.Key] = value.Value.Key();
            }
            Write(cloud);
            Debug.Log("[cloud] saved");
        }
    }
}

namespace Trollpants.CloudOnce.Internal.Providers
{
    public class GooglePlayGamesCloudProvider
    {
        public static GooglePlayGamesCloudProvider Instance { get; private set; } = new GooglePlayGamesCloudProvider();
        public static bool IsGuestUserDefault = true;

        public readonly CloudStorage Storage = new CloudStorage();
        public bool IsSignedIn { get; private set; }

        public event Action OnInitializeComplete;
        public event Action OnSignedIn;
        public event Action OnSignInFailed;
        public event Action<bool> OnCloudLoadComplete;
        public event Action<string[]> OnNewCloudValues;

        /// <summary>
        /// The autoSignIn argument is ignored, so this stub signs in even when it is false, unlike
        /// CloudOnce, which signs in on its own only when autoSignIn is true.
        /// </summary>
        public void Initialize(bool autoSignIn)
        {
            IsSignedIn = true;
            Debug.Log("[cloud] signed in");
            if (OnSignedIn != null)
            {
                OnSignedIn();
            }
            if (OnInitializeComplete != null)
            {
                OnInitializeComplete();
            }
        }

        public void SignOut()
        {
            IsSignedIn = false;
            Debug.Log("[cloud] signed out");
        }

        internal void LoadComplete(bool success, string[] changed)
        {
            if (success && changed.Length > 0 && OnNewCloudValues != null)
            {
                OnNewCloudValues(changed);
            }
            if (OnCloudLoadComplete != null)
            {
                OnCloudLoadComplete(success);
            }
        }

        /// <summary>
        /// Tests start each scene signed out, with no handlers left from the one before.
        /// </summary>
        internal static void ResetForTest()
        {
            Instance = new GooglePlayGamesCloudProvider();
            CloudStorage.loaded = new Dictionary<string, string>();
        }
    }
}
