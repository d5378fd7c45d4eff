using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Covers the screen with its overlay while a slow action, such as opening the share sheet, gets
/// going.
/// </summary>
public class PreloadingManager : MonoBehaviour
{
    public static PreloadingManager instance;

    public GameObject overlay;

    private void Awake()
    {
        instance = this;
    }

    public void Show(float seconds, Action action)
    {
        overlay.SetActive(true);
        action();
        StartCoroutine(HideAfter(seconds));
    }

    private IEnumerator HideAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        overlay.SetActive(false);
    }
}
