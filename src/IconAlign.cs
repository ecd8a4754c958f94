/*
 * Places a GUI object inside the area the GUI camera shows and can scale it to that area. It
 * redoes both on Start, on each later enable and on screen orientation changes.
 */
using UnityEngine;

public class IconAlign : MonoBehaviour {
 
	public Camera _GUICamera;
	public Bounds _VirtualBounds;  
	public Vector2 _ParentDelta;
	public Vector2 _LocalDelta;
	public bool    _ScaleX;
	public bool    _ScaleY;
	public float   _SizeX = 0.5f;
	public float   _SizeY = 0.5f; 
	
	Vector3 m_vOriginalScale = Vector3.one;
	
	Transform m_COTransform;
	
	void Awake()
	{
		m_COTransform = transform;
		Init();
	}

	bool m_bWasStart;
	void OnEnable()
	{
		// OnEnable also runs before Start on the first enable, when the camera is not yet fetched,
		// so this flag leaves the first layout to Start.
		if(m_bWasStart)
		{
			UpdateLepy(_GUICamera);
		}
		SystemManager.EventScreenOrientationChanged += EvScreenRotated;
	}
	
	// Use this for initialization
	void Start () {
		_GUICamera = TSingleton<GUICamera>.singleton._GUICamera;
		UpdateLepy(_GUICamera);
		m_bWasStart = true;
	}
	
	void OnDisable()
	{
		SystemManager.EventScreenOrientationChanged -= EvScreenRotated;
	}		
	
	public void Init()
	{		
		// The scale captured here is the base for every resize, so repeated layouts do not
		// compound.
		m_vOriginalScale = m_COTransform.localScale;
	}
	
	public void UpdateLepy(Camera coGUICamera)
	{
		Bounds cViewSize = new Bounds(Vector3.zero, Vector3.zero);
		cViewSize.SetMinMax(
			coGUICamera.ScreenToWorldPoint(new Vector3(ResizeViewport.Left,  0,  0)),
			coGUICamera.ScreenToWorldPoint(new Vector3(ResizeViewport.Right, Screen.height, 0)));		
		if(_ScaleX || _ScaleY)
		{
			float fScaleX = _VirtualBounds.size.x / cViewSize.size.x;
			float fScaleY = _VirtualBounds.size.y / cViewSize.size.y;
			// The large value keeps an axis that is not scaled from winning the Min below. With
			// _SizeX 0.5, virtual width 10 and view width 20, fScaleX is 0.5 and the X factor is
			// 1.
			float fScaleXX = 100000;
			float fScaleYY = 100000;
			if(_ScaleX)
			{
				fScaleXX = _SizeX / fScaleX;
			}
			if(_ScaleY)
			{
				fScaleYY = _SizeY / fScaleY;
			}
			m_COTransform.localScale = m_vOriginalScale * Mathf.Min(fScaleXX, fScaleYY); 
		}
		Vector3 vObjectPosition = m_COTransform.position;		
		Vector3 vNewPos = cViewSize.min;		
		vNewPos.z = vObjectPosition.z;
		// Position is the view's min corner plus a fraction of the view size, plus _LocalDelta
		// times the full virtual size and the virtual center. A _ParentDelta of 0.5 puts the
		// object mid-view.
		vNewPos.x += cViewSize.size.x * _ParentDelta.x + _LocalDelta.x * 2 * _VirtualBounds.extents.x + _VirtualBounds.center.x;
		vNewPos.y += cViewSize.size.y * _ParentDelta.y + _LocalDelta.y * 2 * _VirtualBounds.extents.y + _VirtualBounds.center.y;		
		m_COTransform.position = vNewPos;		
	}

	void EvScreenRotated(ScreenOrientation eScreenOreintation)
	{
		UpdateLepy(_GUICamera);
	}	
}
