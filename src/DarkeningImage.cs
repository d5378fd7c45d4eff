/*
 * Image whose clicks pass through while it is nearly transparent (alpha under 0.05).
 */
using UnityEngine;
using UnityEngine.UI;

public class DarkeningImage : Image
{
    public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return color.a >= 0.05f;
    }
}
