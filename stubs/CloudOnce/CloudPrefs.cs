// Stand-in for CloudOnce: cloud values, and the Leaderboards and CloudVariables classes that
// CloudOnce generates from this game's settings.
using Trollpants.CloudOnce.CloudPrefs;
using Trollpants.CloudOnce.Internal;
using Trollpants.CloudOnce.Internal.Providers;
using UnityEngine;

namespace Trollpants.CloudOnce.CloudPrefs
{
    public enum PersistenceType
    {
        OnCloudOnly,
        OutsideTheSandboxOnly
    }

    public class CloudString
    {
        public string Value;

        public CloudString(string key, string defaultValue, PersistenceType persistenceType)
        {
            Value = defaultValue;
            // This stub does not use the persistence type; the value is only read and written
            // through CloudStorage under its key. In CloudOnce, the persistence type chooses which
            // value is kept when local and cloud values conflict.
            CloudStorage.Register(key, () => Value, v => Value = v);
        }
    }

    public class CloudInt
    {
        public int Value;

        public CloudInt(string key, int defaultValue, PersistenceType persistenceType)
        {
            Value = defaultValue;
            CloudStorage.Register(key, () => Value.ToString(), v => Value = int.Parse(v));
        }
    }
}

namespace Trollpants.CloudOnce
{
    public class UnifiedLeaderboard
    {
        private readonly string id;

        public UnifiedLeaderboard(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// The leaderboard keeps the lowest score sent while signed in.
        /// </summary>
        public void SubmitScore(long score)
        {
            Debug.LogFormat("[leaderboard] {0}: {1}", id, score);
            if (GooglePlayGamesCloudProvider.Instance.IsSignedIn)
            {
                var cloud = CloudStorage.Read();
                string key = "leaderboard_" + id;
                string best;
                if (!cloud.TryGetValue(key, out best) || score < long.Parse(best))
                {
                    cloud[key] = score.ToString();
                    CloudStorage.Write(cloud);
                }
            }
        }
    }

    public static class Leaderboards
    {
        public static readonly UnifiedLeaderboard Small = new UnifiedLeaderboard("Small");
        public static readonly UnifiedLeaderboard Medium = new UnifiedLeaderboard("Medium");
        public static readonly UnifiedLeaderboard Big = new UnifiedLeaderboard("Big");
    }

    public static class CloudVariables
    {
        private static readonly CloudInt smallCompleted = new CloudInt("SmallCompleted", 0, PersistenceType.OutsideTheSandboxOnly);
        private static readonly CloudInt mediumCompleted = new CloudInt("MediumCompleted", 0, PersistenceType.OutsideTheSandboxOnly);
        private static readonly CloudInt bigCompleted = new CloudInt("BigCompleted", 0, PersistenceType.OutsideTheSandboxOnly);

        public static int SmallCompleted
        {
            get { return smallCompleted.Value; }
            set { smallCompleted.Value = value; }
        }

        public static int MediumCompleted
        {
            get { return mediumCompleted.Value; }
            set { mediumCompleted.Value = value; }
        }

        public static int BigCompleted
        {
            get { return bigCompleted.Value; }
            set { bigCompleted.Value = value; }
        }
    }
}
