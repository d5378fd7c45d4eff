/*
 * Keeps one persistent bridge between the game and CloudOnce cloud storage, syncing the per-size
 * top scores, the completed flags and a serialized saved level between PlayerPrefs and cloud
 * variables. Start registers the callbacks and creates the cloud variables, then initializes the
 * provider only if an earlier sign-in succeeded. When initialization completes, a storage load is
 * requested. A successful load, or new cloud values, runs UpdateCloudData, which merges scores,
 * submits them to leaderboards and saves both stores. SaveToCloud is the public path for writing
 * the current level.
 */
using Trollpants.CloudOnce;
using Trollpants.CloudOnce.CloudPrefs;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class CloudOnceHandler : MonoBehaviour
{
    /// <summary>
    /// Default for the cloud score variables, treated throughout as no score yet; only scores below
    /// it are submitted to leaderboards.
    /// </summary>
    private const int dummyScore = 999999;
    /// <summary>
    /// PlayerPrefs key that holds 1 after a successful sign-in and 0 after a failed one; Start
    /// reads it to decide on auto sign-in.
    /// </summary>
    private static readonly string propertyAutoSignIn = "autoSignIn";
    public static CloudOnceHandler instance;
    public LevelSave cloudLevelSave;
    private CloudString saveString;
    private CloudInt topSmall;
    private CloudInt topMedium;
    private CloudInt topBig;

    private bool initialized;

    private void Awake()
    {
        // A second copy destroys its own object, so instance keeps pointing at the first one,
        // which survives scene loads.
        if (instance != null)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
    }

    // Use this for initialization
    private void Start()
    {
        // Handlers are attached before Initialize below so that no completion or sign-in event is
        // missed.
        Cloud.Provider.OnInitializeComplete += CloudOnceInitializeComplete;
        Cloud.Provider.OnSignedIn += Provider_OnSignedIn;
        Cloud.Provider.OnSignInFailed += Provider_OnSignInFailed;
        Cloud.Provider.OnCloudLoadComplete += Provider_OnCloudLoadComplete;
        Cloud.Provider.OnNewCloudValues += Provider_OnNewCloudValues;

        saveString = new CloudString("last_game", string.Empty, PersistenceType.OnCloudOnly);
        topSmall = new CloudInt("top_small", dummyScore, PersistenceType.OutsideTheSandboxOnly);
        topMedium = new CloudInt("top_medium", dummyScore, PersistenceType.OutsideTheSandboxOnly);
        topBig = new CloudInt("top_big", dummyScore, PersistenceType.OutsideTheSandboxOnly);

        // Without a stored successful sign-in, the provider stays uninitialized until a sign-in
        // button calls Initialize.
        if (PlayerPrefs.GetInt(propertyAutoSignIn, 0) == 1)
        {
            Cloud.Provider.Initialize(true);
        }
    }

    private void Provider_OnNewCloudValues(string[] obj)
    {
        UpdateCloudData();
    }

    private void Provider_OnCloudLoadComplete(bool success)
    {
        if (success)
        {
            UpdateCloudData();
            LoadCloudLevelSave();
        }
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void LoadCloudLevelSave()
    {
        try
        {
            // An empty string means there is no cloud save and leaves cloudLevelSave as it was; a
            // parse error is swallowed with the same result.
            if (!string.IsNullOrEmpty(saveString.Value))
            {
                cloudLevelSave = LevelSave.LoadFromString(saveString.Value);
            }
        }
        catch
        {
        }
    }

    public void SaveToCloud(LevelSave save)
    {
        try
        {
            // No save (null) clears the cloud's saved game.
            cloudLevelSave = save;
            saveString.Value = save != null ? save.SaveToString() : string.Empty;
            // Flushes the updated variable through the provider's storage; any exception here or
            // in serialization is swallowed, so a failure never reaches the caller.
            Cloud.Provider.Storage.Save();
        }
        catch
        {
        }
    }

    private void Provider_OnSignInFailed()
    {
        Debug.Log("Provider_OnSignInFailed");
        PlayerPrefs.SetInt(propertyAutoSignIn, 0);
        PlayerPrefs.Save();
    }

    private void Provider_OnSignedIn()
    {
        Debug.Log("Provider_OnSignedIn");
        PlayerPrefs.SetInt(propertyAutoSignIn, 1);
        PlayerPrefs.Save();
    }

    private void CloudOnceInitializeComplete()
    {
        // Scores are merged only once initialized is true, which is set right after the load
        // request.
        Cloud.Provider.Storage.Load();
        initialized = true;
    }

    public void UpdateCloudData()
    {
        Debug.Log("UpdateCloudData");
        // Merges run first so the leaderboard submissions below use the merged values.
        UpdateTopscoreOne(LevelSize.Small);
        UpdateTopscoreOne(LevelSize.Medium);
        UpdateTopscoreOne(LevelSize.Big);

        int small = PlayerPrefs.GetInt(LevelManager.GetTopScoreName(LevelSize.Small), -1);
        int medium = PlayerPrefs.GetInt(LevelManager.GetTopScoreName(LevelSize.Medium), -1);
        int big = PlayerPrefs.GetInt(LevelManager.GetTopScoreName(LevelSize.Big), -1);

        // Both -1 (no local score) and the default are skipped.
        if (small > -1 && small < dummyScore)
        {
            Debug.LogFormat("SubmitScore_Small: {0}", small);
            Leaderboards.Small.SubmitScore(small);
        }
        if (medium > -1 && medium < dummyScore)
        {
            Debug.LogFormat("SubmitScore_Medium: {0}", medium);
            Leaderboards.Medium.SubmitScore(medium);
        }
        if (big > -1 && big < dummyScore)
        {
            Debug.LogFormat("SubmitScore_Big: {0}", big);
            Leaderboards.Big.SubmitScore(big);
        }

        // Each cloud flag keeps the higher of its own and the local value, so a completion recorded
        // locally is pushed to the cloud and one from the cloud is kept for the copy below.
        CloudVariables.SmallCompleted = Mathf.Max(CloudVariables.SmallCompleted, PlayerPrefs.GetInt("small_completed", 0));
        CloudVariables.MediumCompleted = Mathf.Max(CloudVariables.MediumCompleted, PlayerPrefs.GetInt("medium_completed", 0));
        CloudVariables.BigCompleted = Mathf.Max(CloudVariables.BigCompleted, PlayerPrefs.GetInt("big_completed", 0));

        if (CloudVariables.SmallCompleted == 1)
        {
            PlayerPrefs.SetInt("small_completed", 1);
        }
        if (CloudVariables.MediumCompleted == 1)
        {
            PlayerPrefs.SetInt("medium_completed", 1);
        }
        if (CloudVariables.BigCompleted == 1)
        {
            PlayerPrefs.SetInt("big_completed", 1);
        }

        // Both stores are saved so the merged scores and flags persist on each side.
        Cloud.Provider.Storage.Save();
        PlayerPrefs.Save();
    }

    private void UpdateTopscoreOne(LevelSize size)
    {
        // Before initialization this does nothing and leaves PlayerPrefs untouched.
        if (initialized)
        {
            int localScore = PlayerPrefs.GetInt(LevelManager.GetTopScoreName(size), -1);

            var cloudValue = GetTopForSize(size);

            // Keeps the lower of two real scores on both sides: local 120 with cloud 95 writes 95
            // to PlayerPrefs, and local 80 with cloud 95 writes 80 to the cloud.
            if (localScore > -1)
            {
                if (cloudValue.Value > -1 && cloudValue.Value != dummyScore) //is not a dummy or default one;
                {
                    if (cloudValue.Value < localScore)
                    {
                        localScore = cloudValue.Value;
                    }
                    else
                    {
                        cloudValue.Value = localScore;
                    }
                }
                else
                {
                    cloudValue.Value = localScore;
                }
            }
            else
            {
                // With no local score, a real cloud score is copied down; if both are missing, -1
                // is written back.
                if (cloudValue.Value != dummyScore)
                {
                    localScore = cloudValue.Value;
                }
            }

            PlayerPrefs.SetInt(LevelManager.GetTopScoreName(size), localScore);
        }
    }

    /// <summary>
    /// Maps each size to its cloud variable; any other value yields null.
    /// </summary>
    private CloudInt GetTopForSize(LevelSize size)
    {
        switch (size)
        {
            case LevelSize.Small:
                return topSmall;

            case LevelSize.Medium:
                return topMedium;

            case LevelSize.Big:
                return topBig;
        }
        return null;
    }
}
