using UnityEngine;

/// <summary>
/// Spawns the effects of bullets (fire, hit and time-up, by index into _Effects) and of other
/// scripts (by prefab); each spawned effect is removed after _FxLifeTime seconds.
/// </summary>
public class FXManager : TSingleton<FXManager>
{
    public GameObject[] _Effects;
    public float _FxLifeTime = 2.0f;

    /// <summary>
    /// Turns a looping effect object on or off; a missing object is left alone.
    /// </summary>
    public static void SetFxEnabled(bool bEnabled, GameObject goFx)
    {
        if (goFx && goFx.activeSelf != bEnabled)
        {
            goFx.SetActive(bEnabled);
        }
    }

    public void FireFX(int nIndex, Vector3 vPosition, Quaternion qRotation)
    {
        Spawn(_Effects[nIndex], vPosition, qRotation);
    }

    /// <summary>
    /// Plays effect nIndex where the bullet is, turned as the bullet.
    /// </summary>
    public void HitFX(int nIndex, Bullet coBullet)
    {
        Spawn(_Effects[nIndex], coBullet.RealPosition, coBullet.Rotation);
    }

    public void EmitFX(GameObject goPrefab, Vector3 vPosition)
    {
        Spawn(goPrefab, vPosition, goPrefab.transform.rotation);
    }

    private void Spawn(GameObject goPrefab, Vector3 vPosition, Quaternion qRotation)
    {
        GameObject goFx = Instantiate(goPrefab, vPosition, qRotation) as GameObject;
        goFx.SetActive(true);
        Destroy(goFx, _FxLifeTime);
    }
}
