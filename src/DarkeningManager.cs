/*
 * Fades a full-screen dimming image in while the menu history holds two or more entries and back
 * out otherwise, turning the image off once it is fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class DarkeningManager : MonoBehaviour
{
    public DarkeningImage darkeningObject;

    public float targetAlpha = 0.5f;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        if (MenuManager.instance.navigationHistory.Count >= 2)
        {
            if (!darkeningObject.gameObject.activeSelf)
            {
                darkeningObject.gameObject.SetActive(true);
            }

            // Rises at five times targetAlpha per second, so with 0.5 it goes from zero to full
            // dimming in 0.2 seconds; fading out at twice targetAlpha takes 0.5 seconds.
            float a = Mathf.MoveTowards(darkeningObject.color.a, targetAlpha, targetAlpha * 5 * Time.deltaTime);

            Color col = darkeningObject.color;
            col.a = a;
            darkeningObject.color = col;
        }
        else
        {
            float a = Mathf.MoveTowards(darkeningObject.color.a, 0f, targetAlpha * 2 * Time.deltaTime);

            Color col = darkeningObject.color;
            col.a = a;
            darkeningObject.color = col;

            if (a <= 0 && darkeningObject.gameObject.activeSelf)
            {
                darkeningObject.gameObject.SetActive(false);
            }
        }
    }
}
