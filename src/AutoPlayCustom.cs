/*
 * Plays the clip named by anim on the attached Animation at wake.
 */
using UnityEngine;

public class AutoPlayCustom : MonoBehaviour
{
    public string anim;

    private void Awake()
    {
        animation.Play(anim);
    }
}
