/*
 * Makes the attached Animation component loop by default on wake.
 */
using UnityEngine;

public class AutoPlay : MonoBehaviour
{
    private void Awake()
    {
        animation.wrapMode = WrapMode.Loop;
    }
}
