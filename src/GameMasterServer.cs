/*
 * Fetches a remote XML configuration of ad weights, ad frequency and Facebook follow settings and
 * stores it in PlayerPrefs; until a download is applied, the properties return stored values or
 * defaults. Start downloads with a 30-second timeout, then deserializes the text on a thread-pool
 * thread. Update, on the main thread, notices the volatile flag and runs ParseMasterServer once.
 * Parsing copies the fields through the property setters, resets ad counts when the server
 * timestamp is newer and saves PlayerPrefs. loaded marks that parsing ran, and downloaded marks
 * that it succeeded.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class GameMasterServer : MonoBehaviour
{
    public static GameMasterServer instance;

    /// <summary>
    /// Each property reads and writes its own PlayerPrefs key, so values survive restarts; the
    /// setters do not call PlayerPrefs.Save themselves.
    /// </summary>
    public float AdMob
    {
        get
        {
            return PlayerPrefs.GetFloat("masterserver_admob", 50f);
        }
        set
        {
            PlayerPrefs.SetFloat("masterserver_admob", value);
        }
    }

    public float Amazon
    {
        get
        {
            return PlayerPrefs.GetFloat("masterserver_amazon", 0f);
        }
        set
        {
            PlayerPrefs.SetFloat("masterserver_amazon", value);
        }
    }

    public float Unity
    {
        get
        {
            return PlayerPrefs.GetFloat("masterserver_unity", 50f);
        }
        set
        {
            PlayerPrefs.SetFloat("masterserver_unity", value);
        }
    }

    public float NoAds
    {
        get
        {
            return PlayerPrefs.GetFloat("masterserver_noads", 0f);
        }
        set
        {
            PlayerPrefs.SetFloat("masterserver_noads", value);
        }
    }

    public float ExitAdFrequency
    {
        get
        {
            return PlayerPrefs.GetFloat("masterserver_exitads", 0f);
        }
        set
        {
            PlayerPrefs.SetFloat("masterserver_exitads", value);
        }
    }

    public float BannerAdMob
    {
        get
        {
            return PlayerPrefs.GetFloat("masterserver_banner_admob", 50f);
        }
        set
        {
            PlayerPrefs.SetFloat("masterserver_banner_admob", value);
        }
    }

    public float BannerIAD
    {
        get
        {
            return PlayerPrefs.GetFloat("masterserver_banner_iad", 50f);
        }
        set
        {
            PlayerPrefs.SetFloat("masterserver_banner_iad", value);
        }
    }

    public bool EnableFacebookFollow
    {
        get
        {
            return PlayerPrefs.GetInt("masterserver_fb_follow", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("masterserver_fb_follow", value ? 1 : 0);
        }
    }

    public string FacebookFirstUrl
    {
        get
        {
            return PlayerPrefs.GetString("masterserver_fb_url_1", null);
        }
        set
        {
            PlayerPrefs.SetString("masterserver_fb_url_1", value);
        }
    }

    public string FacebookSecondUrl
    {
        get
        {
            return PlayerPrefs.GetString("masterserver_fb_url_2", null);
        }
        set
        {
            PlayerPrefs.SetString("masterserver_fb_url_2", value);
        }
    }

    /// <summary>
    /// XML shape of the download: the root element must be named MasterServer, and each public
    /// field maps to a child element of the same name.
    /// </summary>
    [XmlTypeAttribute(TypeName = "MasterServer")]
    public class MasterServerRoot
    {
        public float AdMob;
        public float Amazon;
        public float Unity;
        public float NoAds;
        public float ExitAdFrequency;
        public int TimeStamp;
        public float BannerAdMob;
        public float BannerIAD;

        public int LatestVersion;

        public bool FacebookFollow;
        public string FacebookFirstUrl;
        public string FacebookSecondUrl;
    }

    public bool loaded;
    public bool downloaded;
    private static XmlSerializer masterserverSerializer = new XmlSerializer(typeof(MasterServerRoot));
    /// <summary>
    /// Written on a thread-pool thread and read in Update; it is volatile so the main thread sees
    /// the change, and root is assigned before it.
    /// </summary>
    private volatile bool masterServerDeserialized;
    private MasterServerRoot root;
    private static readonly string timestampProperty = "masterServerTimestamp";

    /// <summary>
    /// Only the first instance survives and persists across scenes; later copies destroy their own
    /// object.
    /// </summary>
    private void Awake()
    {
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

    private void OnDestroy()
    {
    }

    // Use this for initialization
    private void Start()
    {
        StartCoroutine(StartMasterServer());
    }

    private IEnumerator StartMasterServer()
    {
        float wwwTimeout = 30;
        // A random query value keeps caches from serving an older copy of the file.
        int random = UnityEngine.Random.Range(1, 10000000);
        WWW masterServerWWW = new WWW("https://masterserver.example/shuffly-masterserver.xml?nocache=" + random);

        Debug.Log("Downloading Master Server");
        float elapsed = 0f;
        // Polls every 0.2 seconds and counts the waits toward the 30-second limit.
        while (!masterServerWWW.isDone && elapsed < wwwTimeout)
        {
            elapsed += 0.2f;
            yield return new WaitForSeconds(0.2f);
        }

        // On timeout the request is dropped and a fresh attempt starts from the top.
        if (!masterServerWWW.isDone)
        {
            masterServerWWW.Dispose();
            StartCoroutine(StartMasterServer());
            yield break;
        }

        var masterServerText = masterServerWWW.text;
        masterServerWWW.Dispose();

        Debug.LogFormat("Master Server Received: {0}", masterServerText);

        // Deserialization runs off the main thread, and Update applies the result later, since
        // Unity's PlayerPrefs must be used from the main thread.
        ThreadPool.QueueUserWorkItem(e =>
        {
            try
            {
                // DTDs are ignored and no resolver is set, so no external entities or documents
                // are fetched while parsing.
                var readerSettings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Ignore,
                    XmlResolver = null
                };
                using (var reader = XmlReader.Create(new StringReader(masterServerText), readerSettings))
                {
                    root = (MasterServerRoot)masterserverSerializer.Deserialize(reader);
                }
                masterServerDeserialized = true;
                Debug.Log("Master Server Deserialized");
            }
            catch (System.Exception e2)
            {
                Debug.LogException(e2);
            }
        });
    }

    private void ParseMasterServer()
    {
        // Set before the try so Update never calls this again, even if copying throws.
        loaded = true;

        try
        {
            AdMob = root.AdMob;
            Amazon = root.Amazon;
            Unity = root.Unity;
            NoAds = root.NoAds;
            ExitAdFrequency = root.ExitAdFrequency;
            BannerAdMob = root.BannerAdMob;
            BannerIAD = root.BannerIAD;

            EnableFacebookFollow = root.FacebookFollow;
            FacebookFirstUrl = root.FacebookFirstUrl;
            FacebookSecondUrl = root.FacebookSecondUrl;

            // Ad counts reset only for a newer timestamp: stored 5 and server 7 triggers a reset
            // and stores 7, while a second download with 7 does not reset.
            if (PlayerPrefs.GetInt(timestampProperty, 0) < root.TimeStamp)
            {
                AdHandler.ResetAdCounts();
            }

            // This Save also flushes the values written by the property setters above.
            PlayerPrefs.SetInt(timestampProperty, root.TimeStamp);
            PlayerPrefs.Save();

            downloaded = true;
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (!loaded)
        {
            if (masterServerDeserialized)
            {
                ParseMasterServer();
            }
        }
    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, truncated toward zero.
    /// </summary>
    public long UnixTimeNow()
    {
        var timeSpan = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0));
        return (long)timeSpan.TotalSeconds;
    }
}
