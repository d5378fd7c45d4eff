using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stack of open menus. Its first entry is the root in-game screen, so one entry means no
/// menu is open and two or more mean a menu is open over the game.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public static MenuManager instance;

    public GameObject rootMenu;

    public Stack<GameObject> navigationHistory = new Stack<GameObject>();

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        OpenMenu(rootMenu);
    }

    /// <summary>
    /// Pushes the menu before showing it, so its OnEnable already sees the new count.
    /// </summary>
    public void OpenMenu(GameObject menu)
    {
        navigationHistory.Push(menu);
        menu.SetActive(true);
    }

    /// <summary>
    /// Closes the top menu; the root is never closed.
    /// </summary>
    public void GoBack()
    {
        if (navigationHistory.Count > 1)
        {
            navigationHistory.Pop().SetActive(false);
        }
    }

    public void ClearAll()
    {
        while (navigationHistory.Count > 1)
        {
            GoBack();
        }
    }
}
