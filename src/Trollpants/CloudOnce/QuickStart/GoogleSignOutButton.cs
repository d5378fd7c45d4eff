/*
 * Counterpart of the sign-in button: it hooks its Button so a click signs the player out of Google
 * Play Games, and it does nothing when no one is signed in.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Trollpants.CloudOnce.QuickStart
{
    using Cloud = Trollpants.CloudOnce.Cloud;
    using Trollpants.CloudOnce.Internal.Providers;

    public class GoogleSignOutButton : MonoBehaviour
    {
        // Use this for initialization
        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnButtonClicked);
        }

        private void OnEnable()
        {
        }

        private void OnDestroy()
        {
        }

        public void OnButtonClicked()
        {
            if (Cloud.Provider.IsSignedIn)
            {
                SignOut();
            }
            else
            {
            }
        }

        private static void SignIn()
        {
            GooglePlayGamesCloudProvider.IsGuestUserDefault = false;
            Cloud.Provider.Initialize(true);
        }

        private void SignOut()
        {
            // Once IsSignedIn turns false, GoogleSignInOut swaps this button for the sign-in one
            // within half a second.
            GooglePlayGamesCloudProvider.Instance.SignOut();
        }
    }
}
