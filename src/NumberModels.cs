using UnityEngine;

/// <summary>
/// The ten digit models, 0 to 9, that blocks clone to show their number.
/// </summary>
public class NumberModels : MonoBehaviour
{
    public static NumberModels instance;

    public MeshFilter[] numbers;

    private void Awake()
    {
        instance = this;
    }
}
