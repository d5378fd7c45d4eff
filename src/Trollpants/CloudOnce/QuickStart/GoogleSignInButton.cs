/*
 * Hooks its Button to start a Google Play sign-in when no player is signed in; clicks while signed
 * in do nothing.
 */
using UnityEngine.Events;
using UnityEngine.UI;

namespace Trollpants.CloudOnce.QuickStart
{
	using UnityEngine;
	using Cloud = Trollpants.CloudOnce.Cloud;
	using Trollpants.CloudOnce.Internal.Providers;

	public class GoogleSignInButton : MonoBehaviour
	{
		// Use this for initialization
		void Start()
		{
			GetComponent<Button>().onClick.AddListener(OnButtonClicked);
		}

		private void OnEnable ()
		{

		}

		private void OnDestroy ()
		{
		}

		public void OnButtonClicked ()
		{
			if ( Cloud.Provider.IsSignedIn )
			{

			}
			else
			{
				SignIn();
			}
		}

		private static void SignIn()
		{
			// This is the same Initialize(true) call CloudOnceHandler makes for auto sign-in; the
			// auto sign-in flag is stored when CloudOnceHandler receives OnSignedIn.
			GooglePlayGamesCloudProvider.IsGuestUserDefault = false;
			Cloud.Provider.Initialize(true);
		}

		private void SignOut ()
		{
			GooglePlayGamesCloudProvider.Instance.SignOut();
		}
	}
}
