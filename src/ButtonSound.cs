/*
 * Plays one shared click sound through the main camera's AudioSource whenever a button with this
 * component is pressed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour, IPointerDownHandler
{
    /// <summary>
    /// Static, so every ButtonSound plays the same clip; whichever instance has setSound and a clip
    /// assigns it when it starts.
    /// </summary>
    static AudioClip sound;

    public bool setSound;
    public AudioClip globalSound;

    // Use this for initialization
    void Start()
    {
        if (setSound && globalSound != null)
        {
            sound = globalSound;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The sound plays on pointer down, before the click completes, and it needs an AudioSource
        // on the main camera.
        Camera.main.GetComponent<AudioSource>().PlayOneShot(sound);
    }
}
