/*
 * Leaves a level on click: plays each child animator's Out trigger, fades the screen, saves the
 * level, logs an analytics event with the level size and loads scene 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class ExitGameButton : MonoBehaviour
{
    private bool exiting;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void Clicked()
    {
        // Ignores repeated clicks so the exit sequence and the save run only once.
        if (!exiting)
        {
            exiting = true;

            Animator[] animators = GetComponentsInChildren<Animator>();
            foreach (Animator a in animators)
            {
                a.SetTrigger("Out");
            }

            StartCoroutine(ExitLevel());
        }
    }

    private IEnumerator ExitLevel()
    {
        yield return new WaitForSeconds(0.1f);

        FadeIn.instance.FadeOut();
        // Waits for the fade to run before saving and loading the menu scene.
        yield return new WaitForSeconds(0.4f);

        LevelManager.instance.SaveLevel();

        Analytics.CustomEvent("exitLevel", new Dictionary<string, object>()
        {
            { "size", LevelManager.instance.levelSize.ToString()}
        });

        yield return Application.LoadLevelAsync(0);
    }
}
