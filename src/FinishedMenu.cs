/*
 * Shows the end-of-level result. After a 1-second pause it counts the move total and play time up
 * from zero over finishedTime seconds, and it fades its dimming image up to targetAlpha while that
 * image is active.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FinishedMenu : MonoBehaviour
{
    public DarkeningImage darkeningObject;

    public Text scoreText;
    public Text timeText;

    public int moves;
    public float time;
    public float finishedTime = 3f;
    public float targetAlpha = 0.5f;

    // Use this for initialization
    private void Start()
    {
        StartCoroutine(AnimateRoutine());
    }

    private void OnEnable()
    {
        this.darkeningObject.gameObject.SetActive(true);
    }

    private IEnumerator AnimateRoutine()
    {
        yield return new WaitForSeconds(1f);

        float elapsed = 0f;
        // SmoothStep eases the count: halfway through a 3-second run n is 0.5, so 200 moves shows
        // 100. The frame that passes finishedTime gives n = 1 and the full values.
        while (elapsed < finishedTime)
        {
            elapsed += Time.deltaTime;

            float n = Mathf.SmoothStep(0f, 1f, elapsed / finishedTime);

            int movesN = (int)(n * moves);
            TimeSpan timeN = TimeSpan.FromSeconds(n * time);

            int hours = (int)Mathf.Floor((float)timeN.TotalHours);
            int minutes = timeN.Minutes;

            scoreText.text = movesN.ToString();
            timeText.text = string.Format("{0}h {1}m", hours, minutes);
            yield return null;
        }
    }

    /// <summary>
    /// Hours come from TotalHours, so they can exceed 23; minutes are the 0-59 part and seconds are
    /// dropped, so 5400 seconds gives 1h 30m.
    /// </summary>
    public static string GetTimeText(float time)
    {
        TimeSpan timeN = TimeSpan.FromSeconds(time);

        int hours = (int)Mathf.Floor((float)timeN.TotalHours);
        int minutes = timeN.Minutes;

        return string.Format("{0}h {1}m", hours, minutes);
    }

    // Update is called once per frame
    private void Update()
    {
        UpdateAlpha();
    }

    private void UpdateAlpha()
    {
        if (darkeningObject.gameObject.activeSelf)
        {
            float a = Mathf.MoveTowards(darkeningObject.color.a, targetAlpha, targetAlpha * 5 * Time.deltaTime);

            Color col = darkeningObject.color;
            col.a = a;
            darkeningObject.color = col;
        }
    }
}
