/*
 * Rolls the object about its forward axis in proportion to how far it moved along x since the
 * previous frame, blending the current rotation toward that roll each frame.
 */
using UnityEngine;

public class BossRoll : MonoBehaviour {
	
	public float _RotationFactor;
	public float _SmoothSpeed;

	private Transform m_CoTransform;
	private Vector3 m_vLastPos;

	void Start () 
	{
		m_CoTransform = transform;
		m_vLastPos = m_CoTransform.position;
	}
	
	void Update () {
		m_CoTransform.rotation = Quaternion.Lerp( Quaternion.Euler( m_CoTransform.localEulerAngles ), 
			Quaternion.Euler( Vector3.forward * _RotationFactor * (m_vLastPos.x - m_CoTransform.position.x) ), 
			_SmoothSpeed);
		m_vLastPos = m_CoTransform.position;
	}
}
