/*
 * Maps the Escape key, which is the Android back key, to a submit on the assigned button, and
 * pauses game time while the app is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BackMenu : MonoBehaviour
{


    public GameObject press;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The activeInHierarchy check keeps Escape from triggering a button that belongs to a
        // hidden menu.
        if (Input.GetKeyDown(KeyCode.Escape) && press.activeInHierarchy)
        {
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(press, pointer, ExecuteEvents.submitHandler);
        }
    }

    void OnApplicationPause(bool paused)
    {
        Debug.Log("Paused: " + paused);
        if (paused)
        {
            // A timeScale of 0 stops everything driven by scaled deltaTime while the app is in the
            // background.
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

}
