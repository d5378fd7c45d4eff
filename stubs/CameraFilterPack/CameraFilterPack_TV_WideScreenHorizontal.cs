// Stand-in for the camera filter pack's wide-screen bars: it holds their size and draws nothing.
using UnityEngine;

public class CameraFilterPack_TV_WideScreenHorizontal : MonoBehaviour
{
    public float Size = 1f;
}
