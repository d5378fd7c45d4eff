using UnityEngine;

public class BuyPremiumButton : MonoBehaviour {

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Starts the premium purchase through the store singleton.
    /// </summary>
    public void Clicked()
    {
        StoreLogic.instance.BuyPremium();
    }
}
