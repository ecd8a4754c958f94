/*
 * Keeps a sound object alive across scene loads and destroys it one second after its clip's
 * length.
 */
using System.Collections;
using UnityEngine;

public class SfxDontDestroyOnLoad : MonoBehaviour
{
    public AudioSource _AuiodSource;

    private void Awake()
    {
        DontDestroyOnLoad(base.gameObject);
        StartCoroutine(DestroySfx());
    }

    private IEnumerator DestroySfx()
    {
        yield return new WaitForSeconds(_AuiodSource.clip.length + 1f);
        Destroy(base.gameObject);
    }
}
