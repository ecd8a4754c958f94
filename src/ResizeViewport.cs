/*
 * Works out a centred 3:4 strip of the screen and limits this object's camera to a horizontal
 * range, adding a dark clear camera behind it.
 */
using UnityEngine;

public class ResizeViewport : MonoBehaviour
{
	private Camera m_CameraClear;
	private static int m_nWidth;
	private static float m_fLeft;
	private static float m_fRight;
	private static float _TargetAspect = 0.75f;
	
	/// <summary>
	/// Left is always 0 and both Width and Right are GameSettings.Width, so the strip these
	/// describe starts at the left edge.
	/// </summary>
	public static float Width {get {return GameSettings.Width;}}
	public static float Right {get {return GameSettings.Width;}}
	public static float Left  {get {return 0f;}}
	
	
	
	private void Awake()
	{
	}
	
	private void OnDestroy()
	{
		m_CameraClear = null;
	}

	private static void RecalculateMargins()
	{
		float width = Screen.width;
		float height = Screen.height;
		float aspectRatio = width/height;
		if(aspectRatio > _TargetAspect)
		{
			width = height/aspectRatio;
			// For screens wider than 3:4 the strip keeps a 0.75 aspect; e.g. 1920×1080 gives part
			// 0.4219, margins 555 and 1365, a 810-pixel strip.
			float part = (1f/aspectRatio)/1.3333334f;
			float left = 0.5f - part*0.5f;
			float right = part + left;
			m_fLeft = left*Screen.width;
			m_fRight = right*Screen.width;
		}
		else
		{
			m_fLeft = 0;
			m_fRight = Screen.width;
		}
	}

	private void ReduceViewport()
	{
		// The clear camera is created only once; depth -100 and an empty culling mask make it draw
		// nothing but dark grey behind other cameras.
		if(!m_CameraClear)
		{
			GameObject go = new GameObject();
			m_CameraClear = go.AddComponent<Camera>();
			m_CameraClear.backgroundColor = new Color(0.1f, 0.1f, 0.1f);
			m_CameraClear.cullingMask = 0;
			m_CameraClear.depth = -100;
			m_CameraClear.clearFlags = CameraClearFlags.SolidColor;
			m_CameraClear.name = "cameraClear";
			float left = Left/Screen.width;
			float width = Width/Screen.width;
			if(camera)
			{
				camera.rect = new Rect(left, 0f, width, 1f);
			}
		}
	}
}
