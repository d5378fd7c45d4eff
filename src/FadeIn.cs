/*
 * Animates the wide-screen camera filter's Size from 0 up to its configured value when the scene
 * starts, and back to 0 on FadeOut, at 3 units per second; instance is overwritten by whichever
 * copy awoke last.
 */
using System.Collections;
using UnityEngine;

public class FadeIn : MonoBehaviour
{
    public static FadeIn instance;

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        StartCoroutine(FadeInRoutine());
    }

    private IEnumerator FadeInRoutine()
    {
        var fader = GetComponent<CameraFilterPack_TV_WideScreenHorizontal>();
        // The value set on the component is the target, so it is read before being zeroed.
        float startingVal = fader.Size;
        fader.Size = 0f;

        while (fader.Size < startingVal)
        {
            fader.Size += Time.deltaTime * 3;
            // Clamps the last step so Size ends exactly at the target.
            if (fader.Size > startingVal)
            {
                fader.Size = startingVal;
            }
            yield return null;
        }
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void FadeOut()
    {
        StartCoroutine(FadeOutRoutine());
    }

    private IEnumerator FadeOutRoutine()
    {
        var fader = GetComponent<CameraFilterPack_TV_WideScreenHorizontal>();

        while (fader.Size > 0f)
        {
            fader.Size -= Time.deltaTime * 3;
            if (fader.Size < 0f)
            {
                fader.Size = 0f;
            }
            yield return null;
        }
    }
}
