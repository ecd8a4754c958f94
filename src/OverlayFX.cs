using UnityEngine;

public class OverlayFX : MonoBehaviour {
	
	void Awake()
	{
		// jezeli rendering efektu vignette jest wylaczony w tym trybie jakosci, usun go
		if( ( QualityManager._Selected != null ) && ( ! QualityManager._Selected._RenderVignette ) )
		{
			Destroy( gameObject );
		}
	}
}
