using UnityEngine;

public class AnimatorSpeed : MonoBehaviour
{
    public float speed = 1.0f;
    // Use this for initialization
    void Start()
    {
        // Applied only once in Start, so later changes to speed are ignored.
        Animator[] anims = GetComponentsInChildren<Animator>();
        foreach (Animator anim in anims)
        {
            anim.speed = speed;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
