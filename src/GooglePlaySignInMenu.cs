/*
 * Closes all menus on the first frame the cloud provider reports a signed-in player; exited keeps
 * ClearAll from running again while the player stays signed in.
 */
using Trollpants.CloudOnce.CloudPrefs;
using Trollpants.CloudOnce.Internal;
using Trollpants.CloudOnce.Internal.Providers;
using UnityEngine;
using UnityEngine.UI;

public class GooglePlaySignInMenu : MonoBehaviour
{
    private bool exited;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        if (Trollpants.CloudOnce.Cloud.Provider.IsSignedIn && !exited)
        {
            exited = true;
            MenuManager.instance.ClearAll();
        }
    }
}
