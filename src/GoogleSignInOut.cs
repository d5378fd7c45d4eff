/*
 * Shows either the sign-in or the sign-out button to match the cloud provider's signed-in state.
 */
using UnityEngine;
using Cloud = Trollpants.CloudOnce.Cloud;
using Trollpants.CloudOnce.Internal.Providers;

public class GoogleSignInOut : MonoBehaviour
{
    public GameObject buttonSignIn;
    public GameObject buttonSignOut;

    private float elapsed = 0;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Rechecks every 0.5 seconds instead of every frame; starting at 0 makes the first frame
        // update at once.
        elapsed -= Time.deltaTime;

        if (elapsed <= 0)
        {
            elapsed = 0.5f;
            if (Cloud.Provider.IsSignedIn)
            {
                buttonSignOut.SetActive(true);
                buttonSignIn.SetActive(false);
            }
            else {
                buttonSignOut.SetActive(false);
                buttonSignIn.SetActive(true);
            }
        }
    }
}
