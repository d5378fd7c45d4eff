// Stand-in for the share utility: prints what would be shared.
using UnityEngine;

public static class UM_ShareUtility
{
    public static void ShareMedia(string caption, string message, Texture2D texture)
    {
        Debug.LogFormat("[share] {0} | {1} | image {2}x{3}", caption, message, texture.width, texture.height);
    }
}
