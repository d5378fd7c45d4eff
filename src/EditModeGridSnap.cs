/*
 * Snaps x and y to multiples of snapValue every frame, in the editor too; z is kept.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class EditModeGridSnap : MonoBehaviour
{
    public float snapValue = 1f;

    // Update is called once per frame
    private void Update()
    {
        // With snapValue 0.5, r is 2, so x 1.3 becomes Round(2.6) / 2 = 1.5.
        float r = 1f / snapValue;
        float x = Mathf.Round(transform.position.x * r) / r;
        float y = Mathf.Round(transform.position.y * r) / r;
        float z = transform.position.z;

        transform.position = new Vector3(x, y, z);
    }
}
