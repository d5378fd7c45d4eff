/*
 * Shows the back button's children only when there is a previous menu to return to.
 */
using UnityEngine;

public class BackButton : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
        // Runs on each enable, so visibility follows the navigation history at the moment the menu
        // opens.
        foreach(Transform t in this.transform)
        {
            if (MenuManager.instance.navigationHistory.Count <= 1)
            {
                t.gameObject.SetActive(false);
            }
            else
            {
                t.gameObject.SetActive(true);
            }
        }
    }

    public void Clicked()
    {
        MenuManager.instance.GoBack();
    }
}
