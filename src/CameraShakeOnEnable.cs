/*
 * Calls for a medium camera shake every time the object is enabled.
 */
using UnityEngine;

public class CameraShakeOnEnable : MonoBehaviour 
{
    void OnEnable()
    {
        CameraFX.singleton.CallMediumShake();
    }
}
