/*
 * Removes its object KillDelay seconds after Start, on disable, or when Anihilate is called,
 * depending on its flags; disableOnly deactivates the object instead of destroying it.
 */
using UnityEngine;

public class MrSelfdestruct : MonoBehaviour {
	public float KillDelay;
	public bool destroyOnDisable;
	public bool disableOnly;

	public bool destroyOnStart = true;
	
	void Start () {
		CancelInvoke("Deactivate");
		if(destroyOnStart)
			DestroyMe();
	}
	
	void OnDisable ()
	{
		if (gameObject && destroyOnDisable) {
			DestroyMe ();
		}
	} // End of OnDisable
	
	void Anihilate() {
		DestroyMe();
	}
	
	void DestroyMe() {
		if (disableOnly)
			Invoke("Deactivate", KillDelay);
		else
			Destroy(gameObject, KillDelay);
	}
	
	void Deactivate() {
		gameObject.SetActive(false);
	}
}
