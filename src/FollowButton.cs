using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FollowButton : MonoBehaviour
{
    public GameObject iconFb;
    public GameObject iconTwitter;
    public GameObject iconShare;

    public Texture2D shareImage;

    private enum Mode
    {
        Share,
        Twitter,
        Facebook,
    }

    private Mode mode;

    private float clickElapsed;

    private bool leftApp;

    // Use this for initialization
    private void Start()
    {
        if (GameMasterServer.instance.EnableFacebookFollow && GameMasterServer.instance.FacebookFirstUrl != null && GameMasterServer.instance.FacebookSecondUrl != null)
        {
            float r = UnityEngine.Random.Range(0, 10f);
            if (r < 1)
            {
                mode = Mode.Twitter;
            }
            else if (r < 6)
            {
                mode = Mode.Facebook;
            }
            else
            {
                mode = Mode.Share;
            }
        }
        else
        {
            float r = UnityEngine.Random.Range(0, 10f);
            if (r < 2)
            {
                mode = Mode.Twitter;
            }
            else
            {
                mode = Mode.Share;
            }
        }

        iconFb.SetActive(false);
        iconTwitter.SetActive(false);
        iconShare.SetActive(false);

        switch (mode)
        {
            case Mode.Facebook:
                iconFb.SetActive(true);
                break;

            case Mode.Share:
                iconShare.SetActive(true);
                break;

            case Mode.Twitter:
                iconTwitter.SetActive(true);
                break;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        clickElapsed += Time.deltaTime;
    }

    public void Clicked()
    {
        clickElapsed = 0f;
        switch (mode)
        {
            case Mode.Facebook:

                OpenFacebook();

                break;

            case Mode.Twitter:
                Application.OpenURL("https://twitter.com/example_studio");
                break;

            case Mode.Share:
                string shareText = "I play #ShufflyPuzzles, check it out! http://share.example/shuffly";

                PreloadingManager.instance.Show(3f, () =>
                {
                #if !UNITY_WEBGL
                    UM_ShareUtility.ShareMedia(shareText, shareText, shareImage);
                #endif
                });
                break;
        }
    }

    public void OpenFacebook()
    {
        StartCoroutine(OpenFacebookPage());
    }

    private IEnumerator OpenFacebookPage()
    {
        Application.OpenURL(GameMasterServer.instance.FacebookFirstUrl);
        yield return new WaitForSeconds(1f);

        if (this.leftApp)
        {
            this.leftApp = false;
        }
        else
        {
            Application.OpenURL(GameMasterServer.instance.FacebookSecondUrl);
        }
    }

    private void OnApplicationPause()
    {
        leftApp = true;
    }
}
