using UnityEngine;

/// <summary>
/// Singleton over the app store for the premium purchase, which removes the ads.
/// </summary>
public class StoreLogic : MonoBehaviour
{
    public static StoreLogic instance;

    public string premiumProductId = "premium";

    /// <summary>
    /// The first instance survives scene loads; any later copy destroys itself.
    /// </summary>
    private void Awake()
    {
        if (instance != null)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
    }

    /// <summary>
    /// True only when the store says the premium product is owned.
    /// </summary>
    public bool IsRemoveAdsBought()
    {
        return AppStore.IsOwned(premiumProductId);
    }

    /// <summary>
    /// Asks the store to buy premium; only a successful purchase hides the banner.
    /// </summary>
    public void BuyPremium()
    {
        AppStore.Purchase(premiumProductId, success =>
        {
            if (success)
            {
                AdHandler.instance.HideBanner();
            }
        });
    }
}
